/*
 * Code-behind for the reservations page, which switches between a login form and an embedded web
 * view of the member's reservations. The constructor starts GetConf without awaiting it. GetConf
 * reads config.xml and, when both stored credentials are present, GetDataS checks them with the
 * server. Otherwise, or if that check fails, the login grid is shown. BTN_save_Clicked and
 * BTN_Deconnect_Clicked write or clear the credentials in the shared conf field and re-save
 * config.xml, while tap handlers push other pages and pass along the MainPage reference.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelbeVo.Class;
using System.Net.Http;
using Plugin.FirebasePushNotification;


namespace BelbeVo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class reservation : ContentPage
    {
        /// <summary>
        /// Set by whoever creates the page. Menu taps and the pages pushed from here rely on it,
        /// and a null value is swallowed by each handler's catch.
        /// </summary>
        public MainPage MainPage;
        /// <summary>
        /// Settings loaded from config.xml. It stays null until GetConf finishes, so a save tapped
        /// before then verifies the login but does not persist it.
        /// </summary>
        Config conf;
        public reservation()
		{
			InitializeComponent();
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
                TapGestureRecognizer BTTap = new TapGestureRecognizer();
                BTTap.Tapped += TapGestureRecognizer_Tapped;
                BTMenu.GestureRecognizers.Add(BTTap);

                // GetConf is async void, so the constructor returns before the configuration is
                // read; the page first shows whatever the XAML makes visible.
                GetConf();

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each load from config.xml turns a null result into an empty string so the emptiness
        /// checks below treat "no file content" and "blank file" alike.
        /// </summary>
        public async void GetConf()
        {
            try
            {
                ISaveAndLoad saveAndLoad = DependencyService.Get<ISaveAndLoad>();
                String resultString = "";
                bool loadFailed = false;
                try
                {
                    resultString = await saveAndLoad.LoadTextAsync("config.xml");
                    if (resultString == null)
                        resultString = "";
                }
                catch
                {
                    // A throwing read is taken to mean the file is missing, so a default
                    // configuration is written before the second read.
                    loadFailed = true;
                }

                if (loadFailed)
                {
                    // The default has empty credentials and the single topic "general", which is
                    // also subscribed for push notifications so a fresh install receives general
                    // messages.
                    conf = new Config();
                    conf.Mail = "";
                    conf.Pass = "";
                    List<string> notifications = new List<string>();
                    notifications.Add("general");
                    conf.Notifications = notifications.ToArray();
                    string data = DataHelper.SerializeConfig(conf);
                    await saveAndLoad.SaveTextAsync("config.xml", data);
                    CrossFirebasePushNotification.Current.Subscribe(conf.Notifications);
                }

                // Read again so that a default written just above is parsed the same way as an
                // existing file.
                resultString = await saveAndLoad.LoadTextAsync("config.xml");
                if (resultString == null)
                    resultString = "";

                if (!String.IsNullOrEmpty(resultString))
                {
                    conf = DataHelper.DeserializeToConfig(resultString);
                    if (conf != null)
                    {
                        // Both the mail and the Base64 password must be non-empty to attempt an
                        // automatic login; anything else, including an unparsable file, falls back
                        // to the login form.
                        if (!String.IsNullOrEmpty(conf.Mail) && !String.IsNullOrEmpty(conf.Pass))
                        {
                            GetDataS();
                        }
                        else
                        {
                            DisplayLogin(); 
                        }
                    }
                    else
                    {
                        DisplayLogin();
                    }
                }
                else
                {
                    // Readable but empty content is replaced with the same default as a failed
                    // read, and the login form is shown directly because there are no credentials
                    // to check.
                    conf = new Config();
                    conf.Mail = "";
                    conf.Pass = "";
                    List<string> notifications = new List<string>();
                    notifications.Add("general");
                    conf.Notifications = notifications.ToArray();
                    string data = DataHelper.SerializeConfig(conf);
                    await saveAndLoad.SaveTextAsync("config.xml", data);
                    CrossFirebasePushNotification.Current.Subscribe(conf.Notifications);

                    DisplayLogin();
                }
                saveAndLoad = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Verifies the stored credentials with the server and, on success, shows the account view
        /// and loads the autologin address with the decoded password. The server check sends the
        /// still-encoded value, while the autologin page receives the plain one.
        /// </summary>
        public async void GetDataS()
        {
            try
            {
                if (await DownloadDataInfos(true, conf.Mail, conf.Pass))
                {
                    DisplayCompte();
                    string pwd = DataHelper.Base64Decode(conf.Pass);
                    if (pwd != null)
                    {
                        // Queued after DisplayCompte's own queued source change, so the autologin
                        // address is the one set last and replaces the plain reservations address.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            wbw_Cpt.Source = "https://www.sport-club.example/fr/flux/autologin/index.html?email=" + Uri.EscapeDataString(conf.Mail) + "&password=" + Uri.EscapeDataString(pwd) + "&lien=https://www.sport-club.example/fr/account/reservations/index.html?layout=false";
                        });
                    }
                }
                else
                {
                    DisplayLogin();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows only the login grid. The change is marshalled to the UI thread because callers may
        /// be continuations of awaited I/O.
        /// </summary>
        public void DisplayLogin()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    GRD_Cpt.IsVisible = false;
                    GRD_ID.IsVisible = true;
                    GRD_Deconnect.IsVisible = false;
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the account grid and the logout button and points the web view at the reservations
        /// page without any login parameters.
        /// </summary>
        public void DisplayCompte()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    GRD_Cpt.IsVisible = true;
                    GRD_ID.IsVisible = false;
                    GRD_Deconnect.IsVisible = true;
                    wbw_Cpt.Source = "https://www.sport-club.example/fr/account/reservations/index.html?layout=false";
                });
            }
            catch (Exception)
            {
            }
        }




        /// <summary>
        /// Returns true only when the server response is non-empty, is not the rejection marker,
        /// and parses as a Utilisateur. Each false path shows its own alert, so callers need not
        /// report failures.
        /// </summary>
        public async Task<bool> DownloadDataInfos(bool forcedownload = false, string login = "", string passBase64 = "")
        {
            try
            {
                // The busy indicator wraps only the download itself. The web view's Navigating and
                // Navigated handlers reuse it later.
                ShowBusy();
                String resultString = await DataHelper.DownloadPageAsync3(forcedownload, "https://www.sport-club.example/fr/flux/connect/index.html?email=" + Uri.EscapeDataString(login) + "&password=" + Uri.EscapeDataString(passBase64));
                HideBusy();

                if (!string.IsNullOrEmpty(resultString))
                {
                    // A response containing the JSON array with the string "-1" is the server's
                    // answer for bad credentials and is checked before any parsing.
                    if (resultString.Contains("[\"-1\"]"))
                    {
                        await DisplayAlert("Oups !", "Erreur d'identification, veuillez vérifier vos identifiants", "J'ai compris");
                        return false;
                    }

                    if (DataHelper.ConvertJSON4<BelbeVo.Class.Utilisateur>(resultString) != null)
                    {
                        return true;
                    }
                    else
                    {
                        await DisplayAlert("Oups !", "Erreur de récupération des données du compte, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
                        return false;
                    }
                }
                else
                {
                    await DisplayAlert("Oups !", "Vous devez être connecté à internet pour télécharger les données, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
                }
            }
            catch (Exception )
            {
            }
            // Reached after the no-connection alert or after any exception, so an exception also
            // ends as a failed login without a message.
            return false;
        }

        void ShowBusy()
        {
            try
            {
                busy.IsVisible = true;
                busy.IsRunning = true;
            }
            catch (Exception)
            {
            }
        }
        void HideBusy()
        {
            try
            {
                busy.IsVisible = false;
                busy.IsRunning = false;
            }
            catch (Exception)
            {
            }
        }


        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            try
            {
                MainPage.ShowMenu();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles the login button. It requires both fields, validates the trimmed email against
        /// the pattern, encodes the password and verifies it with the server before saving, then
        /// opens the account view.
        /// </summary>
        async void BTN_save_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                if (!String.IsNullOrEmpty(ENT_mail.Text) && !String.IsNullOrEmpty(ENT_pass.Text))
                {
                    Regex emailexp = new Regex(@"^(([^<>()[\]\\.,;:\s@\""]+(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$");
                    // The same trimmed email is used for validation, for the server call and for
                    // the saved value, so surrounding spaces never reach the server.
                    if (emailexp.Match(ENT_mail.Text.Trim()).Success)
                    {
                        string passBase64 = DataHelper.Base64Encode(ENT_pass.Text);

                        if (passBase64 != null)
                        {
                            if (await DownloadDataInfos(true, ENT_mail.Text.Trim(), passBase64))
                            {
                                // conf may still be null if GetConf has not finished. The login
                                // then works for this session but is not written to config.xml.
                                if (conf != null)
                                {
                                    conf.Mail = ENT_mail.Text.Trim();
                                    conf.Pass = passBase64;
                                    ISaveAndLoad saveAndLoad = DependencyService.Get<ISaveAndLoad>();
                                    string data = DataHelper.SerializeConfig(conf);
                                    await saveAndLoad.SaveTextAsync("config.xml", data);
                                }

                                DisplayCompte();
                                string pwd = DataHelper.Base64Decode(passBase64);
                                if (pwd != null)
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        wbw_Cpt.Source = "https://www.sport-club.example/fr/flux/autologin/index.html?email=" + Uri.EscapeDataString(ENT_mail.Text.Trim()) + "&password=" + Uri.EscapeDataString(pwd) + "&lien=https://www.sport-club.example/fr/account/reservations/index.html?layout=false";
                                    });
                                }
                            }
                        }
                        else
                        {
                            await DisplayAlert("Oups !", "problème avec le mot de passe", "J'ai compris");
                        }
                        // Clears the local reference to the encoded password once it is no longer
                        // needed.
                        passBase64 = null;
                    }
                    else
                    {
                        await DisplayAlert("Oups !", "Email non valide", "J'ai compris");
                    }
                }
                else
                {
                    await DisplayAlert("Oups !", "Veuillez saisir votre email et votre mot de passe", "J'ai compris");
                }
            }
            catch (Exception)
            {
            }
        }

        void TapGestureRecognizer_Tapped_BTCpt(System.Object sender, System.EventArgs e)
        {
            try
            {
                compte page = new compte();
                page.MainPage = this.MainPage;
                Navigation.PushAsync(page);

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the camera modally and listens for its result. A fresh page and subscription are
        /// made on every tap.
        /// </summary>
        async void TapGestureRecognizer_Tapped_BT_Photo(System.Object sender, System.EventArgs e)
        {
            try
            {
                var cameraPage = new CameraPage1
                {
                    MainPage = this.MainPage,
                };
                cameraPage.OnPhotoResult += CameraPage_OnPhotoResult;
                await Navigation.PushModalAsync(cameraPage);
            }
            catch (Exception)
            {
            }
        }

        async void CameraPage_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {
                // The modal camera page is closed before anything else, whether or not a photo was
                // taken, so a cancelled capture just returns here.
                await Navigation.PopModalAsync();

                if (result.Success)
                {
                    // The captured image and the chosen filter's name and image go to the
                    // full-screen page, which gets the same MainPage reference.
                    FullCameraPagePage fullCameraPage = new FullCameraPagePage(result.Image, result.NameFilter, result.ImageFilter);
                    fullCameraPage.MainPage = this.MainPage;
                    await Navigation.PushAsync(fullCameraPage, true);
                }
            }
            catch (Exception)
            {
            }
        }
        void TapGestureRecognizer_Tapped_Identifiants(System.Object sender, System.EventArgs e)
        {
            try
            {
                Device.OpenUri(new Uri("mailto:identifiants@sport-club.example?subject=Pertes des identifiants"));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Logging out clears only the credentials, keeping the notification topics, and re-saves
        /// config.xml so the next GetConf shows the login form.
        /// </summary>
        async void BTN_Deconnect_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                if (conf != null)
                {
                    conf.Mail = "";
                    conf.Pass = "";

                    ISaveAndLoad saveAndLoad = DependencyService.Get<ISaveAndLoad>();
                    string data = DataHelper.SerializeConfig(conf);
                    await saveAndLoad.SaveTextAsync("config.xml", data);
                }
                DisplayLogin();
            }
            catch (Exception)
            {
            }
        }

        void BTN_forget_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                Device.OpenUri(new Uri("https://www.sport-club.example/fr/identifiez-vous/mot-de-passe-oublie/"));


            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// The busy indicator also tracks page loads inside the web view: it appears on Navigating
        /// and hides once Navigated fires.
        /// </summary>
        void wbw_Cpt_Navigated(System.Object sender, Xamarin.Forms.WebNavigatedEventArgs e)
        {
            try
            {
                HideBusy();
            }
            catch (Exception)
            {
            }
        }
        void wbw_Cpt_Navigating(System.Object sender, Xamarin.Forms.WebNavigatingEventArgs e)
        {
            try
            {
                ShowBusy();
            }
            catch (Exception)
            {
            }
        }

        void TapGestureRecognizer_Tapped_Title(System.Object sender, System.EventArgs e)
        {
            try
            {
                accueil page = new accueil();
                page.MainPage = this.MainPage;
                Navigation.PushAsync(page);
            }
            catch (Exception)
            {
            }
        }
    }
}
