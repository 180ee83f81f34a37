/*
 * Shows one club (a Centre) in a modal page with three panes, information, timetable and map,
 * which TapGestureRecognizer1_Tapped switches between. The constructor fills the information pane
 * from CentreSelect and turns its HTML opening hours into plain text with HtmlAgilityPack. Opening
 * the timetable downloads the filters and sessions into ListePlanning. pck_SelectedIndexChanged
 * then narrows that list by type, course and time slot and binds the result to listViewRecherche,
 * whose cells Cell_OnAppearing colours. Row taps carry a session id, which is looked up in
 * ListePlanning and passed to MainPage or Row_Tapped; closing the page moves the push topic
 * subscription and pops the modal.
 */
using HtmlAgilityPack;
using Plugin.FirebasePushNotification;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using BelbeVo.Class;
using System.Diagnostics;
using CarouselView.FormsPlugin.Abstractions;

namespace BelbeVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class club : ContentPage
    {
        /// <summary>
        /// The club the page shows, set once in the constructor and read by every pane. If it is
        /// null the info labels stay empty, and each handler that reads its fields ends in its
        /// catch block.
        /// </summary>
        public Centre CentreSelect; 

        /// <summary>
        /// Null until the map tab is opened. A non-null value tells later taps that the map and its
        /// pin already sit in GRD_Map.
        /// </summary>
        Map map;

        /// <summary>
        /// Must be set before the title, calendar or favourite taps, because each of them calls
        /// into it.
        /// </summary>
        public MainPage MainPage;

        public List<Horaire> ListeHoraires;
        public List<Horaire> ListeHorairesAVenir;
        public List<TypeCours> ListeTypeCours;
        public List<Cours> ListeCours;
        public List<Crenaux> ListeCreneaux;
        /// <summary>
        /// Every session of the club. Each filter pass starts from it, and the row taps look ids up
        /// in it, so a session can still be found by id while the filter hides it.
        /// </summary>
        public List<Planning2> ListePlanning;
        /// <summary>
        /// Holds the result of the last type or course filter stage, taken before the slot stage.
        /// Every filter pass overwrites it.
        /// </summary>
        List<Planning2> npBackup;

        public DateTime dateActive;

        /// <summary>
        /// Flips on each cell that appears, so row shades alternate in the order cells appear, not
        /// by their index in the list. A row that scrolls back into view can get the other shade.
        /// </summary>
        private bool isRowEven;

        /// <summary>
        /// Only the info pane is visible at first; the timetable is not downloaded until its tab is
        /// tapped.
        /// </summary>
        public club(Centre c)
        {
         
           
            CentreSelect = c;
            // Must run before the template is set and the labels are filled, because it creates
            // those named controls from the XAML.
            InitializeComponent();
            // The timetable rows are built by HoraireCellTemplate: the session's fields, its taps and its colours.
            listViewRecherche.ItemTemplate = new DataTemplate(new HoraireCellTemplate { root = this }.LoadDataTemplate);
       
            // A failure here leaves the remaining labels and the carousel unset, but the page is
            // still created.
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
                GRD_Info.IsVisible = true;
                GRD_Plan.IsVisible = false;
                GRD_Map.IsVisible = false;
                                       
                if (CentreSelect != null)
                {
                    lbl_filliale.Text = DataHelper.Htmlt_to_Accent(CentreSelect.filiales_nom);
                    lbl_adresse.Text= DataHelper.Htmlt_to_Accent(CentreSelect.filiales_adresse);
                    lbl_cpville.Text= DataHelper.Htmlt_to_Accent(CentreSelect.CPVille);
                    // filiales_horaires_fr holds HTML. Loading it and taking InnerText strips the
                    // tags, and Htmlt_to_Accent is then applied to the text that remains.
                    HtmlDocument doc = new HtmlDocument();
                    doc.LoadHtml(CentreSelect.filiales_horaires_fr);
                    lbl_horaires.Text= DataHelper.Htmlt_to_Accent(doc.DocumentNode.InnerText);
                  
                    //carousel
                    myCarousel.ItemsSource = CentreSelect.GetPhotos;


                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Moves this device's push subscription from the club's own topic (its filiales_id) to the
        /// shared CLUBFERMER topic, then closes the modal. The awaits run in order, so if either
        /// push call fails the pop is skipped and the page stays open.
        /// </summary>
        async void BT_Close_Clicked(object sender, EventArgs e)
        {
            try
            {
                await CrossFirebasePushNotification.Current.SubscribeAsync("CLUBFERMER");
                await CrossFirebasePushNotification.Current.UnsubscribeAsync(CentreSelect.filiales_id.ToString());
                await Navigation.PopModalAsync(true);
         
            }
            catch (Exception)
            {
            }
           
          
        }

        private void BT_CallTo_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The tel: URI is opened on iOS only; on other platforms the tap does nothing.
                // Spaces are removed, so a number written in groups is dialled as one run of
                // digits.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    Device.OpenUri(new Uri("tel:" + CentreSelect.filiales_telephone.Replace(" ", "")));
                }
            }
            catch (Exception)
            {
            }
        }

        private void BT_MailTo_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The address is used as it stands; if the result is not a valid URI, the Uri
                // constructor throws and the catch swallows it.
                Device.OpenUri(new Uri("mailto:"+CentreSelect.filiales_email));
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Handles all three tab buttons, and sender picks the pane. Each branch sets pane
        /// visibility, gives the tapped button the lighter background with a white icon, and gives
        /// the other two the darker background with a blue icon.
        /// </summary>
        private void TapGestureRecognizer1_Tapped(object sender, EventArgs e)
        {
            try
            {
                Color colorActif = Color.FromHex("#18699a");
                Color colorInactif = Color.FromHex("#053552");

                if (sender == BT_Info)
                {
                    GRD_Info.IsVisible = true;
                    GRD_Map.IsVisible = false;
                    GRD_Plan.IsVisible = false;
                    BT_Map.BackgroundColor = colorInactif;
                    BT_Map.Source = "IconeLocBleu.png";
                    BT_Info.BackgroundColor = colorActif;
                    BT_Info.Source = "IconeInfosBlanc.png";
                    BT_Plan.BackgroundColor = colorInactif;
                    BT_Plan.Source = "IconePlanningBleu.png";
                }

                if (sender == BT_Plan)
                {

                    GRD_Plan.IsVisible = true;
                    GRD_Info.IsVisible = false;
                    GRD_Map.IsVisible = false;
                    BT_Map.BackgroundColor = colorInactif;
                    BT_Map.Source = "IconeLocBleu.png";
                    BT_Info.BackgroundColor = colorInactif;
                    BT_Info.Source = "IconeInfosBleu.png";
                    BT_Plan.BackgroundColor = colorActif;
                    BT_Plan.Source = "IconePlanningBlanc.png";
                    
                    // Every tap on the timetable tab downloads the data again, even when it was
                    // loaded before.
                    DownloadData();
                    // The filter runs right away, before DownloadData has finished, because that
                    // method is async void and is not awaited. This call shows whatever
                    // ListePlanning held before. DownloadData shows today's sessions once the data
                    // arrives.
                    pck_SelectedIndexChanged(null, null);
                    // Back to the current week, as Search_Tapped does.
                    btn_WeekNext.Text = "Semaine suivante";
                    btn_WeekNext.CommandParameter = "0";
                    displayDays(0);
                }
                if (sender == BT_Map)
                {
                    GRD_Map.IsVisible = true;
                    GRD_Info.IsVisible = false;
                    GRD_Plan.IsVisible = false;
                    BT_Map.BackgroundColor = colorActif;
                    BT_Map.Source = "IconeLocBlanc.png";
                    BT_Info.BackgroundColor = colorInactif;
                    BT_Info.Source = "IconeInfosBleu.png";
                    BT_Plan.BackgroundColor = colorInactif;
                    BT_Plan.Source = "IconePlanningBleu.png";

                    try
                    {
                        // The map, with the club's pin, is made on the first tap of the map tab only.
                        if (map != null)
                            return;
                        map = new Map
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand

                        };
                        GRD_Map.Children.Add(map);

                        // The pin and the map's centre share this position, built from the club's
                        // latitude and longitude.
                        var position = new Position(CentreSelect.GetLatitude, CentreSelect.GetLongitude);
                        // The pin's address joins street, complement, postcode and town, then
                        // converts the result as the info labels are converted.
                        var pin = new Pin
                        {
                            Type = PinType.Place,
                            Position = position,
                            Label = CentreSelect.filiales_nom,
                            Address = DataHelper.Htmlt_to_Accent(CentreSelect.filiales_adresse + " " + CentreSelect.filiales_complement + ", " + CentreSelect.filiales_codepostal + " " + CentreSelect.filiales_ville)

                        };
                        map.Pins.Add(pin);
                        // Centres the view on the club with a 25-mile radius around it.
                        map.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMiles(25)));
                    }
                    catch (Exception)
                    {
                    }
                }
               
               
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Passes the title tap on to the clubs page through MainPage, then closes this modal
        /// without awaiting the pop.
        /// </summary>
        internal void TapGestureRecognizer_Tapped_Title(object sender, EventArgs e)
        {
            try
            {
                MainPage.clubsPage.TapGestureRecognizer_Tapped_Title(null, null);
                Navigation.PopModalAsync(true);

            }
            catch (Exception)
            {

            }
           

        }

        /// <summary>
        /// forcedownload is passed on to LoadFilters only. As the method is async void, callers
        /// cannot await it, and any failure inside ends at the debug message below.
        /// </summary>
        public async void DownloadData(bool forcedownload = false)
        {
            try
            {
                Debug.WriteLine("**** DOWNLOAD " + CentreSelect.filiales_nom + " ***");
                Debug.WriteLine("Download CI get data");
               
            
                // The filter lists (types, courses, slots) are downloaded and bound to the pickers
                // first, each on its "all" entry; then the club's sessions are downloaded and
                // today's are shown with the day strip.
                await LoadFilters(forcedownload);
                Debug.WriteLine("Download CI get types cours");
                LoadPlanning();
                Debug.WriteLine("Download CI get horaires");

                Debug.WriteLine("**** END DOWNLOAD ***");
            }
            catch (Exception)
            {
                Debug.WriteLine("**** DOWNLOAD ERROR **** ");
            }
        }

        /// <summary>
        /// Shows the activity indicator; HideBusy reverses both settings.
        /// </summary>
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



        /// <summary>
        /// Resets the search. Setting the three picker sources to null drops their old selections
        /// before BindingPickers binds them again, and then the filter runs with the new
        /// selections.
        /// </summary>
        private void lbl_initRecherche_Clicked(object sender, EventArgs e)
        {
            try
            {

                pck_cours.ItemsSource = null;
                pck_typeCours.ItemsSource = null;
                pck_creneaux.ItemsSource = null;
                BindingPickers();

                Device.BeginInvokeOnMainThread(() =>
                {
             
                     listViewRecherche.ItemsSource = null;
                     grdListeViewRecherche.IsVisible = false;
                     lbl_no_event.IsVisible = false;
        
                });
                pck_SelectedIndexChanged(null, null);
            }
            catch (Exception)
            {

            }
        }    

        /// <summary>
        /// Rebuilds the visible list from ListePlanning in up to three stages, each working on the
        /// previous stage's result: course type, then course name, then time slot. A picker's "all"
        /// entry has an empty id and skips its stage. If any picker has no selected item, the cast
        /// and member access throw and the catch leaves the list as it was.
        /// </summary>
        private async void pck_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                List<BelbeVo.Class.Planning2> newP = new List<Planning2>();

                string keyWord="";

                if ( ((TypeCours)pck_typeCours.SelectedItem).id!="")
                {
                    try
                    {
                        keyWord = ((TypeCours)pck_typeCours.SelectedItem).id;
                    }
                    catch (Exception)
                    {
                    }


                    // The type filter compares the course's type (agendas_type) with the selected
                    // type's id. The "all" entry has an empty id and filters nothing.
                    List<Planning2> np = ListePlanning.FindAll(x => x.cours.agendas_type == keyWord);
                    npBackup = np;
                    newP.AddRange(np);
                }
                else
                {
                    npBackup = ListePlanning;
                    newP.AddRange(ListePlanning);
                }

                // This stage matches on the French course name, trimmed and case-insensitive, not
                // on cours_id, so sessions of different courses that share a name all pass.
                if (((BelbeVo.Class.Cours)pck_cours.SelectedItem).cours_id != "")
                {
                    keyWord =  ((BelbeVo.Class.Cours)pck_cours.SelectedItem).cours_translation.fr.cours_libelle;

                    List<Planning2> np = newP.FindAll(x => x.cours.cours_translation.fr.cours_libelle.ToLower().Trim() == keyWord.ToLower().Trim());
                    npBackup = np;
                    newP.Clear();
                    newP.AddRange(np);
                }

                if (((Crenaux)pck_creneaux.SelectedItem).id != "")
                {
                    keyWord = ((Crenaux)pck_creneaux.SelectedItem).id;

                    // A slot id that the switch does not list keeps tri at 0, which selects the
                    // morning bucket.
                    int tri = 0;

                    switch (keyWord)
                    {
                        case "matin":
                            tri = 0;
                            break;
                        case "midi":
                            tri = 1;
                            break;
                        case "apresmidi":
                            tri = 2;
                            break;
                        case "soir":
                            tri = 3;
                            break;
                    }

                    // Sorting by start hour first keeps each bucket in hour order. Sessions in the
                    // same hour have no fixed order, because List.Sort is not stable.
                    newP.Sort((x, y) => DateTime.Parse(x.horaires_debut).Hour.CompareTo(DateTime.Parse(y.horaires_debut).Hour));

                    // The five buckets split the day by start hour. For example, a session
                    // starting at 13:30 has Hour 13, lands in step3 and shows for the midi slot.
                    // horaires_debut is read with DateTime.Parse in the current culture; a string
                    // it cannot read throws, and the list is left unchanged.
                    List<Planning2> step1 = newP.FindAll(x => DateTime.Parse(x.horaires_debut).Hour < 6);
                    List<Planning2> step2 = newP.FindAll(x => DateTime.Parse(x.horaires_debut).Hour >= 6 && DateTime.Parse(x.horaires_debut).Hour < 12);
                    List<Planning2> step3 = newP.FindAll(x => DateTime.Parse(x.horaires_debut).Hour >= 12 && DateTime.Parse(x.horaires_debut).Hour < 14);
                    List<Planning2> step4 = newP.FindAll(x => DateTime.Parse(x.horaires_debut).Hour >= 14 && DateTime.Parse(x.horaires_debut).Hour <19);
                    List<Planning2> step5 = newP.FindAll(x => DateTime.Parse(x.horaires_debut).Hour >= 19 );

                    List<List<Planning2>> all = new List<List<Planning2>>();
                    all.Add(step1);
                    all.Add(step2);
                    all.Add(step3);
                    all.Add(step4);
                    all.Add(step5);

                    // tri picks the slot's bucket, after the one of the night (before 6): "matin"
                    // gives 6 to 11, "midi" 12 and 13, "apresmidi" 14 to 18, "soir" 19 and later.
                    newP = all[tri + 1];

                }
               
                listViewRecherche.ItemsSource = newP;
                grdListeViewRecherche.IsVisible = true;
                // An empty result still shows the list grid, with "Aucun résultat" (lbl_no_event)
                // instead of rows.
                if (newP.Count == 0) lbl_no_event.IsVisible = true;
                else lbl_no_event.IsVisible = false;
            }
            catch (Exception )
            {

            }
        }


        /// <summary>
        /// Runs as each timetable cell appears. It gives the cell the next alternating shade, then
        /// replaces that with red for a cancelled course or amber for an event, matching the
        /// teacher or course label in either spelling or case.
        /// </summary>
        private void Cell_OnAppearing(object sender, EventArgs e)
        {

            try
            {
                ViewCell viewCell = (ViewCell)sender;

                Label l_cours=(Label)(viewCell.View.FindByName("lbl_cours"));
                Label l_prof = (Label)(viewCell.View.FindByName("lbl_prof"));

                if (viewCell.View != null)
                {
                  
                    if (isRowEven)
                    {
                        viewCell.View.BackgroundColor = Color.FromHex("#ffffff");
                       
                    }
                    else
                    {
                        viewCell.View.BackgroundColor = Color.FromHex("#fff6f7");
                    }

                  
                    
                    
                }
                // The flip also happens for a cell without a view, so that cell still takes a
                // place in the alternation.
                isRowEven = !isRowEven;
                if (viewCell.View != null)
                {
                    if (l_prof != null)
                        if (l_prof.Text.Trim()=="Cours Annulé" || l_prof.Text.ToLower().Trim()=="cours annulé")
                        {
                            viewCell.View.BackgroundColor = Color.FromHex("#e84248");
                        }
                    if (l_prof != null)
                        if (l_prof.Text.Trim() == "Evènement" || l_prof.Text.ToLower().Trim() == "événement")
                        {
                            viewCell.View.BackgroundColor = Color.FromHex("#fac024");
                        }
                    if (l_cours != null)
                        if (l_cours.Text.Trim() == "Evènement" || l_cours.Text.ToLower().Trim() == "événement")
                        {
                            viewCell.View.BackgroundColor = Color.FromHex("#fac024");
                        }
                    // For the two trainee course labels the teacher label is blanked, and so is a
                    // teacher label that holds one fixed name.
                    if (l_cours!=null && l_cours.Text.Trim().ToLower()== "stagiaire stagiaire" )
                    {
                        l_prof.Text = "";
                    }
                    if (l_cours != null && l_cours.Text.Trim().ToLower() == "stagiaires stagiaires")
                    {
                        l_prof.Text = "";
                    }
                    if (l_prof != null && l_prof.Text.Trim().ToLower() == "derichebourg" )
                    {
                        l_prof.Text = "";
                    }
                }

            }
            catch (Exception)
            {

            }
           

           
        }

        /// <summary>
        /// The tap parameter is the session's horaires_id, and an empty one ends the handler. The
        /// session is looked up in the full ListePlanning. Its start and end strings become the
        /// appointment's times, with no reminder and busy status.
        /// </summary>
        private void AddCalendar_Clicked(object sender, EventArgs e)
        {
            try
            {

            
            string HoraireID= (((TappedEventArgs)e).Parameter)?.ToString() ?? "";
            if (string.IsNullOrEmpty(HoraireID))
                return;
            Planning2 hp= ListePlanning.Find(x => x.horaires_id == HoraireID);
            if (hp != null)
            {
                DateTime dateDebut = DateTime.Parse(hp.horaires_debut);
                DateTime dateFin = DateTime.Parse(hp.horaires_fin);
                    string title = hp.cours.cours_translation.fr.cours_libelle;
                    string location = CentreSelect.filiales_nom + " " + CentreSelect.filiales_adresse;
                string details = hp.horaires_prof;
                
                // Title, location and details are handed to MainPage: the course name, the club
                // name with its address, and the teacher field.
                MainPage.AddCalendar(dateDebut, dateFin, title, location, details, false, AppointmentReminder.none, AppointmentStatus.busy);
            }

            
            }
            catch (Exception)
            {
            }
            
        }


        /// <summary>
        /// Passes the tap on to Row_Tapped only when the id is present and names a session in
        /// ListePlanning; otherwise nothing happens.
        /// </summary>
        private async void lbl_Cours_Clicked(object sender, EventArgs e)
        {
            string HoraireID = (((TappedEventArgs)e).Parameter)?.ToString() ?? "";
            if (string.IsNullOrEmpty(HoraireID))
                return;
            Planning2 hp = ListePlanning.Find(x => x.horaires_id == HoraireID);
            if (hp == null) return;
            Row_Tapped(sender, e);
           
        }

        /// <summary>
        /// Registers an alert for the tapped session through MainPage, after the same id lookup in
        /// ListePlanning.
        /// </summary>
        private async void Favorite_Tapped(object sender, EventArgs e)
        {
            string HoraireID = (((TappedEventArgs)e).Parameter)?.ToString() ?? "";
            if (string.IsNullOrEmpty(HoraireID))
                return;
            Planning2 hp = ListePlanning.Find(x => x.horaires_id == HoraireID);
            if (hp == null) return;

            MainPage.AddAlerteHoraire(hp);

        }

        /// <summary>
        /// Goes back to the current week with the first day cell highlighted, whichever way the
        /// panel toggle goes.
        /// </summary>
        private void Search_Tapped(object sender, EventArgs e)
        {
            try
            {
                
                btn_WeekNext.Text = "Semaine suivante";
                btn_WeekNext.CommandParameter = "0";
                Color colorActif = Color.FromHex("#0f69af");
                Color colorInactif = Color.FromHex("#5594c4");
                GRD_D0.BackgroundColor = colorActif;
                GRD_D1.BackgroundColor = colorInactif;
                GRD_D2.BackgroundColor = colorInactif;
                GRD_D3.BackgroundColor = colorInactif;
                GRD_D4.BackgroundColor = colorInactif;
                GRD_D5.BackgroundColor = colorInactif;
                GRD_D6.BackgroundColor = colorInactif;
                displayDays(0);

                // This toggles between the filter panel and the schedule view. "Aucun résultat"
                // (lbl_no_event) sits in the list's row: shown only when there is no row.
                if (grd_Filter.IsVisible)
                {
                    grd_Filter.IsVisible = false;
                    grd_club.IsVisible = true;
                    grd_Days.IsVisible = true;
                    // The result list comes back only if a filter pass has already bound a source
                    // to it.
                    grdListeViewRecherche.IsVisible = listViewRecherche.ItemsSource != null;
                    lbl_no_event.IsVisible = !grdListeViewRecherche.IsVisible;
                }
                else
                {
                    grd_Filter.IsVisible = true;
                    grd_club.IsVisible = false;
                    grd_Days.IsVisible = false;
                    lbl_no_event.IsVisible = false;
                    grdListeViewRecherche.IsVisible = false;
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
