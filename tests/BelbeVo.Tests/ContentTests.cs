using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FFImageLoading.Forms;
using Platform;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace BelbeVo.Tests
{
    /// <summary>News, events, tips and courses: the picture-card lists and their detail pages.</summary>
    public class ContentTests
    {
        /// <summary>
        /// Expected both as the alert a page sends through MessagingCenter and as the phone's
        /// pending dialog.
        /// </summary>
        const string Offline = "Vous devez être connecté à internet pour télécharger les données, veuillez vérifier la connexion et redémarrer l'application";

        /// <summary>Opens the side menu and taps its row named title; the page then shown.</summary>
        static T Open<T>(MainPage main, string title) where T : Page
        {
            // Start.Open is named in full because this Open hides it; the wait is on the type of
            // the page that ends up on top.
            Start.Open(main, title);
            Assert.True(Phone.WaitFor(() => Phone.TopPage is T));
            return (T)Phone.TopPage;
        }

        /// <summary>The titles of the cards of a list, once it holds count views that are all cards.</summary>
        static string[] Cards(StackLayout list, int count)
        {
            // While a list loads it can hold views that are not Grids (a CachedImage is added to
            // the list itself), so this waits for the exact count of cards; on a timeout the
            // message lists the type name of each child.
            Assert.True(Phone.WaitFor(() => list.Children.Count == count && list.Children.All(c => c is Grid)),
                "cards: " + Phone.Invoke(() => string.Join(", ", list.Children.Select(c => c.GetType().Name))));
            // Single throws if a card holds no Label or more than one.
            return Phone.Invoke(() => list.Children.Select(c => ((Grid)c).Children.OfType<Label>().Single().Text).ToArray());
        }

        /// <summary>
        /// Single throws when no card, or more than one card, has this title.
        /// </summary>
        static Grid Card(StackLayout list, string title) =>
            Phone.Invoke(() => list.Children.OfType<Grid>().Single(g => g.Children.OfType<Label>().Single().Text == title));

        /// <summary>Taps a card; the detail page opened over the list.</summary>
        static T OpenCard<T>(StackLayout list, string title) where T : Page
        {
            Phone.Tap(Card(list, title));
            Assert.True(Phone.WaitFor(() => Phone.TopPage is T));
            return (T)Phone.TopPage;
        }

        /// <summary>
        /// The cast throws unless the detail page's web view shows an HTML source.
        /// </summary>
        static string Html(Page detail) => Phone.Invoke(() => ((HtmlWebViewSource)detail.FindByName<WebView>("wbw_description").Source).Html);

        static void Close(Page detail, Page list)
        {
            Phone.Tap(detail.FindByName<Image>("BT_Close"));
            Assert.True(Phone.WaitFor(() => Phone.TopPage == list));
        }

        /// <summary>
        /// Each time the list starts loading the picture of a next card, whether the page still
        /// shows its card spinner (and, for the tips, keeps its tabs disabled).
        /// </summary>
        static List<bool> BusyWhileLoading(Page page, StackLayout list)
        {
            var busy = new List<bool>();
            var spinner = page.FindByName<ActivityIndicator>("busyImg");
            // Pages without tips tabs give null from FindByName; those are dropped, so All over
            // the empty list is true.
            var tabs = new[] { "BT_Nut", "BT_Ent", "BT_Bien" }.Select(page.FindByName<Xamarin.Forms.View>).Where(t => t != null).ToList();
            Phone.Invoke(() => list.ChildAdded += (s, e) =>
            {
                // The first card's picture is not counted because the list holds only one child
                // then, so a list of count cards records count - 1 entries, as the callers expect.
                if (e.Element is CachedImage && list.Children.Count > 1)
                    busy.Add(spinner.IsVisible && spinner.IsRunning && tabs.All(t => !t.IsEnabled));
            });
            return busy;
        }

        /// <summary>
        /// A tab that the page lacks counts as released.
        /// </summary>
        static bool Released(Page page) => Phone.Invoke(() => !page.FindByName<ActivityIndicator>("busyImg").IsVisible
            && new[] { "BT_Nut", "BT_Ent", "BT_Bien" }.Select(page.FindByName<Xamarin.Forms.View>).All(t => t == null || t.IsEnabled));

        [Fact]
        public void News_list_shows_the_current_items_as_picture_cards_and_a_card_opens_its_detail()
        {
            var main = Start.App(folder => Start.Config(folder));
            var page = Open<actualite>(main, "Actualités");
            var list = page.FindByName<StackLayout>("slt_List");

            // The expired item is left out; the item without a photo still gets a title card.
            Assert.Equal(new[] { "Nouveau planning des cours", "Le club de Cannes rénové", "L'application fait peau neuve", "Horaires d'été" }, Cards(list, 4));
            var card = Card(list, "Le club de Cannes rénové");
            Assert.Single(Phone.Invoke(() => card.Children.OfType<CachedImage>().ToList()));
            // The picture column is the screen width less 20.
            Assert.Equal(Phone.ScreenWidth - 20, Phone.Invoke(() => card.ColumnDefinitions[0].Width.Value));
            Assert.Empty(Phone.Invoke(() => Card(list, "Horaires d'été").Children.OfType<CachedImage>().ToList()));
            // Checked without waiting, right after Cards has seen every card.
            Assert.True(Released(page));

            var detail = OpenCard<actualiteDetail>(list, "Le club de Cannes rénové");
            Assert.Equal("Le club de Cannes rénové", detail.FindByName<Label>("lbl_cours_libelle").Text);
            // The detail keeps the HTML entities of the feed, so the text is matched with its
            // entities.
            Assert.Contains("plateau cardio enti&egrave;rement r&eacute;nov&eacute;", Html(detail));
            Close(detail, page);
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void Events_list_shows_the_current_events_as_cards_and_a_card_opens_its_detail()
        {
            var main = Start.App(folder => Start.Config(folder));
            var page = Open<evenements>(main, "Évènements");
            var list = page.FindByName<StackLayout>("slt_List");

            Assert.Equal(new[] { "Portes ouvertes à Nice", "Course solidaire d'Antibes", "Zumba party" }, Cards(list, 3));
            Assert.True(Released(page));

            var detail = OpenCard<evenementDetail>(list, "Course solidaire d'Antibes");
            Assert.Equal("Course solidaire d'Antibes", detail.FindByName<Label>("lbl_cours_libelle").Text);
            Assert.Contains("5 km au profit d&rsquo;une association", Html(detail));
            Close(detail, page);
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void Card_spinners_stay_until_the_last_card_of_events_and_courses()
        {
            var main = Start.App(folder => Start.Config(folder));
            // Both pages are taken straight from main, without the menu, and reloaded through
            // DownloadData(true).
            foreach (var (page, count, reload) in new (ContentPage, int, Action)[] {
                (main.evenementsPage, 3, () => main.evenementsPage.DownloadData(true)), (main.coursPage, 4, () => main.coursPage.DownloadData(true)) })
            {
                var list = page.FindByName<StackLayout>("slt_List");
                // The first load must finish before the recorder is attached, so only the reload's
                // pictures are recorded.
                Cards(list, count);
                var busy = BusyWhileLoading(page, list);
                Phone.Invoke(reload);
                // The 3 events give 2 entries and the 4 courses give 3.
                Assert.True(Phone.WaitFor(() => busy.Count == count - 1));
                Cards(list, count);
                Assert.All(busy, Assert.True);
                Assert.True(Phone.WaitFor(() => Released(page)));
            }
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void A_notification_opens_the_news_item_or_the_event_it_names()
        {
            var main = Start.App(folder => Start.Config(folder));
            var events = main.evenementsPage.FindByName<StackLayout>("slt_List");
            // Both lists are loaded first so that each notification can find its item.
            Cards(main.actualitePage.FindByName<StackLayout>("slt_List"), 4);
            Cards(events, 3);

            // An "id" key names a news item; here 102 is "L'application fait peau neuve".
            Phone.Invoke(() => CrossFirebasePushNotification.Current.OpenNotification(new Dictionary<string, object> { { "id", "102" } }));
            Assert.True(Phone.WaitFor(() => Phone.TopPage is actualiteDetail));
            Assert.Equal("L'application fait peau neuve", Phone.TopPage.FindByName<Label>("lbl_cours_libelle").Text);
            // The notification id is cleared once the item is opened.
            Assert.Equal("", main.idNotif);
            Close(Phone.TopPage, main.actualitePage);

            // An "evenement" key names an event by its site path.
            Phone.Invoke(() => CrossFirebasePushNotification.Current.OpenNotification(new Dictionary<string, object> { { "evenement", "/fr/evenements/zumba-party/" } }));
            Assert.True(Phone.WaitFor(() => Phone.TopPage is evenementDetail));
            Assert.Equal("Zumba party", Phone.TopPage.FindByName<Label>("lbl_cours_libelle").Text);
            Close(Phone.TopPage, main.evenementsPage);
            // The events list still holds its 3 cards after the detail page closes.
            Cards(events, 3);
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void Unreachable_news_and_events_feeds_show_the_page_s_alert_once_the_page_shows()
        {
            var alerts = new List<string>();
            var subscriber = new object();
            // Every page alert is recorded as "page type: message"; the subscription is removed in
            // finally so later tests record nothing.
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) => alerts.Add(page.GetType().Name + ": " + args.Message));
            try
            {
                Start.Unreachable(() =>
                {
                    var main = Start.App(folder => Start.Config(folder));
                    // Started from notifications: each page shows the alert of its download at start.
                    foreach (var (key, page) in new[] { ("id", "actualite"), ("evenement", "evenements") })
                    {
                        // The value "x" names no item; the test only needs the notification to
                        // bring the matching page to the top.
                        Phone.Invoke(() => CrossFirebasePushNotification.Current.OpenNotification(new Dictionary<string, object> { { key, "x" } }));
                        Assert.True(Phone.WaitFor(() => Phone.TopPage.GetType().Name == page && alerts.Contains(page + ": " + Offline)));
                        // Single: the page showed its download alert exactly once.
                        Assert.Single(alerts, page + ": " + Offline);
                        // A null text counts as "", so the page must not show its empty-feed
                        // message.
                        Assert.Equal("", Phone.TopPage.FindByName<Label>("lbl_no_event").Text ?? "");
                        Assert.Empty(Phone.Invoke(() => Phone.TopPage.FindByName<StackLayout>("slt_List").Children.ToList()));
                    }
                });
            }
            finally
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
            }
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void A_tips_tab_whose_download_fails_shows_the_alert_and_gives_the_tabs_back()
        {
            var main = Start.App(folder => Start.Config(folder));
            var page = Open<conseils>(main, "Conseils");
            // The nutrition tab has loaded its 2 cards before the training tab is tried inside
            // Start.Unreachable.
            Cards(page.FindByName<StackLayout>("slt_List1"), 2);
            Start.Unreachable(() =>
            {
                Phone.Tap(page.FindByName<Image>("BT_Ent"));
                Assert.True(Phone.WaitFor(() => Phone.PendingDialog?.Message == Offline));
                // While the alert waits, the spinner or the disabled tabs remain, and the tabs
                // come back only once the alert is dismissed.
                Assert.False(Released(page));
                Phone.PendingDialog.Choose("J'ai compris");
                Assert.True(Phone.WaitFor(() => Released(page)));
            });
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void Empty_feeds_show_each_page_s_message_give_the_tips_tabs_back_and_stop_the_courses_spinner()
        {
            Start.Server();
            // The original files are kept so that the finally block can write them back.
            var files = new[] { "actualites.json", "evenements.json", "conseils.json", "cours.json" }.ToDictionary(f => f, f => File.ReadAllText(Server.Site.DataPath(f)));
            try
            {
                // cours.json is a JSON array and the other feeds are JSON objects, matching what
                // the server reads from each (AsArray for the courses, AsObject in Published), so
                // each is emptied in its own form.
                foreach (var file in files.Keys) File.WriteAllText(Server.Site.DataPath(file), file == "cours.json" ? "[]" : "{}");
                var main = Start.App(folder => Start.Config(folder));

                Assert.True(Phone.WaitFor(() => main.actualitePage.FindByName<Label>("lbl_no_event").Text == "Aucune actualité."));
                Assert.True(Phone.WaitFor(() => main.evenementsPage.FindByName<Label>("lbl_no_event").Text == "Aucun évènement."));
                Assert.True(Phone.WaitFor(() => main.conseilsPage.FindByName<Label>("lbl_no_conseil").Text == "Aucun conseil."));
                Assert.True(Phone.WaitFor(() => Released(main.conseilsPage)));
                // The courses page has no empty message to check; only its spinner must stop.
                Assert.True(Phone.WaitFor(() => Released(main.coursPage)));
            }
            finally
            {
                foreach (var file in files) File.WriteAllText(Server.Site.DataPath(file.Key), file.Value);
            }
        }

        [Fact]
        public void Tips_tabs_show_their_own_category_and_a_tip_opens_its_detail()
        {
            var main = Start.App(folder => Start.Config(folder));
            var page = Open<conseils>(main, "Conseils");
            // One list per tab: nutrition, training, well-being.
            var lists = new[] { "slt_List1", "slt_List2", "slt_List3" }.Select(page.FindByName<StackLayout>).ToArray();

            Assert.Equal(new[] { "Bien s'hydrater", "Le petit-déjeuner du sportif" }, Cards(lists[0], 2));
            // BT_Bien fills the third list, and only that list stays visible.
            Phone.Tap(page.FindByName<Image>("BT_Bien"));
            Assert.Equal(new[] { "Bien dormir", "Respirer pour se détendre" }, Cards(lists[2], 2));
            Assert.Equal(new[] { false, false, true }, Phone.Invoke(() => lists.Select(l => l.IsVisible).ToArray()));
            Assert.True(Phone.WaitFor(() => Released(page)));

            var detail = OpenCard<conseilDetail>(lists[2], "Bien dormir");
            Assert.Equal("Bien dormir", detail.FindByName<Label>("lbl_conseil_libelle").Text);
            Assert.Contains("visez sept &agrave; huit heures", Html(detail));
            Close(detail, page);
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void Switching_tips_tabs_back_and_forth_keeps_each_category_in_its_own_list()
        {
            var main = Start.App(folder => Start.Config(folder));
            var page = Open<conseils>(main, "Conseils");
            var lists = new[] { "slt_List1", "slt_List2", "slt_List3" }.Select(page.FindByName<StackLayout>).ToArray();
            var nutrition = new[] { "Bien s'hydrater", "Le petit-déjeuner du sportif" };
            var training = new[] { "L'échauffement", "Progresser en musculation", "Les étirements" };
            Assert.Equal(nutrition, Cards(lists[0], 2));
            // Recorders go on all three lists after nutrition's first load, so the first load is
            // not counted.
            var busy = lists.Select(l => BusyWhileLoading(page, l)).ToArray();

            // Training from the feed, then nutrition and training again from memory.
            foreach (var (tab, list, titles) in new[] { ("BT_Ent", 1, training), ("BT_Nut", 0, nutrition), ("BT_Ent", 1, training) })
            {
                Phone.Tap(page.FindByName<Image>(tab));
                Assert.True(Phone.WaitFor(() => Released(page)));
                Assert.Equal(titles, Cards(lists[list], titles.Length));
            }
            Assert.Equal(nutrition, Cards(lists[0], 2));
            // The well-being tab is never opened, so its list stays empty.
            Assert.Empty(Phone.Invoke(() => lists[2].Children.ToList()));
            // Each tab showing rebuilds its cards: training from the feed (3 cards, 2 entries),
            // nutrition from memory (2 cards, 1 entry), training from memory again (2 entries), 1
            // + 2 + 2 in all, each true.
            Assert.Equal(Enumerable.Repeat(true, 1 + 2 + 2), busy[0].Concat(busy[1]));
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void Courses_list_shows_the_active_courses_and_a_course_opens_its_detail()
        {
            var main = Start.App(folder => Start.Config(folder));
            var page = Open<cours>(main, "Cours");
            var list = page.FindByName<StackLayout>("slt_List");

            // Only the 4 active courses show as cards, while DataCours holds all 5 from coursall,
            // ids 31 to 35.
            Assert.Equal(new[] { "Body Pump", "Yoga", "Cycling", "Pilates" }, Cards(list, 4));
            Assert.True(Phone.WaitFor(() => MainPage.DataCours?.Count == 5));
            Assert.Equal(new[] { "31", "32", "33", "34", "35" }, MainPage.DataCours.Select(c => c.cours_id));
            // The courses page's LstCoursAll is the same list object as MainPage.DataCours.
            Assert.Same(MainPage.DataCours, cours.LstCoursAll);

            var detail = OpenCard<coursDetail>(list, "Yoga");
            Assert.Equal("Yoga", detail.FindByName<Label>("lbl_cours_libelle").Text);
            Assert.Contains("L&rsquo;objectif&nbsp;: gagner en souplesse", Html(detail));
            var picture = detail.FindByName<StackLayout>("slt_img");
            // The detail's picture is a single Grid whose first child is the CachedImage.
            Assert.True(Phone.WaitFor(() => picture.Children.Count == 1 && picture.Children[0] is Grid g && g.Children[0] is CachedImage));
            Assert.False(Phone.Invoke(() => detail.FindByName<ActivityIndicator>("busyImg").IsVisible));
            Close(detail, page);
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void A_course_picture_that_fails_leaves_a_title_card_and_a_detail_without_spinner()
        {
            Start.Server();
            var file = Server.Site.DataPath("medias/cours-yoga.png");
            // Without the file, the server's picture service answers NotFound for the Yoga
            // picture; the file is moved back in finally.
            File.Move(file, file + ".hidden");
            try
            {
                var main = Start.App(folder => Start.Config(folder));
                var page = Open<cours>(main, "Cours");
                var list = page.FindByName<StackLayout>("slt_List");

                Assert.Equal(new[] { "Body Pump", "Yoga", "Cycling", "Pilates" }, Cards(list, 4));
                // The Yoga card is left with its title and no picture.
                Assert.Empty(Phone.Invoke(() => Card(list, "Yoga").Children.OfType<CachedImage>().ToList()));
                Assert.True(Phone.WaitFor(() => Released(page)));

                var detail = OpenCard<coursDetail>(list, "Yoga");
                // The detail's spinner must still go away when its picture fails.
                Assert.True(Phone.WaitFor(() => !detail.FindByName<ActivityIndicator>("busyImg").IsVisible));
                Close(detail, page);
            }
            finally
            {
                File.Move(file + ".hidden", file);
            }
            Assert.Empty(Phone.Crashes);
        }
    }
}
