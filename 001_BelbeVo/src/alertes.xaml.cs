/*
 * Shows a list of clubs downloaded as JSON and lets the user switch push-notification alerts on or
 * off for each club. The constructor hides the navigation bar, wires the menu tap and starts
 * DownloadData. DownloadData fetches the clubs, then loads config.xml or writes default settings
 * to it, marks the clubs whose ids appear in the saved notification topics, shares the list
 * through MainPage and binds it sorted by name. Switch changes edit the topic array in conf, and
 * SaveConf writes that array back and subscribes to it, so toggling needs DownloadData to have
 * filled conf first. Other taps open the account, camera and home pages, passing the same MainPage
 * along.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelbeVo.Class;
using Plugin.FirebasePushNotification;

namespace BelbeVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class alertes : ContentPage
    {
        /// <summary>
        /// Assigned by whoever creates this page, after the constructor has run; the club list and
        /// the menu button both go through it.
        /// </summary>
        public MainPage MainPage;
        /// <summary>
        /// Settings read from or written to config.xml; it stays null until DownloadData reaches
        /// its load step, and SwitchCell_OnChanged depends on it.
        /// </summary>
        private Config conf;

        /// <summary>
        /// Reads and writes MainPage.DataCentres, so pages sharing the same MainPage see the
        /// downloaded list.
        /// </summary>
        List<Centre> dataCentres { get { return MainPage.DataCentres; }set { MainPage.DataCentres = value; }}
        int rowIndex = 1;

        public alertes ()
        {
			// Must run before the try block, because BTMenu, busy and LST_Alertes are created
			// here.
			InitializeComponent ();
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);

                //BTMenu
                var tap_BTMenu = new TapGestureRecognizer();
                tap_BTMenu.Tapped += TapGestureRecognizer_Tapped;
                BTMenu.GestureRecognizers.Add(tap_BTMenu);

                // DownloadData is async void, so the constructor returns before the download
                // finishes, and its failures are caught inside it.
                DownloadData(true);

            }
            catch (Exception){}
        }
        
        /// <summary>
        /// Turns the download into the bound list: fetch, parse, load or create settings, mark the
        /// subscribed clubs, publish. It shows an alert when there is no data and stays silent on
        /// any exception.
        /// </summary>
        public async void DownloadData(bool forcedownload = false)
        {
            try
            {
                // The busy indicator covers only the network fetch; it is hidden again before the
                // parsing and file work.
                ShowBusy();

                string result = await DataHelper.DownloadPageAsync3(forcedownload,"https://www.sportclubs.example/fr/flux/centres/");

                HideBusy();

                // A null or empty response is treated as having no connection.
                if(!string.IsNullOrEmpty(result))
                {

                    List<object> tTable = DataHelper.ConvertJSON(result, typeof(Centre));

                    if(tTable != null)
                    {

                        // OfType keeps only the parsed objects that are Centre instances.
                        List<Centre> tCentres = tTable.OfType<Centre>().ToList();
                        if(tCentres != null)
                        {
                            var saveandloadfiles = DependencyService.Get<ISaveAndLoad>();

                            string conff = "";
                            try
                            {
                                conff = await saveandloadfiles.LoadTextAsync("config.xml") ?? "";

                            }
                            catch 
                            {
                                // Default settings used when the first read throws: empty
                                // credentials and only the "general" topic. They are saved and
                                // subscribed, so a new install still gets general alerts.
                                conf = new Config();
                                conf.Mail = "";
                                conf.Pass = "";
                                List<string> tNotif = new List<string>();
                                tNotif.Add("general");
                                conf.Notifications = tNotif.ToArray();
                                
                                string stringconf = DataHelper.SerializeConfig(conf);
                                await saveandloadfiles.SaveTextAsync("config.xml", stringconf);
                                CrossFirebasePushNotification.Current.Subscribe(conf.Notifications);
                            }


                            // Read again whether or not the defaults were just written, so conf
                            // always comes from what is stored in the file.
                            conff = await saveandloadfiles.LoadTextAsync("config.xml") ?? "";

                            if (!string.IsNullOrEmpty(conff))
                            {
                                conf = DataHelper.DeserializeToConfig(conff);
                            }else
                            {
                                // An empty file gets the same defaults as a failed read.
                                conf = new Config();
                                conf.Mail = "";
                                conf.Pass = "";
                                List<string> tNotif = new List<string>();
                                tNotif.Add("general");
                                conf.Notifications = tNotif.ToArray();
                                
                                string stringconf = DataHelper.SerializeConfig(conf);
                                await saveandloadfiles.SaveTextAsync("config.xml", stringconf);
                                CrossFirebasePushNotification.Current.Subscribe(conf.Notifications);

                            }

                            //notifications
                            if(conf != null && conf.Notifications != null)
                            {
                                // Each saved topic switches on the club whose filiales_id matches
                                // it. With ["general","12"], only the club with id "12" is marked,
                                // because "general" matches no club.
                                foreach (var item in conf.Notifications)
                                {
                                    Centre element = tCentres.Find(x => x.filiales_id == item);
                                    if (element != null)
                                    {
                                        element.Notification = true;
                                    }
                                }
                            }

                            // Goes through the property, so MainPage.DataCentres now holds the new
                            // list.
                            dataCentres = tCentres;
                            
                            // The list is bound on the main thread because the code after the
                            // awaits may not be running there.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                rowIndex = 1;
                                // The ItemsSource is a name-ordered view of the shared list; the
                                // shared list keeps the download order.
                                LST_Alertes.ItemsSource = dataCentres.OrderBy(x=>x.filiales_nom);
                            });
                            

                            saveandloadfiles = null;

                        }else
                        {
                            await this.DisplayAlert("Oups !", "Erreur de récupération des données de la liste des clubs pour les alertes, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
                        }

                        tCentres = null;
                    }else
                    {
                        await this.DisplayAlert("Oups !", "Erreur de récupération des données de la liste des clubs pour les alertes, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
                    }
                    
                }else
                {
                    await this.DisplayAlert("Oups !", "Vous devez être connecté à internet pour télécharger les données, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
                }


            }catch(Exception){}
            
        }
        
        void ShowBusy()
        {
            try
            {
                busy.IsVisible = true;
                busy.IsRunning = true;
            }catch(Exception){}
        }
        
        void HideBusy()
        {
            try
            {
                busy.IsVisible = false;
                busy.IsRunning = false;
            }
            catch (Exception){}
        }
        
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                MainPage.ShowMenu();
            }catch(Exception){}
        }

        void Cell_OnAppearing(System.Object sender, System.EventArgs e)
        {
        }

        void TapGestureRecognizer_Tapped_BTCpt(object sender, EventArgs e)
        {
            try
            {
                    // The selection is cleared so that no row stays highlighted when the user
                    // comes back.
                    compte page = new compte { MainPage = MainPage };
                    LST_Alertes.SelectedItem = null;
                    base.Navigation.PushAsync(page); 
                
            }catch(Exception){}

        }

        async void TapGestureRecognizer_Tapped_BT_Photo(object sender, EventArgs e)
        {
            try
            {
                CameraPage1 cameraPage = new CameraPage1() { MainPage = MainPage };
                // The handler is attached before the modal is shown; CameraPage_OnPhotoResult
                // closes that modal itself.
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

                // The camera modal is closed before the result is checked, so it also closes when
                // the capture fails.
                await Navigation.PopModalAsync();

                if (result.Success)
                {
                    // A successful photo opens the editing page on the normal stack, with the
                    // image, the filter name and the filter image.
                    FullCameraPagePage fullCameraPagePage = new FullCameraPagePage(result.Image, result.NameFilter, result.ImageFilter) { MainPage = MainPage };
                    
                    await Navigation.PushAsync(fullCameraPagePage, true);
                }
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Runs when the user flips a switch and also when the binding sets it. It keeps
        /// conf.Notifications in step with the switches.
        /// </summary>
        void SwitchCell_OnChanged(System.Object sender, Xamarin.Forms.ToggledEventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    SwitchCell switchCell = (SwitchCell)sender;
                    if(switchCell != null)
                    {
                        Centre selectedItem = switchCell.BindingContext as Centre;
                    
                        if(selectedItem != null)
                        {
                            
                                // Works on a copy of the topics. If conf is still null, this
                                // throws, the exception is swallowed, and the change is neither
                                // saved nor subscribed.
                                List<string> notiftmp = conf.Notifications.ToList();
                                // The list's binding sets a saved club's switch on when it is shown:
                                // nothing changes, so nothing is saved or subscribed again.
                                if (switchCell.On == notiftmp.Contains(selectedItem.filiales_id)) return;
                                
                                if(switchCell.On)
                                {
                                    // Find returns null when the id is absent, so the id is added
                                    // only once. Switching on id "12" twice still gives a single
                                    // "12".
                                    if(string.IsNullOrEmpty(notiftmp.Find(x => x == selectedItem.filiales_id)))
                                    {
                                        notiftmp.Add(selectedItem.filiales_id);
                                    }
                                }else if(!switchCell.On)
                                {
                                    notiftmp.Remove(selectedItem.filiales_id);

                                    // The unsubscribe happens here because SaveConf only
                                    // subscribes to the topics that remain.
                                    CrossFirebasePushNotification.Current.Unsubscribe(selectedItem.filiales_id);
                                }
                                
                                conf.Notifications = notiftmp.ToArray();
                                
                                // SaveConf is async void and is not awaited; the handler returns
                                // before the file write finishes.
                                SaveConf();
                            
                        }
                    }
                }
            }
            catch (Exception){}
        }

        /// <summary>
        /// Writes conf to config.xml, then subscribes to every topic in it, including topics that
        /// were already subscribed.
        /// </summary>
        async void SaveConf()
        {
            try
            {
                var saveandloadfiles = DependencyService.Get<ISaveAndLoad>();
                string stringconf = DataHelper.SerializeConfig(conf);
                await saveandloadfiles.SaveTextAsync("config.xml", stringconf);
                CrossFirebasePushNotification.Current.Subscribe(conf.Notifications);
            }
            catch (Exception)
            {
            }
        }

        void TapGestureRecognizer_Tapped_Title(object sender, EventArgs e)
        {
            try
            {
                // Opens the home page with the same MainPage.
                accueil page = new accueil { MainPage = MainPage };
                base.Navigation.PushAsync(page);
                    
            }catch(Exception){}
        }
    }
}
