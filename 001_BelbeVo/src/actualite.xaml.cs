/*
 * Shows a news page: it downloads the news feed, converts it into Actualite items held in
 * dataEvent, and renders each item as a card with a darkened photo, a white centred title and a
 * tap that opens that item's detail page. On the DownloadData path, cards are built one at a time:
 * ForeachImage starts loading the photo at currentindex into the shared img field, and Img_Success
 * or Img_Error builds the card, advances currentindex and calls ForeachImage again, which keeps
 * feed order. NotifActu instead builds all cards at once through BindingData, then opens the item
 * named by MainPage.idNotif.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelbeVo.Class;
using FFImageLoading.Forms;
using HtmlAgilityPack;

namespace BelbeVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class actualite : ContentPage
    {
        /// <summary>
        /// Items of the last successful download; tap handlers look items up here by id, and the
        /// photo chain indexes it with currentindex.
        /// </summary>
        public List<Actualite> dataEvent;
        /// <summary>
        /// Host page handed on to every page this one opens; the menu button and NotifActu also
        /// read it, so it must be set before those run.
        /// </summary>
        public MainPage MainPage;
        /// <summary>
        /// Parity flag flipped on each cell appearance to alternate row colours.
        /// </summary>
        bool isRowEven;
        public string NotifID="";
        /// <summary>
        /// Position in dataEvent of the item whose photo is loading; ForeachImage(true) resets it
        /// to 0 and only the two image handlers advance it.
        /// </summary>
        private int currentindex;
        /// <summary>
        /// Image currently loading; the Success and Error handlers read this field rather than
        /// their sender, so the chain keeps only one load in flight at a time.
        /// </summary>
        public CachedImage img;
        public actualite()
        {
            InitializeComponent();
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);

                // Tapping BTMenu calls MainPage.ShowMenu, so MainPage must be assigned before the
                // user taps.
                var MyTapGesture = new TapGestureRecognizer();
                MyTapGesture.Tapped += TapGestureRecognizer_Tapped;
                this.BTMenu.GestureRecognizers.Add(MyTapGesture);

                GRD_List.IsVisible = true;
                // Forces a fresh download; DownloadData is async void, so the constructor returns
                // before the data arrives and any error stays inside that method.
                DownloadData(true);
            }
            catch (Exception e)
            {
            }
        }

        private async void Liste_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }

        private void Cell_OnAppearing(object sender, EventArgs e)
        {
            try
            {
                // The sender is the appearing cell; its view gets white or light grey depending on
                // isRowEven.
                var vc = (ViewCell)sender;
                if (vc.View != null)
                {
                    if (this.isRowEven)
                    {
                        vc.View.BackgroundColor = Xamarin.Forms.Color.FromHex("#ffffff");
                    }
                    else
                    {
                        vc.View.BackgroundColor = Xamarin.Forms.Color.FromHex("#f5f5f5");
                    }
                }
                // The flag flips even when the cell has no view, so colour follows the order in
                // which cells appear: starting from false, the first cell gets #f5f5f5, the second
                // #ffffff, the third #f5f5f5 again.
                this.isRowEven = !this.isRowEven;
            }
            catch(Exception ex)
            {

            }
        }

        /// <summary>
        /// Downloads the feed, fills dataEvent and starts the one-by-one card rendering;
        /// forcedownload is passed straight to DataHelper.DownloadPageAsync3. An empty reply shows
        /// a connection alert, an empty list shows the "Aucune actualité." label, and any exception
        /// is caught and ignored.
        /// </summary>
        public async void DownloadData(bool forcedownload = false)
        {
            try
            {

                //get list event
                ShowBusy();
                // The spinner is hidden right after the download and before parsing, so it covers
                // only the network wait.
                var strListevent = await DataHelper.DownloadPageAsync3(forcedownload, "https://www.sportnews.example/fr/flux/actualites/");
                HideBusy();
                if (!string.IsNullOrEmpty(strListevent))
                {
                    // OfType keeps only elements that are Actualite instances and drops the rest.
                    List<object> listeevent = DataHelper.ConvertJSON(strListevent, typeof(Actualite));
                    if (listeevent != null)
                    {
                        var actualites = listeevent.OfType<Actualite>().ToList();
                        if (actualites != null)
                        {
                            dataEvent = actualites;
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (dataEvent == null || dataEvent.Count == 0)
                                {
                                    lbl_no_event.Text = "Aucune actualité.";
                                }
                                else
                                {
                                    lbl_no_event.Text = "";
                                    // ForeachImage(true) clears slt_List and resets currentindex
                                    // before loading the first photo, so a second download starts
                                    // the chain over instead of appending.
                                    ForeachImage(true);
                                }
                            });

                        }
                        else
                        {
                            lbl_no_event.Text = "Aucune actualité.";
                        }
                    }
                    else
                    {
                        lbl_no_event.Text = "Aucune actualité.";
                    }

                }
                else
                {
                    // An empty or null reply is treated as a lost connection.
                    await DisplayAlert("Oups !", "Vous devez être connecté à internet pour télécharger les données, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Builds every card at once, queuing one main-thread task per item, with a plain Image
        /// instead of the CachedImage chain; each card stacks the photo, a 30% opaque black layer
        /// that darkens it, and the title in one grid cell.
        /// </summary>
        private void BindingData()
        {
            try
            {
                // Old cards are removed before the new ones are queued.
                slt_List.Children.Clear();

                // Width of the app's main page, read once; the photo is requested at three times
                // it (360 gives 1080) and the title is held to width minus 40.
                var width = Application.Current.MainPage.Width;
                foreach (var valeur in dataEvent)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        //grid principale
                        Grid grd_principal = new Grid
                        {
                            Margin = new Thickness(10, 10, 10, 0),
                            VerticalOptions = LayoutOptions.StartAndExpand,
                            ColumnDefinitions =
                            {
                        new ColumnDefinition{Width=new GridLength(1,GridUnitType.Auto)},
                        }
                        };

                        // A null thumbnail result falls back to an empty source.
                        Image imgSource = new Image()
                        {
                            Source = DataHelper.Thumbnailizer(valeur.URL_Photo, (int)width * 3) ?? "",
                            Aspect = Aspect.AspectFit,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand                             
                        };
                        grd_principal.Children.Add(imgSource);

                        StackLayout st = new StackLayout()
                        {
                            BackgroundColor = Color.Black,
                            Opacity = 0.3,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        };
                        grd_principal.Children.Add(st);

                        // Concatenating with "" turns a null title into an empty string, so the
                        // label never receives null text.
                        Label lbl = new Label()
                        {
                            WidthRequest = (int)width - 40,
                            Text = "" + valeur.actualites_titre_fr ?? "",
                            TextColor = Color.White,
                            FontSize = 22,
                            FontAttributes = FontAttributes.Bold,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            Margin = 10,
                            HorizontalTextAlignment = TextAlignment.Center
                        };
                        grd_principal.Children.Add(lbl);

                        var MyTapGesture = new TapGestureRecognizer();
                        // The item id travels on the gesture as CommandParameter;
                        // TapGestureRecognizer_ItemSelect reads it back from
                        // TappedEventArgs.Parameter.
                        MyTapGesture.CommandParameter = valeur.id;
                        MyTapGesture.Tapped += TapGestureRecognizer_ItemSelect;
                        grd_principal.GestureRecognizers.Add(MyTapGesture);
                        this.slt_List.Children.Add(grd_principal);
                    });
                }
            }
            catch (Exception ex)
            {
            }

        }


        /// <summary>
        /// Opens the tapped item's detail page modally; if no item in dataEvent has that id,
        /// nothing happens.
        /// </summary>
        private async void TapGestureRecognizer_ItemSelect(object sender, EventArgs e)
        {
            try
            {
                string ID = ((TappedEventArgs)e).Parameter.ToString()??"";
                
                // Find returns the first match, so with duplicate ids the first item is always
                // opened.
                var item = dataEvent.Find(x => x.id == ID);
                if (item != null)
                {
                    actualiteDetail bPage = new actualiteDetail(item);
                    bPage.MainPage = this.MainPage;
                    await this.Navigation.PushModalAsync(bPage, true);
                }
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Like DownloadData, but without forcing a download, and it renders through BindingData;
        /// afterwards, if MainPage.idNotif holds an id found in dataEvent, it opens that item's
        /// detail page. Unlike DownloadData, an empty reply shows no alert and leaves the page
        /// unchanged.
        /// </summary>
        public async void NotifActu()
        {
            try
            {
                //get list event
                ShowBusy();
                var strListevent = await DataHelper.DownloadPageAsync3(false, "https://www.sportnews.example/fr/flux/actualites/");
                HideBusy();
                if (!string.IsNullOrEmpty(strListevent))
                {
                    List<object> listeevent = DataHelper.ConvertJSON(strListevent, typeof(Actualite));
                    if (listeevent != null)
                    {
                        var actualites = listeevent.OfType<Actualite>().ToList();
                        if (actualites != null)
                        {
                            if (actualites != null)
                            {
                                dataEvent = actualites;
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    if (dataEvent == null || dataEvent.Count == 0)
                                    {
                                        lbl_no_event.Text = "Aucune actualité.";
                                    }
                                    else
                                    {
                                        lbl_no_event.Text = "";
                                        BindingData();
                                    }
                                });
                            }

                            // Queued after the task that sets the label and calls BindingData; it
                            // needs only dataEvent, which is assigned before either task is
                            // queued.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (!string.IsNullOrEmpty(this.MainPage.idNotif))
                                {

                                    var item = dataEvent.Find(x => x.id == this.MainPage.idNotif);
                                    if (item != null)
                                    {
                                        actualiteDetail bPage = new actualiteDetail(item);
                                        bPage.MainPage = this.MainPage;
                                        // Cleared before the push so a later call does not open
                                        // the same notification item again.
                                        this.MainPage.idNotif = "";

                                        // The push is not awaited, because this lambda is not
                                        // async.
                                        this.Navigation.PushModalAsync(bPage, true);
                                    }
                                }
                            });
                        }
                        else
                        {
                            lbl_no_event.Text = "Aucune actualité.";
                        }
                    }
                    else
                    {
                        lbl_no_event.Text = "Aucune actualité.";
                    }
                }

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Shows the spinner for the feed download; the photo chain uses busyImg instead.
        /// </summary>
        void ShowBusy()
        {
            try
            {
                busy.IsVisible = true;
                busy.IsRunning = true;
            }
            catch (Exception ex)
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
            catch (Exception ex)
            {

            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Handler that the constructor attaches to BTMenu; it needs MainPage to be set.
                this.MainPage.ShowMenu();
            }
            catch (Exception ex)
            {
            }
        }

        private void TapGestureRecognizer_Tapped_BTCpt(object sender, EventArgs e)
        {
            try
            {
                // Pushes the account page onto the navigation stack, handing over MainPage.
                compte apage = new compte();
                apage.MainPage = this.MainPage;
                this.Navigation.PushAsync(apage, true);
            }
            catch (Exception ex)
            {
            }
        }
        private async void TapGestureRecognizer_Tapped_BT_Photo(object sender, EventArgs e)
        {
            try
            {
                // Opens the camera page modally and subscribes to its result;
                // CameraPage_OnPhotoResult closes it again.
                CameraPage1 CP = new CameraPage1();
                CP.MainPage = this.MainPage;
                CP.OnPhotoResult += CameraPage_OnPhotoResult;
                await this.Navigation.PushModalAsync(CP);
            }
            catch (Exception ex)
            {
            }
        }

        private async void CameraPage_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {
                // The modal camera is closed first, so on failure the user simply returns to this
                // page; only on success is FullCameraPagePage pushed with the captured image and
                // the filter's name and image.
                await Navigation.PopModalAsync();

                if (result.Success)
                {                   
                    FullCameraPagePage apage = new FullCameraPagePage(result.Image, result.NameFilter, result.ImageFilter);
                    apage.MainPage = this.MainPage;
                    await this.Navigation.PushAsync(apage, true);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Starts loading one photo: with firstime it clears slt_List, sets currentindex to 0 and
        /// shows busyImg, then adds a CachedImage for dataEvent[currentindex] and returns.
        /// Img_Success or Img_Error continues the chain, so this runs once per item plus a final
        /// call that ends it.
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

                // Cards have 10-unit side margins, so the usable width is page width minus 20;
                // with a 400-unit page the photo is requested at 380 and the title is held to 340.
                var width = Application.Current.MainPage.Width - 10 - 10;

                // Ends the chain once every item has its card.
                if (currentindex >= dataEvent.Count)
                {
                    return;
                }
                var valeur = dataEvent[currentindex];

                img = new CachedImage();
                img.DownsampleToViewSize = true;
                // Both handlers are attached to this image only and removed by whichever fires
                // first.
                img.Success += Img_Success;
                img.Error += Img_Error;                
                // Loaded photos are cached for 30 days.
                img.CacheDuration = TimeSpan.FromDays(30);
                // With no retries, a failed load goes straight to Img_Error and its text-only
                // card.
                img.RetryCount = 0;
                img.RetryDelay = 250;
                img.Source = DataHelper.Thumbnailizer(valeur.URL_Photo, (int)width) ?? "";
                img.Aspect = Aspect.AspectFill;
                img.VerticalOptions = LayoutOptions.FillAndExpand;
                img.HorizontalOptions = LayoutOptions.FillAndExpand;
                // Added to the list so that it loads; Img_Success places it in a card, while
                // Img_Error removes it.
                this.slt_List.Children.Add(img);
            }
            catch (Exception ex)
            {

            }
        }

        private void Img_Error(object sender, FFImageLoading.Forms.CachedImageEvents.ErrorEventArgs e)
        {
            // Builds a text-only card when the photo at currentindex fails to load: one star row
            // and column holding the dark layer and the title, which opens the detail page when
            // tapped.
            var width = Application.Current.MainPage.Width - 10 - 10;
            // Read before the main-thread task runs; currentindex still points at the failed item,
            // because only the task below advances it.
            var valeur = dataEvent[currentindex];

            img.Success -= Img_Success;
            img.Error -= Img_Error;

            Device.BeginInvokeOnMainThread(() =>
            {
                //grid principale
                Grid grd_principal = new Grid
                {
                    ColumnDefinitions =
                        {
                             new ColumnDefinition{Width=new GridLength(1, GridUnitType.Star) }
                        },
                    RowDefinitions =
                        {
                             new RowDefinition{Height=new GridLength(1, GridUnitType.Star) }
                        }
                };
                // The last card gets a bottom margin of 10 and the others 0, so the extra space
                // appears only below the end of the list.
                if (currentindex == dataEvent.Count - 1)
                {
                    grd_principal.Margin = new Thickness(10, 10, 10, 10);
                }
                else
                {
                    grd_principal.Margin = new Thickness(10, 10, 10, 0);
                }

                grd_principal.VerticalOptions = LayoutOptions.StartAndExpand;

                StackLayout st = new StackLayout()
                {
                    BackgroundColor = Color.Black,
                    Opacity = 0.3,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                grd_principal.Children.Add(st);

                Label lbl = new Label()
                {
                    WidthRequest = (int)width - 40,
                    TextColor = Color.White,
                    FontSize = 22,
                    FontAttributes = FontAttributes.Bold,
                    Text = "" + valeur.actualites_titre_fr ?? "",
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = 10
                };
                grd_principal.Children.Add(lbl);
                
                var MyTapGesture = new TapGestureRecognizer();
                MyTapGesture.CommandParameter = valeur.id;
                MyTapGesture.Tapped += TapGestureRecognizer_ItemSelect;
                grd_principal.GestureRecognizers.Add(MyTapGesture);
                // The failed image is taken out of the list before the card is added, so only the
                // card remains for this item.
                this.slt_List.Children.Remove(img);
                this.slt_List.Children.Add(grd_principal);

                // Advancing, then calling ForeachImage(false), loads the next photo; with 3 items
                // the index reaches 3 after the third card, busyImg is hidden, and the next call
                // returns at once.
                currentindex++;
                if (currentindex >= dataEvent.Count)
                {
                    busyImg.IsVisible = false;
                    busyImg.IsRunning = false;
                }
                ForeachImage(false);
            });
        }

        /// <summary>
        /// Both handlers are detached here, so a later event of this image cannot add a card or move
        /// the index once the next image takes over the field.
        /// </summary>
        private void Img_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            // Page width minus the two 10-unit margins, used here only for the title width.
            var width = Application.Current.MainPage.Width - 10 - 10;
            var valeur = dataEvent[currentindex];
            
            img.Success -= Img_Success;
            img.Error -= Img_Error;
            

            // The card's single cell is sized in absolute units to the photo's original width and
            // height, and the image, the 30% opaque black layer and the title are stacked in it.
            Device.BeginInvokeOnMainThread(() =>
            {
                //grid principale

                Grid grd_principal = new Grid
                {
                    ColumnDefinitions =
                        {
                             new ColumnDefinition{Width=new GridLength(e.ImageInformation.OriginalWidth, GridUnitType.Absolute) }
                        },
                    RowDefinitions =
                        {
                             new RowDefinition{Height=new GridLength(e.ImageInformation.OriginalHeight, GridUnitType.Absolute) }
                        }
                };
                if (currentindex == dataEvent.Count - 1)
                {
                    grd_principal.Margin = new Thickness(10, 10, 10, 10);
                }
                else
                {
                    grd_principal.Margin = new Thickness(10, 10, 10, 0);
                }
                
                grd_principal.VerticalOptions = LayoutOptions.StartAndExpand;

                // Fill settings make the image cover the absolute-sized cell, cropping as
                // AspectFill requires.
                img.Aspect = Aspect.AspectFill;
                img.VerticalOptions = LayoutOptions.FillAndExpand;
                img.HorizontalOptions = LayoutOptions.FillAndExpand;
                grd_principal.Children.Add(img);

                StackLayout st = new StackLayout()
                {
                    BackgroundColor = Color.Black,
                    Opacity = 0.3,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                grd_principal.Children.Add(st);

                Label lbl = new Label()
                {
                    WidthRequest = (int)width - 40,
                    TextColor = Color.White,
                    FontSize = 22,
                    FontAttributes = FontAttributes.Bold,
                    Text = "" + valeur.actualites_titre_fr ?? "",
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = 10
                };
                grd_principal.Children.Add(lbl);

                var MyTapGesture = new TapGestureRecognizer();
                MyTapGesture.CommandParameter = valeur.id;
                MyTapGesture.Tapped += TapGestureRecognizer_ItemSelect;
                grd_principal.GestureRecognizers.Add(MyTapGesture);
                this.slt_List.Children.Add(grd_principal);

                // The same continuation as the error path: the next photo starts loading only
                // after this card has been added, which keeps the cards in feed order.
                currentindex++;
                if (currentindex >= dataEvent.Count)
                {
                    busyImg.IsVisible = false;
                    busyImg.IsRunning = false;
                }
                ForeachImage(false);
            });
        }

        internal void TapGestureRecognizer_Tapped_Title(object sender, EventArgs e)
        {
            try
            {
                // Pushes the home page onto the navigation stack, handing over MainPage.
                accueil apage = new accueil();
                apage.MainPage = this.MainPage;
                this.Navigation.PushAsync(apage,true);
            }
            catch (Exception ex)
            {
            }
        }
    }
}
