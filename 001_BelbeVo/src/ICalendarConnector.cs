/*
 * Declares a single call that adds a calendar appointment, given its start and end, texts, an
 * all-day flag, a reminder choice and a status.
 */
using System;


namespace BelbeVo
{
	public enum AppointmentStatus
	{
		busy,
		free,
		tentative,
		outofoffice
	}

	public enum AppointmentReminder
	{
		none,
		five,
		fifteen,
		thirty
	}

	public interface ICalendarConnector
	{
		void AddAppointment(DateTime startTime, DateTime endTime, 
			string subject, string location, string details, 
			bool isAllDay, AppointmentReminder reminder, 
			AppointmentStatus status);
	}
}
