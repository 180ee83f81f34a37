/*
 * Runs the app's main screen as a master-detail shell: a side menu (MasterPage) whose selections
 * swap the Detail area for a new NavigationPage wrapping one of the section pages built in the
 * constructor, each given a back-reference to this shell. Static helpers reach platform services
 * through DependencyService, for adding calendar appointments and obtaining the media service. At
 * startup the stored config.xml is read and, while its nbNotif counter is below 4, the user is
 * asked whether to set up notification subscriptions. NotifOpen routes an opened push notification
 * to the news or events page.
 */
using BelbeVo.Class;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using Plugin.FirebasePushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;

using BelbeVo;
using Xamarin.Forms.Maps;
using Xamarin.Forms.PlatformConfiguration;
using System.Net.Http;
using System.Xml.Serialization;
using Plugin.Permissions;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Plugin.Permissions.Abstractions;
using System.Globalization;
using FFImageLoading.Forms;
using Newtonsoft.Json;


namespace BelbeVo
{
    public partial class MainPage : MasterDetailPage
    {
        public List<Centre> DataCentres;
        /// <summary>
        /// Static, so the list is shared by every MainPage instance and reachable without one.
        /// </summary>
        public static List<Class.Cours> DataCours;
        /// <summary>
        /// Assigned later on the UI thread by MediaServiceinit, so it can still be null right after
        /// that call returns.
        /// </summary>
        public static IMedia mediaServiceinit;
        MasterPage masterPage;
        public AProposPage aproposPage;
        WebPage webpage;
        public accueil accueilPage;
        public clubs clubsPage;
        public cours coursPage;
        public evenements evenementsPage;
        public conseils conseilsPage;
        public reservation reservationPage;
        public actualite actualitePage;
        public plannings planningsPage;
        alertes alertesPage;
        public string idNotif = "";
        public MainPage()
        {
            InitializeComponent();

            try
            {
                // Sets the default culture for threads that have not set their own, so date and
                // number formatting and parsing follow fr-FR conventions, such as day-before-month
                // dates and a decimal comma.
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture =
                new System.Globalization.CultureInfo("fr-FR");

                masterPage = new MasterPage();
                masterPage.ListView.ItemSelected += ListView_ItemSelected;
                Master = masterPage;

                // Each section page gets MainPage = this so it can call back into the shell, for
                // example ShowMenu or ForceDownload; the home page is also the first Detail shown.
                accueilPage = new accueil { MainPage = this };
                Detail = new NavigationPage(accueilPage);
                // These instances are built once and reused by ListView_ItemSelected and
                // NotifOpen, so their state lasts across menu switches.
                actualitePage = new actualite { MainPage = this };
                webpage = new WebPage { MainPage = this };
                clubsPage = new clubs { MainPage = this };
                coursPage = new cours { MainPage = this };
                evenementsPage = new evenements { MainPage = this };
                conseilsPage = new conseils { MainPage = this };
                reservationPage = new reservation { MainPage = this };
                planningsPage = new plannings { MainPage = this };
                alertesPage = new alertes { MainPage = this };

                // AlertNotif is async void and not awaited, so the constructor returns and the
                // page shows before the config is read or any prompt appears.
                MediaServiceinit();
                AlertNotif();
            }
            catch (Exception)
            {

            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var item = e.SelectedItem as MasterPageItem;
                // Clearing the selection at the end of this handler raises ItemSelected again with
                // a null item, which this check ignores.
                if (item != null)
                {
                    
                        if (item.TargetType == typeof(accueil))
                        {
                            // The home, reservation and alert pages are rebuilt on every
                            // selection, so they start fresh; most other sections reuse the
                            // instances made in the constructor.
                            accueilPage = new accueil { MainPage = this };
                            Detail = new NavigationPage(accueilPage);
                        }

                        if (item.TargetType == typeof(WebPage))
                        {
                            // The shared web page is shown first and then pointed at the URL
                            // carried by the chosen menu item.
                            Detail = new NavigationPage(webpage);

                            webpage.SourceURL(item.URL);
                        }

                        if (item.TargetType == typeof(clubs))
                        {
                            Detail = new NavigationPage(clubsPage);
                        }

                        if (item.TargetType == typeof(cours))
                        {
                            Detail = new NavigationPage(coursPage);
                        }

                        if (item.TargetType == typeof(evenements))
                        {
                            Detail = new NavigationPage(evenementsPage);
                        }

                        if (item.TargetType == typeof(conseils))
                        {
                            Detail = new NavigationPage(conseilsPage);
                        }

                        if (item.TargetType == typeof(reservation))
                        {
                            reservationPage = new reservation { MainPage = this };
                            Detail = new NavigationPage(reservationPage);
                        }

                        if (item.TargetType == typeof(actualite))
                        {
                            Detail = new NavigationPage(actualitePage);
                        }
                        if (item.TargetType == typeof(plannings))
                        {
                            Detail = new NavigationPage(planningsPage);
                        }
                        if (item.TargetType == typeof(alertes))
                        {
                            alertesPage = new alertes { MainPage = this };
                            Detail = new NavigationPage(alertesPage);
                        }
                        if (item.TargetType == typeof(AProposPage))
                        {
                            // The about page is created on its first selection and the same
                            // instance is reused after that.
                            aproposPage = aproposPage ?? new AProposPage { MainPage = this };
                            Detail = new NavigationPage(aproposPage);
                        }

                        // Resetting the selection lets the same menu entry be picked again, since
                        // ItemSelected only fires when the selection changes.
                        masterPage.ListView.SelectedItem = null;
                        // Hides the side menu so the new detail page is visible.
                        IsPresented = false;
                }
            }
            catch (Exception)
            {

            }
        }

        public void ShowMenu()
        {
            try
            {
                IsPresented = true;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Downloads the clubs again; the clubs page fills DataCentres.
        /// </summary>
        public void ForceDownload()
        {
            clubsPage.DownloadData(true);
        }

        public static void AddCalendar(DateTime startTime, DateTime endTime, string subject, string location, string details, bool isAllDay, AppointmentReminder reminder, AppointmentStatus status)
        {
            try
            {
                // The connector is resolved and called on the UI thread via
                // BeginInvokeOnMainThread, so AddCalendar returns before the appointment is
                // actually added.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var calendcon = DependencyService.Get<ICalendarConnector>();
                    calendcon.AddAppointment(startTime, endTime, subject, location, details, isAllDay, reminder, status);
                });
            }
            catch (Exception)
            {
            }
        }

        public static void MediaServiceinit()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    mediaServiceinit = DependencyService.Get<IMedia>();
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// nbNotif counts how often the prompt was declined; answering Oui sets it straight to 4.
        /// Starting at 0, four Non answers on four runs give 1, 2, 3, 4, and from then on no prompt
        /// is shown.
        /// </summary>
        private async void AlertNotif()
        {
            // Storage for config.xml comes from the platform implementation registered with
            // DependencyService.
            var saveAndLoad = DependencyService.Get<ISaveAndLoad>();
            string configRead = "";
            try
            {
                try
                {
                    // A null result becomes an empty string, so the IsNullOrEmpty check below
                    // skips the prompt when no file exists.
                    configRead = await saveAndLoad.LoadTextAsync("config.xml") ?? "";
                }
                catch
                {
                    // The first read only matters if it throws; then the method waits 15 seconds
                    // before the read below.
                    await App.Sleep(15000);
                }
                // The file is read here in every case, and this result is the one used.
                configRead = await saveAndLoad.LoadTextAsync("config.xml") ?? "";
                if (!string.IsNullOrEmpty(configRead))
                {
                    Config config = DataHelper.DeserializeToConfig(configRead);
                    if (config != null)
                    {
                        // Prompts only while fewer than 4 refusals are recorded.
                        if (config.nbNotif < 4)
                        { 
                            bool answer = await DisplayAlert("Question?", "voulez-vous configurer vos abonnements aux notifications?", "Oui", "Non");
                            if (answer)
                            {
                                config.nbNotif = 4;
                                string configString = DataHelper.SerializeConfig(config);
                                // The config is written back before navigating, so the next run
                                // sees nbNotif = 4 and does not ask again.
                                await saveAndLoad.SaveTextAsync("config.xml", configString);

                                // Builds a fresh alert page rather than reusing the alertesPage
                                // field.
                                var alertes = new alertes { MainPage = this };
                                Detail = new NavigationPage(alertes);
                            }
                            else
                            {
                                // One more refusal is counted and saved, bringing the config one
                                // step closer to the limit of 4.
                                config.nbNotif = config.nbNotif + 1;
                                string configString = DataHelper.SerializeConfig(config);
                                await saveAndLoad.SaveTextAsync("config.xml", configString);
                            }                           
                        }
                        config = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // If anything in the first attempt throws, the method waits 10 seconds and repeats
                // the same read, check and prompt once.
                await App.Sleep(10000);
                configRead = await saveAndLoad.LoadTextAsync("config.xml") ?? "";
                if (!string.IsNullOrEmpty(configRead))
                {
                    Config config = DataHelper.DeserializeToConfig(configRead);
                    if (config != null)
                    {
                        if (config.nbNotif < 4)
                        {
                            bool answer = await DisplayAlert("Question?", "voulez-vous configurer vos abonnements aux notifications?", "Oui", "Non");
                            if (answer)
                            {
                                config.nbNotif = 4;
                                string configString = DataHelper.SerializeConfig(config);
                                await saveAndLoad.SaveTextAsync("config.xml", configString);

                                var alertes = new alertes { MainPage = this };
                                Detail = new NavigationPage(alertes);
                            }
                            else
                            {
                                config.nbNotif = config.nbNotif + 1;
                                string configString = DataHelper.SerializeConfig(config);
                                await saveAndLoad.SaveTextAsync("config.xml", configString);
                            }
                        }
                        config = null;
                    }
                }
            }
        }

        public void NotifOpen(string typeNotif)
        {
            try
            {
                // "id" opens the news page and "evenement" opens the events page; any other value
                // leaves the current page unchanged.
                if(typeNotif == "id")
                {
                    // Detail is replaced before NotifActu is called, so the page is already on
                    // screen when it reacts to the notification.
                    Detail = new NavigationPage(actualitePage);
                    actualitePage.NotifActu();
                }
                else if (typeNotif == "evenement")
                {
                    Detail = new NavigationPage(evenementsPage);
                    evenementsPage.NotifActu();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// An alert on one session: the session put in the device calendar with its alert
        /// (a reminder 15 minutes before).
        /// </summary>
        public void AddAlerteHoraire(Planning2 horaire)
        {
            // Start and end come from DateTime.Parse on the stored strings. The title is the
            // French course label, the location is the branch name and the details are the teacher
            // field. The entry is not all-day and is marked busy.
            AddCalendar(DateTime.Parse(horaire.horaires_debut), DateTime.Parse(horaire.horaires_fin), horaire.cours.cours_translation.fr.cours_libelle,
                horaire.filiales_name, horaire.horaires_prof, false, AppointmentReminder.fifteen, AppointmentStatus.busy);
        }
    }
}
