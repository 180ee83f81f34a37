/*
 * Modal page that shows a document address in a WebView, can close itself, and can open the same
 * address outside the app.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelbeVo.Utilitaire;


namespace BelbeVo.View.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfViewer : ContentPage
    {
        public PdfViewer(string url)
        {
            InitializeComponent();          
            // The string becomes a UrlWebViewSource through an implicit conversion, and the
            // external-open handler relies on that when it casts Source back.
            viewwebPDF.Source = url;
        }


        async void Handle_Clicked(object sender, System.EventArgs e)
        {
            
            // Pops a modal, so this page has to be pushed with PushModalAsync.
            await Navigation.PopModalAsync();
        }

        async void TapGestureRecognizer_Google(object sender, EventArgs args)
        {
            try
            {
                // Opens the current address outside the app; a bad URI is swallowed, so the tap
                // does nothing.
                Device.OpenUri(new Uri(((UrlWebViewSource)viewwebPDF.Source).Url));
            }
            catch (Exception)
            {

            }
          

        }
    }
}
