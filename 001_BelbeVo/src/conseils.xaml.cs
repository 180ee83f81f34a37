/*
 * A Xamarin.Forms page that downloads three categories of advice items as JSON and shows each item
 * as an image card with a shaded title; tapping a card opens its detail page. DownloadData fetches
 * one category and caches it in dataEvent1, dataEvent2 or dataEvent3, then BindingDisplay points
 * dataEvent at that list and starts ForeachImage. ForeachImage loads one CachedImage at a time.
 * Its Success or Error handler builds the card, advances the shared currentindex and calls
 * ForeachImage again, until the list is used up. The category buttons stay disabled while a
 * download or this card chain runs, because the chain relies on the shared fields img,
 * currentindex, CT and dataEvent. Header taps open the menu, the account page, the camera or the
 * home page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using CarouselView.FormsPlugin.Abstractions;
using System.IO;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
namespace BelbeVo
{
	using Class;

	using Xamarin.Forms.Xaml;
	using FFImageLoading.Forms;

	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class conseils : ContentPage
	{
        /// <summary>
        /// The list of the category on screen. The card chain reads it by currentindex, and a card
        /// tap looks up its permalink in it.
        /// </summary>
        public List<Conseil> dataEvent;
		public MainPage MainPage;

        /// <summary>
        /// Per-category caches, filled by DownloadData. A category button downloads again only when
        /// its cache is null or empty; otherwise it rebuilds the cards from the cache.
        /// </summary>
        public List<Conseil> dataEvent1;
        public List<Conseil> dataEvent2;
        public List<Conseil> dataEvent3;

        public bool DisplayEvent1 = false;
        public bool DisplayEvent2 = false;
        public bool DisplayEvent3 = false;

        //-----------------------------------------------------
        bool isRowEven;
        /// <summary>
        /// Index in dataEvent of the item whose image is loading. It is set to 0 when a chain
        /// starts and raised by one in each image handler.
        /// </summary>
        int currentindex;

        /// <summary>
        /// Category of the running chain; the image handlers add cards to the list chosen by this
        /// value.
        /// </summary>
        public int CT = 1;
        /// <summary>
        /// The one image currently loading. The handlers detach their events from it and place it,
        /// so only one image may be in flight at a time.
        /// </summary>
        public CachedImage img;
        //-----------------------------------------------------
        

        public conseils()
        {
			// The named XAML controls are assigned by InitializeComponent, so it must run before
			// any of them is used below.
			InitializeComponent();
            
            try
			{
				NavigationPage.SetHasNavigationBar(this, false);

				TapGestureRecognizer tapGestureRecognizer1 = new TapGestureRecognizer();
				tapGestureRecognizer1.Tapped += TapGestureRecognizer_Tapped;
				// A tap on the menu icon calls MainPage.ShowMenu through
				// TapGestureRecognizer_Tapped.
				BTMenu.GestureRecognizers.Add(tapGestureRecognizer1);

                GRD_List.IsVisible = true;
                DownloadData(true, 1);

            }
			catch (Exception ex)
			{
			}
        }

		async void Liste_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
		{
		}

		/// <summary>
		/// Gives alternating white and light-grey backgrounds. The flag flips on every appearance,
		/// not per row index, so a cell that appears again takes the next colour in turn.
		/// </summary>
		void Cell_OnAppearing(object sender, EventArgs e)
		{
			try
			{
				var viewCell = (ViewCell)sender;

				if (viewCell.View != null)
				{

					if (isRowEven)
					{

						viewCell.View.BackgroundColor = Color.FromHex("#ffffff");

					}
					else
					{
						viewCell.View.BackgroundColor = Color.FromHex("#f5f5f5");
					}
				}

				isRowEven = !isRowEven;
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Fetches one category (1, 2 or 3), stores it in the matching cache and shows it. Every
		/// failure path shows an alert instead, and the finally block hides the download spinner.
		/// It is async void, so callers go on before the download ends.
		/// </summary>
		async public void DownloadData(bool forcedownload = false, int conseilType = 1)
		{
			try
			{
				CT = conseilType;
				ShowBusy();

                // The category buttons stay disabled until a card handler finishes the list, so a
                // second category cannot start its own chain on the shared index; a failed download
                // gives them back in finally, an empty list in ForeachImage.
                BT_Ent.IsEnabled = false;
                BT_Nut.IsEnabled = false;
                BT_Bien.IsEnabled = false;

                // The category goes into the query string as type; forcedownload is passed through
                // to DataHelper unchanged.
                var data = await DataHelper.DownloadPageAsync3(forcedownload, "https://www.sportcoach.example/fr/flux/conseils/index.html?type=" + conseilType);

				if (!string.IsNullOrEmpty(data))
				{

					List<object> datatmp = DataHelper.ConvertJSON(data, typeof(Conseil));

					if (datatmp != null)
					{
						// OfType keeps only the Conseil elements of the converted list, so other
						// elements are dropped.
						var listeConseils = datatmp.OfType<Conseil>().ToList();

						if (listeConseils != null)
						{
                        // A type other than 1, 2 or 3 fills no cache, and BindingDisplay then
                        // matches no case, so nothing is shown.
                        switch(conseilType)
							   {
							      case 1:
									dataEvent1 = listeConseils;
                                break;
                                 case 2:
									dataEvent2 = listeConseils;
                                    break;
                                 case 3:
									dataEvent3 = listeConseils;
                                    break;
							 }
							 BindingDisplay(conseilType);
                        }
						else
						{
							await DisplayAlert("Oups !", "Erreur de récupération des données des conseils, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
						}
					}
					else
					{
						await DisplayAlert("Oups !", "Erreur de récupération des données  des données des conseils, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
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
			finally
			{
				HideBusy();
				// When BindingDisplay started a chain, busyImg is already running here and the
				// buttons stay disabled until the last card. When no chain started, they are
				// enabled here.
				if (!busyImg.IsRunning)
				{
					BT_Ent.IsEnabled = true;
					BT_Nut.IsEnabled = true;
					BT_Bien.IsEnabled = true;
				}
			}
		}

		/// <summary>
		/// busy is the download spinner; busyImg, used by the card chain, is a separate indicator.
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
		/// <summary>
		/// MainPage is only read on this page, never assigned here. A null MainPage makes the call
		/// throw into the empty catch.
		/// </summary>
		void TapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			try
			{
				this.MainPage.ShowMenu();
			}

			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Handles the three category buttons: it highlights the tapped one with the light colour
		/// and white icon, and dims the other two.
		/// </summary>
		void TapGestureRecognizer1_Tapped(object sender, EventArgs e)
		{
			try
			{
				Color colorActif = Color.FromHex("#18699a");
				Color colorInactif = Color.FromHex("#053552");

				// BT_Nut shows category 1, BT_Bien category 3 and BT_Ent category 2. DownloadData
				// is called without await, so this handler returns at once.
				if (sender == BT_Nut)
				{
					BT_Ent.BackgroundColor = colorInactif;
					BT_Ent.Source = "IconeEntrainementBleu.png";
					BT_Nut.BackgroundColor = colorActif;
					BT_Nut.Source = "IconeNutritionBlanc.png";
					BT_Bien.BackgroundColor = colorInactif;
					BT_Bien.Source = "IconeBienEtreBleu.png";

                    //initialisation display value
                    if (dataEvent1 == null || dataEvent1.Count < 1)
                        DownloadData(true, 1);
                    else
                        BindingDisplay(1);
                    
				}
				if (sender == BT_Bien)
				{
					BT_Ent.BackgroundColor = colorInactif;
					BT_Ent.Source = "IconeEntrainementBleu.png";
					BT_Nut.BackgroundColor = colorInactif;
					BT_Nut.Source = "IconeNutritionBleu.png";
					BT_Bien.BackgroundColor = colorActif;
					BT_Bien.Source = "IconeBienEtreBlanc.png";

                    //initialisation display value
                    if (dataEvent3 == null || dataEvent3.Count < 1)
                        DownloadData(true, 3);
                    else
                        BindingDisplay(3);
                }
				if (sender == BT_Ent)
				{
					BT_Ent.BackgroundColor = colorActif;
					BT_Ent.Source = "IconeEntrainementBlanc.png";
					BT_Nut.BackgroundColor = colorInactif;
					BT_Nut.Source = "IconeNutritionBleu.png";
					BT_Bien.BackgroundColor = colorInactif;
					BT_Bien.Source = "IconeBienEtreBleu.png";

                    //initialisation display value
                    if (dataEvent2 == null || dataEvent2.Count < 1)
                        DownloadData(true, 2);
                    else
                        BindingDisplay(2);
                }
			}
			catch (Exception ex)
			{
			}
		}


		/// <summary>
		/// Opens the account page on the navigation stack and hands it the same MainPage.
		/// </summary>
		void TapGestureRecognizer_Tapped_BTCpt(object sender, EventArgs e)
		{
			try
			{
				compte p = new compte();
				p.MainPage = this.MainPage;
				this.Navigation.PushAsync(p, true);
			}
			catch (Exception ex)
			{
			}

		}

		/// <summary>
		/// Opens the camera page modally and subscribes to its photo result, which
		/// CameraPage_OnPhotoResult handles.
		/// </summary>
		async void TapGestureRecognizer_Tapped_BT_Photo(object sender, EventArgs e)
		{
			try
			{
				var camerapage = new CameraPage1() { MainPage = this.MainPage };
				camerapage.OnPhotoResult += CameraPage_OnPhotoResult;
				await this.Navigation.PushModalAsync(camerapage);

			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// The camera page is closed first in every case. Only a successful result pushes the
		/// preview page with the image and the chosen filter's name and image.
		/// </summary>
		async void CameraPage_OnPhotoResult(PhotoResultEventArgs result)
		{
			try
			{
				//close page
				await this.Navigation.PopModalAsync();
				if (result.Success == true)
				{
					var fullCameraPage = new FullCameraPagePage(result.Image, result.NameFilter, result.ImageFilter) { MainPage = this.MainPage };
					//open preview
					await this.Navigation.PushAsync(fullCameraPage, true);

				}
			}
			catch (Exception ex)
			{
			}
		}

        /// <summary>
        /// Makes dataEvent the cached list of the given category and shows only that category's
        /// layout. It then clears the layout and starts the card chain at the first item.
        /// </summary>
        private void BindingDisplay(int conseilType)
        {
            try
            {
                dataEvent = new List<Conseil>();
                // Types outside 1 to 3 match no case and leave dataEvent as a new empty list.
                switch (conseilType)
                {
                    case 1:
                        dataEvent = dataEvent1;
                        slt_List1.IsVisible = true;
                        slt_List2.IsVisible = false;
                        slt_List3.IsVisible = false;

                        // The category's list is emptied and its cards built again each time it
                        // is shown.
                        slt_List1.Children.Clear();
                        ForeachImage(true, 1);
                        break;
                    case 2:
                        dataEvent = dataEvent2;
                        slt_List1.IsVisible = false;
                        slt_List2.IsVisible = true;
                        slt_List3.IsVisible = false;

                        slt_List2.Children.Clear();
                        ForeachImage(true, 2);
                        break;
                    case 3:
                        dataEvent = dataEvent3;
                        slt_List1.IsVisible = false;
                        slt_List2.IsVisible = false;
                        slt_List3.IsVisible = true;

                        slt_List3.Children.Clear();
                        ForeachImage(true, 3);
                        break;
                }
            }
            catch(Exception ex)
            { }
        }

        /// <summary>
        /// Tap handler for every card. The card's CommandParameter is its permalink, and the first
        /// item of the current category with that permalink opens in a modal detail page.
        /// </summary>
        async void TapGestureRecognizer_ItemSelect(object sender, EventArgs e)
		{
			try
			{
				// A null parameter makes ToString throw into the empty catch, so no page opens.
				string ID = ((TappedEventArgs)e).Parameter.ToString() ?? "";

				var evt = dataEvent.Find(x => x.actualites_permalinks_fr == ID);
				if (evt != null)
				{
					var modalPage = new conseilDetail(evt) { MainPage = this.MainPage };
					//open preview
					await this.Navigation.PushModalAsync(modalPage, true);

				}

			}
			catch (Exception)
			{
			}
		}
        #region display image
        /// <summary>
        /// Starts or continues the sequential card chain. With firstime set, it resets the index,
        /// disables the buttons and starts busyImg. Each call then creates one image for
        /// dataEvent[currentindex] and adds it to the category's layout; the image handlers build
        /// the card and call back here with firstime false.
        /// </summary>
        private void ForeachImage(bool firstime, int conseilType)
        {
            try
            {
                if (firstime)
                {
                    // The card handlers put the cards in CT's list; the tabs wait for the last card.
                    CT = conseilType;
                    BT_Ent.IsEnabled = false;
                    BT_Nut.IsEnabled = false;
                    BT_Bien.IsEnabled = false;
                    currentindex = 0;
                    busyImg.IsVisible = true;
                    busyImg.IsRunning = true;

                    // This block is queued to the UI thread, so it runs after the rest of this
                    // call. For an empty list it shows the "no advice" label, hides the list,
                    // stops busyImg and enables the buttons again.
                    Device.BeginInvokeOnMainThread(() =>
                    {

                        if (dataEvent == null || dataEvent.Count == 0)
                        {

                            lbl_no_conseil.IsVisible = true;
                            lbl_no_conseil.Text = "Aucun conseil.";
                            GRD_List.IsVisible = false;
                            busyImg.IsVisible = false;
                            busyImg.IsRunning = false;
                            BT_Ent.IsEnabled = true;
                            BT_Nut.IsEnabled = true;
                            BT_Bien.IsEnabled = true;
                            return;

                        }
                        else
                        {

                            GRD_List.IsVisible = true;
                            lbl_no_conseil.IsVisible = false;
                            lbl_no_conseil.Text = "";

                        }
                    });
                }

                // Usable width inside the 10-unit side margins; for example, a page 400 wide gives
                // 380.
                double wi = Xamarin.Forms.Application.Current.MainPage.Width - 10 - 10;


                // Ends the chain once every item has a card. For an empty list it returns here at
                // once; for a null list Count throws into the catch, and the queued block above
                // still shows the empty label.
                if (currentindex >= dataEvent.Count)
                {
                    //nothing to do
                    return;
                }

                Conseil conseil = dataEvent[currentindex];

                img = new CachedImage();

                img.DownsampleToViewSize = true;
                img.Success += Img_Success;
                img.Error += Img_Error;
                img.CacheDuration = TimeSpan.FromDays(30);
                // With no retries, one failed load goes straight to Img_Error, which still adds a
                // title-only card and goes on.
                img.RetryCount = 0;
                img.RetryDelay = 250;
                // The thumbnail is asked for at the usable width, 380 in the example above.
                img.Source = DataHelper.Thumbnailizer(conseil.URL_Photo, (int)wi) ?? "";
                img.Aspect = Aspect.AspectFill;
                img.VerticalOptions = LayoutOptions.FillAndExpand;
                img.HorizontalOptions = LayoutOptions.FillAndExpand;

                //put it in the current list
                switch (conseilType)
                {
                    // The image first sits directly in the category layout. Img_Success puts it
                    // into its card; Img_Error takes it out of the layout again.
                    case 1:
                        slt_List1.Children.Add(img);
                        break;
                    case 2:
                        slt_List2.Children.Add(img);
                        break;
                    case 3:
                        slt_List3.Children.Add(img);
                        break;
                }

            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Builds a card with only the shade and the title for an image that failed to load. It
        /// detaches both handlers first, so the same image raises no second card.
        /// </summary>
        private void Img_Error(object sender, FFImageLoading.Forms.CachedImageEvents.ErrorEventArgs e)
        {
            double wi = Xamarin.Forms.Application.Current.MainPage.Width - 10 - 10;

            // The item is read before the queued block runs; the index is raised only inside that
            // block.
            Conseil conseil = dataEvent[currentindex];

            img.Success -= Img_Success;
            img.Error -= Img_Error;



            Device.BeginInvokeOnMainThread(() =>
            {
                // With no image, the one-cell grid is star-sized, so the card's size comes from
                // the title label.
                Grid g = new Grid
                {
                    ColumnDefinitions =
                            {
                                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                            },
                    RowDefinitions =
                            {
                                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                            }
                };


                // Only the last card gets a bottom margin. With 5 items, index 4 gets 10 on every
                // side and indexes 0 to 3 get 0 at the bottom, so cards are spaced by their top
                // margins.
                if (currentindex == dataEvent.Count - 1)
                {
                    g.Margin = new Thickness(10, 10, 10, 10);
                }
                else
                {
                    g.Margin = new Thickness(10, 10, 10, 0);
                }
                g.VerticalOptions = LayoutOptions.StartAndExpand;


                //shadow
                var sa = new StackLayout();
                sa.BackgroundColor = Color.Black;
                sa.Opacity = 0.3;
                sa.VerticalOptions = LayoutOptions.FillAndExpand;
                sa.HorizontalOptions = LayoutOptions.FillAndExpand;

                g.Children.Add(sa);


                //title
                var l = new Label();
                // Leaves 20 units on each side of the title, for example 380 - 40 = 340.
                l.WidthRequest = (int)wi - 40;
                l.TextColor = Color.White;
                l.FontSize = 22;
                l.FontAttributes = FontAttributes.Bold;

                l.Text = conseil.actualites_titre_fr ?? "";
                l.VerticalOptions = LayoutOptions.CenterAndExpand;
                l.HorizontalOptions = LayoutOptions.CenterAndExpand;
                l.HorizontalTextAlignment = TextAlignment.Center;
                l.Margin = 10;

                g.Children.Add(l);

                //tap sur le grid
                TapGestureRecognizer textTapRecognizer = new TapGestureRecognizer();
                textTapRecognizer.CommandParameter = conseil.actualites_permalinks_fr;
                textTapRecognizer.Tapped += TapGestureRecognizer_ItemSelect;
                g.GestureRecognizers.Add(textTapRecognizer);


                (img.Parent as StackLayout)?.Children.Remove(img);
                // The failed image was removed from its layout just above, so no empty image stays
                // above the card.
                switch (CT)
                {
                    case 1:
                        slt_List1.Children.Add(g);
                        break;
                    case 2:
                        slt_List2.Children.Add(g);
                        break;
                    case 3:
                        slt_List3.Children.Add(g);
                        break;
                }


                // Moves the chain to the next item; this must happen before the check below and
                // the next ForeachImage call.
                currentindex++;

                // Once the last card is added, the spinner hides and the category buttons come back.
                if (currentindex >= dataEvent.Count)
                {
                    busyImg.IsVisible = false;
                    busyImg.IsRunning = false;
                    BT_Ent.IsEnabled = true;
                    BT_Nut.IsEnabled = true;
                    BT_Bien.IsEnabled = true;
                }
                // Loads the next item. When the index has passed the end, ForeachImage just
                // returns.
                ForeachImage(false, CT);
            });
        }

        /// <summary>
        /// Builds the full card for a loaded image: the image, a 30% black shade and the centred
        /// title, all in one grid cell. It then adds the card to CT's layout and continues the
        /// chain like Img_Error.
        /// </summary>
        private void Img_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            double wi = Xamarin.Forms.Application.Current.MainPage.Width - 10 - 10;

            Conseil conseil = dataEvent[currentindex];

            


            // Both handlers are detached here, so a later error of this image adds no card.
            img.Success -= Img_Success;
            img.Error -= Img_Error;


            Device.BeginInvokeOnMainThread(() =>
            {
                // The single cell is sized absolutely to the image's original pixel width and
                // height, as given by the success event.
                Grid g = new Grid
                {
                    ColumnDefinitions =
                            {
                                new ColumnDefinition { Width = new GridLength(e.ImageInformation.OriginalWidth, GridUnitType.Absolute) }
                    },
                    RowDefinitions =
                            {
                                new RowDefinition { Height = new GridLength(e.ImageInformation.OriginalHeight,GridUnitType.Absolute) }
                    }
                };


                if (currentindex == dataEvent.Count - 1)
                {
                    g.Margin = new Thickness(10, 10, 10, 10);
                }
                else
                {
                    g.Margin = new Thickness(10, 10, 10, 0);
                }
                g.VerticalOptions = LayoutOptions.StartAndExpand;
                // The image is placed in the card's cell, with the shade and the title added after
                // it, on top.
                g.Children.Add(img);



                img.Aspect = Aspect.AspectFill;
                img.VerticalOptions = LayoutOptions.FillAndExpand;
                img.HorizontalOptions = LayoutOptions.FillAndExpand;


                //shadow
                var sa = new StackLayout();
                sa.BackgroundColor = Color.Black;
                sa.Opacity = 0.3;
                sa.VerticalOptions = LayoutOptions.FillAndExpand;
                sa.HorizontalOptions = LayoutOptions.FillAndExpand;

                g.Children.Add(sa);


                //title
                var l = new Label();
                l.WidthRequest = (int)wi - 40;
                l.TextColor = Color.White;
                l.FontSize = 22;
                l.FontAttributes = FontAttributes.Bold;

                l.Text = conseil.actualites_titre_fr ?? "";
                l.VerticalOptions = LayoutOptions.CenterAndExpand;
                l.HorizontalOptions = LayoutOptions.CenterAndExpand;
                l.HorizontalTextAlignment = TextAlignment.Center;
                l.Margin = 10;

                g.Children.Add(l);

                //tap sur le grid
                TapGestureRecognizer textTapRecognizer = new TapGestureRecognizer();
                // The permalink is the key that TapGestureRecognizer_ItemSelect looks up in
                // dataEvent.
                textTapRecognizer.CommandParameter = conseil.actualites_permalinks_fr;
                textTapRecognizer.Tapped += TapGestureRecognizer_ItemSelect;
                g.GestureRecognizers.Add(textTapRecognizer);


                switch(CT)
                {
                    case 1:
                        slt_List1.Children.Add(g);
                        break;
                    case 2:
                        slt_List2.Children.Add(g);
                        break;
                    case 3:
                        slt_List3.Children.Add(g);
                        break;
                }
                

                currentindex++;

                if (currentindex >= dataEvent.Count)
                {
                    busyImg.IsVisible = false;
                    busyImg.IsRunning = false;
                    BT_Ent.IsEnabled = true;
                    BT_Nut.IsEnabled = true;
                    BT_Bien.IsEnabled = true;
                }
                // Continues with the next item, or returns when the index has passed the end of
                // the list.
                ForeachImage(false, CT);
            });
        }
        #endregion


        /// <summary>
        /// Opens the home page on the navigation stack with the same MainPage; the push is not
        /// awaited.
        /// </summary>
        internal void TapGestureRecognizer_Tapped_Title(System.Object sender, System.EventArgs e)
		{
			try
			{
				var p = new accueil();
				p.MainPage = this.MainPage;
				this.Navigation.PushAsync(p, true);
			}
			catch (Exception ex)
			{
			}
		}
	}
}
