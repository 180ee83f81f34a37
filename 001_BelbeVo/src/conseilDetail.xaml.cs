/*
 * Shows one advice item in a modal page: its title goes in a label and its HTML content, wrapped
 * in a bare html/body document, goes in a web view. The busy indicator runs while the web view
 * navigates and stops when navigation ends. Closing or tapping the title pops the modal.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class conseilDetail : ContentPage
    {
        public MainPage MainPage;
        public Class.Conseil eve;

        public conseilDetail(Class.Conseil E)
        {
            eve = E;
            // Must run before the try block, because the named controls only exist once the XAML
            // is loaded.
            InitializeComponent();
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);

                lbl_conseil_libelle.Text = eve.actualites_titre_fr;


                var HS = new HtmlWebViewSource();
                // The content is inserted unescaped, so its markup renders as HTML.
                HS.Html = "<html><body> " + eve.actualites_contenu_fr + " </body></html>";
                wbw_description.Source = HS;
            }
            catch (Exception) { }
        }

        async void BT_Close_Clicked(object sender, EventArgs e)
        {
            try
            {
                eve = null;
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception) { }


        }

        void ShowBusy()
        {
            try
            {
                busy.IsVisible = true;
                busy.IsRunning = true;
            }
            catch (Exception) { }
        }

        void HideBusy()
        {
            try
            {
                busy.IsVisible = false;
                busy.IsRunning = false;
            }
            catch (Exception) { }
        }


        private void wbw_Cpt_Navigated(object sender, WebNavigatedEventArgs e)
        {
            try
            {
                HideBusy();
            }
            catch (Exception) { }
        }

        private void wbw_Cpt_Navigating(object sender, WebNavigatingEventArgs e)
        {
            try
            {
                ShowBusy();
            }
            catch (Exception) { }
        }


        void TapGestureRecognizer_Tapped_Title(object sender, EventArgs e)
        {
            try
            {
                // MainPage must be set by the caller; if it is null the exception is swallowed and
                // the page stays open.
                MainPage.conseilsPage.TapGestureRecognizer_Tapped_Title(null, null);
                // Not awaited, so the handler returns before the pop finishes.
                this.Navigation.PopModalAsync(true);
            }
            catch (Exception) { }
        }
    }
}
