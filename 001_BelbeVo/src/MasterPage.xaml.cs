/*
 * Builds the side menu of the app from a downloaded JSON feed, ensures a config file exists, asks
 * for device permissions and registers for push notifications. The constructor starts
 * DownloadData, ConfigFile and PermissionsCheck without awaiting them, so their awaited steps can
 * interleave. DownloadData fills masterPageItems on the main thread and rebinds the list view.
 * Cell_OnAppearing reads rowIndex, which DownloadData resets, to stripe the rows in alternating
 * colours. A hidden tap handler subscribes the device to an extra notification topic once ten taps
 * have been counted.
 */
using BelbeVo.Class;
using BelbeVo.Helpers;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : ContentPage
    {
        /// <summary>
        /// Menu entries after sorting by their order field; assigned only once a download parses.
        /// </summary>
        public List<MenuItems> MenuI;
        /// <summary>
        /// Backing list for the menu view; it is a plain List, so changes show only after
        /// ItemsSource is reassigned.
        /// </summary>
        public List<MasterPageItem> masterPageItems;

        /// <summary>
        /// Exposes the XAML list view so the host page can react to item selection.
        /// </summary>
        public ListView ListView { get { return listView; } }
        /// <summary>
        /// Set only when a default config is created; otherwise it stays null after loading.
        /// </summary>
        public Config conf;
        /// <summary>
        /// Running counter used to alternate row colours; reset to 1 before each rebind.
        /// </summary>
        private int rowIndex;
        /// <summary>
        /// Counts taps on the hidden developer area for the life of the page; it is never reset.
        /// </summary>
        private int countTapped;

        public MasterPage()
        {
            InitializeComponent();
            try
            {


                masterPageItems = new List<MasterPageItem>();

                // Binding the empty list first lets the page render before the download finishes.
                listView.ItemsSource = masterPageItems;

                // These async void calls return at their first await, so the order here fixes only
                // which one starts first.
                DownloadData();
                ConfigFile();
                PermissionsCheck();
                CrossFirebasePushNotification.Current.RegisterForPushNotifications();
            }
            catch (Exception ex)
            { }


        }
        /// <summary>
        /// Checks run in sequence, and a denial throws to the local catch, so later permissions are
        /// not requested. For example, refusing the camera skips the storage and calendar checks.
        /// </summary>
        public async void PermissionsCheck()
        {
            try
            {


                if (!(await ToolsHelper.CheckPermissions(Plugin.Permissions.Abstractions.Permission.Camera))) throw new Exception();
                if (!(await ToolsHelper.CheckPermissions(Plugin.Permissions.Abstractions.Permission.Storage))) throw new Exception();
                if (!(await ToolsHelper.CheckPermissions(Plugin.Permissions.Abstractions.Permission.Calendar))) throw new Exception();

            }
            catch (Exception ex)
            {

            }
        }
        public async void ConfigFile()
        {
            try
            {


                // The platform-specific file service is resolved through DependencyService.
                ISaveAndLoad saveAndLoad = DependencyService.Get<ISaveAndLoad>();
                int step = 0;
                //Create Default Config
                try
                {

                    // A thrown load is taken to mean the file is absent, and step switches to
                    // writing a default.
                    await saveAndLoad.LoadTextAsync("config.xml");
                }
                catch
                {
                    step = 1;
                }

                if (step == 1)
                {
                    // The default config has empty credentials, no favourite club, zero
                    // notifications and the single topic "general", which is also subscribed at
                    // once.
                    conf = new Config();
                    conf.Mail = "";
                    conf.Pass = "";
                    conf.IdClubFav = "";
                    conf.nbNotif = 0;
                    conf.Notifications = new List<string>() { "general" }.ToArray();

                    var config = DataHelper.SerializeConfig(conf);

                    await saveAndLoad.SaveTextAsync("config.xml", config);
                    CrossFirebasePushNotification.Current.Subscribe(conf.Notifications);
                }

                //Try Load Actual config
                var Configxml = await saveAndLoad.LoadTextAsync("config.xml");
                // The null-coalescing makes a null read count as empty, so a present but blank
                // file is also replaced by the default.
                if (string.IsNullOrEmpty(Configxml ?? ""))
                {

                    conf = new Config();
                    conf.Mail = "";
                    conf.Pass = "";
                    conf.IdClubFav = "";
                    conf.nbNotif = 0;
                    conf.Notifications = new List<string>() { "general" }.ToArray();

                    var config = DataHelper.SerializeConfig(conf);

                    await saveAndLoad.SaveTextAsync("config.xml", config);
                    CrossFirebasePushNotification.Current.Subscribe(conf.Notifications);
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// The forcedownload flag is passed to the download helper unchanged.
        /// </summary>
        public async void DownloadData(bool forcedownload = false)
        {
            try
            {


                // The indicator is hidden straight after the download, before parsing, so it does
                // not stay up while any alert is shown.
                ShowBusy();
                var json = await DataHelper.DownloadPageAsync3(forcedownload, "https://www.belbevo.example/fr/flux/menu/");
                HideBusy();
                if (!string.IsNullOrEmpty(json))
                {
                    // ConvertJSON returns untyped objects; OfType keeps only the MenuItems
                    // instances and drops any others.
                    var listdata = DataHelper.ConvertJSON(json, typeof(MenuItems));
                    if (listdata != null)
                    {
                        List<MenuItems> MenuI = listdata.OfType<MenuItems>().ToList();

                        if (MenuI != null)
                        {
                            // Entries are sorted by the number in menus_ordre before the UI
                            // pass, so the list order follows that field rather than the order of
                            // the downloaded JSON.
                            this.MenuI = MenuI.OrderBy(x => { int.TryParse(x.menus.menus_ordre, out int ordre); return ordre; }).ToList();

                            // List mutation and rebinding run on the UI thread because this
                            // continuation may resume elsewhere.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                foreach (MenuItems item in this.MenuI)
                                {
                                    // Entries with no French link are skipped and produce no menu
                                    // row.
                                    string ROUTE = item.menuitems_translation.fr.menuitems_lien ?? "";
                                    if (!string.IsNullOrEmpty(ROUTE))
                                    {
                                        MasterPageItem tmpItem = new MasterPageItem();
                                        tmpItem.Title = item.menuitems_translation.fr.menuitems_libellemenu;
                                        tmpItem.IconSource = "";
                                        tmpItem.URL = ROUTE;
                                        // Links to the site's plain http address are rewritten to
                                        // https; other hosts keep their scheme.
                                        if (tmpItem.URL.StartsWith("http://www.belbevo.example"))
                                        {
                                            tmpItem.URL = tmpItem.URL.Replace("http://www.belbevo.example", "https://www.belbevo.example");
                                        }

                                        // Routes prefixed "local:" open a native page type, and
                                        // every other route opens in WebPage with the link as URL.
                                        if (ROUTE.StartsWith("local:"))
                                        {
                                            // The namespace prefix comes from MainPage's full name
                                            // minus "MainPage", so "local:Foo" becomes
                                            // "BelbeVo.Foo". A name that does not resolve leaves
                                            // TargetType null, because Type.GetType returns null
                                            // here.
                                            string localPath = typeof(MainPage).FullName.Replace("MainPage", "");
                                            ROUTE = ROUTE.Replace("local:", localPath);
                                            tmpItem.TargetType = Type.GetType(ROUTE);
                                        }
                                        else
                                        {
                                            tmpItem.TargetType = typeof(WebPage);
                                        }
                                        // Items are appended, so a second call to DownloadData
                                        // adds to the rows already in the list.
                                        masterPageItems.Add(tmpItem);
                                    }

                                }
                                // Clearing and then reassigning ItemsSource makes the view re-read
                                // the non-observable list, and each cell that then appears raises
                                // Cell_OnAppearing.
                                listView.ItemsSource = null;
                                // Starting at 1 gives the first cell to appear the odd colour
                                // #18699A, the next #2076A9, and so on.
                                rowIndex = 1;
                                listView.ItemsSource = masterPageItems;
                            });
                        }
                        else
                        {
                            await DisplayAlert("Oups !", "Erreur de récupération des données du menu, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
                        }
                    }
                    else
                    {
                        await DisplayAlert("Oups !", "Erreur de récupération des données du menu, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
                    }

                }
                else
                {
                    await DisplayAlert("Oups !", "Vous devez être connecté à internet pour télécharger les données, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
                }
            }
            catch (Exception ex)
            { }

        }
        void Cell_OnAppearing(object sender, EventArgs e)
        {
            try
            {
                var cell = (ViewCell)sender;
                if (cell.View != null)
                {
                    // Colour follows the order in which cells appear rather than their position,
                    // so recycled or rescrolled cells can break the alternation.
                    if (rowIndex % 2 == 0)
                    {
                        cell.View.BackgroundColor = Color.FromHex("#2076A9");
                    }
                    else
                    {
                        cell.View.BackgroundColor = Color.FromHex("#18699A");
                    }
                }
                // The counter advances even when the cell has no view, so such a cell still uses
                // up a colour slot.
                rowIndex = rowIndex + 1;

            }
            catch (Exception ex)
            {

            }

        }
        void ShowBusy()
        {
            try
            {

                // Visibility and spinning are set together so the indicator never shows while
                // stopped.
                this.busy.IsVisible = true;
                this.busy.IsRunning = true;
            }
            catch (Exception ex)
            {

            }
        }
        void HideBusy()
        {
            try
            {

                this.busy.IsVisible = false;
                this.busy.IsRunning = false;
            }
            catch (Exception ex)
            {

            }
        }


        private void TapGestureRecognizer_Tapped_Dev(object sender, System.EventArgs e)
        {
            try
            {
                countTapped++;
                // Equality rather than a threshold means only the tenth tap subscribes and shows
                // the alert; the eleventh and later taps do nothing.
                if (countTapped == 10)
                {
                    CrossFirebasePushNotification.Current.Subscribe("notifDebug");
                    DisplayAlert("Mode Dev", "Vous venez d'être abonné aux notifications de dev!", "OK");
                }
            }
            catch (Exception ex)
            { }
        }
    }
}
