/*
 * Shows a web view on a page with its navigation bar hidden, and hands the page's tap handlers off
 * to other screens. PDF links are opened by the device rather than inside the view, and the
 * hardware back button steps back through web history. A busy indicator is shown while a load
 * runs. The photo button opens a camera page modally; that page's result event closes the modal
 * and, on success, pushes a FullCameraPagePage with the captured image and filter. The menu tap
 * and every page pushed from here rely on the MainPage field, which the creator must set first.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebPage : ContentPage
    {
        /// <summary>
        /// Passed on to every page pushed from here, so a null value reaches the menu tap and those
        /// pages alike.
        /// </summary>
        public MainPage MainPage;

        public async void SourceURL(string url)
        {
            try
            {
                // A string converts implicitly to a URL web view source, and setting it starts a
                // load that raises the Navigating handlers.
                WB.Source = url;
            }
            catch (Exception ex) { }
        }

        public WebPage()
        {
            InitializeComponent();


            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
                // Added once: PDF links of every page this shared instance shows are opened
                // outside.
                WB.Navigating += (sender, e) =>
                {
                    // The test matches "pdf" anywhere in the lowercased absolute URL, not only at
                    // its end, and relative URLs never match.
                    if (Uri.IsWellFormedUriString(e.Url, UriKind.Absolute) && e.Url.ToLower().Contains("pdf"))
                    {
                        Device.OpenUri(new Uri(e.Url.Replace("index.html?layout=false", "")));
                        // Cancelling keeps the web view from also loading the link itself.
                        e.Cancel = true;
                    }
                };

                var gesture = new TapGestureRecognizer();
                gesture.Tapped += TapGestureRecognizer_Tapped;
                BTMenu.GestureRecognizers.Add(gesture);
                

            }
            catch (Exception ex) { }
        }


        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                this.MainPage.ShowMenu();
            }
            catch (Exception ex) { }
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                this.WB.GoBack();
            }
            catch (Exception ex) { }

            // Returning true marks the press as handled, so the back button never pops this page.
            return true;
        }

        

        private void TapGestureRecognizer_Tapped_BTCpt(object sender, EventArgs e)
        {
            try
            {
                this.Navigation.PushAsync(new compte() { MainPage = this.MainPage }, true);
            }
            catch (Exception ex) { }
        }

        private async void TapGestureRecognizer_Tapped_BT_Photo(object sender, EventArgs e)
        {
            try
            {
                CameraPage1 cameraPage = new CameraPage1() { MainPage = this.MainPage };

                cameraPage.OnPhotoResult += CameraPage_OnPhotoResult;

                await this.Navigation.PushModalAsync(cameraPage);

            }
            catch (Exception ex) { }
        }

        private async void CameraPage_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {


                // The camera modal is closed first, so the result page lands on the regular
                // navigation stack instead of under the modal.
                await Navigation.PopModalAsync();

                if (result.Success)
                {
                    FullCameraPagePage fcam = new FullCameraPagePage(result.Image, result.NameFilter, result.ImageFilter) { MainPage = this.MainPage };
                    await Navigation.PushAsync(fcam, true);




                }
            } catch(Exception ex) { }
        }


        #region Webview etc
        private void ShowBusy()
        {
            try
            {
                this.busy.IsVisible = true;
                this.busy.IsRunning = true;
            }
            catch (Exception ex) { }
        }

        private void HideBusy()
        {
            try
            {
                this.busy.IsVisible = false;
                this.busy.IsRunning = false;
            }
            catch (Exception ex) { }
        }

        private void wbw_Cpt_Navigated(object sender, WebNavigatedEventArgs e)
        {
            try
            {
                this.HideBusy();
                // Once the first load finishes, the busy handler is detached, so later loads no
                // longer show the indicator, though this handler still hides it.
                WB.Navigating -= wbw_Cpt_Navigating;
            }
            catch (Exception ex) { HideBusy(); }
        }

        private void wbw_Cpt_Navigating(object sender, WebNavigatingEventArgs e)
        {
            try
            {
                this.ShowBusy();
            } catch (Exception ex) { HideBusy(); }
        }

        private void TapGestureRecognizer_Tapped_Title(object sender, EventArgs e)
        {
            try
            {
                this.Navigation.PushAsync(new accueil() { MainPage = this.MainPage }, true);
            } catch(Exception ex) { }
        }
        #endregion

    }
}
