/*
 * Handles the clubs page's taps that open other pages, handing each new page the same MainPage.
 * The photo button opens a camera page as a modal; a successful photo result closes it and pushes
 * a full-screen page with the image and its filter. The title tap pushes the home page.
 */
using System;
using Xamarin.Forms;

namespace BelbeVo
{
	public partial class clubs : ContentPage
	{
    async void TapGestureRecognizer_Tapped_BT_Photo(object sender, EventArgs e)
    {
      try
      {

        var myCameraPage = new CameraPage1{MainPage = this.MainPage};
        // Subscribing before the push lets the camera page report back here, where the same modal
        // is closed.
        myCameraPage.OnPhotoResult += CameraPage_OnPhotoResult;

        await Navigation.PushModalAsync(myCameraPage);
      }
      catch (Exception)
      {
      }
    }


    async void CameraPage_OnPhotoResult(PhotoResultEventArgs result)
    {
      try
      {

        // The camera modal is popped on every result, success or not, so the next page goes onto
        // the regular navigation stack.
        await Navigation.PopModalAsync();

        if (result.Success)
        {

          var fullCameraPage = new FullCameraPagePage(result.Image, result.NameFilter, result.ImageFilter) { MainPage = this.MainPage };

          await Navigation.PushAsync(fullCameraPage ,true);
        }


      }

      catch (Exception)
      {

      }
    }

    internal void TapGestureRecognizer_Tapped_Title(object sender, EventArgs e)
    {
      try
      {
        accueil Detailaccueil = new accueil() { MainPage = this.MainPage };

        Navigation.PushAsync(Detailaccueil, true);
      }
      catch (Exception)
      {
      }
    }
  }
}
