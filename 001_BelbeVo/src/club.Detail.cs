/*
 * Handles the club page's taps and builds its photo cells. A tapped planning row opens a modal
 * course detail page for the matching schedule entry, and the favourites button opens a modal
 * favourites page. Both new pages are handed this page's MainPage reference. Exceptions thrown in
 * either handler are caught and ignored.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using HtmlAgilityPack;
using Xamarin.Essentials;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using FFImageLoading.Forms;

namespace BelbeVo
{
    public partial class club : ContentPage
    {
        private async void Row_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The tap parameter carries the row's horaires_id.
                string HoraireID = ((TappedEventArgs)e).Parameter.ToString() ?? "";
                // Find returns the first schedule entry with that id, or null, in which case
                // nothing opens.
                var NewItem = ListePlanning.Find(x => x.horaires_id == HoraireID);
                if (NewItem != null)
                {
                    // The detail page takes course data from the entry and the name and address
                    // from the selected centre, CentreSelect.
                    ClubcoursDetail clubcoursDetail = new ClubcoursDetail(NewItem.cours_id, CentreSelect.filiales_nom, NewItem.horaires_debutFormat, NewItem, CentreSelect.filiales_adresse);
                    clubcoursDetail.MainPage = this.MainPage;
                    clubcoursDetail.clubPage = this;
                    await Navigation.PushModalAsync(clubcoursDetail);
                }


            }
            catch (Exception EX)
            {
            }
        }

        private async void Favori_Clicked(object sender, EventArgs e)
        {
            try
            {
                Favori favori = new Favori();
                favori.MainPage = this.MainPage;
                await Navigation.PushModalAsync(favori);
            }
            catch (Exception EX)
            {
            }
        }

        private DataTemplate CreatePhotoTemplate()
        {
            return new DataTemplate(() =>
            {
                // RetryCount 0 means a failed download is not retried, and loaded images stay
                // cached for 30 days.
                CachedImage image = new CachedImage
                {
                    Aspect = Aspect.AspectFit,
                    Margin = new Thickness(0),
                    RetryCount = 0,
                    RetryDelay = 250,
                    CacheDuration = TimeSpan.FromDays(30)
                };
                // Each bound item must expose a photoURL property for the image to load.
                image.SetBinding(CachedImage.SourceProperty, "photoURL");
                return image;
            });
        }
    }
}
