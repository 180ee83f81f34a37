/*
 * Shows sports centres downloaded as JSON, either as a sorted list or as map pins. The constructor
 * shows the list and starts a forced download. DownloadData parses the reply into Centre objects
 * and stores them through MainPage.DataCentres, so other pages see the same data. It then rebinds
 * the list on the UI thread. Choosing the map rebuilds the map and its pins from that data each
 * time. Row colours alternate through a counter reset before each rebind, and tapping a row opens
 * a detail page found by centre name.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace BelbeVo
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class clubs : ContentPage
  {
    /// <summary>
    /// Appearance counter for row colours; starting at 1 gives the first row to appear the odd
    /// colour.
    /// </summary>
    int rowIndex = 1;
    /// <summary>
    /// Backed by MainPage, so MainPage must be assigned before this is read or written; a null
    /// MainPage throws into the caller's catch.
    /// </summary>
    List<Centre> dataCentres { get { return MainPage.DataCentres; } set { MainPage.DataCentres = value; } }
    Xamarin.Forms.Maps.Map map;
    public MainPage MainPage;


    public clubs()
    {
      InitializeComponent();

      try
      {
       
        NavigationPage.SetHasNavigationBar(this, false);
        
        //BTMenu
        TapGestureRecognizer tgrBTMenu = new TapGestureRecognizer();
        tgrBTMenu.Tapped += TapGestureRecognizer_Tapped;
        BTMenu.GestureRecognizers.Add(tgrBTMenu);

        GRD_Map.IsVisible = false;
        GRD_List.IsVisible = true;

        // Not awaited: the constructor returns while the download runs, and failures are absorbed
        // inside DownloadData.
        DownloadData(true);

      }
      catch (Exception)
      {
        
      }
    }


    public async void DownloadData(bool forcedownload = false)
    {
      try
      {

        // The spinner goes on before the await so it covers the whole download.
        ShowBusy();


        string jsonData = await DataHelper.DownloadPageAsync3(forcedownload, "https://www.sportclubs.example/fr/flux/centres/");

        // A null or empty reply is reported as no connection and leaves the current data
        // untouched.
        if (!string.IsNullOrEmpty(jsonData))
        {
          List<object> parsedObjects = DataHelper.ConvertJSON(jsonData, typeof(Centre));

          if (parsedObjects != null)
          {
            // OfType drops any parsed element that is not a Centre, so the list can be shorter
            // than parsedObjects.
            List<Centre> centres = parsedObjects.OfType<Centre>().ToList();

            if (centres != null)
            {
              dataCentres = centres;

              Device.BeginInvokeOnMainThread(() =>
              {

                // The counter is reset here, on the UI thread with the rebind, so the new rows
                // restart the alternation at the odd colour.
                rowIndex = 1;
                // Sorting happens only at bind time; the stored list keeps download order.
                listView.ItemsSource = (from x in dataCentres orderby x.filiales_nom select x);

              });
            }
            else
            {
              await DisplayAlert("Oups !", "Erreur de récupération des données de la liste des clubs, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
            }
          }
          else
          {
            await DisplayAlert("Oups !", "Erreur de récupération des données de la liste des clubs, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
          }
        }
        else
        {
          await DisplayAlert("Oups !", "Vous devez être connecté à internet pour télécharger les données, veuillez vérifier la connexion et redémarrer l'application", "J'ai compris");
        }

      }
      catch (Exception)
      {
      }
      finally
      {
        // Runs on every path, including alerts and exceptions, so the spinner is turned off.
        HideBusy();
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

    void TapGestureRecognizer1_Tapped(object sender, EventArgs e)
    {
      try
      {
        Color colorActif = Color.FromHex("#18699a");
        Color colorInactif = Color.FromHex("#053552");

        // Both buttons share this handler, and the sender decides which grid and icons become
        // active.
        if (sender == BT_Map)
        {
          GRD_Map.IsVisible = true;
          GRD_List.IsVisible = false;

          //#18699a

          BT_Map.BackgroundColor = colorActif;
          BT_Map.Source = "IconeLocBlanc.png";

          BT_List.BackgroundColor = colorInactif;
          BT_List.Source = "IconeListeBleu.png";

          try
          {

            // The map is built again on every switch to the map view, in place of the previous one.
            GRD_Map.Children.Clear();
            map = new Xamarin.Forms.Maps.Map { VerticalOptions = LayoutOptions.FillAndExpand };
            GRD_Map.Children.Add(map);

            // One pin per centre; the address reads "adresse complement, codepostal ville", so an
            // empty complement leaves a double space.
            foreach (var itemCentre in dataCentres)
            {
              var pin = new Pin
              {
                Type = PinType.Place,
                Position = new Xamarin.Forms.Maps.Position(itemCentre.GetLatitude, itemCentre.GetLongitude),
                Label = DataHelper.Htmlt_to_Accent(itemCentre.filiales_nom),
                Address = DataHelper.Htmlt_to_Accent(itemCentre.filiales_adresse + " " + itemCentre.filiales_complement + ", " + itemCentre.filiales_codepostal + " " + itemCentre.filiales_ville)
              };
              map.Pins.Add(pin);
            }


            // The view is centred on a fixed point with a 25-mile radius, not fitted to the pins.
            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(43.6360226, 7.0726408), Xamarin.Forms.Maps.Distance.FromMiles(25)));

          }
          catch
          {

          }

        }

        if (sender == BT_List)
        {
          GRD_Map.IsVisible = false;
          GRD_List.IsVisible = true;


          //#18699a
          BT_Map.BackgroundColor = colorInactif;
          BT_Map.Source = "IconeLocBleu.png";

          BT_List.BackgroundColor = colorActif;
          BT_List.Source = "IconeListeBlanc.png";
        }

      }
      catch (Exception)
      {
      }
    }


    void Cell_OnAppearing(object sender, EventArgs e)
    {
      try
      {

        var viewCell = (ViewCell)sender;

        if (viewCell.View != null)
        {
          // Even counts get #2076A9 and odd counts #18699A, so appearances 1, 2, 3 are coloured
          // 18699A, 2076A9, 18699A.
          if (rowIndex % 2 == 0)
          {

            viewCell.View.BackgroundColor = Color.FromHex("#2076A9");
          }
          else
          {
            viewCell.View.BackgroundColor = Color.FromHex("#18699A");

          }
        }

        // Incremented even when View is null, so that row still uses up a slot in the alternation.
        rowIndex++;
      }
      catch (Exception)
      {
      }
    }


    /// <summary>
    /// Polls once a second with no exit except an exception. When the visible centre moves, corners
    /// one span away are computed: centre (43, 7) with spans 1 and 2 gives south-west (42, 5) and
    /// north-east (44, 9).
    /// </summary>
    async void CheckMap()
    {
      try
      {
        // A default Position is (0, 0), so the first tick with a region counts as a change unless
        // the centre is exactly there.
        Position oldPosition = default(Position);

        while (true)
        {
          await Task.Delay(1000);

          if ((map != null) && (map.VisibleRegion != null))
          {
            Position positionOld = map.VisibleRegion.Center;

            if (((oldPosition.Latitude != positionOld.Latitude) || (oldPosition.Longitude != positionOld.Longitude)))
            {

              var southWest = new Position(map.VisibleRegion.Center.Latitude - map.VisibleRegion.LatitudeDegrees, map.VisibleRegion.Center.Longitude - map.VisibleRegion.LongitudeDegrees);
              var northEast = new Position(map.VisibleRegion.Center.Latitude + map.VisibleRegion.LatitudeDegrees, map.VisibleRegion.Center.Longitude + map.VisibleRegion.LongitudeDegrees);



              oldPosition = positionOld;
            }

          }
        }
      }
      catch (Exception)
      {
      }
    }

    void BT_CallTo_Clicked(object sender, EventArgs e)
    {
      try
      {
        // Dialling only happens on iOS; on other platforms the tap does nothing.
        if (Device.RuntimePlatform == Device.iOS)
        {
          // The tap parameter carries the number; spaces are stripped, so "01 23" becomes
          // "tel:0123".
          String Phone = ((TappedEventArgs)e).Parameter.ToString() ?? "";

          //européens :
          Device.OpenUri(new Uri("tel:" + Phone.Replace(" ", "")));
        }
      }
      catch (Exception)
      {
      }
    }

    void BT_Club_Clicked(object sender, EventArgs e)
    {
      try
      {

        String Name = ((TappedEventArgs)e).Parameter.ToString() ?? "";



        // The match is on the exact name; Find yields null when nothing matches, and that null is
        // passed to the club page.
        var detailPage = new club(dataCentres.Find(x => x.filiales_nom == Name)) { MainPage = this.MainPage };

        // Clearing the selection lets the same row be tapped again.
        listView.SelectedItem = null;

        // Club details open modally, while the account and home pages are pushed onto the
        // navigation stack.
        Navigation.PushModalAsync(detailPage, true);

      }
      catch (Exception)
      {
      }
    }


    void TapGestureRecognizer_Tapped_BTCpt(object sender, EventArgs e)
    {
      try
      {

        compte myDetailPage = new compte() { MainPage = this.MainPage };

        listView.SelectedItem = null;

        Navigation.PushAsync(myDetailPage, true);
      }
      catch (Exception)
      {
      }
    }
  }
}
