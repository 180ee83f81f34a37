/*
 * Home page that downloads a JSON list of slider entries and turns each entry into an image
 * address and a link, then shows them in a carousel. Tapping a carousel item either opens a page
 * inside the app, for links starting with "local:", or opens the link in a web page. Other tap
 * handlers open the account page or a modal camera page, whose result leads to a full-screen view.
 * The MainPage field is passed to every page opened here and supplies the menu and shared page
 * instances, so it has to be set before the user taps. A saved config counter decides whether the
 * user is asked about notification settings.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

using Plugin.Permissions;

using FFImageLoading.Forms;
using BelbeVo.Class;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.FirebasePushNotification;
using Xamarin.Essentials;

namespace BelbeVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class accueil : ContentPage
    {
        /// <summary>
        /// Nothing in this class assigns this field; the code that creates the page sets it, and
        /// the menu handler and in-app routing read it.
        /// </summary>
        public MainPage MainPage;

        public accueil()
        {
            InitializeComponent ();
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
                var TapGestureRecognizer = new TapGestureRecognizer();
                TapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
                BTMenu.GestureRecognizers.Add(TapGestureRecognizer);

                // DownloadData is async void, so the constructor returns before the download
                // finishes and the carousel fills in later; true asks the helper to download
                // rather than reuse earlier content.
                DownloadData(true);
            }
            catch (Exception err) { }
        }

        private void ShowBusy()
        {
            try
            {
                busy.IsVisible = true;
                busy.IsRunning = true;
            }
            catch (Exception err) { }
        }

        private void HideBusy()
        {
            try
            {
                busy.IsVisible = false;
                busy.IsRunning = false;
            }
            catch (Exception err) { }
        }

        /// <summary>
        /// Shows the spinner, fetches the content, parses it into Accueil entries and binds one
        /// Photos item per entry to the carousel. Empty content leads to a connection alert, and a
        /// null parse result leads to a photo-loading alert. Because the method is async void,
        /// callers cannot await it or see its exceptions.
        /// </summary>
        public async void DownloadData(bool forcedownload = false)
        {
            try
            {
                ShowBusy();
                string page_content = await DataHelper.DownloadPageAsync3(forcedownload, "https://www.sportclub.example/fr/flux/slidershome/");
                // The spinner is hidden as soon as the download returns; the finally block hides
                // it again so it also goes away when a later step throws.
                HideBusy();

                if (!string.IsNullOrEmpty(page_content))
                {
                    // A null result marks content that could not be turned into a list.
                    List<BelbeVo.Class.Accueil> lsImgAccueil = DataHelper.ConvertJSON2<BelbeVo.Class.Accueil>(page_content);
                    if (lsImgAccueil != null)
                    {

                        List<Photos> LsPhotos = new List<Photos>();

                        // MainPage.Width and Height stay at -1 until the first layout pass, and
                        // this runs from the constructor before that, so the display size stands
                        // in. DeviceDisplay reports physical pixels, so it is divided by the
                        // density to give layout units.
                        var width = Application.Current.MainPage.Width;
                        if (width < 1) width = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
                        var height = Application.Current.MainPage.Height;
                        if (height < 1) height = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;

                        foreach (Class.Accueil a in lsImgAccueil)
                        {
                            var photo = new Photos();

                            // Images are asked for at twice the page width, for sharpness on dense
                            // screens: a 400-unit-wide page requests 800.
                            photo.photoURL = DataHelper.Thumbnailizer(a.caroussels_translation.fr.caroussels_image, (int)width*2) ?? "";
                            // The null fallbacks give every Photos item non-null strings for the
                            // carousel bindings.
                            photo.webURL = @a.caroussels_translation.fr.caroussels_lien ?? "";

                            LsPhotos.Add(photo);
                        }
                        // The list is built in full first and only then assigned on the UI thread,
                        // so the carousel receives one finished collection.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            myCarousel.ItemsSource = LsPhotos;
                        });

                    }
                    else
                    {
                        await DisplayAlert("Oups !", "Erreur de récupération des photos de l'accueil, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
                    }
                }
                else
                {
                    await DisplayAlert("Oups !", "Vous devez être connecté à internet pour télécharger les données, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
                }
            }
            catch (Exception err) { }
            finally
            {
                HideBusy();
            }
        }

       

        /// <summary>
        /// Opens the app menu through the MainPage that the creator set.
        /// </summary>
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                MainPage.ShowMenu();
            }
            catch (Exception err) { }
        }

        void TapGestureRecognizer_Tapped_BTCpt(object sender, EventArgs e)
        {
            try
            {
                compte comptePage = new BelbeVo.compte() { MainPage = this.MainPage };
                Navigation.PushAsync(comptePage, true);
            }
            catch (Exception err) { }
        }

        /// <summary>
        /// Each tap creates a new camera page carrying the same MainPage.
        /// </summary>
        async void TapGestureRecognizer_Tapped_BT_Photo(object sender, EventArgs e)
        {
            try
            {
                var cameraPage = new CameraPage1() { MainPage = this.MainPage };

                // The handler is attached before the modal is shown, so the camera page's result
                // reaches CameraPage_OnPhotoResult.
                cameraPage.OnPhotoResult += CameraPage_OnPhotoResult;

                await Navigation.PushModalAsync(cameraPage);

            }
            catch (Exception err) { }
        }

        async void CameraPage_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {
                // The camera modal is closed whatever the result; only on success is the photo,
                // with its filter name and filter, shown in a full page on the normal stack.
                await Navigation.PopModalAsync();

                if (result.Success)
                {
                    var displayFullPage = new FullCameraPagePage(result.Image, result.NameFilter, result.ImageFilter) { MainPage = this.MainPage };

                    await Navigation.PushAsync(displayFullPage, true);
                }
            }
            catch (Exception err) { }
        }

        void TapGestureRecognizer_Tapped_Img(object sender, EventArgs e)
        {
            try
            {
                // The tap parameter holds the item's link; a "local:" prefix marks a page inside
                // the app, and anything else is treated as a web address.
                var lien = ((Xamarin.Forms.TappedEventArgs)e).Parameter.ToString() ?? "";
                if (!string.IsNullOrEmpty(lien))
                {
                    if (lien.StartsWith("local:"))
                    {
                        // The prefix is the namespace part of MainPage's full name: for
                        // BelbeVo.MainPage it is "BelbeVo.", so "local:clubs" becomes
                        // "BelbeVo.clubs".
                        var type = typeof(MainPage).FullName.Replace("MainPage", "");
                        lien = lien.Replace("local:", type);
                        // Type.GetType returns null for a name it cannot resolve, and then no
                        // branch below matches and nothing is opened.
                        Type pageType = Type.GetType(lien);
                        // Most targets push page instances kept on MainPage; reservation and
                        // alertes get a fresh instance each time, with MainPage passed on.
                        if (pageType == typeof(accueil))
                        {
                            Navigation.PushAsync(this.MainPage.accueilPage, true);
                        }
                        if (pageType == typeof(clubs))
                        {
                            Navigation.PushAsync(this.MainPage.clubsPage, true);
                        }
                        if (pageType == typeof(cours))
                        {
                            Navigation.PushAsync(this.MainPage.coursPage, true);
                        }
                        if (pageType == typeof(evenements))
                        {
                            Navigation.PushAsync(this.MainPage.evenementsPage, true);
                        }
                        if (pageType == typeof(conseils))
                        {
                            Navigation.PushAsync(this.MainPage.conseilsPage, true);
                        }
                        if (pageType == typeof(reservation))
                        {
                            var page = new BelbeVo.reservation() { MainPage = this.MainPage };
                            Navigation.PushAsync(page, true);
                        }
                        
                        if (pageType == typeof(actualite))
                        {
                            Navigation.PushAsync(this.MainPage.actualitePage, true);
                        }
                        
                        if (pageType == typeof(plannings))
                        {
                            Navigation.PushAsync(this.MainPage.planningsPage, true);
                        }
                        if (pageType == typeof(alertes))
                        {
                            var page = new BelbeVo.alertes() { MainPage = this.MainPage };
                            Navigation.PushAsync(page, true);
                        }
                    }
                    else
                    {

                        // The web page is pushed first and then given the address to load.
                        var webPage = new WebPage() { MainPage = this.MainPage };
                        Navigation.PushAsync(webPage, true);
                        webPage.SourceURL(lien);
                    }
                }
            }
            catch (Exception err) { }
        }

        public string NotifID = "";
        /// <summary>
        /// Reads config.xml through the platform save/load service and asks about notifications
        /// while nbNotif is below 3. A missing or empty file, or a config that cannot be read,
        /// means no question.
        /// </summary>
        private async void AlertNotif()
        {
            try
            {
                ISaveAndLoad _DataSave = DependencyService.Get<ISaveAndLoad>();
                var myconfig = await _DataSave.LoadTextAsync("config.xml") ?? "";
                if (!string.IsNullOrEmpty(myconfig))
                {

                    var config = DataHelper.DeserializeToConfig(myconfig);
                    if (config != null)
                    {
                        if (config.nbNotif < 3)
                        {
                            if (await DisplayAlert("Question?", "voulez-vous configurer vos abonnements aux notifications?", "Oui", "Non"))
                            {
                                // Setting the counter to 4 puts it past the threshold of 3, so the
                                // question is not asked again once the user has accepted.
                                config.nbNotif = 4;
                                string _savestr = DataHelper.SerializeConfig(config);
                                await _DataSave.SaveTextAsync("config.xml", _savestr);

                                var aller = new BelbeVo.alertes() { MainPage = this.MainPage };
                                await Navigation.PushAsync(aller, true);
                            }
                            else
                            {
                                // Each refusal adds one and is saved at once; from 0, three
                                // refusals reach 3 and the question stops.
                                config.nbNotif = (config.nbNotif + 1);
                                string _savestr = DataHelper.SerializeConfig(config);
                                await _DataSave.SaveTextAsync("config.xml", _savestr);
                            }

                            config = null;
                        }
                    }
                }
                _DataSave = null;
            }
            catch (Exception err) { }
        }
    }
}
