/*
 * Shows a captured photo full screen and lets the user save it, share it, open the menu or the
 * account page, or take another photo. When a merged image is given it is displayed and kept for
 * saving and sharing. Otherwise the photo as taken is shown and the save button is hidden. Saving
 * goes through the platform ISaveAndLoad service, records the returned path, and swaps the save
 * button for the share button. MainPage is set by object initializer after construction, so the
 * menu and navigation handlers only reach it afterwards.
 */
using System;
using Xamarin.Forms;

namespace BelbeVo
{
    public partial class FullCameraPagePage : ContentPage
    {
        public MainPage MainPage;
        /// <summary>
        /// Stays empty until a save returns a path, so sharing before saving passes an empty path.
        /// </summary>
        string filepath = "";
        /// <summary>
        /// Merged image bytes, null when none was given; save and share both read them.
        /// </summary>
        System.IO.MemoryStream ImageMerged;
        string Filename;
        
        public FullCameraPagePage(byte[] img, string namefilter, byte[] imgMerged)
        {
            InitializeComponent();
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
                TapGestureRecognizer recognizer = new TapGestureRecognizer();
                recognizer.Tapped += TapGestureRecognizer_Tapped;
                BTMenu.GestureRecognizers.Add(recognizer);
                Filename = namefilter ?? "";
                if (imgMerged != null)
                {
                    ImageMerged = new System.IO.MemoryStream(imgMerged);
                    // The stream factory builds a new stream from a copy of the bytes each time it
                    // runs, so a repeated load never reads an already consumed stream.
                    Photo.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(ImageMerged.ToArray()));
                }
                else
                {
                    // Without a merged image the photo as taken is shown, with nothing to save.
                    Photo.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(img));
                    grd_btn_save.IsVisible = false;
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void btn_Save_Clicked(object sender, EventArgs e)
        {
            try
            {
                ISaveAndLoad saveAndLoad = DependencyService.Get<ISaveAndLoad>();
               // The returned path is kept because the share handler passes it on.
               filepath= saveAndLoad.SaveToPhotosAlbum(ImageMerged.ToArray(), Filename);
                grd_btn_save.IsVisible = false;
                grd_btn_share.IsVisible = true;
            }
            catch (Exception ex)
            {

            }
        }
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                MainPage.ShowMenu();
            }
            catch (Exception ex)
            {

            }
        }
        private void TapGestureRecognizer_Tapped_BTCpt(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new compte { MainPage = MainPage }, true);
            }
            catch (Exception ex)
            {

            }
        }

        private async void TapGestureRecognizer_Tapped_BT_Photo(object sender, EventArgs e)
        {
            try
            {
                var cameraPage = new CameraPage1 { MainPage = this.MainPage };
                // The handler is attached before the page is pushed so the result is caught.
                cameraPage.OnPhotoResult += CameraPage_OnPhotoResult;
                await Navigation.PushModalAsync(cameraPage);
           }catch (Exception ex)
            {

            }
        }
        private async void CameraPage_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {
                // The camera page is closed first, then a new viewer is stacked on top; a failed
                // capture just returns here.
                await Navigation.PopModalAsync();

                if (result.Success)
                {
                    // ImageFilter becomes the merged image, so a null filter result yields a
                    // viewer without a save button.
                    await Navigation.PushAsync(new FullCameraPagePage(result.Image, result.NameFilter, result.ImageFilter) { MainPage = this.MainPage }, true);
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void btn_Share_Clicked(object sender, EventArgs e)
        {
            try
            {
                ISaveAndLoad saveAndLoad = DependencyService.Get<ISaveAndLoad>();
                saveAndLoad.ShareImageAsync(ImageSource.FromStream(() => new System.IO.MemoryStream(ImageMerged.ToArray())),"", filepath);
            }
            catch (Exception ex)
            {

            }
        }
    }
}
