/*
 * Builds the single `MainPage` and keeps a typed reference to it. It registers push-notification
 * handlers that send an opened notification to that page. On start it subscribes to the
 * notification topics. On resume it forces a download when the page's `DataCentres` is still null.
 * `Sleep` is a small awaitable delay helper.
 */
using System;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVo
{
    public partial class App : Application
    {
        /// <summary>
        /// Typed reference to the same `MainPage` instance, read by the notification-opened
        /// handler.
        /// </summary>
        MainPage main;
        public App()
        {
            InitializeComponent();
            // Any exception during setup is swallowed, and handlers registered before the throw
            // stay attached.
            try
            {
                MainPage = new MainPage();
                if (MainPage != null)
                {
                    main = (MainPage)MainPage;

                }
               
                CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
                {
                };

                CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
                {
                };

                CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
                {
                    // Cleared first, so a notification with neither key leaves no earlier id
                    // behind.
                    main.idNotif = "";
                    // Each matching key stores its value, then calls `NotifOpen` with that key's
                    // name, in the order the data is enumerated. For example, with data {`id`: 12,
                    // `evenement`: 7}, `NotifOpen("id")` sees "12" and `NotifOpen("evenement")`
                    // then sees "7".
                    foreach (var data in p.Data)
                    {
                        if (data.Key == "id")
                        {
                            main.idNotif = data.Value.ToString();
                            main.NotifOpen("id");
                        }
                        if (data.Key == "evenement")
                        {
                            main.idNotif = data.Value.ToString();
                            main.NotifOpen("evenement");
                        }
                    }
                };
            }
            catch(Exception)
            {

            }
        }

        protected override async void OnStart()
        {
            try
            {
                // The topics the pages saved in config.xml are subscribed (DataHelper's default
                // list while there is no config.xml yet), before the shared "general" topic; a
                // throw in the first call skips the second.
                CrossFirebasePushNotification.Current.Subscribe((await DataHelper.GetConf())?.Notifications ?? DataHelper.GetNotifSubs());
                CrossFirebasePushNotification.Current.Subscribe("general");

                CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
                {
                };
            }
            catch(Exception)
            {

            }
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
            try
            {
               
                if (MainPage != null)
                {
                    MainPage mp = (MainPage)MainPage;
                    // A null `DataCentres` on resume triggers `ForceDownload`, while any exception
                    // here is swallowed.
                    if (mp.DataCentres == null)
                    {

                        mp.ForceDownload();
                    }
                }
            }
            catch (Exception)
            {

            }
            // Handle when your app resumes
        }

        /// <summary>
        /// Awaits `Task.Delay`, so a negative `ms` other than -1 throws
        /// `ArgumentOutOfRangeException`.
        /// </summary>
        public static async Task Sleep(int ms)
        {
            await Task.Delay(ms);
        }
    }
}
