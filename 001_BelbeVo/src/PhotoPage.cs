using System;
using BelbeVo.Class;
using Xamarin.Forms;

namespace BelbeVo
{
    /// <summary>
    /// The member's profile photo (the file kept as "UrlPhoto" in the Application properties),
    /// shown full page until "Fermer" is tapped.
    /// </summary>
    public class PhotoPage : ContentPage
    {
        public Config ConfigCamera;

        public PhotoPage()
        {
            Application.Current.Properties.TryGetValue("UrlPhoto", out object UrlPhoto);
            var fermer = new Button { Text = "Fermer" };
            fermer.Clicked += async (sender, e) => await Navigation.PopModalAsync();
            Content = new StackLayout
            {
                Children =
                {
                    new Image { Source = ImageSource.FromFile(UrlPhoto as string ?? "profil.png"), VerticalOptions = LayoutOptions.FillAndExpand },
                    fermer
                }
            };
        }
    }
}
