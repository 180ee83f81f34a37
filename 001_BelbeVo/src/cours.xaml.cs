/*
 * Shows a page of classes fetched from a web feed as a vertical stack of image tiles. Each tile
 * has a dark overlay and the class title, and taps open a class detail page, the menu, the account
 * page, the home page or a camera flow. The constructor starts two downloads: one fills LstCours
 * and then builds the tiles, the other fills LstCoursAll and gives the same list to
 * MainPage.DataCours. Tiles are built one at a time: ForeachImage adds a CachedImage for the item
 * at currentindex, and that image's Success or Error handler swaps in a finished tile, advances
 * currentindex and calls ForeachImage again until the list ends. Most methods wrap their body in a
 * try block whose catch discards the exception.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using BelbeVo.Class;
using BelbeVo;

namespace BelbeVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class cours : ContentPage
    {
        /// <summary>
        /// Must be set by whoever creates this page. It is handed on to every page opened from here
        /// and is used for the side menu and for storing the full class list.
        /// </summary>
        public MainPage MainPage;

        /// <summary>
        /// Static, so all instances of this page share it. DownloadData replaces it as a whole, and
        /// the tile chain reads it by currentindex.
        /// </summary>
        public static List<Cours> LstCours;
        /// <summary>
        /// Filled by DownloadDataAll from the second feed; nothing on this page reads it back.
        /// </summary>
        public static List<Cours> LstCoursAll;

        /// <summary>
        /// Flips on every Cell_OnAppearing call, so rows alternate colour in the order they appear,
        /// not by their position in the data.
        /// </summary>
        private Boolean isRowEven;

        public cours()
        {
            InitializeComponent();

            try
            {
                NavigationPage.SetHasNavigationBar(this, false);

                // A tap on BTMenu opens the side menu through MainPage.ShowMenu.
                var TapGestureRecognizer_Menu = new TapGestureRecognizer();
                TapGestureRecognizer_Menu.Tapped += TapGestureRecognizer_Tapped;
                BTMenu.GestureRecognizers.Add(TapGestureRecognizer_Menu);

                // Both methods are async void, so neither is awaited and the two downloads
                // overlap. Each one shows and hides the same busy indicator, so the spinner can
                // vanish while the other download is still running.
                DownloadData(true);

				DownloadDataAll(true);
			}
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Starting from false, the first cell gets #f5f5f5, the second #ffffff, the third #f5f5f5
        /// again. The flag is toggled even when cell.View is null, so such a cell still takes a
        /// place in the alternation.
        /// </summary>
        void Cell_OnAppearing(object sender, EventArgs e)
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

            isRowEven = !isRowEven;
            }
            catch (Exception ex)
            {
            }
        }

        async void Liste_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }

        /// <summary>
        /// Fetches the class feed, parses it into Cours objects, stores them in LstCours and starts
        /// the tile chain. Each failure case shows a French alert asking the user to check the
        /// connection and restart; nothing retries.
        /// </summary>
        public async void DownloadData(bool forcedownload = false)
        {
            try
            {
                ShowBusy();

                string json = await DataHelper.DownloadPageAsync3(forcedownload, "https://www.studio-feed.example/fr/flux/cours/");

                HideBusy();

                // A null or empty response is treated as no connection. A response that
                // ConvertJSON2 turns into null gets the separate data-error alert instead.
                if (!String.IsNullOrEmpty(json))
                {
                    var listeCours = DataHelper.ConvertJSON2<Cours>(json);

                    if (listeCours != null)
                    {
                        LstCours = listeCours;

                        // ForeachImage clears and rebuilds slt_List, so it is posted to the UI
                        // thread rather than run on whatever thread resumes after the await.
                        Device.BeginInvokeOnMainThread(delegate
                        {
                            ForeachImage(true);
                        });
                    }
                    else
                    {
                        await DisplayAlert("Oups !", "Erreur de récupération des données des cours, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
                    }
                }
                else
                {
                    await DisplayAlert("Oups !", "Vous devez être connecté à internet pour télécharger les données, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
                }
            }
            catch (Exception ex)
            {
            }
        }

		/// <summary>
		/// Same steps as DownloadData, but for the feed of all classes. It builds no tiles; it only
		/// stores the list.
		/// </summary>
		public async void DownloadDataAll(bool forcedownload = false)
		{
			try
			{
				ShowBusy();

				string json = await DataHelper.DownloadPageAsync3(forcedownload, "https://www.studio-feed.example/fr/flux/coursall/");

				HideBusy();

				if (!String.IsNullOrEmpty(json))
				{
					var listeCours = DataHelper.ConvertJSON2<Cours>(json);

					if (listeCours != null)
					{
						LstCoursAll = listeCours;
						// MainPage is read only after the await, so it must be assigned by then.
						// If it is still null here, the exception goes to the empty catch and no
						// alert is shown.
						MainPage.DataCours = listeCours;
					}
					else
					{
						await DisplayAlert("Oups !", "Erreur de récupération des données de TOUS les cours, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
					}
				}
				else
				{
					await DisplayAlert("Oups !", "Vous devez être connecté à internet pour télécharger les données, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Shows the page-wide spinner named busy, which is separate from busyImg, the spinner used
		/// while tiles load.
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


        void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            try
            {
                MainPage.ShowMenu();
            }
            catch (Exception ex)
            {
            }
        }

        void TapGestureRecognizer_Tapped_BTCpt(object sender, System.EventArgs e)
        {
            try
            {
            // PushAsync is not awaited, so this handler returns before the page transition
            // finishes.
            var comptePage = new compte();
            comptePage.MainPage = MainPage;
            Navigation.PushAsync(comptePage, true);
            }
            catch (Exception ex)
            {
            }
        }

        async void TapGestureRecognizer_Tapped_BT_Photo(object sender, System.EventArgs e)
        {
            try
            {
                CameraPage1 cameraPage = new CameraPage1();
                cameraPage.MainPage = MainPage;
                // The handler is attached before the camera page is shown so that its result
                // always reaches this page.
                cameraPage.OnPhotoResult += CameraPage_OnPhotoResult;
                await Navigation.PushModalAsync(cameraPage);
            }
            catch (Exception ex)
            {
            }
        }

        async void CameraPage_OnPhotoResult(PhotoResultEventArgs result)
        {
            try
            {
                // The camera modal is closed whatever the outcome. Only a successful result then
                // opens the full camera page on the normal navigation stack.
                await Navigation.PopModalAsync();
                if (result.Success)
                {

                    var fullCameraPage = new FullCameraPagePage(result.Image, result.NameFilter, result.ImageFilter);
                    fullCameraPage.MainPage = MainPage;
                    await Navigation.PushAsync(fullCameraPage, true);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Builds every tile at once, with no image load events, sizing thumbnails from the screen
        /// width. Each tile is posted to the UI thread on its own.
        /// </summary>
        void BindingData()
        {
            try
            {
            slt_List.Children.Clear();
            var Largeur = Application.Current.MainPage.Width;

            foreach (var item in LstCours)
            {
                // Each foreach iteration has its own item variable, so every posted delegate
                // builds the tile for its own class even though the delegates run later.
                Device.BeginInvokeOnMainThread(delegate {


                    var GRD_List2 = new Grid();
                    GRD_List2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                    GRD_List2.Margin = new Thickness(10, 10, 10, 0);
                    GRD_List2.VerticalOptions = LayoutOptions.StartAndExpand;

                    var IMG_List_item = new Image();
                    // Asks for a thumbnail three times the page width: a width of 375 gives
                    // (int)375 * 3 = 1125.
                    IMG_List_item.Source = DataHelper.Thumbnailizer(item.cours_image_menu, (int)Largeur * 3) ?? "";
                    IMG_List_item.Aspect = Aspect.AspectFit;
                    IMG_List_item.VerticalOptions = LayoutOptions.FillAndExpand;
                    IMG_List_item.HorizontalOptions = LayoutOptions.FillAndExpand;
                    GRD_List2.Children.Add(IMG_List_item);

                    var Stk = new StackLayout();
                    Stk.BackgroundColor = Color.Black;
                    Stk.Opacity = 0.3;
                    Stk.VerticalOptions = LayoutOptions.FillAndExpand;
                    Stk.HorizontalOptions = LayoutOptions.FillAndExpand;
                    GRD_List2.Children.Add(Stk);

                    var lbl_Libelle = new Label();
                    lbl_Libelle.WidthRequest = (int)Largeur - 40;
                    lbl_Libelle.Text = item.cours_translation.fr.cours_libelle ?? "";
                    lbl_Libelle.VerticalOptions = LayoutOptions.CenterAndExpand;
                    lbl_Libelle.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    lbl_Libelle.HorizontalTextAlignment = TextAlignment.Center;
                    lbl_Libelle.TextColor = Color.White;
                    lbl_Libelle.FontSize = 22;
                    lbl_Libelle.Margin = 10;
                    lbl_Libelle.FontAttributes = FontAttributes.Bold;
                    GRD_List2.Children.Add(lbl_Libelle);

                // The class id is stored as the tap parameter, and TapGestureRecognizer_ItemSelect
                // later uses it to look the class up again in LstCours.
                var tapCours = new TapGestureRecognizer();
                tapCours.CommandParameter = item.cours_id;
                tapCours.Tapped += TapGestureRecognizer_ItemSelect;
                GRD_List2.GestureRecognizers.Add(tapCours);

                slt_List.Children.Add(GRD_List2);

                });
            }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Opens the detail page for the tapped tile. The lookup runs against the current LstCours,
        /// so a tile whose id is no longer in the list does nothing when tapped.
        /// </summary>
        async void TapGestureRecognizer_ItemSelect(object sender, EventArgs e)
        {
            try
            {
                var ID = ((TappedEventArgs)e).Parameter.ToString();


                // List.Find returns the first match, or null when no class has this id; null skips
                // the navigation.
                var cours = LstCours.Find(x => x.cours_id == ID);
                if (cours != null)
                {
                    coursDetail coursDetail = new coursDetail(cours);
                    coursDetail.MainPage = MainPage;

                    await this.Content.Navigation.PushModalAsync(coursDetail, true);
                }

            }

            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// One step of the tile chain. With firstime true it clears the stack, resets currentindex
        /// to 0 and shows busyImg. Each call adds only a placeholder image for the current item;
        /// the following step starts from that image's Success or Error handler, not from a loop.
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

                // Tile width is the page width minus 10 on each side: a page 375 wide gives 355.
                var ImageSizeVisible = (int)((Application.Current.MainPage.Width) - 10 - 10);

                // Stops the chain once every class has been handled, and also straight away when
                // the list is empty, with the spinner stopped.
                if (currentindex >= LstCours.Count)
                {
                    busyImg.IsVisible = false;
                    busyImg.IsRunning = false;
                    return;
                }           

                var item = LstCours[currentindex];

                // Only one image loads at a time, and this field is how the handlers reach it.
                // That is why the next step is started only after the handlers have finished with
                // it.
                img = new FFImageLoading.Forms.CachedImage();
                img.DownsampleToViewSize = true;
                img.Success += Img_Success;
                img.Error += Img_Error;

                // Keeps downloaded thumbnails in the cache for 30 days. With RetryCount 0, a
                // failed load raises Error at once and the chain moves on.
                img.CacheDuration = TimeSpan.FromDays(30);
                img.RetryCount = 0;
                img.RetryDelay = 250;
                img.Source = DataHelper.Thumbnailizer(item.cours_image_menu, ImageSizeVisible) ?? "";
                img.Aspect = Aspect.AspectFill;
                img.VerticalOptions = LayoutOptions.FillAndExpand;
                img.HorizontalOptions = LayoutOptions.FillAndExpand;

                // The bare image sits in the stack until one of its handlers swaps it for a full
                // tile.
                slt_List.Children.Add(img);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Index into LstCours of the tile being loaded. It is shared by ForeachImage and both
        /// image handlers.
        /// </summary>
        int currentindex;


        public FFImageLoading.Forms.CachedImage img;
        /// <summary>
        /// Used when a thumbnail fails to load. It builds a tile with only the overlay and the
        /// title, no image, fills the row and column with star sizing, and puts it where the failed
        /// image was.
        /// </summary>
        private void Img_Error(object sender, FFImageLoading.Forms.CachedImageEvents.ErrorEventArgs e)
        {
            var ImageSizeVisible = (int)((Application.Current.MainPage.Width) - 10 - 10);

            // Read before the dispatch, while currentindex still points to the item whose image
            // raised this event.
            var item = LstCours[currentindex];

            // Detaching both handlers means this image cannot advance currentindex a second time.
            img.Success -= Img_Success;
            img.Error -= Img_Error;

            Device.BeginInvokeOnMainThread(delegate
            {


                var GRD_List2 = new Grid();
                GRD_List2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                GRD_List2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                // Only the last tile gets a bottom margin: with 3 classes, index 2 gets
                // Thickness(10,10,10,10) and indexes 0 and 1 get a bottom of 0.
                if (currentindex == LstCours.Count - 1)
                {
                    GRD_List2.Margin = new Thickness(10, 10, 10, 10);
                }
                else
                {
                    GRD_List2.Margin = new Thickness(10, 10, 10, 0);
                }

                GRD_List2.VerticalOptions = LayoutOptions.StartAndExpand;

                var Stk = new StackLayout();
                Stk.BackgroundColor = Color.Black;
                Stk.Opacity = 0.3;
                Stk.VerticalOptions = LayoutOptions.FillAndExpand;
                Stk.HorizontalOptions = LayoutOptions.FillAndExpand;
                GRD_List2.Children.Add(Stk);

                var lbl_Libelle = new Label();
                // Label width leaves 20 on each side of the tile: 355 - 40 = 315.
                lbl_Libelle.WidthRequest = ((int)(ImageSizeVisible - 40));
                lbl_Libelle.Text = item.cours_translation.fr.cours_libelle ?? "";
                lbl_Libelle.VerticalOptions = LayoutOptions.CenterAndExpand;
                lbl_Libelle.HorizontalOptions = LayoutOptions.CenterAndExpand;
                lbl_Libelle.HorizontalTextAlignment = TextAlignment.Center;
                lbl_Libelle.TextColor = Color.White;
                lbl_Libelle.FontSize = 22;
                lbl_Libelle.Margin = 10;
                lbl_Libelle.FontAttributes = FontAttributes.Bold;
                GRD_List2.Children.Add(lbl_Libelle);


                var tapCours = new TapGestureRecognizer();
                tapCours.CommandParameter = item.cours_id;
                tapCours.Tapped += TapGestureRecognizer_ItemSelect;
                GRD_List2.GestureRecognizers.Add(tapCours);

                // The failed image is removed before the tile is added, so the tile takes its
                // place at the end of the stack.
                slt_List.Children.Remove(img);
                slt_List.Children.Add(GRD_List2);

                currentindex++;

                if (currentindex >= LstCours.Count)
                {
                    busyImg.IsVisible = false;
                    busyImg.IsRunning = false;
                }

                // Calling ForeachImage again from inside the UI callback builds the next tile. It
                // stops itself once currentindex reaches LstCours.Count.
                ForeachImage(false);
            });
        }
        /// <summary>
        /// Used when a thumbnail has loaded. It wraps the loaded image itself in a new tile grid
        /// under the overlay and title, then starts the next step.
        /// </summary>
        private void Img_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            var ImageSizeVisible = (int)((Application.Current.MainPage.Width) - 10 - 10);

            var item = LstCours[currentindex];

            img.Success -= Img_Success;
            img.Error -= Img_Error;

            Device.BeginInvokeOnMainThread(delegate
            {


                var GRD_List2 = new Grid();
                // The grid cell is sized to the image's original pixel size from ImageInformation,
                // for example 1200 by 800, instead of to the screen.
                GRD_List2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(e.ImageInformation.OriginalWidth, GridUnitType.Absolute) });
                GRD_List2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(e.ImageInformation.OriginalHeight, GridUnitType.Absolute) });

                if (currentindex == LstCours.Count - 1)
                {
                    GRD_List2.Margin = new Thickness(10, 10, 10, 10);
                }
                else
                {
                    GRD_List2.Margin = new Thickness(10, 10, 10, 0);
                }

                GRD_List2.VerticalOptions = LayoutOptions.StartAndExpand;
                img.Aspect = Aspect.AspectFill;
                img.VerticalOptions = LayoutOptions.FillAndExpand;
                img.HorizontalOptions = LayoutOptions.FillAndExpand;
                // The loaded image is reused rather than loaded again, so it is not downloaded
                // twice.
                GRD_List2.Children.Add(img);

                var Stk = new StackLayout();
                Stk.BackgroundColor = Color.Black;
                Stk.Opacity = 0.3;
                Stk.VerticalOptions = LayoutOptions.FillAndExpand;
                Stk.HorizontalOptions = LayoutOptions.FillAndExpand;
                GRD_List2.Children.Add(Stk);

                var lbl_Libelle = new Label();
                lbl_Libelle.WidthRequest = ((int)(ImageSizeVisible - 40));
                lbl_Libelle.Text = item.cours_translation.fr.cours_libelle ?? "";
                lbl_Libelle.VerticalOptions = LayoutOptions.CenterAndExpand;
                lbl_Libelle.HorizontalOptions = LayoutOptions.CenterAndExpand;
                lbl_Libelle.HorizontalTextAlignment = TextAlignment.Center;
                lbl_Libelle.TextColor = Color.White;
                lbl_Libelle.FontSize = 22;
                lbl_Libelle.Margin = 10;
                lbl_Libelle.FontAttributes = FontAttributes.Bold;
                GRD_List2.Children.Add(lbl_Libelle);


                var tapCours = new TapGestureRecognizer();
                tapCours.CommandParameter = item.cours_id;
                tapCours.Tapped += TapGestureRecognizer_ItemSelect;
                GRD_List2.GestureRecognizers.Add(tapCours);

                // Unlike the error path, the image is not removed from slt_List before the grid is
                // added.
                slt_List.Children.Add(GRD_List2);

                currentindex++;

                if (currentindex >= LstCours.Count)
                {
                    busyImg.IsVisible = false;
                    busyImg.IsRunning = false;
                }
                ForeachImage(false);
            });
        }

		/// <summary>
		/// Opens the home page, passing on MainPage. As with the account page, PushAsync is not
		/// awaited.
		/// </summary>
		internal void TapGestureRecognizer_Tapped_Title(object sender, EventArgs e)
        {
            try
            {
            var accueilPage = new accueil();
            accueilPage.MainPage = MainPage;
            Navigation.PushAsync(accueilPage, true);
            }
            catch (Exception ex)
            {
            }
        }
    }
}
