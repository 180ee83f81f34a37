/*
 * Builds one VEVENT per call and appends it to the phone's calendar file. An existing file loses
 * its closing END:VCALENDAR line, gets the event, and has the closing line written back. With no
 * file, a fresh calendar header is started. The addition is then recorded as a phone event.
 */
using System;
using System.IO;
using Platform;

namespace BelbeVo.Droid
{
    /// <summary>
    /// Adds appointments to the phone's calendar (an iCalendar file).
    /// </summary>
    public class CalendarConnector : ICalendarConnector
    {
        public void AddAppointment(DateTime startTime, DateTime endTime, string subject, string location, string details,
                                   bool isAllDay, AppointmentReminder reminder, AppointmentStatus status)
        {
            // All-day events get date-only values; the others get local times with no zone marker,
            // so a start at half past two in the afternoon ends in T143000.
            string format = isAllDay ? "yyyyMMdd" : "yyyyMMdd'T'HHmmss";
            string entry = "BEGIN:VEVENT\r\n"
                + "UID:" + Guid.NewGuid() + "\r\n"
                + "DTSTART:" + startTime.ToString(format) + "\r\n"
                + "DTEND:" + endTime.ToString(format) + "\r\n"
                + "SUMMARY:" + subject + "\r\n"
                + "LOCATION:" + location + "\r\n"
                + "DESCRIPTION:" + details + "\r\n"
                + "STATUS:" + (status == AppointmentStatus.tentative ? "TENTATIVE" : "CONFIRMED") + "\r\n"
                + "TRANSP:" + (status == AppointmentStatus.free ? "TRANSPARENT" : "OPAQUE") + "\r\n"
                + Alarm(reminder)
                + "END:VEVENT\r\n";
            // Replace removes every closing line, not just the last, so the new event lands inside
            // the calendar body.
            string calendar = File.Exists(Phone.CalendarFile)
                ? File.ReadAllText(Phone.CalendarFile).Replace("END:VCALENDAR\r\n", "")
                : "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//stand-in phone//calendar//FR\r\n";
            File.WriteAllText(Phone.CalendarFile, calendar + entry + "END:VCALENDAR\r\n");
            Phone.Report("calendar: " + subject + ", " + startTime.ToString("g") + " – " + endTime.ToString("t") + ", " + location);
        }

        static string Alarm(AppointmentReminder reminder)
        {
            int minutes;
            switch (reminder)
            {
                case AppointmentReminder.five: minutes = 5; break;
                case AppointmentReminder.fifteen: minutes = 15; break;
                case AppointmentReminder.thirty: minutes = 30; break;
                // Only the five, fifteen and thirty minute reminders produce a VALARM; any other
                // value leaves the event without an alarm.
                default: return "";
            }
            // A negative duration fires the alarm before the start: fifteen gives TRIGGER:-PT15M.
            return "BEGIN:VALARM\r\nACTION:DISPLAY\r\nTRIGGER:-PT" + minutes + "M\r\nEND:VALARM\r\n";
        }
    }
}
