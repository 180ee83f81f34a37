/*
 * Shows the legal notice as inline HTML in a web view and opens any link the user follows outside
 * the app. The constructor wires the menu tap, sets the HTML and hooks `Navigated`. That first
 * `Navigated` event then switches the page over to intercepting `Navigating`. A tap on the menu
 * button hands control back to the owning `MainPage`.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace BelbeVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AProposPage : ContentPage
    {

        /// <summary>
        /// Set by whoever creates this page, and it must be assigned before `BTMenu` is tapped,
        /// since the tap handler calls `ShowMenu` on it.
        /// </summary>
        public MainPage MainPage;
        public AProposPage()
        {
            InitializeComponent();
            // The page's own navigation bar is hidden, so `BTMenu` is how the user gets back to
            // the menu.
            NavigationPage.SetHasNavigationBar(this, false);

            var tap1 = new TapGestureRecognizer();
            tap1.Tapped += TapGestureRecognizer_Tapped;
            BTMenu.GestureRecognizers.Add(tap1);

            var html1 = new HtmlWebViewSource
            {
                Html = @"
<html><body>
<h2>Guide Horizon – Version 1.0</h2>
<p><b>Notice légale</b></p>

<p>Le site Internet Horizon Loisirs et l’application Guide Horizon sont la propriété de l’association Horizon Loisirs, 00000 Villexemple.</p>

<p>Les textes, illustrations et vidéos présentés sur le site Internet et l’application Guide Horizon sont protégés par le Code de la propriété intellectuelle et/ou artistique.</p>
 
<p>Le directeur de la publication est M. Jean Exemple, président de l’association Horizon Loisirs : <br/>
<a href=""http://www.horizon-loisirs.example"">www.horizon-loisirs.example</a><br/>
<a href=""mailto:contact@horizon-loisirs.example"">contact@horizon-loisirs.example</a></p>


<p>Les site et application sont édités et hébergés par la société Webexemple :</p>
<p>Webexemple – Experts en Solutions Web<br/>
1 Rue de l’Exemple, 00000 Villexemple, France<br/>
<a href=""http://www.webexemple.example"">www.webexemple.example</a></p>

<p>Le directeur de la publication est M. Jean Exemple, président de l’Association Horizon Loisirs.</p>

<p><b>Modification</b></p>

<p>Horizon Loisirs peut à tout moment et sans préavis modifier le contenu de la présente notice légale.</p>

<p>L’utilisateur est donc invité à la consulter régulièrement.</p>" +

"\r\n</body></html>"

            };

            // The handler is attached before `Source` is set, so the navigation that loads the
            // inline HTML raises it.
            wbw_APropos.Navigated += wbw_APropos_Navigated;
            wbw_APropos.Source = html1;
            
        }

        /// <summary>
        /// Navigating is hooked only after the first Navigated event, so loading the inline HTML
        /// itself is not intercepted. It is hooked once: this handler then detaches itself.
        /// </summary>
        private void wbw_APropos_Navigated(object sender, WebNavigatedEventArgs e)
        {
            wbw_APropos.Navigated -= wbw_APropos_Navigated;
            wbw_APropos.Navigating += wbw_APropos_Navigating;
        }

        private void wbw_APropos_Navigating(object sender, WebNavigatingEventArgs e)
        {
            try
            {
                // Each link the user follows is handed to the device to open, and cancelling keeps
                // the web view on the notice. If building the `Uri` or opening it throws, the
                // exception is swallowed and `Cancel` stays false, so the web view follows the
                // link itself.
                Device.OpenUri(new System.Uri(e.Url));
                e.Cancel = true;
            }
            catch
            {

            }
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            MainPage.ShowMenu();
        }
    }
}
