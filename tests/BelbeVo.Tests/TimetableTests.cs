/*
 * Drives the app's timetable screens end to end through the Phone and Start helpers: the
 * cross-club "Plannings" search page, a club page's timetable tab, session detail pages, calendar
 * export, favourites, push topics and the profile photo menu. Each test builds a fresh app from a
 * config folder, opens a screen, then waits with Phone.WaitFor before each assertion, because
 * lists and pages fill in asynchronously. The private helpers read controls by field name or by
 * rendered row, so tests can check what is bound and shown, not only page state. Every test ends
 * by asserting that Phone.Crashes is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BelbeVo.Class;
using Platform;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xunit;

using static BelbeVo.Tests.Start;

namespace BelbeVo.Tests
{
    public class TimetableTests
    {
        /// <summary>
        /// Computed once when the class loads, so a run that crosses midnight compares against the
        /// old day.
        /// </summary>
        static readonly DateTime Tomorrow = DateTime.Today.AddDays(1);
        const string Member = "camille.martin@belbevo.example", Password = "QmVsYmU+dm8/";

        /// <summary>An element of a page, by name (plannings builds its page in code, with no name scope).</summary>
        static T El<T>(Page page, string name) =>
            (T)page.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(page);

        /// <summary>
        /// A missing or differently typed ItemsSource yields an empty list rather than a throw, so
        /// WaitFor conditions on Count simply keep polling until the data is bound.
        /// </summary>
        static List<Planning2> Shown(ListView list) => Phone.Invoke(() => (list.ItemsSource as IEnumerable<Planning2>)?.ToList() ?? new List<Planning2>());

        /// <summary>The rows as the screen shows them (which makes them appear).</summary>
        static List<ViewCell> Rows(ListView list)
        {
            // Renders the text screen first so the list's templated cells exist. Every cell must
            // be a ViewCell, or the cast throws.
            Phone.Invoke(() => new TextScreen().Render());
            return Phone.Invoke(() => ((ITemplatedItemsView<Cell>)list).TemplatedItems.Cast<ViewCell>().ToList());
        }

        /// <summary>
        /// Finds the row's image whose file source matches. It throws when none matches, or when an
        /// image earlier in the row has a non-file source.
        /// </summary>
        static Image Icon(ViewCell row, string file) =>
            Within(row.View).OfType<Image>().First(i => ((FileImageSource)i.Source).File == file);

        /// <summary>
        /// Returns an empty string until the calendar file is written, so Contains checks stay
        /// false rather than throwing.
        /// </summary>
        static string Calendar() => File.Exists(Phone.CalendarFile) ? File.ReadAllText(Phone.CalendarFile) : "";

        /// <summary>Nice's page, opened from the clubs list, on its timetable tab.</summary>
        static club NiceTimetable(MainPage main)
        {
            // Row index 2 of the four-club list is the Nice club. The tap goes to the second child
            // of that row's grid, not to the cell itself.
            var list = Open(main, "Nos clubs").FindByName<ListView>("listView");
            Assert.True(Phone.WaitFor(() => ((ITemplatedItemsView<Cell>)list).TemplatedItems.Count == 4));
            Phone.Tap(((Grid)Rows(list)[2].View).Children[1]);
            Assert.True(Phone.WaitFor(() => Phone.TopPage is club));
            var page = (club)Phone.TopPage;
            Phone.Tap(page.FindByName<Image>("BT_Plan"));
            // The list alone is not enough: the day strip must also be visible before day cells
            // can be tapped.
            Assert.True(Phone.WaitFor(() => page.ListePlanning != null && page.FindByName<Grid>("grd_Days").IsVisible));
            return page;
        }

        [Fact]
        public void Plannings_search_lists_a_course_in_every_club_with_rows_coloured_by_status()
        {
            var main = Start.App(folder => Start.Config(folder));
            var page = Assert.IsType<plannings>(Open(main, "Plannings"));
            var clubs = El<Picker>(page, "pck_club");
            var courses = El<Picker>(page, "pck_cours");
            var list = El<ListView>(page, "listViewRecherche");
            // Five items per picker: the "all" entry checked below plus four choices.
            Assert.True(Phone.WaitFor(() => courses.Items.Count == 5 && El<Picker>(page, "pck_creneaux").Items.Count == 5));
            Assert.Equal(new[] { "Tous les clubs", "Tous les types de cours", "Tous les cours", "Tous les créneaux" },
                new[] { clubs, El<Picker>(page, "pck_typeCours"), courses, El<Picker>(page, "pck_creneaux") }.Select(p => p.Items[0]));

            Phone.Pick(courses, courses.Items.IndexOf("Cycling"));
            // Index 0 is "Tous les clubs", so the Cycling search spans all clubs.
            Phone.Pick(clubs, 0);
            Assert.True(Phone.WaitFor(() => Shown(list).Count > 0));
            var shown = Shown(list);
            Assert.All(shown, p => Assert.Equal("33", p.cours_id));
            // Ids sort as strings, which is why "12" and "21" come before "3" and "7".
            Assert.Equal(new[] { "12", "21", "3", "7" }, shown.Select(p => p.filiales_id).Distinct().OrderBy(id => id));
            Assert.False(El<Label>(page, "lbl_no_event").IsVisible);

            var rows = Rows(list);
            Assert.Equal(Color.FromHex("#fac024"), rows.First(r => ((Planning2)r.BindingContext).horaires_prof == "Evènement").View.BackgroundColor);
            // Adjacent ordinary rows alternate background colours.
            Assert.NotEqual(rows[0].View.BackgroundColor, rows[1].View.BackgroundColor);

            // Back to the filters and again to the list: "Aucun résultat" stays hidden behind rows.
            Phone.Tap(El<Label>(page, "lbl_Search"));
            // The first tap returns to the filters and the second shows the list again. The
            // no-event label must not reappear over existing rows.
            Phone.Tap(El<Label>(page, "lbl_Search"));
            Assert.False(El<Label>(page, "lbl_no_event").IsVisible);

            Phone.Pick(courses, courses.Items.IndexOf("Yoga"));
            // Here the search runs from the button, not from a picker change.
            Phone.Tap(El<Button>(page, "lbl_Recherche"));
            Assert.True(Phone.WaitFor(() => Shown(list).Count > 0 && Shown(list).All(p => p.cours_id == "32")));
            Assert.Equal(Color.FromHex("#e84248"), Rows(list).First(r => ((Planning2)r.BindingContext).horaires_prof == "Cours Annulé").View.BackgroundColor);
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void Plannings_opens_on_the_favourite_club_and_the_day_strip_and_next_week_list_that_day()
        {
            var main = Start.App(folder => Start.Config(folder, idClubFav: "12"));
            var page = Assert.IsType<plannings>(Open(main, "Plannings"));
            var list = El<ListView>(page, "listViewRecherche");
            Assert.True(Phone.WaitFor(() => Shown(list).Count > 0));
            Assert.Equal("12", ((Centre)El<Picker>(page, "pck_club").SelectedItem).filiales_id);
            Assert.Equal("Nice", El<Label>(page, "lbl_Club").Text);

            // GRD_D1 is the day after today in the strip. The list must then hold only tomorrow's
            // sessions for club 12.
            Phone.Tap(El<Grid>(page, "GRD_D1"));
            Assert.True(Phone.WaitFor(() => Shown(list).All(p => p.horaires_date == Tomorrow.ToString("yyyy-MM-dd"))));
            var day = Shown(list);
            Assert.NotEmpty(day);
            Assert.All(day, p => Assert.Equal("12", p.filiales_id));
            // Comparing the shown order with a sort on the start-time string proves the day list
            // is ordered by start.
            Assert.Equal(day.OrderBy(p => p.horaires_debut).Select(p => p.horaires_id), day.Select(p => p.horaires_id));

            var week = El<Button>(page, "btn_WeekNext");
            Phone.Tap(week);
            // The first tap jumps seven days ahead: the list shows that date and the first strip
            // label ends with its two-digit day number, for example "09".
            Assert.True(Phone.WaitFor(() => Shown(list).All(p => p.horaires_date == DateTime.Today.AddDays(7).ToString("yyyy-MM-dd"))));
            Assert.NotEmpty(Shown(list));
            Assert.EndsWith(DateTime.Today.AddDays(7).Day.ToString("d2"), El<Label>(page, "lbl_D0").Text);
            Phone.Tap(week);
            // The second tap flips the button to the current-week state with parameter "2". A
            // third tap returns it to "0", where the first strip label reads today again.
            Assert.Equal(("Semaine courante", "2"), (week.Text, (string)week.CommandParameter));
            Phone.Tap(week);
            Assert.Equal(("Semaine suivante", "0", "AUJOURD'HUI"), (week.Text, (string)week.CommandParameter, El<Label>(page, "lbl_D0").Text));
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void A_session_opens_its_detail_which_adds_it_to_the_calendar_and_closes()
        {
            var main = Start.App(folder => Start.Config(folder, idClubFav: "12"));
            var page = Assert.IsType<plannings>(Open(main, "Plannings"));
            var list = El<ListView>(page, "listViewRecherche");
            // The detail page needs MainPage.DataCours, so the test waits for it as well as for
            // rows.
            Assert.True(Phone.WaitFor(() => Shown(list).Count > 0 && MainPage.DataCours != null));
            Phone.Tap(El<Grid>(page, "GRD_D1"));
            Assert.True(Phone.WaitFor(() => Shown(list).All(p => p.horaires_date == Tomorrow.ToString("yyyy-MM-dd"))));
            var row = Rows(list)[0];
            var session = (Planning2)row.BindingContext;

            Phone.Tap(row.View.FindByName<Label>("lbl_cours"));
            Assert.True(Phone.WaitFor(() => Phone.TopPage is ClubcoursDetail));
            var detail = Phone.TopPage;
            string course = session.cours.cours_translation.fr.cours_libelle;
            Assert.Equal(course, detail.FindByName<Label>("lbl_cours_libelle").Text);
            Assert.Equal("BELBEVO Nice", detail.FindByName<Label>("lbl_cours_centre").Text);
            // The detail shows the start time with the colon swapped for "H", so "18:30" becomes
            // "18H30".
            Assert.Equal(session.horaires_debutFormat.Replace(":", "H"), detail.FindByName<Label>("lbl_cours_heure").Text);
            Assert.False(string.IsNullOrWhiteSpace(detail.FindByName<Label>("lbl_cours_description").Text));
            // Tapping AddCal is only meaningful once the busy indicator has gone.
            Assert.True(Phone.WaitFor(() => !detail.FindByName<ActivityIndicator>("busyImg").IsVisible));

            Phone.Tap(detail.FindByName<Image>("AddCal"));
            Assert.True(Phone.WaitFor(() => Calendar().Contains("SUMMARY:" + course)));
            // DTSTART uses the compact local form, so a 18:30 start ends in "T183000".
            Assert.Contains("DTSTART:" + session.horaires_debut_DateTime.ToString("yyyyMMdd'T'HHmmss"), Calendar());
            // The add icon hides itself once the session has been exported.
            Assert.False(detail.FindByName<Image>("AddCal").IsVisible);

            Phone.Tap(detail.FindByName<Image>("BT_Close"));
            Assert.True(Phone.WaitFor(() => Phone.TopPage == page));
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void The_calendar_icon_of_a_session_writes_it_in_the_phone_calendar()
        {
            var main = Start.App(folder => Start.Config(folder, idClubFav: "21"));
            var list = El<ListView>(Open(main, "Plannings"), "listViewRecherche");
            Assert.True(Phone.WaitFor(() => Shown(list).Count > 0));
            var row = Rows(list)[0];
            var session = (Planning2)row.BindingContext;

            Phone.Tap(Icon(row, "AjouterCalendrier.png"));
            Assert.True(Phone.WaitFor(() => Calendar().Contains("BEGIN:VEVENT")));
            // The event lines must appear in this exact order with CRLF endings. Location is club
            // 21's name and street, and DESCRIPTION carries the teacher text.
            Assert.Contains("DTSTART:" + session.horaires_debut_DateTime.ToString("yyyyMMdd'T'HHmmss") + "\r\n"
                + "DTEND:" + DateTime.Parse(session.horaires_fin).ToString("yyyyMMdd'T'HHmmss") + "\r\n"
                + "SUMMARY:" + session.cours.cours_translation.fr.cours_libelle + "\r\n"
                + "LOCATION:BELBEVO Cannes 40 boulevard Carnot\r\n"
                + "DESCRIPTION:" + session.horaires_prof + "\r\n", Calendar());
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void A_club_timetable_lists_the_sessions_of_a_day_and_a_row_opens_its_detail()
        {
            var main = Start.App(folder => Start.Config(folder));
            var page = NiceTimetable(main);
            var list = page.FindByName<ListView>("listViewRecherche");
            // A one-minute grace on "now" keeps a session that starts while the page loads from
            // failing the check that past sessions are dropped.
            Assert.All(Shown(list), p => Assert.True(p.horaires_date == DateTime.Today.ToString("yyyy-MM-dd") && p.horaires_debut_DateTime >= DateTime.Now.AddMinutes(-1)));

            Phone.Tap(page.FindByName<Grid>("GRD_D1"));
            Assert.True(Phone.WaitFor(() => Shown(list).Count > 0 && Shown(list).All(p => p.horaires_date == Tomorrow.ToString("yyyy-MM-dd"))));
            var row = Rows(list)[0];
            var session = (Planning2)row.BindingContext;
            Assert.Equal((session.cours.cours_translation.fr.cours_libelle, session.horaires_prof, "Nice"),
                (row.View.FindByName<Label>("lbl_cours").Text, row.View.FindByName<Label>("lbl_prof").Text, row.View.FindByName<Label>("lbl_filliale").Text));

            Assert.True(Phone.WaitFor(() => MainPage.DataCours != null));
            Phone.Tap(row.View.FindByName<Label>("lbl_horaire"));
            Assert.True(Phone.WaitFor(() => Phone.TopPage is ClubcoursDetail));
            Assert.Equal(session.cours.cours_translation.fr.cours_libelle, Phone.TopPage.FindByName<Label>("lbl_cours_libelle").Text);
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void The_club_timetable_tab_tapped_again_after_next_week_lists_today_on_its_first_day()
        {
            var main = Start.App(folder => Start.Config(folder));
            var page = NiceTimetable(main);
            var list = page.FindByName<ListView>("listViewRecherche");
            var week = page.FindByName<Button>("btn_WeekNext");
            Phone.Tap(week);
            // After moving to next week, the test leaves for the filter tab and clears
            // ListePlanning. The wait on a non-null list then proves that reopening the tab
            // reloads the data.
            Phone.Tap(page.FindByName<Button>("btn_Filter"));
            Phone.Invoke(() => page.ListePlanning = null);
            Phone.Tap(page.FindByName<Image>("BT_Plan"));
            Assert.True(Phone.WaitFor(() => page.ListePlanning != null && page.FindByName<Grid>("grd_Days").IsVisible));

            Phone.Tap(page.FindByName<Grid>("GRD_D0"));
            // Tapping the first day must reset the week button to its initial state and show
            // today's sessions, not those of the week left behind.
            Assert.Equal(("Semaine suivante", "0"), (week.Text, (string)week.CommandParameter));
            Assert.All(Shown(list), p => Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), p.horaires_date));
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void A_club_page_shows_its_info_one_pin_its_mail_and_closes_dropping_its_topic()
        {
            var main = Start.App(folder => Start.Config(folder));
            // Subscribes to club 12's topic beforehand so that closing the page can be seen to
            // drop it.
            CrossFirebasePushNotification.Current.Subscribe("12");
            var list = Open(main, "Nos clubs").FindByName<ListView>("listView");
            Assert.True(Phone.WaitFor(() => ((ITemplatedItemsView<Cell>)list).TemplatedItems.Count == 4));
            var clubs = Phone.TopPage;
            Phone.Tap(((Grid)Rows(list)[2].View).Children[1]);
            Assert.True(Phone.WaitFor(() => Phone.TopPage is club));
            var page = Phone.TopPage;

            Assert.Equal(("BELBEVO Nice", "12 avenue Jean Médecin", "06000 Nice"),
                (page.FindByName<Label>("lbl_filliale").Text, page.FindByName<Label>("lbl_adresse").Text, page.FindByName<Label>("lbl_cpville").Text));
            Assert.StartsWith("Du lundi au vendredi : 7h à 22h", page.FindByName<Label>("lbl_horaires").Text);
            Assert.Equal(2, ((IEnumerable<string>)page.FindByName<CarouselView.FormsPlugin.Abstractions.CarouselViewControl>("myCarousel").ItemsSource).Count());

            Phone.Tap(page.FindByName<Image>("BT_Map"));
            // Two taps are made on BT_Map; afterwards the map grid must hold exactly one map with
            // one pin for the club.
            Phone.Tap(page.FindByName<Image>("BT_Map"));
            var map = Assert.Single(page.FindByName<Grid>("GRD_Map").Children.OfType<Xamarin.Forms.Maps.Map>());
            Assert.Equal("BELBEVO Nice", Assert.Single(map.Pins).Label);

            Phone.Tap(page.FindByName<Image>("BT_MailTo"));
            Assert.Contains(new Uri("mailto:nice@belbevo.example"), Phone.OpenedUris);

            Phone.Tap(page.FindByName<Image>("BT_Close"));
            Assert.True(Phone.WaitFor(() => Phone.TopPage == clubs));
            // Closing replaces the club's own topic with "CLUBFERMER".
            Assert.DoesNotContain("12", CrossFirebasePushNotification.Current.SubscribedTopics);
            Assert.Contains("CLUBFERMER", CrossFirebasePushNotification.Current.SubscribedTopics);
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void Filter_rules_all_clubs_and_the_slot_of_the_start_hour()
        {
            // Hour ranges are inclusive on both ends and compared with the start hour only, so an
            // 18:45 start (hour 18) counts as "Après-midi" and a 13:59 start as "Midi".
            var buckets = new Dictionary<string, (int from, int to)> { ["Matin"] = (6, 11), ["Midi"] = (12, 13), ["Après-midi"] = (14, 18), ["Soir"] = (19, 23) };
            var main = Start.App(folder => Start.Config(folder));
            var page = Assert.IsType<plannings>(Open(main, "Plannings"));
            var slots = El<Picker>(page, "pck_creneaux");
            var list = El<ListView>(page, "listViewRecherche");
            Assert.True(Phone.WaitFor(() => slots.Items.Count == 5 && El<Picker>(page, "pck_club").Items.Count == 5));
            Phone.Pick(El<Picker>(page, "pck_club"), 0);
            Assert.True(Phone.WaitFor(() => Shown(list).Count > 0));
            // "Tous les clubs": every club's sessions, as many as the unfiltered feed has.
            Assert.Equal(4, Shown(list).Select(p => p.filiales_id).Distinct().Count());

            var club = NiceTimetable(main);
            // The club page covers the search page, but both pages' pickers are still driven
            // directly.
            Phone.Tap(club.FindByName<Button>("btn_Filter"));
            // Each slot is applied on both the search page and the club page. Both lists must then
            // be non-empty and show only starts within that slot's range.
            foreach (var bucket in buckets)
            {
                Phone.Pick(slots, slots.Items.IndexOf(bucket.Key));
                Phone.Tap(El<Button>(page, "lbl_Recherche"));
                var clubSlots = club.FindByName<Picker>("pck_creneaux");
                Phone.Pick(clubSlots, clubSlots.Items.IndexOf(bucket.Key));
                Phone.Tap(club.FindByName<Button>("lbl_Recherche"));
                foreach (var shown in new[] { list, club.FindByName<ListView>("listViewRecherche") })
                {
                    Assert.True(Phone.WaitFor(() => Shown(shown).Count > 0 && Shown(shown).All(p => p.horaires_debut_DateTime.Hour >= bucket.Value.from && p.horaires_debut_DateTime.Hour <= bucket.Value.to)), bucket.Key);
                }
            }
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void Signed_in_the_favourite_header_makes_the_chosen_club_the_favourite_then_removes_it()
        {
            var main = Start.App(folder => Start.Config(folder, Member, Password));
            var page = Assert.IsType<plannings>(Open(main, "Plannings"));
            var clubs = El<Picker>(page, "pck_club");
            Assert.True(Phone.WaitFor(() => clubs.Items.Count == 5));
            // Picking a club asks whether to make it the favourite. The queued "Non" answers that
            // prompt so the header toggle is what sets it.
            Phone.QueueAnswer("Non");
            Phone.Pick(clubs, clubs.Items.IndexOf("BELBEVO Nice"));
            Assert.True(Phone.WaitFor(() => Shown(El<ListView>(page, "listViewRecherche")).Count > 0));
            var icon = El<Image>(page, "ImgFav");

            Phone.Tap(El<Label>(page, "lbl_Favorite"));
            Assert.True(Phone.WaitFor(() => ((FileImageSource)icon.Source).File == "fav_myclub.png"));
            // A second tap on the header clears the favourite, and the icon returns to the empty
            // state.
            Phone.Tap(El<Label>(page, "lbl_Favorite"));
            Assert.True(Phone.WaitFor(() => ((FileImageSource)icon.Source).File == "fav_clear.png"));
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void The_favourite_prompt_answered_yes_keeps_a_topic_saved_since_the_page_was_built()
        {
            var main = Start.App(folder => Start.Config(folder));
            var alerts = Open(main, "Alertes").FindByName<ListView>("LST_Alertes");
            Assert.True(Phone.WaitFor(() => ((ITemplatedItemsView<Cell>)alerts).TemplatedItems.Count == 4));
            // Row 2 of the alerts list subscribes club 12. Its id must be saved before the
            // planning page is built.
            Phone.TapRow(alerts, 2);
            Assert.True(Phone.WaitFor(() => SavedConfig()?.Notifications.Contains("12") == true));

            var clubs = El<Picker>(Assert.IsType<plannings>(Open(main, "Plannings")), "pck_club");
            Assert.True(Phone.WaitFor(() => clubs.Items.Count == 5));
            Phone.Pick(clubs, clubs.Items.IndexOf("BELBEVO Antibes"));
            Assert.True(Phone.WaitFor(() => Phone.PendingDialog?.Message == "voulez-vous mettre ce club en favori?"));
            // Answering yes makes Antibes (id 7) the favourite. The saved notifications must still
            // be exactly "general" and "12", so the prompt keeps the topic saved earlier.
            Phone.PendingDialog.Choose("Oui");

            Assert.True(Phone.WaitFor(() => SavedConfig()?.IdClubFav == "7"));
            Assert.Equal(new[] { "general", "12" }, SavedConfig().Notifications);
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void A_session_detail_opens_with_the_members_favourite_course_state()
        {
            var main = Start.App(folder => Start.Config(folder, Member, Password, idClubFav: "12"));
            var page = Open(main, "Plannings");
            var list = El<ListView>(page, "listViewRecherche");
            Assert.True(Phone.WaitFor(() => Shown(list).Count > 0 && MainPage.DataCours != null));
            var rows = Rows(list);
            // The member's favourite state reaches the detail page as a string: "true" for Yoga
            // and "false" for Body Pump.
            foreach (var (course, favourite) in new[] { ("Yoga", "true"), ("Body Pump", "false") })
            {
                Phone.Tap(rows.First(r => ((Planning2)r.BindingContext).cours.cours_translation.fr.cours_libelle == course).View.FindByName<Label>("lbl_cours"));
                Assert.True(Phone.WaitFor(() => Phone.TopPage is ClubcoursDetail));
                Assert.Equal(favourite, ((ClubcoursDetail)Phone.TopPage).coursFavorie);
                // Each detail is closed and the list page awaited before the next row is tapped,
                // so the rows read earlier stay attached.
                Phone.Tap(Phone.TopPage.FindByName<Image>("BT_Close"));
                Assert.True(Phone.WaitFor(() => Phone.TopPage == page));
            }
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void The_profile_photo_is_viewed_taken_and_deleted()
        {
            var main = Start.App(folder => Start.Config(folder, Member, Password));
            var page = Open(main, "Plannings");
            var button = El<Image>(page, "BTAppPhoto");
            // The photo that a pick in the library would have left.
            var photo = Path.Combine(Phone.AppFolder, "profil.png");
            // The photo file and the UrlPhoto property are set directly, so the "view" choice has
            // a picture to show.
            File.WriteAllBytes(photo, Phone.TakePicture());
            Phone.Invoke(() => Application.Current.Properties["UrlPhoto"] = photo);

            Phone.QueueAnswer("Consulter ma photo");
            Phone.Tap(button);
            Assert.True(Phone.WaitFor(() => Phone.TopPage is PhotoPage));
            Assert.Equal(photo, ((FileImageSource)Within(Phone.TopPage).OfType<Image>().Single().Source).File);
            Phone.Tap(Within(Phone.TopPage).OfType<Button>().Single());
            Assert.True(Phone.WaitFor(() => Phone.TopPage == page));

            Phone.QueueAnswer("Prendre une photo");
            Phone.Tap(button);
            Assert.True(Phone.WaitFor(() => Phone.TopPage is CameraPage1));
            // CameraPage1's controls are read through the phone's per-page control lookup. The
            // button with the shutter text must be unique.
            Phone.Tap(Phone.Invoke(() => Phone.ScreenControls[typeof(CameraPage1)](Phone.TopPage).Single(b => b.Text == "Prendre la photo")));
            Assert.True(Phone.WaitFor(() => Phone.TopPage is FullCameraPagePage));
            // Backing out of the full camera page must return straight to the planning page.
            Phone.Back();
            Assert.True(Phone.WaitFor(() => Phone.TopPage == page));

            Phone.QueueAnswer("Supprimer");
            Phone.Tap(button);
            Assert.True(Phone.WaitFor(() => Phone.Dialogs.Any(d => d.Message == "Supression réussie")));
            // Deleting empties UrlPhoto and resets the account image to the default profil.png.
            Assert.Equal("", Application.Current.Properties["UrlPhoto"]);
            Assert.Equal("profil.png", ((FileImageSource)El<Image>(page, "BTCpt").Source).File);
            Assert.Empty(Phone.Crashes);
        }
    }
}
