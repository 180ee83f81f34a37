/*
 * UI tests of the app shell, each on a freshly started app. They check the first-start config and
 * topic subscriptions, the side menu's entries and the pages they open, and the home page's
 * carousel and header buttons. They also cover the first-start notification question with its
 * count in config.xml, and the clubs reload on resume. Menu and page data come from the test
 * server and load asynchronously, so the checks wait with Phone.WaitFor.
 */
using System.IO;
using System.Linq;
using BelbeVo.Class;
using CarouselView.FormsPlugin.Abstractions;
using FFImageLoading.Forms;
using Platform;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xunit;

using static BelbeVo.Tests.Start;

namespace BelbeVo.Tests
{
    public class ShellTests
    {
        [Fact]
        public void First_start_shows_home_writes_the_default_config_and_subscribes_general()
        {
            // No prepare step, so no config.xml exists and the app must write its default one.
            var main = Start.App();

            Assert.IsType<accueil>(Shown(main));
            Assert.True(Phone.WaitFor(() => File.Exists(Path.Combine(Phone.AppFolder, "config.xml"))));
            var conf = SavedConfig();
            // The first start saves empty credentials and favourite club, and a question count of
            // zero.
            Assert.Equal(("", "", "", 0), (conf.Mail, conf.Pass, conf.IdClubFav, conf.nbNotif));
            Assert.Equal(new[] { "general" }, conf.Notifications);
            Assert.Contains("general", CrossFirebasePushNotification.Current.SubscribedTopics);
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void Start_subscribes_the_topics_saved_in_config()
        {
            Start.App(folder => Start.Config(folder, topics: "12"));

            Assert.True(Phone.WaitFor(() => CrossFirebasePushNotification.Current.SubscribedTopics.Contains("12")));
        }

        [Fact]
        public void Menu_lists_the_feed_in_order_and_opens_the_pages()
        {
            var main = Start.App(folder => Start.Config(folder));
            var menu = (MasterPage)main.Master;
            // The menu is filled from the feed asynchronously; waits until all twelve entries are
            // there.
            Assert.True(Phone.WaitFor(() => menu.masterPageItems.Count == 12));

            Assert.Equal(new[] { "Accueil", "Actualités", "Évènements", "Conseils", "Cours", "Nos clubs", "Plannings", "Réservation", "Alertes", "Tarifs", "Règlement intérieur (PDF)", "À propos" },
                         Phone.Invoke(() => menu.masterPageItems.Select(i => i.Title).ToArray()));
            Phone.Menu();
            Open(main, "Nos clubs");
            // Opening clubs again shows the same page instance, both here and after another page.
            Assert.Same(main.clubsPage, Shown(main));
            // Choosing an entry also closes the side menu.
            Assert.False(main.IsPresented);
            Open(main, "À propos");
            Assert.IsType<AProposPage>(Shown(main));
            Open(main, "Nos clubs");
            Assert.Same(main.clubsPage, Shown(main));
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void Ten_taps_on_the_menu_title_subscribe_the_dev_topic()
        {
            var main = Start.App(folder => Start.Config(folder));
            var title = ((MasterPage)main.Master).FindByName<Image>("titre");

            // Nine taps are not enough; only the tenth subscribes the dev topic and shows the
            // "Mode Dev" dialog.
            for (int i = 0; i < 9; i++) Phone.Tap(title);
            Assert.DoesNotContain("notifDebug", CrossFirebasePushNotification.Current.SubscribedTopics);
            Phone.Tap(title);

            Assert.Contains("notifDebug", CrossFirebasePushNotification.Current.SubscribedTopics);
            Assert.True(Phone.WaitFor(() => Phone.PendingDialog?.Title == "Mode Dev"));
        }

        [Fact]
        public void Web_entries_show_in_the_web_page_and_a_pdf_opens_outside_once()
        {
            var main = Start.App(folder => Start.Config(folder));

            Open(main, "Tarifs");
            var web = Assert.IsType<WebPage>(Shown(main));
            var view = web.FindByName<WebView>("WB");
            // The web entry's address is loaded with the layout=false query.
            Assert.Equal("https://www.belbevo.example/fr/tarifs/index.html?layout=false", Phone.Invoke(() => ((UrlWebViewSource)view.Source).Url));
            Open(main, "Règlement intérieur (PDF)");

            // The PDF entry opens its address outside the app exactly once.
            Assert.Equal(new[] { "https://www.belbevo.example/medias/reglement-interieur.pdf" }, Phone.OpenedUris.Select(u => u.OriginalString));
        }

        [Fact]
        public void Home_slides_open_their_page_or_web_page()
        {
            var main = Start.App(folder => Start.Config(folder));
            var home = (accueil)Shown(main);
            var carousel = home.FindByName<CarouselViewControl>("myCarousel");
            // The carousel gets three slides, each image requested at a width of 800.
            Assert.True(Phone.WaitFor(() => carousel.Children.Count == 3));
            var slides = Phone.Invoke(() => carousel.Children.Cast<CachedImage>().ToList());
            Assert.All(slides, s => Assert.Contains("&width=800&", ((UriImageSource)s.Source).Uri.OriginalString));

            // The third slide leaves home shown, the first opens the shared clubs page, and after
            // popping back the second opens a web page.
            Phone.Tap(slides[2]);
            Assert.Same(home, Shown(main));
            Phone.Tap(slides[0]);
            Assert.Same(main.clubsPage, Shown(main));
            Phone.Invoke(() => main.Detail.Navigation.PopAsync());
            Phone.Tap(slides[1]);
            var web = Assert.IsType<WebPage>(Shown(main));
            Assert.Equal("https://www.belbevo.example/fr/offres/index.html?layout=false", Phone.Invoke(() => ((UrlWebViewSource)web.FindByName<WebView>("WB").Source).Url));
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void Home_header_opens_the_menu_the_account_and_the_camera()
        {
            var main = Start.App(folder => Start.Config(folder));
            var home = (accueil)Shown(main);

            Phone.Tap(home.FindByName<Image>("BTMenu"));
            Assert.True(Phone.Invoke(() => main.IsPresented));
            Phone.Invoke(() => main.IsPresented = false);
            Phone.Tap(home.FindByName<Image>("BTCpt"));
            Assert.True(Phone.WaitFor(() => Shown(main) is compte));
            Phone.Tap(home.FindByName<Image>("BTAppPhoto"));
            Assert.True(Phone.WaitFor(() => Phone.TopPage is CameraPage1));
        }

        [Fact]
        public void The_first_start_question_opens_the_alerts_on_yes()
        {
            // A question count of zero makes the app ask about notifications; answering yes opens
            // alerts and saves a count of four.
            var main = Start.App(folder => Start.Config(folder, nbNotif: 0));
            Assert.True(Phone.WaitFor(() => Phone.PendingDialog?.Message == "voulez-vous configurer vos abonnements aux notifications?"));

            Phone.PendingDialog.Choose("Oui");

            Assert.True(Phone.WaitFor(() => Shown(main) is alertes));
            Assert.True(Phone.WaitFor(() => SavedConfig()?.nbNotif == 4));
        }

        [Fact]
        public void The_first_start_question_counts_each_no_and_stops_at_four()
        {
            // At a count of three one "Non" brings it to four, and a restart with that config asks
            // nothing within 1.5 seconds.
            Start.App(folder => Start.Config(folder, nbNotif: 3));
            Assert.True(Phone.WaitFor(() => Phone.PendingDialog != null));
            Phone.PendingDialog.Choose("Non");
            Assert.True(Phone.WaitFor(() => SavedConfig()?.nbNotif == 4));
            var saved = File.ReadAllText(Path.Combine(Phone.AppFolder, "config.xml"));

            Start.App(folder => File.WriteAllText(Path.Combine(folder, "config.xml"), saved));

            Assert.False(Phone.WaitFor(() => Phone.PendingDialog != null, 1500));
        }

        [Fact]
        public void Resume_downloads_the_clubs_again_when_they_never_arrived()
        {
            var main = Start.App(folder => Start.Config(folder));
            // Clearing the clubs stands for data that never arrived; resuming must fetch all four
            // again.
            Phone.Invoke(() => main.DataCentres = null);

            Phone.Invoke(() => Phone.Application.SendResume());

            Assert.True(Phone.WaitFor(() => main.DataCentres?.Count == 4));
        }
    }
}
