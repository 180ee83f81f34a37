/*
 * Builds a filtered session search for a club schedule page and handles taps on its results.
 * LoadListePlanning turns the four picker choices into query parameters and downloads and parses
 * the sessions into ListePlanning. It names each session's club from ListeCentres, then stores
 * today's remaining sessions in hoursData and hoursData2 on the UI thread. Hour_Tapped looks a
 * tapped session up in ListePlanning by id and opens its detail page, and lbl_Club_Tapped opens
 * the favourites page. GetConfig and LoadConfig both read config.xml into conf, and LoadConfig may
 * also offer to save the selected club as the favourite.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using BelbeVo.Class;

namespace BelbeVo
{
    public partial class plannings : ContentPage
    {
        // Today's upcoming sessions of the last server search, as text and as rows.
        System.Collections.Generic.List<string> hoursData = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Stays null until a search succeeds, then points at the same filtered list whose rows are
        /// turned into text in hoursData.
        /// </summary>
        System.Collections.Generic.List<Planning2> hoursData2;

        /// <summary>
        /// HideBusy comes after the catch, so the busy indicator is cleared whether the search
        /// succeeds, finds nothing or throws.
        /// </summary>
        async Task LoadListePlanning()
        {
            ShowBusy();
            try
            {
                // The base URL ends in "?" and each chosen filter adds "name=value&". For example,
                // club 12 and course 5 give "...?filiales_id=12&cours_id=5&", and the trailing "&"
                // is removed further down.
                string url = "https://horaires.example/fr/flux/horaires/index.html?";
                if (pck_club.SelectedItem != null)
                {
                    Centre entity = (Centre)pck_club.SelectedItem;
                    if (!string.IsNullOrEmpty(entity.filiales_id))
                    {
                        // The club label drops the "BELBEVO " prefix, the same way session rows
                        // do below, so both read alike.
                        lbl_Club.Text = entity.filiales_nom.Replace("BELBEVO ", "");
                        url += "filiales_id=" + entity.filiales_id + "&";
                    }
                    else
                    {
                        // A club with an empty id adds no filter and clears the label, just as
                        // having no club selected does.
                        lbl_Club.Text = "";
                    }
                }
                else
                {
                    lbl_Club.Text = "";
                }

                if (pck_typeCours.SelectedItem != null)
                {
                    TypeCours entity = (TypeCours)pck_typeCours.SelectedItem;
                    if (!string.IsNullOrEmpty(entity.id))
                    {
                        url += "typecours=" + entity.id + "&";
                    }
                }
                if (pck_cours.SelectedItem != null)
                {
                    Cours entity = (Cours)pck_cours.SelectedItem;
                    if (!string.IsNullOrEmpty(entity.cours_id))
                    {
                        url += "cours_id=" + entity.cours_id + "&";
                    }
                }
                if (pck_creneaux.SelectedItem != null)
                {
                    Crenaux entity = (Crenaux)pck_creneaux.SelectedItem;
                    if (!string.IsNullOrEmpty(entity.id))
                    {
                        url += "crenaux=" + entity.id + "&";
                    }
                }
                // When no filter is set, the URL still ends in "?" and is sent unchanged.
                if (url.EndsWith("&"))
                {
                    url = url.TrimEnd('&');
                }

                string result = await DataHelper.DownloadPageAsync3(false, url);

                if (!string.IsNullOrEmpty(result))
                {
                    // Each search replaces ListePlanning, which Hour_Tapped later searches by
                    // session id.
                    ListePlanning = DataHelper.ConvertJSON2<Planning2>(result);
                    if (ListePlanning != null)
                    {
                        foreach (var item in ListePlanning)
                        {
                            if (ListeCentres != null)
                            {
                                // Rows are matched to clubs on filiales_id. A row with no matching
                                // club keeps whatever filiales_name it was parsed with, while a
                                // null ListeCentres sets the name to empty.
                                Centre centre = ListeCentres.Find(x => x.filiales_id == item.filiales_id);
                                if (centre != null)
                                {
                                    item.filiales_name = centre.filiales_nom.Replace("BELBEVO ", "");
                                }
                            }
                            else
                            {
                                item.filiales_name = "";
                            }
                        }

                        // This keeps sessions that start now or later and whose horaires_date text
                        // equals today written as yyyy-MM-dd. At 14:00, a 15:30 session dated
                        // today is kept and a 10:00 one is dropped.
                        var lsJ = ListePlanning.Where(x => x.horaires_debut_DateTime >= DateTime.Now && x.horaires_date == DateTime.Now.ToString("yyyy-MM-dd")).ToList();

                        // Both lists are updated on the main thread. Each text row is the
                        // formatted start time, two spaces, then the French course label.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            hoursData2 = lsJ;
                            foreach (var item in lsJ)
                            {
                                hoursData.Add(item.horaires_debutFormat + " " + " " + item.cours.cours_translation.fr.cours_libelle);
                            }
                        });
                    }
                    else
                    {
                        // Reached when the download returned text but parsing gave a null list.
                        await DisplayAlert("Oups!", "Aucun résultat avec ces critères de recherche", "Ok");
                    }
                }
                else
                {
                    // An empty or null download is treated as having no connection.
                    await DisplayAlert("Oups !", "Vous devez être connecté à internet pour télécharger les données, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
                }
            }
            catch (Exception)
            {
            }

            HideBusy();
        }

        async void Hour_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The tap parameter carries the session id as text, and it is compared with
                // horaires_id.
                string HoraireID = ((TappedEventArgs)e).Parameter.ToString() ?? "";
                Planning2 hr = ListePlanning.Find(x => x.horaires_id == HoraireID);

                Centre centre = GetCentreSelect(hr.filiales_id);
                if (hr != null)
                {
                    // The detail page gets the course id, club name, formatted start, the full
                    // session row and the club address, plus MainPage and this page as back
                    // references.
                    ClubcoursDetail clubcoursDetail = new ClubcoursDetail(hr.cours_id, centre.filiales_nom, hr.horaires_debutFormat, hr, centre.filiales_adresse)
                    { MainPage = MainPage, planningsPage = this };

                    await Navigation.PushModalAsync(clubcoursDetail, true);
                }
            }
            catch (System.Exception)
            {
            }
        }

        async void lbl_Club_Tapped(System.Object sender, System.EventArgs e)
        {
            try
            {
                // The favourites page is handed the same MainPage reference so it can reach the
                // main page.
                Favori favori = new Favori() {  MainPage = MainPage };
                await Navigation.PushModalAsync(favori, true);
            }
            catch (System.Exception)
            {
            }
        }

        async void LoadConfig()
        {
            try
            {
                ISaveAndLoad saveAndLoad = DependencyService.Get<ISaveAndLoad>();
                if (pck_club.SelectedItem != null)
                {
                    Centre entity = (Centre)pck_club.SelectedItem;
                    if (!string.IsNullOrEmpty(entity.filiales_id))
                    {
                        // The config file is read again at each choice, so the answer below
                        // keeps what other pages saved since.
                        string str = await saveAndLoad.LoadTextAsync("config.xml") ?? "";
                        if (!string.IsNullOrEmpty(str))
                        {
                            // If config.xml is missing or empty, conf keeps its earlier value,
                            // which may be null, and then no prompt is shown.
                            conf = DataHelper.DeserializeToConfig(str);
                        }
                        // There is no prompt when the selected club is already the favourite
                        // (ClubFav, set once it is answered yes) or no config exists.
                        if (conf != null && conf.IdClubFav != entity.filiales_id && !ClubFav)
                        {
                            bool reponse = await DisplayAlert("Question?", "voulez-vous mettre ce club en favori?", "Oui", "Non");
                            if (reponse)
                            {
                                ClubFav = true;
                                // The whole config is serialized and rewritten, so only IdClubFav
                                // changes while the rest of conf is kept.
                                conf.IdClubFav = entity.filiales_id;
                                string data = DataHelper.SerializeConfig(conf);
                                await saveAndLoad.SaveTextAsync("config.xml", data);

                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Loads config.xml into conf the same way LoadConfig does, but without any prompt. It
        /// returns a Task, so a caller can await conf being set before using it.
        /// </summary>
        async Task GetConfig()
        {
            try
            {
                ISaveAndLoad saveAndLoad = DependencyService.Get<ISaveAndLoad>();

                string str = await saveAndLoad.LoadTextAsync("config.xml") ?? "";
                if (!string.IsNullOrEmpty(str))
                {
                    conf = DataHelper.DeserializeToConfig(str);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
