/*
 * Shows one course on a modal page: a title, a header picture loaded through FFImageLoading, and
 * an HTML description in a web view, all taken from the course's French translation. The
 * constructor fills the controls and starts the picture load with a spinner running. The picture's
 * Success and Error handlers stop the spinner on the main thread. Closing the page or tapping the
 * title pops the modal page.
 */
using FFImageLoading.Forms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class coursDetail : ContentPage
    {
        #region Properties
        public MainPage MainPage;
        public Class.Cours cours;
        public CachedImage img;
        #endregion

        #region Constructeur
        /// <summary>
        /// The course is stored before InitializeComponent. Any exception during setup is
        /// swallowed, so the page can show with some controls unfilled.
        /// </summary>
        public coursDetail(Class.Cours c)
        {

            cours = c;

            InitializeComponent();
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
                lbl_cours_libelle.Text = cours.cours_translation.fr.cours_libelle;
                // Emptying slt_img first leaves the cached image as its only child.
                slt_img.Children.Clear();
                busyImg.IsVisible = true;
                busyImg.IsRunning = true;
                // The page width is passed to Thumbnailizer as the thumbnail size.
                var app_Width = Xamarin.Forms.Application.Current.MainPage.Width;

                // With RetryCount at 0, a failed load goes straight to Img_Error with no retry. A
                // null from Thumbnailizer is replaced before it reaches Source.
                img = new CachedImage
                {
                    DownsampleToViewSize = true,
                    CacheDuration = TimeSpan.FromDays(30),
                    RetryCount = 0,
                    RetryDelay = 250,
                    Source = DataHelper.Thumbnailizer(cours.cours_image_menu, (int)app_Width) ?? "",
                    Aspect = Aspect.AspectFill,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand

                };

                // Both handlers are attached before the image is added to the layout.
                img.Success += Img_Success;
                img.Error += Img_Error;
                slt_img.Children.Add(img);

                // The description is inserted as raw markup, so any HTML tags in it are rendered
                // rather than shown as text.
                HtmlWebViewSource html = new HtmlWebViewSource
                {
                    Html = "<html><head><style>*{font-family: Arial;}</style ></head><body> " + cours.cours_translation.fr.cours_description + " </body></html>"

                };


                wbw_description.Source = html;
            }
            catch (Exception)
            {
            }


        }
        #endregion

        #region Events
        async void BT_Close_Clicked(object sender, EventArgs e)
        {
            try
            {
                cours = null;
                await Navigation.PopModalAsync();
            }
            catch (Exception)
            {
            }
        }

        private void Img_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            // Detaching here means the layout is built only once, even if Success fires again.
            img.Success -= Img_Success;

            Device.BeginInvokeOnMainThread(() =>
            {
                Grid grid = new Grid();
                // The grid cell takes the source pixel size: an 800x600 picture gives one column
                // 800 wide and one row 600 high.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(e.ImageInformation.OriginalWidth) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(e.ImageInformation.OriginalHeight) });


                grid.VerticalOptions = LayoutOptions.StartAndExpand;

                img.Aspect = Aspect.AspectFill;

                img.VerticalOptions = LayoutOptions.FillAndExpand;
                img.HorizontalOptions = LayoutOptions.FillAndExpand;
                grid.Children.Add(img);


                slt_img.Children.Add(grid);
                busyImg.IsVisible = false;
                busyImg.IsRunning = false;
            });

        }

        /// <summary>
        /// A picture that fails leaves the page without one; the spinner stops.
        /// </summary>
        private void Img_Error(object sender, FFImageLoading.Forms.CachedImageEvents.ErrorEventArgs e)
        {
            // Both image events are marshalled to the main thread before they touch the spinner.
            Device.BeginInvokeOnMainThread(() =>
            {
                busyImg.IsVisible = false;
                busyImg.IsRunning = false;
            });
        }

        void TapGestureRecognizer_Tapped_Title(object sender, EventArgs e)
        {
            try
            {
                // The title tap is passed on to coursPage's handler with null arguments. The modal
                // is then popped without awaiting it.
                MainPage.coursPage.TapGestureRecognizer_Tapped_Title(null, null);
                Navigation.PopModalAsync();
            }
            catch (Exception)
            {
            }
        }
        #endregion

    }
}
