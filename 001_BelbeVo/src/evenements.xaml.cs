/*
 * Shows a page of events downloaded from a JSON feed, one tappable entry per event with its
 * picture, a dark overlay and its title. DownloadData starts a one-at-a-time chain: ForeachImage
 * loads the picture at currentindex into the shared img field. Img_Success or Img_Error then
 * builds that entry, advances currentindex and calls ForeachImage again until the list ends.
 * Tapping an entry finds its event by permalink in dataEvent and opens a detail page modally.
 * NotifActu lays out every entry at once through BindingData and then opens the event whose
 * permalink matches MainPage.idNotif.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Forms;
using BelbeVo.Class;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class evenements : ContentPage
	{
		/// <summary>
		/// Holds the events from the last successful download by DownloadData or NotifActu; the
		/// image chain reads it by currentindex and the tap handler searches it by permalink.
		/// </summary>
		public List<Evenement> dataEvent;

        /// <summary>
        /// Set by whoever creates this page, not by the constructor; it is handed on to every page
        /// opened from here and used for the menu and the pending notification id.
        /// </summary>
        public MainPage MainPage;


        /// <summary>
        /// Page-wide toggle flipped on every cell that appears, so colours alternate in the order
        /// cells appear rather than by item position; it starts false.
        /// </summary>
        bool isRowEven;

        /// <summary>
        /// Hides the navigation bar, wires BTMenu to open the menu and starts a forced download;
        /// DownloadData is async void, so the constructor returns before any data arrives.
        /// </summary>
        public evenements()
        {

            InitializeComponent();
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
                var listener = new TapGestureRecognizer();
                listener.Tapped += TapGestureRecognizer_Tapped;
                BTMenu.GestureRecognizers.Add(listener);

                GRD_List.IsVisible = true;
                DownloadData(true);


            }
            catch (Exception)
            {

            }
        }

        private void Liste_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }

        /// <summary>
        /// Alternates row backgrounds: with isRowEven starting false, the first cell gets #f5f5f5,
        /// the second #ffffff, the third #f5f5f5 again.
        /// </summary>
        private void Cell_OnAppearing(object sender, EventArgs e)
        {
            try
            {

                var cell = (ViewCell)sender;
                if (cell.View != null)
                {
                    if (isRowEven)
                    {
                        cell.View.BackgroundColor = Color.FromHex("#ffffff");
                    }
                    else
                    {
                        cell.View.BackgroundColor = Color.FromHex("#f5f5f5");
                    }


                }
                // The toggle runs even when cell.View is null, so such a cell still takes a turn
                // in the alternation.
                isRowEven = !isRowEven;


            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Shows the busy indicator while DataHelper.DownloadPageAsync3 fetches the feed, passing
        /// forcedownload through. A null or empty response raises the connection alert. Otherwise
        /// the JSON becomes Evenement objects, and on the main thread an empty list shows the
        /// no-event text while a non-empty one starts the image chain at index 0.
        /// </summary>
        public async void DownloadData(bool forcedownload = false)
        {
            try
            {
                ShowBusy();
                var reponse = await DataHelper.DownloadPageAsync3(forcedownload, "https://www.sportsclub.example/fr/flux/evenements/");
                HideBusy();
                if (!string.IsNullOrEmpty(reponse))
                {
                    var datatmp = DataHelper.ConvertJSON(reponse, typeof(Evenement));
                    if (datatmp != null)
                    {
                        // OfType keeps only Evenement instances, so nulls or other objects from
                        // the converter are dropped before the list is stored.
                        var data = datatmp.OfType<Evenement>().ToList();
                        if (data != null)
                        {
                            dataEvent = data;
                            // The label and list are views, so they are updated through the
                            // main-thread dispatcher after the await.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (dataEvent == null||dataEvent.Count==0)
                                {
                                    lbl_no_event.Text = "Aucun évènement.";
                                    return;
                                }
                                else
                                {
                                    lbl_no_event.Text = "";
                                    ForeachImage(true);
                                }


                          
                                return;
                            });
                        }
                        else
                            lbl_no_event.Text = "Aucun évènement.";
                    }
                    else
                        lbl_no_event.Text = "Aucun évènement.";
                   
                }
                else
                    await DisplayAlert("Oups !", "Vous devez être connecté à internet pour télécharger les données, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
            }
            catch (Exception)
            {

            }
        }



        /// <summary>
        /// Shows and starts the spinner used during feed downloads; busyImg is a separate indicator
        /// for the image chain.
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
        /// Handler attached to BTMenu in the constructor; it asks MainPage to show its menu.
        /// </summary>
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                MainPage.ShowMenu();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Opens the account page on the navigation stack, passing MainPage along.
        /// </summary>
        void TapGestureRecognizer_Tapped_BTCpt(object sender, EventArgs e)
        {
            try
            {
                var comptePage = new compte() { MainPage = MainPage };
                Navigation.PushAsync(comptePage);
            }
            catch (Exception)
            {

            }

        }
        /// <summary>
        /// Opens the camera page modally and subscribes to its result, which
        /// CameraPage_OnPhotoResult handles.
        /// </summary>
        async void TapGestureRecognizer_Tapped_BT_Photo(object sender, EventArgs e)
        {
            try
            {
                CameraPage1 camera = new CameraPage1() { MainPage = MainPage };
                camera.OnPhotoResult += CameraPage_OnPhotoResult;
                await Navigation.PushModalAsync(camera);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Closes the camera modal first, so on success the full camera page, built from the image,
        /// filter name and filter image, is pushed onto this page's own navigation stack.
        /// </summary>
        async void CameraPage_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {
                await Navigation.PopModalAsync();
                if (result.Success)
                {
                    var FullCameraPage = new FullCameraPagePage(result.Image, result.NameFilter, result.ImageFilter) { MainPage = MainPage };
                    await Navigation.PushAsync(FullCameraPage, true);
                }


            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Builds every entry in one pass, without waiting for images, each queued as its own
        /// main-thread callback. The page width is read once and the picture is requested at three
        /// times that width, e.g. 360 gives a 1080-pixel thumbnail.
        /// </summary>
        void BindingData()
        {
            try
            {


                slt_List.Children.Clear();

                var widthimage = Application.Current.MainPage.Width;
                // Since C# 5, each foreach iteration has its own item variable, so every queued
                // callback builds the entry for its own event.
                foreach (var item in dataEvent)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {

                        var grd = new Grid()
                        {
                            ColumnDefinitions = {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto)},
                        },

                           
                            Margin = new Thickness(10, 10, 10, 0),
                            VerticalOptions = LayoutOptions.StartAndExpand,
                        };

                        var img = new Image
                        {
                            Source = DataHelper.Thumbnailizer(item.URL_Photo, (int)widthimage * 3) ?? "",
                            Aspect = Aspect.AspectFit,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                        };
                        grd.Children.Add(img);

                        // Added after the image, so this 30% black layer covers it and keeps the
                        // white title readable; the title is added last and draws above both.
                        var sl = new StackLayout()
                        {
                            BackgroundColor = Color.Black,
                            Opacity = 0.3,

                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        };
                        grd.Children.Add(sl);

                        var lbl_title = new Label()
                        {
                            WidthRequest = (int)widthimage - 40,
                            TextColor = Color.White,
                            FontSize = 22,
                            FontAttributes = FontAttributes.Bold,
                            Text = item.actualites_titre_fr ?? "",
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalTextAlignment = TextAlignment.Center,
                            Margin = 10
                        };
                        grd.Children.Add(lbl_title);

                        var listener = new TapGestureRecognizer();
                        // The permalink is the key TapGestureRecognizer_ItemSelect uses to find
                        // the event again.
                        listener.CommandParameter = item.actualites_permalinks_fr;
                        listener.Tapped += TapGestureRecognizer_ItemSelect;
                        grd.GestureRecognizers.Add(listener);

                        slt_List.Children.Add(grd);

                        return;
                    });
                }








            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Reads the permalink from the tap parameter and opens the first event in dataEvent with
        /// that permalink; if no event matches, nothing happens.
        /// </summary>
        async void TapGestureRecognizer_ItemSelect(object sender, EventArgs e)
        {
            try
            {
                var ID = ((TappedEventArgs)e).Parameter.ToString() ?? "";
                var itemdataevent = dataEvent.Find(x => x.actualites_permalinks_fr == ID);
                if (itemdataevent != null)
                {
                    var page = new evenementDetail(itemdataevent) { MainPage = MainPage };
                    await Navigation.PushModalAsync(page);
                }
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// The image currently loading; the success and error handlers use this field rather than
        /// their sender, so only one load runs at a time.
        /// </summary>
        public CachedImage img;
        /// <summary>
        /// Index in dataEvent of the entry being loaded; only the success and error handlers
        /// advance it.
        /// </summary>
        int currentindex;

        /// <summary>
        /// Starts one image load for dataEvent[currentindex]. With firstime it clears the list,
        /// resets the index and shows busyImg. The width subtracts the entry grids' left and right
        /// margins of 10 each, so a 360 page asks for 340.
        /// </summary>
        void ForeachImage(bool firstime)
        {
            try
            {
                if (firstime)
                {
                    slt_List.Children.Clear();
                    currentindex = 0;

                    busyImg.IsVisible = true;
                    busyImg.IsRunning = true;

                }

                var widthimage = Application.Current.MainPage.Width - 10 - 10;
                // Ends the chain: with three events, calls at indexes 0, 1 and 2 start loads, and
                // the call at 3 returns without doing anything.
                if (currentindex >= dataEvent.Count)
                {
                    return;
                }

                var item = dataEvent[currentindex];

                img = new FFImageLoading.Forms.CachedImage
                {
                    DownsampleToViewSize = true,
                };
                img.Success += Img_Success;
                img.Error += Img_Error;
                img.CacheDuration = TimeSpan.FromDays(30);
                // With no retries a failed load goes straight to Img_Error, which keeps the chain
                // moving.
                img.RetryCount = 0;
                img.RetryDelay = 250;
                img.Source = DataHelper.Thumbnailizer(item.URL_Photo, (int)widthimage) ?? "";
                img.Aspect = Aspect.AspectFill;
                img.VerticalOptions = LayoutOptions.FillAndExpand;
                img.HorizontalOptions = LayoutOptions.FillAndExpand;
                // The image is placed in the list while it loads; the success handler moves it
                // into its entry grid and the error handler removes it.
                slt_List.Children.Add(img);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Builds an entry without a picture for the failed event: a one-cell grid with the overlay
        /// and the title. It then removes the failed image, advances the index and continues the
        /// chain.
        /// </summary>
        private void Img_Error(object sender, FFImageLoading.Forms.CachedImageEvents.ErrorEventArgs e)
        {
            var widthimage = Application.Current.MainPage.Width - 10 - 10;


            // Read before the queued callback runs; currentindex only changes inside that
            // callback, so item and index stay in step.
            var item = dataEvent[currentindex];



            // Detaches from the failed image so it raises no further events into the chain once
            // ForeachImage replaces img.
            img.Success -= Img_Success;
            img.Error -= Img_Error;
            Device.BeginInvokeOnMainThread(() =>
            {

                var grd = new Grid()
                {
                    ColumnDefinitions = {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                        },
                    RowDefinitions = {
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Star)},
                    },
                    VerticalOptions = LayoutOptions.StartAndExpand,
                };

                // Only the last entry gets a bottom margin: with five events, index 4 gets 10 on
                // every side and the others get 0 at the bottom.
                if (currentindex == dataEvent.Count - 1)
                {
                    grd.Margin = new Thickness(10, 10, 10, 10);
                }
                else
                {
                    grd.Margin = new Thickness(10, 10, 10, 0);
                }

                var sl = new StackLayout()
                {
                    BackgroundColor = Color.Black,
                    Opacity = 0.3,

                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                grd.Children.Add(sl);

                var lbl_title = new Label()
                {
                    WidthRequest = (int)widthimage - 40,
                    TextColor = Color.White,
                    FontSize = 22,
                    FontAttributes = FontAttributes.Bold,
                    Text = item.actualites_titre_fr ?? "",
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = 10
                };
                grd.Children.Add(lbl_title);


                var listener = new TapGestureRecognizer();
                listener.CommandParameter = item.actualites_permalinks_fr;
                listener.Tapped += TapGestureRecognizer_ItemSelect;
                grd.GestureRecognizers.Add(listener);



                slt_List.Children.Remove(img);
                slt_List.Children.Add(grd);
                currentindex++;
                // Once the last entry is placed, busyImg is hidden; the ForeachImage call below
                // then returns at once.
                if (currentindex >= dataEvent.Count)
                {
                    busyImg.IsVisible = false;
                    busyImg.IsRunning = false;

                }
                ForeachImage(false);



                return;
            });
        }

        /// <summary>
        /// Sizes the entry grid to the picture's original pixel size from ImageInformation, e.g. an
        /// 800 by 600 picture gives an 800 by 600 cell. It moves img into the grid under the
        /// overlay and title, then advances the chain like Img_Error.
        /// </summary>
        private void Img_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {

            var widthimage = Application.Current.MainPage.Width - 10 - 10;

            var item = dataEvent[currentindex];

            // Both handlers are detached here. The chain moves on by calling ForeachImage, which
            // replaces img with a new instance.
            img.Success -= Img_Success;
            img.Error -= Img_Error;

            Device.BeginInvokeOnMainThread(() =>
            {

                var grd = new Grid()
                {
                    ColumnDefinitions = {
                            new ColumnDefinition { Width = new GridLength(e.ImageInformation.OriginalWidth, GridUnitType.Absolute)},
                        },

                    RowDefinitions = {
                            new RowDefinition { Height = new GridLength(e.ImageInformation.OriginalHeight, GridUnitType.Absolute)},
                    },
            };

            if (currentindex == dataEvent.Count - 1)
            {
                grd.Margin = new Thickness(10, 10, 10, 10);
            }
            else
            {
                grd.Margin = new Thickness(10, 10, 10, 0);
            }

            grd.VerticalOptions = LayoutOptions.StartAndExpand;

            // Layout options are set again before the image goes into its grid cell, so it fills
            // the cell sized above.
            img.Aspect = Aspect.AspectFill;
            img.VerticalOptions = LayoutOptions.FillAndExpand;
            img.HorizontalOptions = LayoutOptions.FillAndExpand;
            grd.Children.Add(img);

            var sl = new StackLayout()
            {
                BackgroundColor = Color.Black,
                Opacity = 0.3,

                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            grd.Children.Add(sl);

            var lbl_title = new Label()
            {
                WidthRequest = (int)widthimage - 40,
                TextColor = Color.White,
                FontSize = 22,
                FontAttributes = FontAttributes.Bold,
                Text = item.actualites_titre_fr ?? "",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = 10
            };
            grd.Children.Add(lbl_title);

            var listener = new TapGestureRecognizer();
            listener.CommandParameter = item.actualites_permalinks_fr;
            listener.Tapped += TapGestureRecognizer_ItemSelect;
            grd.GestureRecognizers.Add(listener);

            // The grid is appended at the end of the list, so entries keep the order of dataEvent.
            slt_List.Children.Add(grd);
                currentindex++;
                if (currentindex >= dataEvent.Count)
                {
                    busyImg.IsVisible = false;
                    busyImg.IsRunning = false;
                }

                ForeachImage(false);


                return;
            });
            


        }

        /// <summary>
        /// Opens the home page with the same MainPage.
        /// </summary>
        internal void TapGestureRecognizer_Tapped_Title(object sender, EventArgs eventArgs)
        {
            try
            {
                var PageAccueil = new accueil() { MainPage = MainPage };
                Navigation.PushAsync(PageAccueil);
            }
            catch (Exception)
            {

            }

        }

        public string NotifID = "";
        /// <summary>
        /// Download path used for a notification: it fetches the feed without forcing and builds
        /// all entries at once through BindingData instead of the image chain. It then opens the
        /// event named by MainPage.idNotif. An empty response shows no alert here.
        /// </summary>
        public async void NotifActu()
        {
            try
            {
                ShowBusy();
                var reponse = await DataHelper.DownloadPageAsync3(false, "https://www.sportsclub.example/fr/flux/evenements/");
                HideBusy();

                if (!string.IsNullOrEmpty(reponse))
                {
                    var datatmp = DataHelper.ConvertJSON(reponse, typeof(Evenement));
                    if (datatmp != null)
                    {
                        var data = datatmp.OfType<Evenement>().ToList();
                        if (data != null)
                        {
                            dataEvent = data;
                            // Callbacks on the main thread run in the order they are queued, so
                            // the list is built before the notification callback below looks up
                            // the event.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (dataEvent == null||dataEvent.Count==0)
                                {
                                    lbl_no_event.Text = "Aucune évènement.";
                                    return;
                                }
                                else
                                {
                                    lbl_no_event.Text = "";
                                    BindingData();
                                }

                                return;
                            });

                            // Runs only when an id is pending; Find returns null if no event has
                            // that permalink, and then no page opens.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (!string.IsNullOrEmpty(MainPage.idNotif))
                                {
                                    var item = dataEvent.Find(x => x.actualites_permalinks_fr == MainPage.idNotif);
                                    if (item != null)
                                    {
                                        var page = new evenementDetail(item) { MainPage = MainPage };
                                        // The id is cleared before navigating so a later call does
                                        // not open the same event again.
                                        MainPage.idNotif = "";
                                        Navigation.PushModalAsync(page);
                                    }
                                }

                                return;
                            });
                        }
                        else
                            lbl_no_event.Text = "Aucune évènement.";
                    }
                    else
                        lbl_no_event.Text = "Aucune évènement.";


                }
            }
            catch
            {

            }
        }
    }
}
