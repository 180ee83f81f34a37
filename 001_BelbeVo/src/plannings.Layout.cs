using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVo
{
    public partial class plannings : ContentPage
    {
        // Les éléments que construit InitializeComponent
        private Image BTMenu, BTAppPhoto, BTCpt, titre, ImgFav;
        private Grid grd_EnteteFilter, grd_Filter, grd_club, grd_Days, grdListeViewRecherche;
        /// <summary>
        /// GRD_Dn is the day cell in column n of grd_Days, holding lbl_Dn; tapping it passes n as a
        /// string, and only GRD_D0 starts with the darker day colour.
        /// </summary>
        private Grid GRD_D0, GRD_D1, GRD_D2, GRD_D3, GRD_D4, GRD_D5, GRD_D6;
        private ColumnDefinition col_D0, col_D1, col_D2, col_D3, col_D4, col_D5, col_D6;
        private Label lbl_Favorite, lbl_Search, lbl_Club, lbl_no_event;
        private Label lbl_D0, lbl_D1, lbl_D2, lbl_D3, lbl_D4, lbl_D5, lbl_D6;
        private Picker pck_club, pck_typeCours, pck_cours, pck_creneaux;
        /// <summary>
        /// lbl_Recherche and lbl_initRecherche are Buttons; the first runs pck_SelectedIndexChanged
        /// when clicked.
        /// </summary>
        private Button lbl_Recherche, lbl_initRecherche, btn_WeekNext;
        private ListView listViewRecherche;
        private ActivityIndicator busy;

        /// <summary>
        /// Construction de la page : en-tête, filtres, club, jours de la semaine et résultats.
        /// </summary>
        private void InitializeComponent()
        {
            Color fondPage = Color.FromHex("#2076A9");
            Color fondJour = Color.FromHex("#0F69AF");

            this.BackgroundColor = fondPage;
            this.SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            this.Padding = Device.OnPlatform(new Thickness(0, 20, 0, 0), new Thickness(0), new Thickness(0));

            // Grille principale
            Grid grilleRacine = new Grid
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            grilleRacine.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            grilleRacine.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            grilleRacine.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grilleRacine.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            grilleRacine.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            grilleRacine.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // Fond de l'en-tête
            BoxView fondEntete = new BoxView { Color = fondPage };
            Grid.SetRow(fondEntete, 0);
            grilleRacine.Children.Add(fondEntete);

            // En-tête : menu, photo, compte et titre
            Grid grilleEntete = new Grid { Padding = new Thickness(2) };
            Grid.SetRow(grilleEntete, 0);

            Grid grilleIcones = new Grid { Padding = new Thickness(0) };
            Grid.SetRow(grilleIcones, 0);
            grilleIcones.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45) });
            grilleIcones.ColumnDefinitions.Add(new ColumnDefinition());
            grilleIcones.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45) });
            grilleIcones.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45) });

            this.BTMenu = new Image
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Source = "navicon24.png",
                Margin = new Thickness(2),
                BackgroundColor = fondPage
            };
            Grid.SetColumn(this.BTMenu, 0);
            grilleIcones.Children.Add(this.BTMenu);

            this.BTAppPhoto = new Image
            {
                IsVisible = true,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Source = "IconeAppPhoto.png",
                Margin = new Thickness(2),
                BackgroundColor = fondPage
            };
            Grid.SetColumn(this.BTAppPhoto, 2);
            TapGestureRecognizer tapPhoto = new TapGestureRecognizer();
            tapPhoto.Tapped += this.TapGestureRecognizer_Tapped_BT_Photo;
            this.BTAppPhoto.GestureRecognizers.Add(tapPhoto);
            grilleIcones.Children.Add(this.BTAppPhoto);

            this.BTCpt = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Source = "IconeCompte.png",
                Margin = new Thickness(2),
                BackgroundColor = fondPage
            };
            Grid.SetColumn(this.BTCpt, 3);
            TapGestureRecognizer tapCompte = new TapGestureRecognizer();
            tapCompte.Tapped += this.TapGestureRecognizer_Tapped_BTCpt;
            this.BTCpt.GestureRecognizers.Add(tapCompte);
            grilleIcones.Children.Add(this.BTCpt);

            grilleEntete.Children.Add(grilleIcones);

            this.titre = new Image
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Source = "titre.png"
            };
            Grid.SetColumn(this.titre, 0);
            TapGestureRecognizer tapTitre = new TapGestureRecognizer();
            tapTitre.Tapped += this.TapGestureRecognizer_Tapped_Title;
            this.titre.GestureRecognizers.Add(tapTitre);
            grilleEntete.Children.Add(this.titre);

            grilleRacine.Children.Add(grilleEntete);

            // Grille de Recherche / club favori
            this.grd_EnteteFilter = new Grid
            {
                Margin = new Thickness(0),
                BackgroundColor = Color.White,
                IsVisible = false
            };
            Grid.SetRow(this.grd_EnteteFilter, 1);
            Grid.SetColumn(this.grd_EnteteFilter, 0);
            this.grd_EnteteFilter.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            this.grd_EnteteFilter.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

            Grid grilleFavori = new Grid
            {
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            Grid.SetColumn(grilleFavori, 0);
            StackLayout pileFavori = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10)
            };
            Image imageFavori = new Image { Source = "Horloge.png" };
            TapGestureRecognizer tapImageFavori = new TapGestureRecognizer();
            tapImageFavori.Tapped += this.Favorite_Tapped;
            imageFavori.GestureRecognizers.Add(tapImageFavori);
            pileFavori.Children.Add(imageFavori);
            this.ImgFav = imageFavori;
            this.lbl_Favorite = new Label
            {
                Text = "CLUB FAVORI",
                VerticalOptions = LayoutOptions.Center
            };
            TapGestureRecognizer tapLabelFavori = new TapGestureRecognizer();
            tapLabelFavori.Tapped += this.Favorite_Tapped;
            this.lbl_Favorite.GestureRecognizers.Add(tapLabelFavori);
            pileFavori.Children.Add(this.lbl_Favorite);
            grilleFavori.Children.Add(pileFavori);
            this.grd_EnteteFilter.Children.Add(grilleFavori);

            Grid grilleRecherche = new Grid
            {
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            Grid.SetColumn(grilleRecherche, 1);
            StackLayout pileRecherche = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(10)
            };
            Image imageRecherche = new Image { Source = "Horloge.png" };
            TapGestureRecognizer tapImageRecherche = new TapGestureRecognizer();
            tapImageRecherche.Tapped += this.Search_Tapped;
            imageRecherche.GestureRecognizers.Add(tapImageRecherche);
            pileRecherche.Children.Add(imageRecherche);
            this.lbl_Search = new Label
            {
                Text = "RECHERCHE",
                VerticalOptions = LayoutOptions.Center
            };
            TapGestureRecognizer tapLabelRecherche = new TapGestureRecognizer();
            tapLabelRecherche.Tapped += this.Search_Tapped;
            this.lbl_Search.GestureRecognizers.Add(tapLabelRecherche);
            pileRecherche.Children.Add(this.lbl_Search);
            grilleRecherche.Children.Add(pileRecherche);
            this.grd_EnteteFilter.Children.Add(grilleRecherche);

            grilleRacine.Children.Add(this.grd_EnteteFilter);

            // Grille des choix
            this.grd_Filter = new Grid
            {
                Margin = new Thickness(40, 10, 40, 5),
                IsVisible = false
            };
            Grid.SetRow(this.grd_Filter, 2);
            Grid.SetColumn(this.grd_Filter, 0);
            for (int i = 0; i < 6; i++)
                this.grd_Filter.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            //Grille du picker "club"
            Grid grilleClub = new Grid();
            Grid.SetColumn(grilleClub, 0);
            Grid.SetRow(grilleClub, 0);
            this.pck_club = new Picker
            {
                BackgroundColor = Color.White,
                Title = "Choisir un club",
                ItemDisplayBinding = new Binding("filiales_nom"),
                Margin = new Thickness(0, 7, 0, 0)
            };
            this.pck_club.SelectedIndexChanged += this.pck_club_SelectedIndexChanged;
            grilleClub.Children.Add(this.pck_club);
            this.grd_Filter.Children.Add(grilleClub);

            //Grille du picker "Type de cours"
            Grid grilleTypeCours = new Grid();
            Grid.SetColumn(grilleTypeCours, 0);
            Grid.SetRow(grilleTypeCours, 1);
            this.pck_typeCours = new Picker
            {
                BackgroundColor = Color.White,
                Title = "Choisir une catégorie de cours",
                ItemDisplayBinding = new Binding("libelle"),
                Margin = new Thickness(0, 7, 0, 0)
            };
            grilleTypeCours.Children.Add(this.pck_typeCours);
            this.grd_Filter.Children.Add(grilleTypeCours);

            //Grille du picker "Cours"
            Grid grilleCours = new Grid();
            Grid.SetColumn(grilleCours, 0);
            Grid.SetRow(grilleCours, 2);
            this.pck_cours = new Picker
            {
                BackgroundColor = Color.White,
                Title = "Choisir un cours",
                ItemDisplayBinding = new Binding("cours_translation.fr.cours_libelle"),
                Margin = new Thickness(0, 7, 0, 0)
            };
            grilleCours.Children.Add(this.pck_cours);
            this.grd_Filter.Children.Add(grilleCours);

            //Grille du picker "Créneaux horaire"
            Grid grilleCreneaux = new Grid();
            Grid.SetColumn(grilleCreneaux, 0);
            Grid.SetRow(grilleCreneaux, 3);
            this.pck_creneaux = new Picker
            {
                BackgroundColor = Color.White,
                Title = "Choisir un créneaux",
                ItemDisplayBinding = new Binding("libelle"),
                Margin = new Thickness(0, 7, 0, 0)
            };
            grilleCreneaux.Children.Add(this.pck_creneaux);
            this.grd_Filter.Children.Add(grilleCreneaux);

            //Bouton de recherche
            Grid grilleBoutonRecherche = new Grid
            {
                Padding = new Thickness(40, 20, 40, 20),
                Margin = new Thickness(0),
                ColumnSpacing = 0,
                RowSpacing = 0,
                BackgroundColor = fondPage,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(grilleBoutonRecherche, 0);
            Grid.SetRow(grilleBoutonRecherche, 4);
            this.lbl_Recherche = new Button
            {
                Text = "Rechercher",
                TextColor = Color.White,
                FontSize = 18,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.FromHex("#E3494B")
            };
            this.lbl_Recherche.Clicked += this.pck_SelectedIndexChanged;
            grilleBoutonRecherche.Children.Add(this.lbl_Recherche);
            this.grd_Filter.Children.Add(grilleBoutonRecherche);

            //Réinitialisation du filtre
            Grid grilleBoutonInit = new Grid
            {
                Padding = new Thickness(40, 5, 40, 10),
                Margin = new Thickness(0),
                ColumnSpacing = 0,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(grilleBoutonInit, 0);
            Grid.SetRow(grilleBoutonInit, 5);
            this.lbl_initRecherche = new Button
            {
                Text = "Réinitialiser",
                TextColor = Color.White,
                FontSize = 18,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = fondPage
            };
            this.lbl_initRecherche.Clicked += this.lbl_initRecherche_Clicked;
            grilleBoutonInit.Children.Add(this.lbl_initRecherche);
            this.grd_Filter.Children.Add(grilleBoutonInit);

            grilleRacine.Children.Add(this.grd_Filter);

            //Fond avec image du club
            this.grd_club = new Grid
            {
                IsVisible = false,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(this.grd_club, 3);
            this.grd_club.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            this.grd_club.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            Image imageClub = new Image
            {
                Source = "DetailPlanningRouge.jpg",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.Fill
            };
            Grid.SetColumnSpan(imageClub, 2);
            this.grd_club.Children.Add(imageClub);

            this.lbl_Club = new Label
            {
                Margin = new Thickness(10, 12, 40, 12),
                TextColor = Color.White,
                FontSize = 18,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetColumn(this.lbl_Club, 0);
            TapGestureRecognizer tapClub = new TapGestureRecognizer();
            tapClub.Tapped += this.lbl_Club_Tapped;
            this.lbl_Club.GestureRecognizers.Add(tapClub);
            this.grd_club.Children.Add(this.lbl_Club);

            //Bouton "Semaine suivante"
            Grid grilleSemaine = new Grid
            {
                Margin = new Thickness(8),
                Padding = new Thickness(10, 0, 10, 0),
                ColumnSpacing = 0,
                BackgroundColor = fondJour,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetColumn(grilleSemaine, 1);
            this.btn_WeekNext = new Button
            {
                Text = "Semaine suivante",
                BackgroundColor = fondJour,
                TextColor = Color.White,
                FontSize = 12,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                CommandParameter = "0"
            };
            this.btn_WeekNext.Clicked += this.btn_WeekNext_Clicked;
            grilleSemaine.Children.Add(this.btn_WeekNext);
            this.grd_club.Children.Add(grilleSemaine);

            grilleRacine.Children.Add(this.grd_club);

            //Structure de la grille des jours : lbl_D0 à lbl_D6
            this.grd_Days = new Grid
            {
                IsVisible = false,
                BackgroundColor = Color.FromHex("#5594C4")
            };
            Grid.SetRow(this.grd_Days, 4);
            this.col_D0 = new ColumnDefinition();
            this.col_D1 = new ColumnDefinition();
            this.col_D2 = new ColumnDefinition();
            this.col_D3 = new ColumnDefinition();
            this.col_D4 = new ColumnDefinition();
            this.col_D5 = new ColumnDefinition();
            this.col_D6 = new ColumnDefinition();
            this.grd_Days.ColumnDefinitions.Add(this.col_D0);
            this.grd_Days.ColumnDefinitions.Add(this.col_D1);
            this.grd_Days.ColumnDefinitions.Add(this.col_D2);
            this.grd_Days.ColumnDefinitions.Add(this.col_D3);
            this.grd_Days.ColumnDefinitions.Add(this.col_D4);
            this.grd_Days.ColumnDefinitions.Add(this.col_D5);
            this.grd_Days.ColumnDefinitions.Add(this.col_D6);

            Grid[] grillesJours = new Grid[7];
            Label[] labelsJours = new Label[7];
            for (int i = 0; i < 7; i++)
            {
                grillesJours[i] = new Grid { Padding = new Thickness(5, 5, 5, 5) };
                Grid.SetRow(grillesJours[i], 0);
                Grid.SetColumn(grillesJours[i], i);
                TapGestureRecognizer tapJour = new TapGestureRecognizer { CommandParameter = i.ToString() };
                tapJour.Tapped += this.lbl_Day_Tapped;
                grillesJours[i].GestureRecognizers.Add(tapJour);

                labelsJours[i] = new Label
                {
                    TextColor = Color.White,
                    FontSize = 10,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                grillesJours[i].Children.Add(labelsJours[i]);
                this.grd_Days.Children.Add(grillesJours[i]);
            }
            grillesJours[0].BackgroundColor = fondJour;

            this.GRD_D0 = grillesJours[0];
            this.lbl_D0 = labelsJours[0];
            this.GRD_D1 = grillesJours[1];
            this.lbl_D1 = labelsJours[1];
            this.GRD_D2 = grillesJours[2];
            this.lbl_D2 = labelsJours[2];
            this.GRD_D3 = grillesJours[3];
            this.lbl_D3 = labelsJours[3];
            this.GRD_D4 = grillesJours[4];
            this.lbl_D4 = labelsJours[4];
            this.GRD_D5 = grillesJours[5];
            this.lbl_D5 = labelsJours[5];
            this.GRD_D6 = grillesJours[6];
            this.lbl_D6 = labelsJours[6];

            grilleRacine.Children.Add(this.grd_Days);

            // "Pas d'événement pour cette journée"
            this.lbl_no_event = new Label
            {
                IsVisible = false,
                Text = "Aucun résultat",
                TextColor = Color.White,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(this.lbl_no_event, 5);
            grilleRacine.Children.Add(this.lbl_no_event);

            // Liste des résultats
            this.grdListeViewRecherche = new Grid
            {
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(this.grdListeViewRecherche, 5);
            this.grdListeViewRecherche.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            this.listViewRecherche = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowHeight = Device.OnPlatform(75, 40, 75)
            };
            this.listViewRecherche.ItemTemplate = new DataTemplate(() => this.CreateHoraireCell());
            this.grdListeViewRecherche.Children.Add(this.listViewRecherche);
            grilleRacine.Children.Add(this.grdListeViewRecherche);

            // "busy"
            this.busy = new ActivityIndicator
            {
                IsVisible = false,
                IsRunning = false,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black
            };
            Grid.SetRow(this.busy, 4);
            grilleRacine.Children.Add(this.busy);

            this.Content = grilleRacine;
        }
    }
}
