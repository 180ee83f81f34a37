/*
 * Modal page that shows one Evenement. Its title goes into a label and its content into a WebView
 * as an HTML body. A busy indicator is shown while the WebView is navigating and hidden once
 * navigation ends. Closing clears the event reference and pops the modal from the application's
 * main page. Tapping the title forwards the tap to the events page held by MainPage, then pops
 * this page. Each handler catches and ignores every exception, so failures leave the screen as it
 * is.
 */
using System;
using BelbeVo.Class;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

namespace BelbeVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class evenementDetail : ContentPage
    {  
        /// <summary>
        /// The constructor does not set this; the caller must assign it before the title is tapped,
        /// or the call throws and the catch hides it.
        /// </summary>
        public MainPage MainPage;
        public Evenement eve;

        public evenementDetail(Evenement E)
        {
            eve = E;
            // Must run before the controls are used, because the named controls are created by
            // this call.
            InitializeComponent(); 
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
                lbl_cours_libelle.Text = eve.actualites_titre_fr;
                HtmlWebViewSource HtmlSource = new HtmlWebViewSource();
                // The content is inserted as raw markup, not escaped, so any tags it holds are
                // rendered.
                HtmlSource.Html = @"<html><body> " + eve.actualites_contenu_fr + " </body></html>";
               
                wbw_description.Source = HtmlSource;
               
            }
            catch (Exception)
            {
                
            }

        }
        async void BT_Close_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                eve = null;
                // Pops through Application.Current.MainPage, not through this page's own
                // Navigation, unlike the title handler.
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Both properties are set so that the indicator is visible and also animating.
        /// </summary>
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

        /// <summary>
        /// Raised when the WebView finishes loading; it pairs with the Navigating handler below to
        /// hide the indicator.
        /// </summary>
        void wbw_Cpt_Navigated(object sender, WebNavigatedEventArgs e)
        {
            try
            {
                HideBusy();
            }
            catch (Exception)
            {

            }
        }

        void wbw_Cpt_Navigating(object sender, WebNavigatingEventArgs e)
        {
            try
            {
                ShowBusy();
            }
            catch (Exception)
            {

            }
        }

        void TapGestureRecognizer_Tapped_Title(object sender, EventArgs e)
        {
            try
            {
                // Passes null for sender and args, so the target handler must not depend on them.
                MainPage.evenementsPage.TapGestureRecognizer_Tapped_Title(null, null);
                // The pop is not awaited, so an error raised by it later is not caught here.
                Navigation.PopModalAsync(true);
            }
            catch (Exception)
            {

            }
        }
    }
}
