/*
 * Drives a seven-day strip on the planning page and a button that cycles it through three weeks.
 * displayDays turns a week index into a day offset, labels the seven day cells and sets dateActive
 * to the first shown day. btn_WeekNext_Clicked advances the index kept in the button's
 * CommandParameter and repaints the cells. It then filters ListePlanning to entries dated
 * dateActive and shows them sorted, or a no-event label. Both methods swallow every exception, so
 * a failure keeps whatever was already set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BelbeVo.Class;

using Plugin.Permissions;
using Plugin.Permissions.Abstractions;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static BelbeVo.App;

namespace BelbeVo
{
    public partial class plannings : ContentPage
    {
        private void displayDays(int week)
        {
            try
            {

                // Converts the week index to a day offset: week 2 gives 14, so cell 0 shows today
                // plus 14 days.
                week = week * 7;
                if (week == 0)
                {
                    //Me montrer les 2 premiers jours larges
                    col_D0.Width = new GridLength(2, GridUnitType.Auto);
                    // For the current week the first two cells hold words instead of dates, so
                    // they size to their text (Auto) rather than sharing width with the others.
                    col_D1.Width = new GridLength(2, GridUnitType.Auto);
                    lbl_D0.Text = "AUJOURD'HUI";
                    lbl_D1.Text = "DEMAIN";

                }
                else
                {
                    //Me montrer que les jours classique
                    col_D0.Width = new GridLength(2, GridUnitType.Star);
                    col_D1.Width = new GridLength(2, GridUnitType.Star);
                    // Each label is the first two letters of the weekday name in the current
                    // culture, uppercased, then a line break and the two-digit day of month, so
                    // the 5th shows "05".
                    lbl_D0.Text = DateTime.Now.AddDays(0 + week).ToString("dddd").Substring(0, 2).ToUpper() + "\r\n" + DateTime.Now.AddDays(0 + week).Day.ToString("d2");
                    lbl_D1.Text = DateTime.Now.AddDays(1 + week).ToString("dddd").Substring(0, 2).ToUpper() + "\r\n" + DateTime.Now.AddDays(1 + week).Day.ToString("d2");
                }
                col_D2.Width = new GridLength(2, GridUnitType.Star);
                col_D3.Width = new GridLength(2, GridUnitType.Star);
                col_D4.Width = new GridLength(2, GridUnitType.Star);
                col_D5.Width = new GridLength(2, GridUnitType.Star);
                col_D6.Width = new GridLength(2, GridUnitType.Star);



                // Cells 2 to 6 are labelled the same way in every week; only cells 0 and 1 change
                // with the week.
                lbl_D2.Text = DateTime.Now.AddDays(2 + week).ToString("dddd").Substring(0, 2).ToUpper() + "\r\n" + DateTime.Now.AddDays(2 + week).Day.ToString("d2");
                lbl_D3.Text = DateTime.Now.AddDays(3 + week).ToString("dddd").Substring(0, 2).ToUpper() + "\r\n" + DateTime.Now.AddDays(3 + week).Day.ToString("d2");
                lbl_D4.Text = DateTime.Now.AddDays(4 + week).ToString("dddd").Substring(0, 2).ToUpper() + "\r\n" + DateTime.Now.AddDays(4 + week).Day.ToString("d2");
                lbl_D5.Text = DateTime.Now.AddDays(5 + week).ToString("dddd").Substring(0, 2).ToUpper() + "\r\n" + DateTime.Now.AddDays(5 + week).Day.ToString("d2");
                lbl_D6.Text = DateTime.Now.AddDays(6 + week).ToString("dddd").Substring(0, 2).ToUpper() + "\r\n" + DateTime.Now.AddDays(6 + week).Day.ToString("d2");
                // dateActive is the first day shown, the cell the click handler colours as active.
                dateActive = DateTime.Now.AddDays(0 + week);
            }
            catch (Exception)
            {
            }
        }

        private void btn_WeekNext_Clicked(object sender, System.EventArgs e)
        {
            try
            {

                if (sender == null)
                    return;

                Button button = (Button)sender;
                int weekNumber = 0;
                // CommandParameter holds the week currently shown; if it fails to parse, weekNumber
                // stays 0 and the next week is shown.
                Int32.TryParse(button.CommandParameter.ToString(), out weekNumber);
                // The index cycles 0, 1, 2, 0: a stored 2 wraps back to the current week, anything
                // else moves one week on.
                if (weekNumber == 2)
                { displayDays(0); }
                else
                { displayDays(weekNumber + 1); }



                //Colorisation des days en semaine
                Color colorActif = Color.FromHex("#0f69af");
                Color colorInactif = Color.FromHex("#5594c4");

                // After a week change the first cell is always the selected day.
                GRD_D0.BackgroundColor = colorActif;

                GRD_D1.BackgroundColor = colorInactif;
                GRD_D2.BackgroundColor = colorInactif;
                GRD_D3.BackgroundColor = colorInactif;
                GRD_D4.BackgroundColor = colorInactif;
                GRD_D5.BackgroundColor = colorInactif;
                GRD_D6.BackgroundColor = colorInactif;



                // The text names where the next click leads: once week 2 is shown it offers the
                // current week again.
                if (weekNumber + 1 == 2) { button.Text = "Semaine courante"; }
                else { button.Text = "Semaine suivante"; }

                // Stores the week now shown so the next click starts from it; tracing "1" gives
                // displayDays(2), text "Semaine courante" and parameter "2".
                if (weekNumber == 2) { button.CommandParameter = "0"; }
                else { button.CommandParameter = (weekNumber + 1).ToString(); }


                double dateAjust = 0;


                int.TryParse(button.CommandParameter.ToString(), out weekNumber);
                // Recomputes, from the stored parameter, the same first shown day that displayDays
                // set.
                dateActive = DateTime.Now.AddDays(0 + dateAjust + (weekNumber * 7));


                List<Planning2> lp;
                // Days are compared as formatted strings so the time of day is ignored; only week
                // 0 matches today.
                if (dateActive.ToString("dd-MM-yyyy") == DateTime.Now.ToString("dd-MM-yyyy"))
                {
                    // For today, entries that already started are left out; for other days every
                    // entry whose horaires_date string matches is kept.
                    lp = ListePlanning.Where(x => x.horaires_debut_DateTime >= DateTime.Now && x.horaires_date == DateTime.Now.ToString("yyyy-MM-dd")).ToList();
                }
                else
                {
                    lp = ListePlanning.Where(x => x.horaires_date == dateActive.ToString("yyyy-MM-dd")).ToList();
                }

                // The list and visibility changes are queued to run on the UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Clearing first drops the old rows even when the new filter finds none.
                    listViewRecherche.ItemsSource = null;
                    if (lp != null && lp.Count > 0)
                    {
                        // Rows are ordered by horaires_debutFormat, and lp is replaced by the
                        // sorted list so the scroll below targets the top row.
                        listViewRecherche.ItemsSource = lp = lp.OrderBy(x => x.horaires_debutFormat).ToList();
                        // Scrolls to the first row shown.
                        listViewRecherche.ScrollTo(lp[0], ScrollToPosition.Start, true);
                        grdListeViewRecherche.IsVisible = true;
                        lbl_no_event.IsVisible = false;
                        grd_club.IsVisible = true;
                        grd_EnteteFilter.IsVisible = true;
                        grd_Filter.IsVisible = false;
                        grd_Days.IsVisible = true;
                        return;
                    }
                    // With no entries for that day the list is hidden and the empty message shown,
                    // while the filter header stays visible.
                    grdListeViewRecherche.IsVisible = false;
                    lbl_no_event.IsVisible = true;
                    grd_EnteteFilter.IsVisible = true;
                    grd_Filter.IsVisible = false;
                });
            }
            catch (Exception)
            {
            }
        }
    }
}
