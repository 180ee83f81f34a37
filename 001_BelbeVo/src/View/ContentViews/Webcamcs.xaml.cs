/*
 * Carousel page that captures one photo and hands it to the CompteRenduDuJour instance given to
 * the constructor, then closes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinFormsCameraControls;

namespace BelbeVo.View.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Webcamcs : CarouselPage
    {
        public CompteRenduDuJour compteRenduDuJour;
        public Webcamcs(CompteRenduDuJour dr)
        {
            compteRenduDuJour = dr;
            InitializeComponent();
        }


        async void Button_ClickedAsync(object sender, EventArgs e)
        {
            try
            {
                var photo = await ButtonCamera.CameraControl.CapturePictureAsync();
                // The captured photo goes straight to the stored report object, which has to be
                // non-null.
                compteRenduDuJour.saveimages(photo);


            }
            catch (Exception)
            {

            }

            // Runs even after a failed capture, so the page closes in every case.
            await Navigation.PopModalAsync();
        }
    }
}
