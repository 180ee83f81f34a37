/*
 * Code-behind for an account page that signs the user in, remembers the credentials and shows
 * account pages in web views. On construction it reads config.xml through the ISaveAndLoad
 * service, writing a default config if none can be read. Saved credentials are checked against the
 * site's connect feed before the account view is shown, and otherwise the login grid appears.
 * Which of the login, account, orders and info grids is visible is switched only inside
 * main-thread callbacks, and the conf field is shared with the save and log-out handlers, which
 * rewrite config.xml from it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BelbeVo.Class;
using HtmlAgilityPack;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class compte : ContentPage
    {
        /// <summary>
        /// Loaded or created by GetConf; its Mail and Pass being both non-empty is what counts as
        /// being logged in, and Pass holds the password as DataHelper.Base64Encode produced it.
        /// </summary>
        private BelbeVo.Class.Config conf;
        /// <summary>
        /// Set by the code that creates the page, through an object initializer; it is handed on to
        /// every page opened from here so they can reach the same menu.
        /// </summary>
        public MainPage MainPage;


        /// <summary>
        /// The configuration is read without being awaited, so the constructor returns before the
        /// page knows whether a user is logged in.
        /// </summary>
        public compte()
        {
            InitializeComponent();

            try
            {
                NavigationPage.SetHasNavigationBar(this, false);

                TapGestureRecognizer Tap_BTMenu = new TapGestureRecognizer();
                Tap_BTMenu.Tapped += TapGestureRecognizer_Tapped;
                this.BTMenu.GestureRecognizers.Add(Tap_BTMenu);

                // GetConf is async void, so its work continues after the constructor, and any
                // exception inside it is caught by its own handler rather than here.
                GetConf();

            } catch (Exception e)
            { }
        }

        /// <summary>
        /// A failed read and an empty read both end with the same default config (blank credentials
        /// and the single "general" notification topic) being saved and subscribed. Only the
        /// failed-read branch then goes on to read the file again.
        /// </summary>
        public async void GetConf()
        {
            try
            {

                var service = DependencyService.Get<ISaveAndLoad>();
                string conftxt = "";
                bool loadFailed = false;
                try
                {
                    // A null result is turned into an empty string, so a missing file takes the
                    // empty-text branch below instead of throwing.
                    conftxt = await service.LoadTextAsync("config.xml") ?? "";
                }
                catch
                {
                    loadFailed = true;
                }
                if (loadFailed)
                {
                    this.conf = new Config();
                    this.conf.Mail = "";
                    this.conf.Pass = "";
                    // The default config subscribes to the "general" push topic only; the same
                    // list is sent to the Firebase plugin just below.
                    this.conf.Notifications = new List<string>() { "general" }.ToArray();
                    string data = DataHelper.SerializeConfig(conf);
                    await service.SaveTextAsync("config.xml", data);
                    CrossFirebasePushNotification.Current.Subscribe(conf.Notifications);
                }
                // Reading again after a failed read picks up the default file just written, so the
                // code below always works on what is stored in config.xml.
                conftxt = await service.LoadTextAsync("config.xml") ?? "";
                if (!string.IsNullOrEmpty(conftxt))
                {
                    // A null result from deserializing is treated like missing credentials and
                    // leads to the login grid.
                    this.conf = DataHelper.DeserializeToConfig(conftxt);
                    if (this.conf != null)
                    {
                        if (!String.IsNullOrEmpty(this.conf.Mail) && !String.IsNullOrEmpty(this.conf.Pass))
                        {
                            //recuperer les infos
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
                    this.conf = new Config();
                    this.conf.Mail = "";
                    this.conf.Pass = "";
                    this.conf.Notifications = new List<string>() { "general" }.ToArray();
                    string data = DataHelper.SerializeConfig(conf);
                    await service.SaveTextAsync("config.xml", data);
                    CrossFirebasePushNotification.Current.Subscribe(conf.Notifications);
                    DisplayLogin();
                }

            }
            catch (Exception e)
            { }
        }

        /// <summary>
        /// Re-checks the stored credentials with the server before showing anything. The password
        /// is sent to the check in its stored Base64 form, and decoded only to build the auto-login
        /// address.
        /// </summary>
        public async void GetDataS()
        {
            try
            {
                if (await DownloadDataInfos(true, conf.Mail, conf.Pass) == true)
                {
                    // DisplayCompte queues the plain account address first; the auto-login address
                    // below is queued afterwards on the same main thread, so it replaces the first
                    // one.
                    DisplayCompte();
                    var pwd = DataHelper.Base64Decode(conf.Pass);
                    // If decoding fails, the web view keeps the plain account address set by
                    // DisplayCompte.
                    if (pwd != null)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            this.wbw_Cpt.Source = "https://www.belbevo.com/fr/flux/autologin/index.html?email=" + Uri.EscapeDataString(conf.Mail) + "&password=" + Uri.EscapeDataString(pwd) + "&lien=https://www.belbevo.com/fr/account/appli/index.html?layout=false";
                        });
                    }
                }
                else
                {
                    DisplayLogin();
                }
            }
            catch (Exception e)
            { }
        }


        /// <summary>
        /// Shows only the login grid and hides the tab buttons and log-out grid. The four Display
        /// methods each set the same six grids so that exactly one content grid is visible.
        /// </summary>
        public void DisplayLogin()
        {
            try
            {
                Device.BeginInvokeOnMainThread(
                    () =>
                    {
                        this.GRD_btn.IsVisible = false;
                        this.GRD_Comm.IsVisible = false;
                        this.GRD_Info.IsVisible = false;
                        this.GRD_Cpt.IsVisible = false;
                        this.GRD_ID.IsVisible = true;
                        this.GRD_Deconnect.IsVisible = false;
                        return;
                    });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Besides switching grids, each Display method reloads its own web view every time it is
        /// called, so returning to a tab starts its page again.
        /// </summary>
        public void DisplayCompte()
        {
            try
            {
                Device.BeginInvokeOnMainThread(
                    () =>
                    {
                        this.GRD_btn.IsVisible = true;
                        this.GRD_Cpt.IsVisible = true;
                        this.GRD_Comm.IsVisible = false;
                        this.GRD_Info.IsVisible = false;
                        this.GRD_ID.IsVisible = false;
                        this.GRD_Deconnect.IsVisible = true;
                        this.wbw_Cpt.Source = "https://www.belbevo.com/fr/account/appli/index.html?layout=false";
                        return;
                    });
            }
            catch (Exception)
            {
            }
        }

        public void DisplayCommande()
        {
            try
            {
                Device.BeginInvokeOnMainThread(
                    () =>
                    {
                        this.GRD_btn.IsVisible = true;
                        this.GRD_Cpt.IsVisible = false;
                        this.GRD_Comm.IsVisible = true;
                        this.GRD_Info.IsVisible = false;
                        this.GRD_ID.IsVisible = false;
                        this.GRD_Deconnect.IsVisible = true;
                        this.wbw_Comm.Source = "https://www.belbevo.com/fr/mon-compte/mes-commandes/index.html?layout=false";
                        return;
                    });
            }
            catch (Exception)
            {
            }
        }

        public void DisplayInfos()
        {
            try
            {
                Device.BeginInvokeOnMainThread(
                    () =>
                    {
                        this.GRD_btn.IsVisible = true;
                        this.GRD_Cpt.IsVisible = false;
                        this.GRD_Comm.IsVisible = false;
                        this.GRD_Info.IsVisible = true;
                        this.GRD_ID.IsVisible = false;
                        this.GRD_Deconnect.IsVisible = true;
                        this.wbw_Info.Source = "https://www.belbevo.com/fr/mon-compte/mise-a-jour/index.html?layout=false";
                        return;
                    });
            }
            catch (Exception)
            {
            }
        }

        private void BTN_Compte_Clicked(object sender, EventArgs e) => DisplayCompte();

        private void BTN_Commande_Clicked(object sender, EventArgs e) => DisplayCommande();

        private void BTN_Infos_Clicked(object sender, EventArgs e) => DisplayInfos();

        public async Task<bool> DownloadDataInfos(Boolean forcedownload = false, string login = "", string passBase64 = "")
        {
            bool resultat = false;
            try
            {
                ShowBusy();
                try
                {
                    var json = await DataHelper.DownloadPageAsync3(forcedownload, "https://www.belbevo.com/fr/flux/connect/index.html?email=" + Uri.EscapeDataString(login) + "&password=" + Uri.EscapeDataString(passBase64));
                    HideBusy();
                    // An empty response is read as having no network connection.
                    if (!String.IsNullOrEmpty(json))
                    {
                        // A response containing the JSON array ["-1"] is how the server rejects
                        // the credentials; this check comes before parsing so it is not taken for
                        // a parse failure.
                        if (json.Contains("[\"-1\"]"))
                        {
                            await this.DisplayAlert("Oups !", "Erreur d'identification, veuillez vérifier vos identifiants", "J'ai compris"); return false;
                        }
                        
                        var utilisateur = DataHelper.ConvertJSON4<Utilisateur>(json);
                        if (utilisateur != null)
                        {
                            resultat = true;
                        }
                        else
                        {
                            await this.DisplayAlert("Oups !", "Erreur de récupération des données du compte, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris"); return false;
                        }
                    }
                    else
                    {
                        await this.DisplayAlert("Oups !", "Vous devez être connecté à internet pour télécharger les données, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris"); return false;
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }

            return resultat;
        }

        /// <summary>
        /// Both busy methods are also called from web view navigation events, so the indicator can
        /// be switched by a download and by a page load at the same time.
        /// </summary>
        private void ShowBusy()
        {
            try
            {
                this.busy.IsVisible = true;
                this.busy.IsRunning = true;
            }
            catch (Exception)
            {
            }
        }

        private void HideBusy()
        {
            try
            {
                this.busy.IsVisible = false;
                this.busy.IsRunning = false;
            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// MainPage must have been set by the code that created this page; if it is null, the
        /// exception is swallowed and the tap does nothing.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                MainPage.ShowMenu();
            }
            catch (Exception)
            {
            }
        }
        private void TapGestureRecognizer1_Tapped(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Shared by every cell that uses Cell_OnAppearing. It flips on each appearance, so colours
        /// depend on the order in which cells appear, not on their row index.
        /// </summary>
        bool isRowEven = false;

        void Cell_OnAppearing(object sender, EventArgs e)
        {
            try
            {
                // The sender is cast to ViewCell, so this handler only works on ViewCell
                // templates; a different sender throws and is ignored.
                var cell = (ViewCell)sender;
                if (cell.View != null)
                {
                    if (isRowEven)
                    {
                        cell.View.BackgroundColor = Color.FromHex("#2076a9");
                    }
                    else
                    {
                        cell.View.BackgroundColor = Color.FromHex("#116496");
                    }
                }

                // The flag flips even when the cell has no View, so such a cell still uses up one
                // colour in the sequence.
                isRowEven = !isRowEven;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Checks run in order: both fields non-empty, then a trimmed email matching the pattern,
        /// then a non-null Base64 password, then a server check through DownloadDataInfos. Each
        /// failed step shows an alert and stops. Only after the server accepts the login is the
        /// config saved, using the same trimmed email and encoded password that were checked.
        /// </summary>
        private async void BTN_save_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(this.ENT_mail.Text) && !string.IsNullOrEmpty(this.ENT_pass.Text))
                {
                    var emailregex = new Regex(@"^(([^<>()[\]\\.,;:\s@\""]+(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$");
                    if (emailregex.Match(this.ENT_mail.Text.Trim()).Success)
                    {
                        //on test si le mail et le passe sont bon 
                        string passBase64 = DataHelper.Base64Encode(this.ENT_pass.Text);
                        if (passBase64 != null)
                        {
                            // When the server check fails, DownloadDataInfos has already shown the
                            // matching alert, so nothing else happens here.
                            if (await this.DownloadDataInfos(true, this.ENT_mail.Text.Trim(), passBase64) == true)
                            {
                                //sauvegarde des infos
                                if (conf != null)
                                {
                                    conf.Mail = (this.ENT_mail.Text.Trim());
                                    conf.Pass = passBase64;
                                    var service = DependencyService.Get<ISaveAndLoad>();
                                    string data = DataHelper.SerializeConfig(conf);
                                    await service.SaveTextAsync("config.xml", data);
                                }
                                //affichage du compte
                                DisplayCompte();
                                // Decoding the just-encoded password gives the auto-login address
                                // the same plain text that GetDataS rebuilds from the saved
                                // config.
                                var pwd = DataHelper.Base64Decode(passBase64);
                                if (pwd != null)
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        this.wbw_Cpt.Source = "https://www.belbevo.com/fr/flux/autologin/index.html?email=" + Uri.EscapeDataString(this.ENT_mail.Text.Trim()) + "&password=" + Uri.EscapeDataString(pwd) + "&lien=https://www.belbevo.com/fr/account/appli/index.html?layout=false";
                                    });
                                }
                            }

                        }
                        else
                        {
                            await this.DisplayAlert("Oups !", "problème avec le mot de passe", "J'ai compris"); return;
                        }
                    }
                    else
                    {
                        await this.DisplayAlert("Oups !", "Email non valide", "J'ai compris"); return;
                    }
                }
                else
                {
                    await this.DisplayAlert("Oups !", "Veuillez saisir votre email et votre mot de passe", "J'ai compris"); return;
                }
            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// Pushes a fresh instance of this page, which reads config.xml again in its own
        /// constructor, passing on the same MainPage.
        /// </summary>
        private void TapGestureRecognizer_Tapped_BTCpt(object sender, EventArgs e)
        {
            try
            {
                compte compte = new compte() { MainPage = this.MainPage };
                Navigation.PushAsync(compte);
            }
            catch (Exception)
            {
            }
        }
        #region camera

        // Go to photo page
         private async void TapGestureRecognizer_Tapped_BT_Photo(object sender, EventArgs e)
         {
		
         	try
         	{
         		// The result handler is attached before the modal page is shown, so a photo taken
         		// there reaches CameraPage_OnPhotoResult.
         		var page = new CameraPage1 { MainPage = this.MainPage};
         		page.OnPhotoResult += CameraPage_OnPhotoResult;
         		await Navigation.PushModalAsync(page);
         	}
         	catch (Exception ex)
         	{
         	}
        }

         /// <summary>
         /// The camera modal is closed before anything else. A successful photo then opens the full
         /// page with the image and its chosen filter; an unsuccessful one just returns here.
         /// </summary>
         async void CameraPage_OnPhotoResult(PhotoResultEventArgs result)
        {	
        	try
         	{
         		await Navigation.PopModalAsync();
         		if (result.Success)
         		{
         			var page = new FullCameraPagePage(result.Image, result.NameFilter, result.ImageFilter) {MainPage = this.MainPage};
         			await Navigation.PushAsync(page);
         		}
         	}
         	catch (Exception ex)
         	{
         	}
        }

        #endregion 
         
         /// <summary>
         /// Only the credentials are blanked; the notification topic list in conf is saved
         /// unchanged. The next GetConf therefore finds empty credentials and shows the login grid.
         /// </summary>
         private async void BTN_Deconnect_Clicked(object sender, System.EventArgs e)
         {
             try
             {
                 if (conf != null)
                 {
                     conf.Mail = "";
                     conf.Pass = "";

                     var service = DependencyService.Get<ISaveAndLoad>();
                     string data = DataHelper.SerializeConfig(conf);
                     await service.SaveTextAsync("config.xml", data);
                 }
                 DisplayLogin();
             }
             catch (Exception)
             {
             }
         }

         private void BTN_forget_Clicked(object sender, System.EventArgs e)
         {
             try
             {

                 Device.OpenUri(new Uri("https://www.belbevo.com/fr/identifiez-vous/mot-de-passe-oublie/"));
             }
             catch (Exception)
             {
             }
         }

         /// <summary>
         /// Hides the busy indicator when a page load finishes, paired with the Navigating handler
         /// that shows it.
         /// </summary>
         private void wbw_Cpt_Navigated(object sender, WebNavigatedEventArgs e)
         {
             try
             {
                 this.HideBusy();
             }
             catch (Exception)
             {
             }
         }

         private void wbw_Cpt_Navigating(object sender, WebNavigatingEventArgs e)
         {
             try
             {
                 this.ShowBusy();
             }
             catch (Exception)
             {
             }
         }

         /// <summary>
         /// Opens the home page on the navigation stack, passing the same MainPage.
         /// </summary>
         private void TapGestureRecognizer_Tapped_Title(object sender, EventArgs e)
         {
             try
             {
                 accueil page = new accueil() { MainPage = this.MainPage };
                 Navigation.PushAsync(page);
             }
             catch (Exception)
             {
             }
         }
    }
}
