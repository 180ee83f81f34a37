/*
 * Drives the info and planning tabs of the club page for the selected centre. The info tab shows
 * address, hours and photos. The planning tab fetches course types and courses from the web feeds
 * into pickers, each headed by a catch-all entry with an empty id, and builds fixed time-slot
 * choices; LoadPlanning later reads the picker selections to build a query URL. The filter lists
 * are kept in the page's fields and reloaded only when one is missing or a stored preference flag
 * asks for it. A busy indicator wraps both network paths and is hidden both on success and after
 * an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Xamarin.Essentials;
using BelbeVo.Class;


namespace BelbeVo
{
    public partial class club : ContentPage
    {
	   
	    public club ()
	    {
		    InitializeComponent ();
            
        }

        /// <summary>
        /// Each tab method sets all three header buttons and all three grids, so nothing from the
        /// previously shown tab stays visible or highlighted.
        /// </summary>
        private void displayInfo()
        {
            titre.Source = "title.png";
            BT_Info.Source = "title_on.png";
            BT_Plan.Source = "title_off.png";
            BT_Map.Source = "title_off.png";

            GRD_Info.IsVisible = true;
            GRD_Plan.IsVisible = false;
            GRD_Map.IsVisible = false;
        }

        /// <summary>
        /// The content comes from CentreSelect, which has to be set before this tab is opened; when
        /// it is null only an error alert appears and the labels keep their earlier text.
        /// </summary>
        private async void BT_Info_Clicked(object sender, EventArgs e)
        {
            displayInfo();


            // Fill Centre
            if (CentreSelect != null)
            {
                lbl_filliale.Text = CentreSelect.filiales_nom ;

                // Newlines in the stored address and hours are replaced by spaces, so the text
                // reads as one run instead of breaking at the stored line ends.
                lbl_adresse.Text     = CentreSelect.filiales_adresse.Replace("\n", " ");
                lbl_cpville.Text     = CentreSelect.CPVille;

                myCarousel.ItemsSource = CentreSelect.GetPhotos;

                lbl_horaires.Text    = CentreSelect.filiales_horaires_fr.Replace("\n", " ");
            }

            else
            {
                await DisplayAlert("Erreur", "Erreur de chargement du centre", "Ok");
            }
        }

        private void initPlanning()
        {
            GRD_Plan.IsVisible = true;
            GRD_Info.IsVisible = false;
            GRD_Map.IsVisible = false;

            titre.Source = "title.png";
            BT_Info.Source = "title_off.png";
            BT_Plan.Source = "title_on.png";
            BT_Map.Source = "title_off.png";
        }

        private void BT_Plan_Clicked(object sender, EventArgs e)
        {
            initPlanning();
            // The update flag is read and then removed, so a forced download happens only on the
            // first planning click after the flag was stored; later clicks reuse the lists already
            // held.
            Boolean update = Preferences.Get(Constants.PREF_club_update, false);
            Boolean forcedownload = false;

            if (update == true)
            {
                forcedownload = true;
                Preferences.Remove(Constants.PREF_club_update);
            }

            // A missing list also triggers a reload of all three, but forcedownload stays false in
            // that case; only the preference flag passes true to DownloadPageAsync3.
            if (ListeCreneaux == null || ListeTypeCours == null || ListeCours == null || update == true)
            {
                LoadFilters(forcedownload);
            }
        }

        /// <summary>
        /// Runs the course-type list, the course list and the time slots in sequence, then binds
        /// all three to the pickers. An empty response or a failed conversion shows an alert and
        /// leaves that list as it was, but the method still goes on to the next list and to the
        /// binding.
        /// </summary>
        private async Task LoadFilters(Boolean forcedownload)
        {
            try
            {
                ShowBusy();

                // Add Type Cours
                string json = await DataHelper.DownloadPageAsync3(forcedownload, "https://www.sportclub.example/fr/flux/listeTypeCours/");

                if (!string.IsNullOrEmpty(json))
                {
                    List<TypeCours> list = DataHelper.ConvertJSON2<TypeCours>(json);

                    if (list != null)
                    {
                        // The list is sorted before the catch-all entry goes in at index 0, so
                        // that entry stays first whatever its label; its empty id makes
                        // LoadPlanning skip the typecours parameter.
                        ListeTypeCours = list.OrderBy(x => x.libelle).ToList();
                        TypeCours tous = new TypeCours();
                        tous.libelle = "Tous les types de cours";
                        tous.id = "";
                        ListeTypeCours.Insert(0, tous);
                    }
                    else
                    {
                        await DisplayAlert("Oups !", "Erreur de récupération des données de " +
                                                    "la liste des clubs pour le planning, veuillez vérifier la " +
                                                    "connexion et redémarrer l'application", "J'ai compris");
                    }
                }
                else
                {
                    await DisplayAlert("Oups !", "Vous devez être connecté à internet pour télécharger " +
                                                "les données, veuillez vérifier la " +
                                                "connexion et redémarrer l'application", "J'ai compris");
                }




                // Add Cours
                string json2 = await DataHelper.DownloadPageAsync3(forcedownload, "https://www.sportclub.example/fr/flux/cours/");

                if (!string.IsNullOrEmpty(json2))
                {
                    List<Cours> list = DataHelper.ConvertJSON2<Cours>(json2);

                    if (list != null)
                    {
                        // Sorting reads cours_translation.fr.cours_libelle, so an entry without
                        // either nested object throws here; the catch then hides the busy
                        // indicator and the pickers are not bound.
                        ListeCours = list.OrderBy(x => x.cours_translation.fr.cours_libelle).ToList();
                        Cours tous = new Cours();
                        // The nested objects are created so the picker's display path
                        // cours_translation.fr.cours_libelle also resolves for the catch-all
                        // entry.
                        tous.cours_translation = new Cours.CoursTranslation();
                        tous.cours_translation.fr = new Cours.Fr();
                        tous.cours_translation.fr.cours_libelle = "Tous les cours";
                        tous.cours_id = "";
                        ListeCours.Insert(0, tous);
                    }
                    else
                    {
                        await DisplayAlert("Oups !", "Erreur de récupération des données de " +
                                                    "la liste des clubs pour le planning, veuillez vérifier la " +
                                                    "connexion et redémarrer l'application", "J'ai compris");
                    }
                }
                else
                {
                    await DisplayAlert("Oups !", "Vous devez être connecté à internet pour télécharger " +
                                                "les données, veuillez vérifier la " +
                                                "connexion et redémarrer l'application", "J'ai compris");
                }


                // Create Liste Créneaux
                ListeCreneaux = new List<Crenaux>();
                // Slot ids are sent as the crenaux query value; the first id is empty, so choosing
                // it adds no filter.
                ListeCreneaux.Add(new Crenaux() { id = "", libelle = "Tous les créneaux" });
                ListeCreneaux.Add(new Crenaux() { id = "matin", libelle = "Matin" });
                ListeCreneaux.Add(new Crenaux() { id = "midi", libelle = "Midi" });
                ListeCreneaux.Add(new Crenaux() { id = "apresmidi", libelle = "Après-midi" });
                ListeCreneaux.Add(new Crenaux() { id = "soir", libelle = "Soir" });

                BindingPickers();

                HideBusy();
            }
            catch (Exception ex)
            {
                // After an exception no alert is shown and the pickers keep their earlier binding;
                // only the busy indicator is cleared.
                HideBusy();
            }
        }


        /// <summary>
        /// Each picker shows a property path of its items and is set to index 0, the catch-all
        /// entry, so an unfiltered search is the default.
        /// </summary>
        private void BindingPickers()
        {
            pck_typeCours.BindingContext = pck_cours.BindingContext = pck_creneaux.BindingContext = ListeCreneaux;

            pck_typeCours.ItemsSource = ListeTypeCours;
            pck_typeCours.ItemDisplayBinding = new Binding("libelle");
            pck_typeCours.SelectedIndex = 0;

            pck_cours.ItemsSource = ListeCours;
            pck_cours.ItemDisplayBinding = new Binding("cours_translation.fr.cours_libelle");
            pck_cours.SelectedIndex = 0;

            pck_creneaux.ItemsSource = ListeCreneaux;
            pck_creneaux.ItemDisplayBinding = new Binding("libelle");
            pck_creneaux.SelectedIndex = 0;
        }




        /// <summary>
        /// Fetches the schedule for the current centre and picker choices, then shows only today's
        /// sessions that have not started yet. The feed call here never forces a download.
        /// </summary>
        async private void LoadPlanning()
		{
            ShowBusy();

            try
            {
                displayDays(0);

                // Day 0 gets the darker blue and the six following day cells get the lighter blue,
                // which marks the first day as the selected one.
                Color backColorD0 = Color.FromHex("#0f69af");
                Color backColorDPlus = Color.FromHex("#5594c4");

                GRD_D0.BackgroundColor = backColorD0;
                GRD_D1.BackgroundColor = backColorDPlus;
                GRD_D2.BackgroundColor = backColorDPlus;
                GRD_D3.BackgroundColor = backColorDPlus;
                GRD_D4.BackgroundColor = backColorDPlus;
                GRD_D5.BackgroundColor = backColorDPlus;
                GRD_D6.BackgroundColor = backColorDPlus;

                // Parameters are added as name=value& in a fixed order: centre, course type,
                // course, time slot. The ids are inserted as they are.
                string url = "https://www.sportclub.example/fr/flux/horaires/index.html?";
                url += "filiales_id=" + CentreSelect.filiales_id + "&";

                if (pck_typeCours.SelectedItem != null)
                {
                    TypeCours typeCours = (TypeCours)pck_typeCours.SelectedItem;

                    if (!string.IsNullOrEmpty(typeCours.id))
                        url += "typecours="     + typeCours.id + "&";
                }
                if (pck_cours.SelectedItem != null)
                {
                    Cours cours = (Cours)pck_cours.SelectedItem;

                    if (!string.IsNullOrEmpty(cours.cours_id))
                        url += "cours_id="      + cours.cours_id + "&";
                }
                if (pck_creneaux.SelectedItem != null)
                {
                    Crenaux creneaux = (Crenaux)pck_creneaux.SelectedItem;

                    if (!string.IsNullOrEmpty(creneaux.id))
                        url += "crenaux="       + creneaux.id + "&";
                }

                // Example: with filiales_id 12 and every picker on its catch-all entry, the URL is
                // "...index.html?filiales_id=12&", and trimming turns it into
                // "...index.html?filiales_id=12".
                if (url.EndsWith("&"))
                    url = url.TrimEnd('&');

                string json = await DataHelper.DownloadPageAsync3(false, url);

                if (!string.IsNullOrEmpty(json))
                {
                    ListePlanning = DataHelper.ConvertJSON2<Planning2> (json);

                    if (ListePlanning != null)
                    {
                        // Every entry gets the centre's name with "BELBEVO " removed, or an empty
                        // name when no centre is selected.
                        foreach (Planning2 planning2 in ListePlanning)
                        {
                            if (CentreSelect != null)
                                planning2.filiales_name = CentreSelect.filiales_nom.Replace("BELBEVO ", "");
                            else
                                planning2.filiales_name = "";
                        }

                        // Keeps sessions that start at or after the current time and whose
                        // horaires_date string equals today in yyyy-MM-dd form. Example: at 14:00,
                        // a session at 13:30 today is dropped, one at 18:00 today is kept, and
                        // sessions on other dates are dropped.
                        List<Planning2> lsJ = ListePlanning.Where(x => x.horaires_debut_DateTime >= DateTime.Now && x.horaires_date == DateTime.Now.ToString("yyyy-MM-dd")).ToList();
                        
                        // Both branches hide the filter grid and show the club and days grids;
                        // they differ only in showing the results list or the empty-message label.
                        Xamarin.Forms.Device.BeginInvokeOnMainThread (() => 
                        {
                            // Clearing ItemsSource first drops the previous results, so the empty
                            // branch, which sets no new source, does not leave old rows bound.
                            listViewRecherche.ItemsSource = null;
                            if (lsJ != null && lsJ.Count > 0)
                            {
                                // Rows are ordered by horaires_debutFormat, so the display order
                                // follows that formatted value rather than the DateTime used by
                                // the filter.
                                listViewRecherche.ItemsSource = lsJ.OrderBy(x=>x.horaires_debutFormat).ToList();
                                grdListeViewRecherche.IsVisible = true;
                                lbl_no_event.IsVisible = false;
                                grd_club.IsVisible = true;
                                grd_Filter.IsVisible = false;
                                grd_Days.IsVisible = true;
                            }
                            else
                            {
                                grdListeViewRecherche.IsVisible = false;
                                lbl_no_event.IsVisible = true;
                                grd_Filter.IsVisible = false;
                                grd_club.IsVisible = true;
                                grd_Days.IsVisible = true;
                            }
                        });
                    }
                    else
                    {
                        // A null list comes from a failed conversion of non-empty JSON, and it is
                        // reported as no results.
                        await DisplayAlert("Oups!", "Aucun résultat avec ces critères de recherche", "Ok");
                    }
                }
                else
                {
                    await DisplayAlert("Oups !", "Vous devez être connecté à internet pour télécharger " +
                                                "les données, veuillez vérifier la " +
                                                "connexion et redémarrer l'application", "J'ai compris");
                }
            }
            catch(Exception ex)
            {
                
            }

            // This runs whether or not an exception was caught, so the busy indicator is always
            // cleared; the catch itself shows nothing to the user.
            HideBusy();
		}

    }
}
