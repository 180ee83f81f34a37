using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelbeVo.Class;
using Platform;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xunit;

using static BelbeVo.Tests.Start;

namespace BelbeVo.Tests
{
    public class ClubsTests
    {
        /// <summary>
        /// Sorted by name. It is compared with the list rows, the map labels after OrderBy, the
        /// picker after its "Aucun favori" entry, and the alert switches.
        /// </summary>
        static readonly string[] Names = { "BELBEVO Antibes", "BELBEVO Cannes", "BELBEVO Nice", "BELBEVO Sophia" };

        /// <summary>The rows of a list once it holds count rows, as the screen shows them.</summary>
        static List<Cell> Rows(ListView list, int count)
        {
            // TemplatedItems counts the cells the ListView has built; the cast gives access to
            // them.
            Assert.True(Phone.WaitFor(() => ((ITemplatedItemsView<Cell>)list).TemplatedItems.Count == count, 30000));
            return Phone.Invoke(() => ((ITemplatedItemsView<Cell>)list).TemplatedItems.ToList());
        }

        static string[] Topics => CrossFirebasePushNotification.Current.SubscribedTopics;

        [Fact]
        public void Clubs_list_is_sorted_by_name_and_a_row_opens_that_club()
        {
            var main = Start.App(folder => Start.Config(folder));
            var page = Assert.IsType<clubs>(Open(main, "Nos clubs"));

            var rows = Rows(page.FindByName<ListView>("listView"), 4).Cast<ViewCell>().ToList();
            // Each row's BindingContext is the Centre it shows.
            Assert.Equal(Names, rows.Select(r => ((Centre)r.BindingContext).filiales_nom));

            // The call button dials on iOS only; the stand-in phone is an Android one.
            Phone.Tap(((Grid)rows[2].View).Children[0]);
            Assert.Empty(Phone.OpenedUris);

            // The second child of the row's Grid opens the club page for that row's Centre.
            Phone.Tap(((Grid)rows[2].View).Children[1]);
            Assert.True(Phone.WaitFor(() => Phone.TopPage is club));
            Assert.Equal("12", ((club)Phone.TopPage).CentreSelect.filiales_id);
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void Map_tab_shows_one_pin_per_club_and_a_second_tap_does_not_stack_a_map()
        {
            var main = Start.App(folder => Start.Config(folder));
            var page = Assert.IsType<clubs>(Open(main, "Nos clubs"));
            Rows(page.FindByName<ListView>("listView"), 4);

            var mapButton = page.FindByName<Image>("BT_Map");
            Phone.Tap(mapButton);
            // The second tap checks that the map is not added twice; GRD_Map must still hold a
            // single child.
            Phone.Tap(mapButton);

            var map = Assert.IsType<Xamarin.Forms.Maps.Map>(Assert.Single(page.FindByName<Grid>("GRD_Map").Children));
            // The pins' order is not relied on, so the labels are sorted first.
            Assert.Equal(Names, map.Pins.Select(p => p.Label).OrderBy(l => l));
            var nice = map.Pins.Single(p => p.Label == "BELBEVO Nice");
            Assert.Equal((43.7009, 7.2683), (nice.Position.Latitude, nice.Position.Longitude));
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void Favori_preselects_the_saved_club_saves_the_choice_and_closes()
        {
            // The favourite club is id "7", which shows as Antibes on the plannings page.
            var main = Start.App(folder => Start.Config(folder, idClubFav: "7"));
            var plannings = Open(main, "Plannings");
            // The club label is found as the Label whose parent Grid also holds the
            // DetailPlanningRouge.jpg image.
            Label club() => Phone.Invoke(() => Within(plannings).OfType<Label>().Single(l => l.Parent is Grid g && g.Children.OfType<Image>().Any(i => (i.Source as FileImageSource)?.File == "DetailPlanningRouge.jpg")));
            Assert.True(Phone.WaitFor(() => club()?.Text == "Antibes"));
            Phone.Tap(club());
            Assert.True(Phone.WaitFor(() => Phone.TopPage is Favori));
            var favori = (Favori)Phone.TopPage;
            var picker = favori.FindByName<Picker>("MyFavorite");

            Assert.True(Phone.WaitFor(() => picker.SelectedItem != null));
            Assert.Equal(new[] { "Aucun favori" }.Concat(Names), Phone.Invoke(() => picker.Items.ToList()));
            Assert.Equal("7", ((Centre)picker.SelectedItem).filiales_id);

            // With "Aucun favori" at index 0, index 3 is BELBEVO Nice, so the saved IdClubFav
            // becomes "12".
            Phone.Pick(picker, 3);
            Assert.True(Phone.WaitFor(() => SavedConfig()?.IdClubFav == "12"));

            Phone.Tap(favori.FindByName<Image>("BT_Close"));
            // Back on plannings, the label follows the new choice.
            Assert.True(Phone.WaitFor(() => Phone.TopPage == plannings && club()?.Text == "Nice"));
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void A_club_switch_subscribes_then_unsubscribes_its_topic_and_saves_it()
        {
            var main = Start.App(folder => Start.Config(folder));
            var list = Open(main, "Alertes").FindByName<ListView>("LST_Alertes");
            var rows = Rows(list, 4).Cast<SwitchCell>().ToList();
            Assert.Equal(Names, rows.Select(r => r.Text));
            Assert.All(rows, r => Assert.False(r.On));

            // Row 2 is Nice, so the topic is "12".
            Phone.TapRow(list, 2);
            Assert.True(Phone.WaitFor(() => Topics.Contains("12") && SavedConfig()?.Notifications.Contains("12") == true));

            Phone.TapRow(list, 2);
            // Turned off again, "12" is dropped and only "general" stays in the saved
            // notifications.
            Assert.True(Phone.WaitFor(() => !Topics.Contains("12") && SavedConfig()?.Notifications.SequenceEqual(new[] { "general" }) == true));
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void Alertes_shown_with_a_saved_club_switch_it_on_without_saving_or_subscribing_again()
        {
            var main = Start.App(folder => Start.Config(folder, topics: new[] { "12" }));
            // The config's write time is taken before Alertes opens, so any save made by showing
            // the page would change it.
            var saved = File.GetLastWriteTimeUtc(Path.Combine(Phone.AppFolder, "config.xml"));

            var rows = Rows(Open(main, "Alertes").FindByName<ListView>("LST_Alertes"), 4).Cast<SwitchCell>().ToList();
            Assert.Equal(new[] { false, false, true, false }, rows.Select(r => r.On));
            // WaitIdle lets any pending work finish before the file time is compared.
            Phone.WaitIdle();

            Assert.Equal(saved, File.GetLastWriteTimeUtc(Path.Combine(Phone.AppFolder, "config.xml")));
            Assert.Empty(Phone.Crashes);
        }
    }
}
