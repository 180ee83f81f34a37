/*
 * A Xamarin.Forms page without a navigation bar that relays camera-screen events to subscribers.
 * Tapping a filter stores its tapped parameter and raises Tapped with it, while SetPhotoResult and
 * Cancel both raise OnPhotoResult, with image data or with empty arguments. The height of the
 * filters grid is also exposed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FFImageLoading;
using FFImageLoading.Forms;
using HtmlAgilityPack;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using Xamarin.Essentials;

namespace BelbeVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraPage1 : ContentPage
    {
        
        public MainPage MainPage;

        public CameraPage1()
		{
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }


        public string OverLSelect = "";

        public delegate void FilterTappedEventHandler(string result);
        public event FilterTappedEventHandler Tapped;
        protected async void TapGestureRecognizer_Tapped_Filter(object sender, EventArgs e)
        {
            try
            {
               
                // If the tap carries no parameter, ToString throws before assignment, so
                // OverLSelect keeps its previous value and Tapped is not raised.
                OverLSelect = ((TappedEventArgs)e).Parameter.ToString()??"";
                Tapped?.Invoke(OverLSelect);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 事件参数：返回图片
        /// </summary>
        public delegate void PhotoResultEventHandler(PhotoResultEventArgs result);

        /// <summary>
        /// 事件对象：返回图片后引发的事件
        /// </summary>
        public event PhotoResultEventHandler OnPhotoResult;

         /// <summary>
         /// Width and height default to -1 when the caller does not supply them.
         /// </summary>
         public void SetPhotoResult(byte[] image,byte[] imageFilter, int width = -1, int height = -1, string namefilter = "")
        {
            try {
                OnPhotoResult?.Invoke(new PhotoResultEventArgs(image, imageFilter, width, height, namefilter));
            } catch (Exception) { }
        }

        /// <summary>
        /// Returns 0 if reading the grid height fails.
        /// </summary>
        public double GetGrd_FiltersHeight()
        {
            double hauteur = 0;
            try {
                hauteur =  this.GRD_Filters.Height;
            } catch (Exception) { }
            return hauteur;
        }
        public void Cancel()
        {
            try {
                // Parameterless arguments tell the same OnPhotoResult subscribers that no photo
                // was taken.
                OnPhotoResult?.Invoke(new PhotoResultEventArgs());
            } catch (Exception) { }
        }
    }
}
