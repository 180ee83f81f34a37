/*
 * Loads the planning filter lists from three remote JSON feeds, one after another, builds a fixed
 * list of time slots, binds the pickers, and then either applies the saved favourite club or shows
 * the filter grid. The busy indicator is shown before the downloads and hidden at the end of the
 * load. The camera handlers open a modal camera page and, when it reports a successful photo,
 * close it and push a full-screen page with the image and its chosen filter.
 */
using BelbeVo.Class;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVo
{
	public partial class plannings : ContentPage
	{
		/// <summary>
		/// The forcedownload flag is passed unchanged to every feed download. Each feed is handled
		/// on its own: an empty response or a failed conversion shows an alert, then the method
		/// goes on to the next feed.
		/// </summary>
		private async Task LoadData(bool forcedownload = true)
		{
			try
			{
                this.ShowBusy();
				string jsonCentres = await DataHelper.DownloadPageAsync3(forcedownload, "https://www.sportclub.example/fr/flux/centres/");
				if (!String.IsNullOrEmpty(jsonCentres))
				{
					var centres = DataHelper.ConvertJSON(jsonCentres, typeof(Centre));
					if (centres != null)
					{

						// The list is sorted before the extra entry is added, so "Tous les clubs"
						// stays at index 0 whatever its name would sort as.
						ListeCentres = centres.OfType<Centre>().OrderBy(x => x.filiales_nom).ToList();

						Centre tous = new Centre();
						tous.filiales_nom = "Tous les clubs";
						tous.filiales_id = "";

						ListeCentres.Insert(0, tous);

					}
					else
					{
						await DisplayAlert("Oups !", "Erreur de récupération des données de la liste des clubs pour le planning, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
					}
				}
				else
				{
					await DisplayAlert("Oups !", "Vous devez être connecté à internet pour télécharger les données, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
				}
				string jsonTypeCours = await DataHelper.DownloadPageAsync3(forcedownload, "https://www.sportclub.example/fr/flux/listeTypeCours/");
				if (!String.IsNullOrEmpty(jsonTypeCours))
				{
					// This feed uses the generic converter, which returns typed items, so no
					// OfType filter is needed, unlike the club list.
					var typeCours = DataHelper.ConvertJSON2<TypeCours>(jsonTypeCours);
					if (typeCours != null)
					{
						ListeTypeCours = typeCours.OrderBy(x => x.libelle).ToList();


						TypeCours tous = new TypeCours();
						tous.libelle = "Tous les types de cours";
						tous.id = "";
						ListeTypeCours.Insert(0, tous);
					}
					else
					{
						await DisplayAlert("Oups !", "Erreur de récupération des données de la liste des clubs pour le planning, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
					}
				}
				else
				{
					await DisplayAlert("Oups !", "Vous devez être connecté à internet pour télécharger les données, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
				}
				string jsonCours = await DataHelper.DownloadPageAsync3(forcedownload, "https://www.sportclub.example/fr/flux/cours/");
				if (!String.IsNullOrEmpty(jsonCours))
				{
					var cours = DataHelper.ConvertJSON2<Cours>(jsonCours);
					if (cours != null)
					{
						// Courses are sorted by their French label. The extra entry needs its
						// translation objects created before the label can be set.
						ListeCours = cours.OrderBy(x => x.cours_translation.fr.cours_libelle).ToList();


						Cours tous = new Cours();
						tous.cours_translation = new Cours.CoursTranslation();
						tous.cours_translation.fr = new Cours.Fr();
						tous.cours_translation.fr.cours_libelle = "Tous les cours";
						tous.cours_id = "";
						ListeCours.Insert(0, tous);
					}
					else
					{
						await DisplayAlert("Oups !", "Erreur de récupération des données de la liste des clubs pour le planning, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
					}

				}
				else
				{
					await DisplayAlert("Oups !", "Vous devez être connecté à internet pour télécharger les données, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
				}


                // The time-slot list does not depend on any download, so it is rebuilt on every
                // call.
                this.ListeCreneaux = new List<Crenaux>();

                this.ListeCreneaux.Add(new Crenaux() { id = "", libelle = "Tous les créneaux" });
                this.ListeCreneaux.Add(new Crenaux() { id = "matin", libelle = "Matin" });
                this.ListeCreneaux.Add(new Crenaux() { id = "midi", libelle = "Midi" });
                this.ListeCreneaux.Add(new Crenaux() { id = "apresmidi", libelle = "Après-midi" });
                this.ListeCreneaux.Add(new Crenaux() { id = "soir", libelle = "Soir" });

				// The pickers are bound only after all lists are assigned. A feed that failed
				// leaves its list as it was before this call.
				BindingPickers();
				if (conf != null && !String.IsNullOrEmpty(conf.IdClubFav))
				{
					// The favourite club is looked up by filiales_id. If no club matches, nothing
					// changes and the filter grid is not shown either.
					Centre c = ListeCentres.Where(x => x.filiales_id == conf.IdClubFav).FirstOrDefault();
					if(c != null)
					{
						UpdateFavorite(c);
					}
					
				} else
				{
					// With no favourite set, the result list, the empty message and the filter
					// header are hidden and only the filter grid is shown.
					grdListeViewRecherche.IsVisible = false;
					lbl_no_event.IsVisible = false;
					grd_EnteteFilter.IsVisible = false;
					grd_Filter.IsVisible = true;
				}

                this.HideBusy();
			}
			catch (Exception err)
			{ }
		}

        async void BTAppPhoto_Handle_Tapped(object sender, System.EventArgs e)
		{
			try
			{
				var cameraPage = new CameraPage1 { MainPage = this.MainPage };
				// The handler is attached before the page is pushed, so its result reaches this
				// page.
				cameraPage.OnPhotoResult += CameraPage_OnPhotoResult;
				await Navigation.PushModalAsync(cameraPage);
			}
			catch (Exception err)
			{ }
		}
		private async void CameraPage_OnPhotoResult(PhotoResultEventArgs result)
		{
			try
			{
				// The modal camera page is closed first, whether or not a photo was taken.
				await Navigation.PopModalAsync();
				if (result.Success == true)
				{
					var fullCameraPage = new FullCameraPagePage(result.Image, result.NameFilter, result.ImageFilter) { MainPage = this.MainPage };
					await Navigation.PushAsync(fullCameraPage, true);
				}
			}
			catch (Exception e)
			{

			}
		}
    }
}
