/*
 * Lets the user choose a favourite club from a downloaded list of centres, and saves that choice
 * in config.xml. At construction, DownloadData fetches and parses the centres, sorts them by name,
 * and puts an "Aucun favori" entry first. It then loads or creates the config and preselects the
 * saved favourite. Every later selection change writes the chosen filiales_id back into conf and
 * saves it. The tap handlers use the MainPage field to open the menu, account and camera pages,
 * and to pass the final choice to MainPage.planningsPage, so the page that creates this one must
 * set MainPage first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelbeVo.Class;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Favori : ContentPage
	{
		/// <summary>
		/// Set by the page that creates this one; the tap handlers call into it and pass it on to
		/// child pages.
		/// </summary>
		public MainPage MainPage;
		/// <summary>
		/// Shared between DownloadData, which fills it from config.xml, and the selection handler,
		/// which changes IdClubFav and saves it through SaveConf.
		/// </summary>
		Config conf;
		/// <summary>
		/// Centres in download order, kept for looking up the saved favourite by id.
		/// </summary>
		List<Centre> dataCentres;

		public Favori ()
		{
			InitializeComponent ();
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
               // DownloadData is async void, so the constructor returns before the list is filled;
               // the list shows later.
               DownloadData(true);
            }
            catch (Exception ex)
            {
                
            }
		}

        public async void DownloadData(bool forcedownload=false)
        {
            try
            {
                // The busy indicator only covers the download, not the parsing or the config
                // loading that follow.
                ShowBusy();

                //Télécharger le contenu
                var strJSON = await DataHelper.DownloadPageAsync3(forcedownload, "https://www.clubs.example/fr/flux/centres/");                

                HideBusy();

                if (!string.IsNullOrEmpty(strJSON))
                {
                    var listeCentres = DataHelper.ConvertJSON(strJSON, typeof(Centre));

                    //Charger les données téléchargées
                    if (listeCentres is not null)
                    {
                        // OfType keeps only the Centre items from the converted list.
                        var data = listeCentres.OfType<Centre>().ToList();

                        if (data is not null)
                        {

                            dataCentres = data;

                            // A sorted copy is made for display, so dataCentres keeps its download
                            // order.
                            var lstC = dataCentres.OrderBy(x => x.filiales_nom).ToList();
                            // The placeholder has an empty id, so choosing it stores "" as
                            // IdClubFav, which the check below treats as no favourite.
                            Centre aucunFavori = new Centre();
                            aucunFavori.filiales_nom = "Aucun favori";
                            aucunFavori.filiales_id = "";
                            lstC.Insert(0, aucunFavori);

                            //Lire la valeur du club favori                            
                            ISaveAndLoad saveload = DependencyService.Get<ISaveAndLoad>();

                            string xmlconf = "";
                            // If this first read throws, a default config is written before the
                            // second read: empty mail and password, and notifications set to
                            // ["general"], which are also subscribed to.
                            try
                            {
                                xmlconf = await saveload.LoadTextAsync("config.xml");
                                xmlconf ??= "";
                            }
                            catch
                            {
                                //Config manquante
                                conf = new Config();
                                conf.Mail = "";
                                conf.Pass = "";
                                List<string> lstNotif = new List<string>();
                                lstNotif.Add("general");
                                conf.Notifications = lstNotif.ToArray();

                                string dataconf = DataHelper.SerializeConfig(conf);
                                await saveload.SaveTextAsync("config.xml", dataconf);

                                //Souscription aux notifications
                                Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.Subscribe(conf.Notifications);
                            }
                            
                            
                            // The file is read again whichever path ran above, so conf is rebuilt
                            // from what is on disk.
                            xmlconf = await saveload.LoadTextAsync("config.xml");
                            xmlconf ??= "";

                            // If the text is empty, conf keeps its earlier value, which can still
                            // be null; in that case later selections are not saved.
                            if (!string.IsNullOrEmpty(xmlconf))
                            {
                                conf = DataHelper.DeserializeToConfig(xmlconf);
                            }



                            // The control is updated through BeginInvokeOnMainThread after the
                            // awaits above.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                MyFavorite.ItemsSource = lstC;

                                // Example: IdClubFav "12" selects the centre whose filiales_id is
                                // "12"; an empty or missing id selects the placeholder at index 0.
                                if (conf != null && !string.IsNullOrEmpty(conf.IdClubFav))
                                {
                                    var centreFav = dataCentres.Where(x => x.filiales_id == conf.IdClubFav).FirstOrDefault();

                                    // If the saved id matches no downloaded centre, no item is
                                    // preselected.
                                    if (centreFav != null)
                                    {
                                        MyFavorite.SelectedItem = centreFav;
                                    }
                                }
                                else
                                {
                                    MyFavorite.SelectedIndex = 0;
                                }
                            });
                        }
                        else
                        {
                            await DisplayAlert("Oups !", "Erreur de récupération des données de la liste des clubs pour le choix du club favori, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
                        }

                    }
                    else
                    {
                        await DisplayAlert("Oups !", "Erreur de récupération des données de la liste des clubs pour le choix du club favori, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
                        
                    }

                }
                else
                {
                    await DisplayAlert("Oups !", "Vous devez être connecté à internet pour télécharger les données, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
                    
                }

            }
            catch (Exception ex)
            {

            }

        }
        #region War pour le message Loading
        private void ShowBusy()
        {
            try
            {
                busy.IsVisible = true;
                busy.IsRunning = true;
            }
            catch (Exception ex)
            {

            }
        }


        private void HideBusy()
        {
            try
            {
                busy.IsVisible = false;
                busy.IsRunning = false;
            }
            catch (Exception ex)
            {

            }
        }
        #endregion

        /// <summary>
        /// Opens the side menu owned by MainPage.
        /// </summary>
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                MainPage.ShowMenu();

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// The account page is pushed with animation and gets the same MainPage reference.
        /// </summary>
        private void TapGestureRecognizer_Tapped_BTCpt(object sender, EventArgs e)
        {
            try
            {

                compte FormCpt = new compte();
                FormCpt.MainPage = MainPage;

                Navigation.PushAsync(FormCpt, true);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The result handler is attached before the camera page is shown, so the photo result
        /// comes back to this page.
        /// </summary>
        async void TapGestureRecognizer_Tapped_BT_Photo(object sender, EventArgs e)
        {
            try
            {
                CameraPage1 newForm = new CameraPage1();
                newForm.MainPage = this.MainPage;
                newForm.OnPhotoResult += CameraPage_OnPhotoResult;


                await this.Navigation.PushModalAsync(newForm);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// The camera modal is closed first; only a successful capture opens the full camera page,
        /// which gets the image, filter name and filter image.
        /// </summary>
        async void CameraPage_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {
                await Navigation.PopModalAsync();

                if (result.Success)
                {
                    var newForm = new FullCameraPagePage(result.Image, result.NameFilter, result.ImageFilter);
                    newForm.MainPage = this.MainPage;


                    await Navigation.PushAsync(newForm, true);

                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Serializes the whole conf and overwrites config.xml; it is async void, so callers do not
        /// wait for the write.
        /// </summary>
        async void SaveConf()
        {
            try
            {
                //Enregistrer la configuration
                ISaveAndLoad saveload = DependencyService.Get<ISaveAndLoad>();

                string dataconf = DataHelper.SerializeConfig(conf);
                await saveload.SaveTextAsync("config.xml", dataconf);

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Passes the title tap on to the plannings page with null arguments, then closes this
        /// modal.
        /// </summary>
        private void TapGestureRecognizer_Tapped_Title(object sender, EventArgs e)
        {
            try
            {
                MainPage.planningsPage.TapGestureRecognizer_Tapped_Title(null, null);
                Navigation.PopModalAsync();
                
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Nothing happens when no item is selected; otherwise the selected centre, which may be
        /// the placeholder, goes to the plannings page before the modal is closed.
        /// </summary>
        async void BT_Close_Clicked(object sender, EventArgs e)
        {
            try
            {
                var selTmp = (Centre)MyFavorite.SelectedItem;

                if (selTmp != null)
                {
                    MainPage.planningsPage.UpdateFavorite(selTmp);

                    // The modal is popped through the application's root page navigation, not this
                    // page's own navigation.
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Saves on every change, so the file already holds the choice before the close button is
        /// pressed.
        /// </summary>
        private void MyFavorite_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (sender is null)
                {
                    return;
                }


                // conf stays null until DownloadData has set it, so changes made before that are
                // not saved.
                if (conf != null)
                {
                    var selTmp = (Centre)MyFavorite.SelectedItem;
                    if(selTmp != null)
                    {
                        conf.IdClubFav = selTmp.filiales_id;
                        SaveConf();
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
    }


}
