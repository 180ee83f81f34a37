/*
 * Drives a class-schedule page: it downloads clubs, course types, courses, slots and sessions into
 * shared lists, binds the four pickers to those same lists, and then narrows ListePlanning into
 * the result list. The narrowing is either by the pickers (pck_SelectedIndexChanged) or by a
 * tapped day of the week (lbl_Day_Tapped). Picker indexes are used directly as positions in
 * ListeCentres, ListeTypeCours, ListeCours and ListeCreneaux, so each picker must stay bound to
 * its matching list. The favourite-club, photo and course-detail handlers share conf and the
 * ClubFav flag, and each awaits GetConfig before reading conf. UI changes made after an await are
 * posted with BeginInvokeOnMainThread, and most handlers catch every exception, which leaves the
 * page as it was.
 */
using CarouselView.FormsPlugin.Abstractions;
using FFImageLoading;
using BelbeVo;
using BelbeVo.Class;
using HtmlAgilityPack;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace BelbeVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class plannings : ContentPage
    {
        /// <summary>
        /// ListeCentres, ListeTypeCours, ListeCours and ListeCreneaux are the item sources of
        /// pck_club, pck_typeCours, pck_cours and pck_creneaux, so a picker's SelectedIndex is read
        /// as a position in the matching list.
        /// </summary>
        public List<Centre> ListeCentres;
        public List<TypeCours> ListeTypeCours;
        public List<Cours> ListeCours;
        public List<Crenaux> ListeCreneaux;
        /// <summary>
        /// Unfiltered sessions. The picker filter and the day filter both build new lists from it
        /// without changing it, and AddCalendar_Clicked and lbl_Cours_Clicked look a tapped session
        /// up in it by horaires_id.
        /// </summary>
        public List<Planning2> ListePlanning;
        /// <summary>
        /// Used to open the side menu and add calendar entries, and handed on to the account,
        /// camera, course-detail and home pages opened from here.
        /// </summary>
        public MainPage MainPage;
        /// <summary>
        /// Day shown by the day strip: now plus the tapped tile's offset plus seven days for each
        /// week in btn_WeekNext.CommandParameter.
        /// </summary>
        public DateTime dateActive;
        /// <summary>
        /// Read only after GetConfig has completed; a non-empty Mail gates the member actions, and
        /// IdClubFav is matched against filiales_id.
        /// </summary>
        public Config conf;

        /// <summary>
        /// Tells Favorite_Tapped whether a tap clears the favourite (true) or sets the selected
        /// club as favourite (false); it always changes together with the ImgFav icon.
        /// </summary>
        public Boolean ClubFav = false;
        /// <summary>
        /// Flipped on every cell appearance to stripe the rows, and it is never reset, so the
        /// stripe follows the order in which cells appear, not the row position.
        /// </summary>
        private bool isRowEven;
        public plannings()
        {
            InitializeComponent();
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
                BTMenu.GestureRecognizers.Add(tapGestureRecognizer);
                // DownloadData is async void and is not awaited, so displayDays(0) runs while the
                // download is still in progress, and exceptions inside the download are handled
                // there, not by the catch below.
                this.LoadConfig();
                this.DownloadData();
                this.displayDays(0);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The forcedownload flag is only passed through to LoadData. The favourite state is set
        /// only when conf holds a non-empty IdClubFav that matches a filiales_id in the freshly
        /// loaded ListeCentres.
        /// </summary>
        public async void DownloadData(bool forcedownload = false)
        {
            try
            {


                this.ShowBusy();

                // config.xml is read first, so LoadData finds the favourite club: it fills the
                // lists and pickers (clubs, types, courses, slots) and searches the favourite's
                // sessions. If anything fails, the catch skips the favourite check, but the busy
                // indicator is still hidden in finally.
                await this.GetConfig();
                await this.LoadData(forcedownload);

                // Example: IdClubFav "12" with a centre whose filiales_id is "12" sets ClubFav and
                // the filled icon. An IdClubFav absent from the list leaves ClubFav and the icon
                // unchanged.
                if (conf != null)
                    if (conf.IdClubFav != null)
                    {
                        if (conf.IdClubFav != "")
                        {
                            var cur = ListeCentres.Find(x => x.filiales_id == conf.IdClubFav);
                            if (cur != null)
                            {
                                this.ClubFav = true;
                                // The icon is set on the main thread because this code runs after
                                // awaits and may not be on the UI thread.
                                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                                {
                                    ImgFav.Source = ImageSource.FromFile("fav_myclub.png");
                                });

                            }

                        }

                    }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                this.HideBusy();


            }
        }

        /// <summary>
        /// Shows and spins the busy indicator. Most async handlers pair it with HideBusy in a
        /// finally block, so the spinner is cleared after both success and failure.
        /// </summary>
        private void ShowBusy()
        {
            try
            {
                this.busy.IsVisible = true;
                this.busy.IsRunning = true;

            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Only sets two properties, so calling it when the indicator is already hidden has no
        /// effect.
        /// </summary>
        private void HideBusy()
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

        /// <summary>
        /// Selects club c in pck_club without raising pck_club_SelectedIndexChanged: the handler is
        /// detached during the assignment and reattached after, and the search then runs once
        /// directly, so LoadConfig does not run as it does on a user's pick. If c is not in
        /// ListeCentres, FindIndex gives -1 and the picker shows no club before the search.
        /// </summary>
        internal void UpdateFavorite(Centre c)
        {
            try
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    this.pck_club.SelectedIndexChanged -= this.pck_club_SelectedIndexChanged;

                    this.pck_club.SelectedIndex = ListeCentres.FindIndex(x => x.filiales_id == c.filiales_id);

                    this.pck_club.SelectedIndexChanged += this.pck_club_SelectedIndexChanged;

                    this.pck_SelectedIndexChanged(null, null);
                });

            }
            catch
            {

            }
        }

        /// <summary>
        /// Acts only on a real selection. An index of -1, as when the picker's source is reset,
        /// runs nothing.
        /// </summary>
        private void pck_club_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A club chosen in the picker is offered as favourite, then its sessions are searched.
            if (this.pck_club.SelectedIndex > -1)
            {
                this.LoadConfig();
                this.pck_SelectedIndexChanged(sender, e);
            }
        }

        /// <summary>
        /// Binds each picker to its list on the main thread. The same list instances are used, so a
        /// picker index stays a direct position in the list that the handlers read.
        /// </summary>
        private void BindingPickers()
        {

            try
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    this.pck_club.ItemsSource = ListeCentres;
                    this.pck_typeCours.ItemsSource = ListeTypeCours;
                    this.pck_cours.ItemsSource = ListeCours;
                    this.pck_creneaux.ItemsSource = ListeCreneaux;

                });

            }
            catch (Exception ex)
            {
            }




        }

        private void Filter_Tapped(object sender, EventArgs e)
        {


        }

        /// <summary>
        /// Opens the side menu through MainPage; nothing happens on the page itself.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                this.MainPage.ShowMenu();

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Pushes a new account page with MainPage handed on; the push is not awaited.
        /// </summary>
        private void TapGestureRecognizer_Tapped_BTCpt(object sender, EventArgs e)
        {
            try
            {

                compte cp = new compte { MainPage = this.MainPage };

                this.Navigation.PushAsync(cp, true);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Offers profile-photo actions only to a member with a Mail in conf. Whether "Supprimer"
        /// is offered depends on the path stored under the UrlPhoto application property. The
        /// chosen action is matched by its exact label, so the sheet labels and the comparisons
        /// below must stay identical.
        /// </summary>
        private async void TapGestureRecognizer_Tapped_BT_Photo(object sender, EventArgs e)
        {
            try
            {
                // The signed-in member is the e-mail that the account pages keep in config.xml.
                await this.GetConfig();
                if (!string.IsNullOrEmpty(conf?.Mail))
                {
                    // The "as string" conversion makes a missing key or a non-string value count
                    // as empty, just like an empty path.
                    Application.Current.Properties.TryGetValue("UrlPhoto", out object UrlPhoto);
                    string myChoice = "";
                    if (string.IsNullOrEmpty(UrlPhoto as string))
                    {
                        myChoice = await this.DisplayActionSheet("Choisissez une action.", "Fermer", null, "Consulter ma photo", "Choisir une image dans la bibliothèque", "Prendre une photo");
                    }
                    else
                    {
                        myChoice = await this.DisplayActionSheet("Choisissez une action.", "Fermer", null, "Consulter ma photo", "Choisir une image dans la bibliothèque", "Prendre une photo", "Supprimer");

                    }
                    if (myChoice == "Prendre une photo")
                    {
                        CameraPage1 cp = new CameraPage1
                        {
                            MainPage = this.MainPage
                        };

                        // Subscribed before the modal push, so a result raised while the camera
                        // page is open reaches this page.
                        cp.OnPhotoResult += this.CameraPage_OnPhotoResult;


                        await this.Navigation.PushModalAsync(cp, true);
                    }
                    else if (myChoice == "Choisir une image dans la bibliothèque")
                    {
                        // A cancelled pick returns null and ends the handler with nothing changed
                        // and no busy indicator shown.
                        var file = await MediaPicker.PickPhotoAsync();

                        if (file == null)
                        {

                            return;
                        }


                        this.ShowBusy();
                        // The upload runs on a worker thread through Task.Run, with the busy
                        // indicator shown around it, and the indicator is hidden before the result
                        // is checked.
                        var res = await Task.Run(() =>
                          BelbeVo.BelbeVoServices.SendPicture2(file.FullPath)
                        );

                        this.HideBusy();


                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // A null result counts as failure: the button picture and the stored
                            // path stay as they were, and only the error alert is shown.
                            if (res != null)
                            {
                                // On success the button shows the local file that was picked, not
                                // a copy downloaded from the server.
                                BTCpt.Source = ImageSource.FromFile(file.FullPath);


                                if (!String.IsNullOrEmpty(file.FullPath))
                                {
                                    // The local file path is saved in the Application properties,
                                    // so it survives restarts. SavePropertiesAsync is not awaited.
                                    Application.Current.Properties ["UrlPhoto"] = file.FullPath;
                                    Application.Current.SavePropertiesAsync();
                                }

                                this.DisplayAlert("Enregistrer une photo", "OK", "OK");
                            }
                            else
                            {
                                this.DisplayAlert("Prendre une photo", "Ooouups ! un problème est survenu...", "OK");
                            }

                        });

                    }
                    else if (myChoice == "Consulter ma photo")
                    {
                        // The photo page receives the whole conf object instead of MainPage.
                        PhotoPage pp = new PhotoPage
                        {
                            ConfigCamera = this.conf
                        };


                        await this.Navigation.PushModalAsync(pp, true);
                    }
                    else if (myChoice == "Supprimer")
                    {
                        try
                        {
                            // Checked again inside the branch, although "Supprimer" is offered
                            // only when a path is stored.
                            if (!string.IsNullOrEmpty(UrlPhoto as string))
                            {
                                var fl = (string)UrlPhoto;

                               

                                // Once Delete returns without throwing, its result is not
                                // inspected: the stored path is emptied and the placeholder
                                // profil.png is restored.
                                var res = await Task.Run(() =>
                               BelbeVo.BelbeVoServices.Delete(fl)
                               );

                               Application.Current.Properties["UrlPhoto"] = "";
                               Application.Current.SavePropertiesAsync();

                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    BTCpt.Source = ImageSource.FromFile("profil.png");
                                    this.DisplayAlert("Supprimer", "Supression réussie", "OK");

                                 });
                            }
                           


                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {

            }
        }

        /// <summary>
        /// Resets the search. Detaching each picker's source clears its selection, and
        /// BindingPickers then rebinds the same lists on the main thread, so the pickers come back
        /// with no selection. The results list, the empty-result label and the club title are
        /// cleared.
        /// </summary>
        private void lbl_initRecherche_Clicked(object sender, EventArgs e)
        {
            try
            {
                this.pck_club.ItemsSource = null;
                this.pck_cours.ItemsSource = null;
                this.pck_typeCours.ItemsSource = null;
                this.pck_creneaux.ItemsSource = null;
                this.BindingPickers();
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    this.listViewRecherche.ItemsSource = null;
                    this.grdListeViewRecherche.IsVisible = false;
                    this.lbl_no_event.IsVisible = false;
                    this.lbl_Club.Text = "";
                });

            }
            catch (Exception ex)
            {
            }
        }




        /// <summary>
        /// Runs the picker search: fetches sessions, then narrows them by club, course type and
        /// course in that order, and shows them sorted by start time. sender and e are not used, so
        /// UpdateFavorite can call it with nulls.
        /// </summary>
        private async void pck_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                this.ShowBusy();
                // The server gives the sessions of the chosen club, type, course and slot.
                await this.LoadListePlanning();

                // Indexes are read after the await, so they reflect the pickers when the sessions
                // arrive, not when the search started.
                var clubIndex = this.pck_club.SelectedIndex;
                var typeCoursIndex = this.pck_typeCours.SelectedIndex;
                var coursIndex = this.pck_cours.SelectedIndex;
                var creneauIndex = this.pck_creneaux.SelectedIndex;

                string club_id = "";
                string typeCours_id = "";
                string cours_id = "";
                string creneau_id = "";


                if (clubIndex > -1)
                {
                    // The index is taken as a position in ListeCentres, which holds only while
                    // pck_club is bound to that same list.
                    var centreSelect = ListeCentres [clubIndex];
                    if (centreSelect != null)
                    {
                        club_id = centreSelect.filiales_id;
                    }
                }

                // The club filter always runs first. With no club or "Tous les clubs" selected
                // club_id stays "", and every club's sessions are kept.
                var flPlanning = this.ListePlanning.Where(v => club_id == "" || v.filiales_id == club_id).ToList();

                if (flPlanning == null)
                {
                    return;
                }
                if (typeCoursIndex > -1)
                {
                    var typeCoursSelect = this.ListeTypeCours [typeCoursIndex];
                    if (typeCoursSelect != null && typeCoursSelect.id != "")
                    {
                        typeCours_id = typeCoursSelect.id;

                        // Each later filter narrows the previous result, so type, class and slot
                        // combine with AND. A picker at index -1 or on its "all" entry adds no
                        // condition. A course's type is its agendas_type.
                        flPlanning = flPlanning.Where(v => v.cours.agendas_type == typeCours_id).ToList();
                    }
                }
                // Example: club sessions of types A, A and B with type A chosen keep two; choosing
                // the course whose cours_id is 7 then keeps only those of the two whose cours_id
                // is 7.
                if (coursIndex > -1)
                {
                    var CoursSelect = this.ListeCours [coursIndex];
                    if (CoursSelect != null && CoursSelect.cours_id != "")
                    {
                        cours_id = CoursSelect.cours_id;

                        flPlanning =
                            flPlanning.Where(v => v.cours_id == cours_id).ToList();
                    }


                }

                if (creneauIndex > -1)
                {
                    var CreneauSelect = this.ListeCreneaux [creneauIndex];
                    if (CreneauSelect != null)
                    {
                        // A session holds no slot: the server has kept only the slot's sessions.
                        creneau_id = CreneauSelect.id;
                    }


                }



                // ItemsSource is cleared first. An empty result leaves the list empty and shows
                // lbl_no_event instead of the results grid.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    this.listViewRecherche.ItemsSource = null;
                    if (flPlanning.Count > 0)
                    {

                        // The list is sorted by horaires_debutFormat and scrolled to its first row.
                        this.listViewRecherche.ItemsSource = flPlanning = flPlanning.OrderBy(p => p.horaires_debutFormat).ToList();

                        // ScrollTo needs an item of the bound list, so flPlanning is reassigned to
                        // the sorted list that was just bound.
                        this.listViewRecherche.ScrollTo(flPlanning [0], ScrollToPosition.Start, true);

                        this.grdListeViewRecherche.IsVisible = true;
                        this.lbl_no_event.IsVisible = false;

                        // A non-empty result also closes the filter panel and shows the header,
                        // the club bar and the day strip again. The empty branch below leaves
                        // grd_club and grd_Days unchanged.
                        this.grd_club.IsVisible = true;
                        this.grd_EnteteFilter.IsVisible = true;
                        this.grd_Filter.IsVisible = false;

                        this.grd_Days.IsVisible = true;
                    }
                    else
                    {
                        this.grdListeViewRecherche.IsVisible = false;
                        this.lbl_no_event.IsVisible = true;
                        this.grd_EnteteFilter.IsVisible = true;
                        this.grd_Filter.IsVisible = false;
                    }
                });




            }
            catch (Exception ex)
            {

            }
            finally
            {
                this.HideBusy();


            }
        }

        /// <summary>
        /// Colours each row as it appears: it alternates white and pale pink, then turns red when
        /// the teacher label says the class is cancelled and amber for events. The event checks run
        /// after the cancellation check, so an event label overrides the red. It also blanks the
        /// teacher label for trainee rows and for one specific teacher name.
        /// </summary>
        private void Cell_OnAppearing(object sender, EventArgs e)
        {
            try
            {

                ViewCell cellule = (ViewCell)sender;
                // The labels are found by the names lbl_cours and lbl_prof in the cell template.
                // When a template lacks one, it is null and the checks that test it for null are
                // skipped.
                Label coursLibelle = (Label)cellule.View.FindByName("lbl_cours");
                Label profNom = (Label)cellule.View.FindByName("lbl_prof");
                if (cellule.View != null)
                {
                    if (isRowEven)
                    {
                        cellule.View.BackgroundColor = Xamarin.Forms.Color.FromHex("#ffffff");
                    }
                    else
                    {
                        cellule.View.BackgroundColor = Xamarin.Forms.Color.FromHex("#fff6f7");
                    }
                }
                // Flipped once per appearance, not per row index, so the stripe colour follows the
                // order in which cells appear.
                isRowEven = !isRowEven;
                if (cellule.View != null)
                {
                    // The lowercased comparison already matches any casing of the same text, for
                    // example "COURS ANNULÉ" becomes "cours annulé", so the exact comparison adds
                    // nothing beyond it.
                    if (profNom != null && (profNom.Text.Trim() == "Cours Annulé" || profNom.Text.ToLower().Trim() == "cours annulé"))
                    {

                        cellule.View.BackgroundColor = Xamarin.Forms.Color.FromHex("#e84248");
                    }

                    // The two comparisons accept two spellings: "Evènement" exactly, or any casing
                    // of "événement" with its other accent.
                    if (profNom != null && (profNom.Text.Trim() == "Evènement" || profNom.Text.ToLower().Trim() == "événement"))
                    {

                        cellule.View.BackgroundColor = Xamarin.Forms.Color.FromHex("#fac024");
                    }

                    if (coursLibelle != null && (coursLibelle.Text.Trim() == "Evènement" || coursLibelle.Text.ToLower().Trim() == "événement"))
                    {

                        cellule.View.BackgroundColor = Xamarin.Forms.Color.FromHex("#fac024");
                    }


                    // Trainee rows, in the singular or plural label, have their teacher name
                    // hidden.
                    if (coursLibelle != null && coursLibelle.Text.Trim().ToLower() == "stagiaire stagiaire")
                    {

                        profNom.Text = "";
                    }

                    if (coursLibelle != null && coursLibelle.Text.Trim().ToLower() == "stagiaires stagiaires")
                    {

                        profNom.Text = "";
                    }


                    if (profNom != null && profNom.Text.Trim().ToLower() == "derichebourg")
                    {

                        profNom.Text = "";
                    }

                }
            }
            catch (Exception ex)
            {
            }
        }




        /// <summary>
        /// The tap's Parameter carries the session's horaires_id. The session is found in
        /// ListePlanning, and its start and end strings are parsed with DateTime.Parse under the
        /// current culture. The entry gets the French course label, the club name followed by its
        /// address and the teacher, with no reminder and busy status. An unparsable time throws,
        /// the catch ends the handler, and no entry is added.
        /// </summary>
        private void AddCalendar_Clicked(object sender, EventArgs e)
        {
            try
            {

                var HoraireID = ((TappedEventArgs)e).Parameter.ToString() ?? "";

                if (!string.IsNullOrEmpty(HoraireID))
                {
                    var h = ListePlanning.Find(x => x.horaires_id == HoraireID);
                    if (h != null)
                    {
                        var centre = this.GetCentreSelect(h.filiales_id);

                        var debut = DateTime.Parse(h.horaires_debut);
                        var fin = DateTime.Parse(h.horaires_fin);

                        MainPage.AddCalendar(
                                    debut, fin,
                                   h.cours.cours_translation.fr.cours_libelle,
                                 centre.filiales_nom + " " + centre.filiales_adresse,
                                 h.horaires_prof, false, AppointmentReminder.none, AppointmentStatus.busy);



                    }
                }







            }
            catch (Exception ex)
            {
            }
        }



        /// <summary>
        /// Opens the detail of the tapped session. For a signed-in member it first asks the server
        /// whether the course is a favourite and passes the response string on as-is; with no
        /// member or no reply it stays "false".
        /// </summary>
        private async void lbl_Cours_Clicked(object sender, EventArgs e)
        {
            try
            {
                this.ShowBusy();
                var HoraireID = ((TappedEventArgs)e).Parameter.ToString() ?? "";

                if (!string.IsNullOrEmpty(HoraireID))
                {
                    var h = ListePlanning.Find(x => x.horaires_id == HoraireID);
                    if (h != null)
                    {
                        var centre = this.GetCentreSelect(h.filiales_id);

                        var debut = DateTime.Parse(h.horaires_debut);
                        var fin = DateTime.Parse(h.horaires_fin);

                        string isFavorite = "false";

                        await this.GetConfig();
                        if (!string.IsNullOrEmpty(conf?.Mail))
                        {
                            var favorite = await BelbeVoServices.SendGetFavoriteCour(conf.Mail, h.cours_id);

                            if (favorite != null)
                            {
                                isFavorite = favorite.response;
                            }
                        }
                        // The detail page receives the session itself with the club name, the
                        // formatted start and the address, plus this page as planningsPage.
                        var detailPlanning = new ClubcoursDetail(h.cours_id, centre.filiales_nom, h.horaires_debutFormat, h, centre.filiales_adresse)
                        {
                            coursFavorie = isFavorite,
                            MainPage = this.MainPage,
                            planningsPage = this
                        };


                        // PushModalAsync is not awaited, so finally hides the busy indicator while
                        // the push is still running.
                        this.Navigation.PushModalAsync(detailPlanning);



                    }
                }

            }
            catch (Exception ex)
            {

            }
            finally
            {
                this.HideBusy();
            }
        }

        /// <summary>
        /// Returns the centre whose filiales_id matches, or null when none matches or when
        /// ListeCentres is still null, since the exception raised by Find on a null list is caught.
        /// </summary>
        private Centre GetCentreSelect(string filliale_id)
        {
            Centre cnselect = null;
            try
            {


                cnselect = this.ListeCentres.Find(x => x. filiales_id == filliale_id);



            }
            catch (Exception ex)
            {
            }

            return cnselect;
        }

        /// <summary>
        /// Pushes a new home page with MainPage handed on; the push is not awaited.
        /// </summary>
        internal void TapGestureRecognizer_Tapped_Title(object sender, EventArgs e)
        {
            try
            {
                accueil accueilPage = new accueil { MainPage = this.MainPage };

                this.Navigation.PushAsync(accueilPage, true);
            }
            catch (Exception ex)
            {

            }
        }


        /// <summary>
        /// Toggles the favourite club for a signed-in member; without a Mail in conf nothing
        /// happens. Setting needs a selected club and a reply with a non-null response. Example:
        /// with the club at index 2 selected, its filiales_id and the mail are sent, and on such a
        /// reply ClubFav becomes true and the filled icon shows.
        /// </summary>
        private async void Favorite_Tapped(object sender, EventArgs e)
        {

            try
            {
                this.ShowBusy();

                await this.GetConfig();
                if (!string.IsNullOrEmpty(conf?.Mail))
                {
                    // When ClubFav is true, a tap removes the favourite by sending an empty club
                    // id. The flag and icon are cleared only when the server accepts it.
                    if (this.ClubFav)
                    {
                        // An early return here still runs finally, so the spinner is hidden.
                        var json = await BelbeVoServices.SendUpdateFavorite("", conf.Mail);
                        if (json == null) return;

                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                        {
                            ImgFav.Source = ImageSource.FromFile("fav_clear.png");
                        });


                        // The flag is cleared on this thread while the icon change is only posted,
                        // so both follow the server's reply.
                        this.ClubFav = false;
                    }
                    else
                    {
                        if (this.pck_club.SelectedIndex > -1)
                        {
                            var centreSelect = ListeCentres [this.pck_club.SelectedIndex];
                            if (centreSelect != null)
                            {
                                var result = await BelbeVoServices.SendUpdateFavorite(centreSelect.filiales_id, conf.Mail);

                                if (result != null)
                                {
                                    if (result.response != null)
                                    {

                                        this.ClubFav = true;




                                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                                        {
                                            ImgFav.Source = ImageSource.FromFile("fav_myclub.png");
                                        });



                                    }
                                }



                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                this.HideBusy();

            }

        }

        /// <summary>
        /// Toggles the filter panel. In both cases it first goes back to the current week (the
        /// button text and CommandParameter "0"), highlights the first day tile and calls
        /// displayDays(0).
        /// </summary>
        private void Search_Tapped(object sender, EventArgs e)
        {

            try
            {
                this.btn_WeekNext.Text = "Semaine suivante";
                this.btn_WeekNext.CommandParameter = "0";
                var colorActif = Xamarin.Forms.Color.FromHex("#0f69af");

                var colorInactif = Xamarin.Forms.Color.FromHex("#5594c4");

                this.GRD_D0.BackgroundColor = colorActif;
                this.GRD_D1.BackgroundColor = colorInactif;
                this.GRD_D2.BackgroundColor = colorInactif;
                this.GRD_D3.BackgroundColor = colorInactif;
                this.GRD_D4.BackgroundColor = colorInactif;
                this.GRD_D5.BackgroundColor = colorInactif;
                this.GRD_D6.BackgroundColor = colorInactif;
                this.displayDays(0);


                // Closing the panel restores the header, club bar and day strip. Opening it hides
                // them along with the results and the empty-result label.
                if (this.grd_Filter.IsVisible)
                {
                    this.grd_Filter.IsVisible = false;
                    this.grd_EnteteFilter.IsVisible = true;// agrandie entete
                    this.grd_club.IsVisible = true;//afficher club
                    this.grd_Days.IsVisible = true; // afficher jour
                    // "Aucun résultat" sits in the list's row: shown only when there is no row.
                    this.grdListeViewRecherche.IsVisible = this.listViewRecherche.ItemsSource != null;
                    this.lbl_no_event.IsVisible = !this.grdListeViewRecherche.IsVisible;
                }
                else
                {
                    this.grd_Filter.IsVisible = true;
                    this.grd_EnteteFilter.IsVisible = false;//retetir entete
                    this.grd_club.IsVisible = false;//retirer club
                    this.grd_Days.IsVisible = false; // retir jour
                    this.lbl_no_event.IsVisible = false;
                    this.grdListeViewRecherche.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Highlights the tapped day tile, then shows that day's sessions from ListePlanning
        /// without any server call. The tile's Parameter is its day offset, and
        /// btn_WeekNext.CommandParameter holds the week offset.
        /// </summary>
        private void lbl_Day_Tapped(object sender, EventArgs e)
        {
            try
            {
                var colorActif = Xamarin.Forms.Color.FromHex("#0f69af");

                var colorInactif = Xamarin.Forms.Color.FromHex("#5594c4");
                // Exactly one of the seven tiles gets the active colour. A sender that matches
                // none of them leaves the colours as they were, but still filters below.
                if (sender == GRD_D0)
                {
                    this.GRD_D0.BackgroundColor = colorActif;
                    this.GRD_D1.BackgroundColor = colorInactif;
                    this.GRD_D2.BackgroundColor = colorInactif;
                    this.GRD_D3.BackgroundColor = colorInactif;
                    this.GRD_D4.BackgroundColor = colorInactif;
                    this.GRD_D5.BackgroundColor = colorInactif;
                    this.GRD_D6.BackgroundColor = colorInactif;
                }
                else if (sender == GRD_D1)
                {
                    this.GRD_D0.BackgroundColor = colorInactif;
                    this.GRD_D1.BackgroundColor = colorActif;
                    this.GRD_D2.BackgroundColor = colorInactif;
                    this.GRD_D3.BackgroundColor = colorInactif;
                    this.GRD_D4.BackgroundColor = colorInactif;
                    this.GRD_D5.BackgroundColor = colorInactif;
                    this.GRD_D6.BackgroundColor = colorInactif;

                }
                else if (sender == GRD_D2)
                {
                    this.GRD_D0.BackgroundColor = colorInactif;
                    this.GRD_D1.BackgroundColor = colorInactif;
                    this.GRD_D2.BackgroundColor = colorActif;
                    this.GRD_D3.BackgroundColor = colorInactif;
                    this.GRD_D4.BackgroundColor = colorInactif;
                    this.GRD_D5.BackgroundColor = colorInactif;
                    this.GRD_D6.BackgroundColor = colorInactif;

                }
                else if (sender == GRD_D3)
                {
                    this.GRD_D0.BackgroundColor = colorInactif;
                    this.GRD_D1.BackgroundColor = colorInactif;
                    this.GRD_D2.BackgroundColor = colorInactif;
                    this.GRD_D3.BackgroundColor = colorActif;
                    this.GRD_D4.BackgroundColor = colorInactif;
                    this.GRD_D5.BackgroundColor = colorInactif;
                    this.GRD_D6.BackgroundColor = colorInactif;
                }
                else if (sender == GRD_D4)
                {
                    this.GRD_D0.BackgroundColor = colorInactif;
                    this.GRD_D1.BackgroundColor = colorInactif;
                    this.GRD_D2.BackgroundColor = colorInactif;
                    this.GRD_D3.BackgroundColor = colorInactif;
                    this.GRD_D4.BackgroundColor = colorActif;
                    this.GRD_D5.BackgroundColor = colorInactif;
                    this.GRD_D6.BackgroundColor = colorInactif;
                }
                else if (sender == GRD_D5)
                {
                    this.GRD_D0.BackgroundColor = colorInactif;
                    this.GRD_D1.BackgroundColor = colorInactif;
                    this.GRD_D2.BackgroundColor = colorInactif;
                    this.GRD_D3.BackgroundColor = colorInactif;
                    this.GRD_D4.BackgroundColor = colorInactif;
                    this.GRD_D5.BackgroundColor = colorActif;
                    this.GRD_D6.BackgroundColor = colorInactif;
                }
                else if (sender == GRD_D6)
                {
                    this.GRD_D0.BackgroundColor = colorInactif;
                    this.GRD_D1.BackgroundColor = colorInactif;
                    this.GRD_D2.BackgroundColor = colorInactif;
                    this.GRD_D3.BackgroundColor = colorInactif;
                    this.GRD_D4.BackgroundColor = colorInactif;
                    this.GRD_D5.BackgroundColor = colorInactif;
                    this.GRD_D6.BackgroundColor = colorActif;
                }



                if (sender != null)
                {
                    var param = ((TappedEventArgs)e).Parameter.ToString() ?? "";

                    if (!string.IsNullOrEmpty(param))
                    {


                        double NumberOfDay = 0;

                        // The TryParse results are not checked, so an unparsable offset stays 0
                        // and counts as the first day of the chosen week.
                        double.TryParse(param, out NumberOfDay);

                        int nombreSemaine = 0;

                        int.TryParse(btn_WeekNext.CommandParameter.ToString(), out nombreSemaine);


                        // Example: tile offset 2 and week offset 1 give now plus 9 days.
                        dateActive = DateTime.Now.AddDays(NumberOfDay + (nombreSemaine * 7));

                        List<Planning2> lsJ;

                        // Comparing formatted dates tests only the calendar day. Today's list
                        // drops sessions whose start time has already passed, while other days
                        // keep all their sessions.
                        if (dateActive.ToString("dd-MM-yyyy") == DateTime.Now.ToString("dd-MM-yyyy"))
                        {
                            // horaires_date is compared as a yyyy-MM-dd string, so it must hold
                            // that exact format to match.
                            lsJ = ListePlanning.Where(x => x.horaires_debut_DateTime >= DateTime.Now && x.horaires_date == DateTime.Now.ToString("yyyy-MM-dd")).ToList();
                        }
                        else
                        {
                            lsJ = ListePlanning.Where(x => x.horaires_date == dateActive.ToString("yyyy-MM-dd")).ToList();
                        }



                        // Same display rules as the picker search: results are sorted by start and
                        // scrolled to the first row, and an empty day shows lbl_no_event.
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                                {
                                    this.listViewRecherche.ItemsSource = null;
                                    if (lsJ != null && lsJ.Count > 0)
                                    {

                                        this.listViewRecherche.ItemsSource = lsJ = lsJ.OrderBy(x => x.horaires_debutFormat).ToList();

                                        this.listViewRecherche.ScrollTo(lsJ [0], ScrollToPosition.Start, true);
                                        this.grdListeViewRecherche.IsVisible = true;
                                        this.lbl_no_event.IsVisible = false;


                                        this.grd_club.IsVisible = true;
                                        this.grd_EnteteFilter.IsVisible = true;
                                        this.grd_Filter.IsVisible = false;

                                        this.grd_Days.IsVisible = true;


                                    }
                                    else
                                    {
                                        this.grdListeViewRecherche.IsVisible = false;
                                        this.lbl_no_event.IsVisible = true;
                                        this.grd_EnteteFilter.IsVisible = true;
                                        this.grd_Filter.IsVisible = false;
                                    }

                                });

                    }
                }





            }
            catch (Exception ex)
            {
            }
        }




    }




}
