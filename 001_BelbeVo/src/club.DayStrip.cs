/*
 * Drives the seven-day strip of the club page. Tapping a day cell highlights it and lists that
 * day's planning entries, while the week button cycles the strip through three consecutive weeks
 * and lists the first day of the new week. The current week offset lives in
 * btn_WeekNext.CommandParameter, which both the week button and the day tap read, and the chosen
 * date is kept in dateActive. Both handlers filter ListePlanning by a date string, sort the
 * matches by start and swap the list against an empty-state label on the main thread. The filter
 * button hides all of this to show the filter grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Xml.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Plugin.FirebasePushNotification;
using BelbeVo.Class;
using BelbeVo;

namespace BelbeVo
{
  public partial class club : ContentPage
  {
    /// <summary>
    /// Highlights the tapped cell and lists entries for its date. The day offset comes from the
    /// gesture parameter and the week offset from the week button, so the button must already hold
    /// the current week.
    /// </summary>
    private void lbl_Day_Tapped(object sender, EventArgs e)
    {
      // Any exception ends the handler silently, keeping whatever colors or list were already set.
      try
      {
        // Each branch gives exactly one cell colorActif and resets the other six, so the earlier
        // selection is cleared. A sender that is none of the seven cells leaves all colors
        // unchanged.
        Color colorActif = Color.FromHex("#0f69af");
        Color colorInactif = Color.FromHex("#5594c4");

        #region[Color]
        if (sender == GRD_D0)
        {
          GRD_D0.BackgroundColor = colorActif;
          GRD_D1.BackgroundColor = colorInactif;
          GRD_D2.BackgroundColor = colorInactif;
          GRD_D3.BackgroundColor = colorInactif;
          GRD_D4.BackgroundColor = colorInactif;
          GRD_D5.BackgroundColor = colorInactif;
          GRD_D6.BackgroundColor = colorInactif;
        }
        else if (sender == GRD_D1)
        {
          GRD_D0.BackgroundColor = colorInactif;
          GRD_D1.BackgroundColor = colorActif;
          GRD_D2.BackgroundColor = colorInactif;
          GRD_D3.BackgroundColor = colorInactif;
          GRD_D4.BackgroundColor = colorInactif;
          GRD_D5.BackgroundColor = colorInactif;
          GRD_D6.BackgroundColor = colorInactif;
        }
        else if (sender == GRD_D2)
        {
          GRD_D0.BackgroundColor = colorInactif;
          GRD_D1.BackgroundColor = colorInactif;
          GRD_D2.BackgroundColor = colorActif;
          GRD_D3.BackgroundColor = colorInactif;
          GRD_D4.BackgroundColor = colorInactif;
          GRD_D5.BackgroundColor = colorInactif;
          GRD_D6.BackgroundColor = colorInactif;
        }
        else if (sender == GRD_D3)
        {
          GRD_D0.BackgroundColor = colorInactif;
          GRD_D1.BackgroundColor = colorInactif;
          GRD_D2.BackgroundColor = colorInactif;
          GRD_D3.BackgroundColor = colorActif;
          GRD_D4.BackgroundColor = colorInactif;
          GRD_D5.BackgroundColor = colorInactif;
          GRD_D6.BackgroundColor = colorInactif;
        }
        else if (sender == GRD_D4)
        {
          GRD_D0.BackgroundColor = colorInactif;
          GRD_D1.BackgroundColor = colorInactif;
          GRD_D2.BackgroundColor = colorInactif;
          GRD_D3.BackgroundColor = colorInactif;
          GRD_D4.BackgroundColor = colorActif;
          GRD_D5.BackgroundColor = colorInactif;
          GRD_D6.BackgroundColor = colorInactif;
        }
        else if (sender == GRD_D5)
        {
          GRD_D0.BackgroundColor = colorInactif;
          GRD_D1.BackgroundColor = colorInactif;
          GRD_D2.BackgroundColor = colorInactif;
          GRD_D3.BackgroundColor = colorInactif;
          GRD_D4.BackgroundColor = colorInactif;
          GRD_D5.BackgroundColor = colorActif;
          GRD_D6.BackgroundColor = colorInactif;
        }
        else if (sender == GRD_D6)
        {
          GRD_D0.BackgroundColor = colorInactif;
          GRD_D1.BackgroundColor = colorInactif;
          GRD_D2.BackgroundColor = colorInactif;
          GRD_D3.BackgroundColor = colorInactif;
          GRD_D4.BackgroundColor = colorInactif;
          GRD_D5.BackgroundColor = colorInactif;
          GRD_D6.BackgroundColor = colorActif;
        }
        #endregion

        if (sender != null)
        {
          // The event args are cast to TappedEventArgs, and the parameter is read as the cell's
          // day offset within the strip.
          string param = ((TappedEventArgs)e).Parameter.ToString() ?? "";
          if (!String.IsNullOrEmpty(param))
          {
            double NumberOfDay = 0;
            // An unparsable parameter leaves 0, which is the strip's first day.
            double.TryParse(param, out NumberOfDay);

            int nombreSemaine = 0;
            int.TryParse(btn_WeekNext.CommandParameter.ToString(), out nombreSemaine);

            // Example: tapping a cell with parameter 3 while the button holds "1" gives Now + 3 +
            // 7, ten days ahead.
            dateActive = DateTime.Now.AddDays(NumberOfDay + (nombreSemaine * 7));

            List<Planning2> lsJ;
            // Comparing formatted strings tests only the calendar day, not the time. For today,
            // entries whose start has already passed are dropped. Any other day keeps every entry
            // whose horaires_date matches in yyyy-MM-dd form.
            if (dateActive.ToString("dd-MM-yyyy") == DateTime.Now.ToString("dd-MM-yyyy"))
            {
              lsJ = ListePlanning.Where(x => x.horaires_debut_DateTime >= DateTime.Now && x.horaires_date == DateTime.Now.ToString("yyyy-MM-dd")).ToList();
            }
            else
            {
              lsJ = ListePlanning.Where(x => x.horaires_date == dateActive.ToString("yyyy-MM-dd")).ToList();
            }

            #region[display liste for day selected]
            // UI changes are posted to the main thread. Clearing ItemsSource first keeps the
            // previous day's entries from staying visible when the new day is empty.
            Device.BeginInvokeOnMainThread(() =>
            {
              listViewRecherche.ItemsSource = null;
              if (lsJ != null && lsJ.Count > 0)
              {
                // The sorted list replaces lsJ so that the scroll target is its first item, which
                // brings the earliest start to the top.
                listViewRecherche.ItemsSource = lsJ = lsJ.OrderBy(x => x.horaires_debutFormat).ToList();
                listViewRecherche.ScrollTo(lsJ[0], ScrollToPosition.Start, true);
                grdListeViewRecherche.IsVisible = true;
                lbl_no_event.IsVisible = false;
                grd_club.IsVisible = true;
                grd_Filter.IsVisible = false;
                grd_Days.IsVisible = true;
              }
              else
              {
                // With no entries, only the list and the empty label change; grd_club and grd_Days
                // keep their current visibility.
                grdListeViewRecherche.IsVisible = false;
                lbl_no_event.IsVisible = true;
                grd_Filter.IsVisible = false;
              }
            });
            #endregion
          }
        }
      }
      catch (Exception) { }
    }

    /// <summary>
    /// Relabels the seven cells for week offset 0, 1 or 2 and sets dateActive to the strip's first
    /// day.
    /// </summary>
    private void displayDays(int week)
    {
      try
      {
        // Week is actually the number of day to add.
        week = week * 7;
        // Example: week 1 becomes 7, so D0 shows Now+7 and D6 shows Now+13.
        GridLength width;
        // Only the current week uses fixed words for the first two cells, with Auto width so they
        // fit their longer text. Other weeks give all seven cells equal star widths.
        if (week == 0)
        {
          width = new GridLength(2, GridUnitType.Auto);
          col_D0.Width = width;
          col_D1.Width = width;
          lbl_D0.Text = "AUJOURD'HUI";
          lbl_D1.Text = "DEMAIN";
        }
        else
        {
          width = new GridLength(2, GridUnitType.Star);
          col_D0.Width = width;
          col_D1.Width = width;
          // Each label is the culture's day name cut to two letters and uppercased, then a line
          // break, then the two-digit day of the month. For example, a Monday on the 5th in an
          // English culture gives "MO" over "05".
          lbl_D0.Text = DateTime.Now.AddDays(week).ToString("dddd").Substring(0, 2).ToUpper() + "\r\n" + DateTime.Now.AddDays(week).Day.ToString("d2");
          lbl_D1.Text = DateTime.Now.AddDays(1 + week).ToString("dddd").Substring(0, 2).ToUpper() + "\r\n" + DateTime.Now.AddDays(1 + week).Day.ToString("d2");
        }
        // D2 to D6 are always star width and always dated Now + n + week, so for them only the
        // week offset changes.
        width = new GridLength(2, GridUnitType.Star);
        col_D2.Width = width;
        col_D3.Width = width;
        col_D4.Width = width;
        col_D5.Width = width;
        col_D6.Width = width;
        lbl_D2.Text = DateTime.Now.AddDays(2 + week).ToString("dddd").Substring(0, 2).ToUpper() + "\r\n" + DateTime.Now.AddDays(2 + week).Day.ToString("d2");
        lbl_D3.Text = DateTime.Now.AddDays(3 + week).ToString("dddd").Substring(0, 2).ToUpper() + "\r\n" + DateTime.Now.AddDays(3 + week).Day.ToString("d2");
        lbl_D4.Text = DateTime.Now.AddDays(4 + week).ToString("dddd").Substring(0, 2).ToUpper() + "\r\n" + DateTime.Now.AddDays(4 + week).Day.ToString("d2");
        lbl_D5.Text = DateTime.Now.AddDays(5 + week).ToString("dddd").Substring(0, 2).ToUpper() + "\r\n" + DateTime.Now.AddDays(5 + week).Day.ToString("d2");
        lbl_D6.Text = DateTime.Now.AddDays(6 + week).ToString("dddd").Substring(0, 2).ToUpper() + "\r\n" + DateTime.Now.AddDays(6 + week).Day.ToString("d2");
        // dateActive is the strip's first day. It matches the date that btn_WeekNext_Clicked
        // computes next.
        dateActive = DateTime.Now.AddDays(week);
      }
      catch (Exception) { }
    }

    /// <summary>
    /// Moves the strip to the next of three weeks, selects its first cell and lists that day's
    /// entries.
    /// </summary>
    private void btn_WeekNext_Clicked(object sender, EventArgs e)
    {
      try
      {
        if (sender != null)
        {
          Xamarin.Forms.Button btn = (Xamarin.Forms.Button)sender;
          int weekNumber = 0;
          int.TryParse(btn.CommandParameter.ToString(), out weekNumber);
          // The offsets cycle 0→1→2→0. A stored 2 wraps back to the current week; any other value
          // advances by one.
          if (weekNumber == 2)
          {
            displayDays(0);
          }
          else
          {
            displayDays(weekNumber + 1);
          }

          Color colorActif = Color.FromHex("#0f69af");
          Color colorInactif = Color.FromHex("#5594c4");
          // The first cell is highlighted because the listed date below is the new strip's first
          // day.
          GRD_D0.BackgroundColor = colorActif;
          GRD_D1.BackgroundColor = colorInactif;
          GRD_D2.BackgroundColor = colorInactif;
          GRD_D3.BackgroundColor = colorInactif;
          GRD_D4.BackgroundColor = colorInactif;
          GRD_D5.BackgroundColor = colorInactif;
          GRD_D6.BackgroundColor = colorInactif;

          //changer le libéllé du bouton suivant
          if ((weekNumber + 1) == 2)
          {
            // The label names where the next click leads. After moving to week 2 the next click
            // returns to the current week, so the text changes; for offsets 0 and 1 it reads as a
            // move forward.
            btn.Text = "Semaine courante";
          }
          else
          {
            btn.Text = "Semaine suivante";
          }

          // The stored offset must be updated here, before it is read back below. Later day taps
          // also read it to place their dates in this week.
          if (weekNumber == 2)
          {
            btn.CommandParameter = "0";
          }
          else
          {
            btn.CommandParameter = (weekNumber + 1).ToString();
          }

          // NumberOfDay stays 0, so the listed day is the strip's first cell. When the offset
          // wraps to 0 that day is today, and the today branch drops entries that have already
          // started.
          double NumberOfDay = 0;
          int nombreSemaine = 0;
          int.TryParse(btn.CommandParameter.ToString(), out nombreSemaine);

          dateActive = DateTime.Now.AddDays(NumberOfDay + (nombreSemaine * 7));
          List<Planning2> lsJ;
          if (dateActive.ToString("dd-MM-yyyy") == DateTime.Now.ToString("dd-MM-yyyy"))
          {
            lsJ = ListePlanning.Where(x => x.horaires_debut_DateTime >= DateTime.Now && x.horaires_date == DateTime.Now.ToString("yyyy-MM-dd")).ToList();
          }
          else
          {
            lsJ = ListePlanning.Where(x => x.horaires_date == dateActive.ToString("yyyy-MM-dd")).ToList();
          }

          #region[display liste for day selected]
          // Same display step as the day tap: clear the list, then show the sorted entries or the
          // empty label.
          Device.BeginInvokeOnMainThread(() =>
          {
            listViewRecherche.ItemsSource = null;
            if (lsJ != null && lsJ.Count > 0)
            {
              listViewRecherche.ItemsSource = lsJ = lsJ.OrderBy(x => x.horaires_debutFormat).ToList();
              listViewRecherche.ScrollTo(lsJ[0], ScrollToPosition.Start, true);
              grdListeViewRecherche.IsVisible = true;
              lbl_no_event.IsVisible = false;
              grd_club.IsVisible = true;
              grd_Filter.IsVisible = false;
              grd_Days.IsVisible = true;
            }
            else
            {
              grdListeViewRecherche.IsVisible = false;
              lbl_no_event.IsVisible = true;
              grd_Filter.IsVisible = false;
            }
          });
          #endregion
        }
      }
      catch (Exception) { }
    }

    /// <summary>
    /// Switches to the filter grid by hiding the strip, the club grid, the list and the empty
    /// label. The list display in the other two handlers hides grd_Filter again when entries are
    /// found.
    /// </summary>
    private void Btn_Filter_Clicked(object sender, EventArgs e)
    {
      try
      {
        grd_Filter.IsVisible = true;
        grd_club.IsVisible = false;
        grd_Days.IsVisible = false;
        grdListeViewRecherche.IsVisible = false;
        lbl_no_event.IsVisible = false;
      }
      catch (Exception) { }
    }
  }
}
