/*
 * Shows one news item on a page that hides its navigation bar: the constructor puts the French
 * title in a label and wraps the French HTML content in a bare html/body document for the web
 * view. A busy indicator is shown while the web view navigates and hidden when navigation ends.
 * Closing drops the item and pops the modal from the application's main page, while tapping the
 * title first calls the news page's title handler through MainPage. Errors in the handlers are
 * caught and ignored.
 */
using System;
using BelbeVo.Class;
using Xamarin.Forms;

namespace BelbeVo
{
    public partial class actualiteDetail : ContentPage
    {
        public MainPage MainPage;
        public Actualite eve;

        public actualiteDetail(Actualite E)
        {
            eve = E;
            InitializeComponent();

            // If E is null, reading its fields throws here, and the catch leaves the page without
            // title or content instead of failing construction.
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
                lbl_cours_libelle.Text = eve.actualites_titre_fr;
                HtmlWebViewSource HtmlSource = new HtmlWebViewSource();
                // The content is joined in as raw markup, so any HTML tags in it are rendered, not
                // shown as text.
                HtmlSource.Html = "<html><body> " + eve.actualites_contenu_fr + " </body></html>";
                wbw_description.Source = HtmlSource;
            }
            catch (Exception)
            {

            }
        }

        async void BT_Close_Clicked(object sender, EventArgs e)
        {
            try
            {
                eve = null;
                await App.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception)
            {

            }
        }

        void ShowBusy()
        {
            try
            {
                busy.IsVisible = true;
                busy.IsRunning = true;
            }
            catch (Exception)
            {

            }
        }

        void HideBusy()
        {
            try
            {
                busy.IsVisible = false;
                busy.IsRunning = false;
            }
            catch (Exception)
            {

            }

        }

        void wbw_Cpt_Navigated(System.Object sender, Xamarin.Forms.WebNavigatedEventArgs e)
        {
            try 
            {
                HideBusy ();
            } 
            catch (Exception)
            {
                
            }

        }

        /// <summary>
        /// Paired with wbw_Cpt_Navigated: each load shows the indicator here and the finished event
        /// hides it.
        /// </summary>
        void wbw_Cpt_Navigating(System.Object sender, Xamarin.Forms.WebNavigatingEventArgs e)
        {
            try 
            {
                ShowBusy ();
            } 
            catch (Exception)
            {
                
            }


        }

        void TapGestureRecognizer_Tapped_Title(object sender, EventArgs e)
        {
            try
            {
                MainPage.actualitePage.TapGestureRecognizer_Tapped_Title(null, null);
                Navigation.PopModalAsync(true);
            }
            catch (Exception)
            {

            }
        }
    }
}
