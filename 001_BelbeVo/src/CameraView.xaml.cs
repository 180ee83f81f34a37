using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;

namespace BelbeVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraView : ContentPage
    {
        public MainPage MainPage;

        public string OverLSelect = "";

        public CameraView()
        {
            InitializeComponent();
            
            try{
                NavigationPage.SetHasNavigationBar(this, false);
            }catch(Exception){

            }          
        }

        /// <summary>
        /// Handler shared by all ten overlay thumbnails in the XAML strip; each tap passes its
        /// image file name as CommandParameter, which becomes the chosen overlay.
        /// </summary>
        protected async void TapGestureRecognizer_Tapped_Filter(object sender, EventArgs e)
        {
            OverLSelect = ((TappedEventArgs)e).Parameter.ToString();
        }
    }
}
