/*
 * Builds the schedule list's row cell in code: a six-column grid whose labels bind to properties
 * of the row's item, with a tap recognizer on every label and icon. CreateHoraireCell lays out the
 * columns and wires each element. CreateHoraireTap gives each recognizer its handler and a
 * CommandParameter bound to the item's horaires_id, so lbl_Cours_Clicked and AddCalendar_Clicked
 * receive the entry id in the tap's event arguments. The cell has its own name scope and sends its
 * Appearing event to Cell_OnAppearing, which ties the row to code that looks up its labels by
 * name.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using CarouselView.FormsPlugin.Abstractions;
using Xamarin.Forms.Maps;

namespace BelbeVo
{
    public partial class plannings : ContentPage
    {
        /// <summary>
        /// Returns a new cell on each call, with nothing cached, so each row gets its own labels,
        /// recognizers and name scope.
        /// </summary>
        private ViewCell CreateHoraireCell()
        {
            var cell = new ViewCell();
            // The cell is the name scope of its labels, so Cell_OnAppearing finds them by name.
            var nameScope = new NameScope();
            // The scope is attached before any names are registered, and the RegisterName calls
            // below write into this same scope object.
            NameScope.SetNameScope(cell, nameScope);
            cell.Appearing += Cell_OnAppearing;

            var grid = new Grid { Padding = new Thickness(10) };
            // The columns are 50 for day and time, star for class and instructor, 50 for branch,
            // then three 35-wide columns for clock, duration and calendar. The fixed widths total
            // 205, so on a 360-wide row with 10 padding on each side the class column gets 360 -
            // 20 - 205 = 135.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 35 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 35 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 35 });

            // Day and start time
            var gridHoraire = new Grid
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            Grid.SetColumn(gridHoraire, 0);
            var stackHoraire = new StackLayout { Orientation = StackOrientation.Vertical };

            var lblJour = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 8.5,
                TextColor = Color.FromHex("#E3494B"),
                Margin = new Thickness(0)
            };
            // Text bindings resolve against whatever binding context the cell is given, so the
            // item must expose these property names.
            lblJour.SetBinding(Label.TextProperty, "JourFormat");
            lblJour.GestureRecognizers.Add(CreateHoraireTap(lbl_Cours_Clicked));
            stackHoraire.Children.Add(lblJour);

            var lbl_horaire = new Label { StyleId = "lbl_horaire", FontSize = 10 };
            lbl_horaire.SetBinding(Label.TextProperty, "horaires_debutFormat");
            lbl_horaire.GestureRecognizers.Add(CreateHoraireTap(lbl_Cours_Clicked));
            stackHoraire.Children.Add(lbl_horaire);

            gridHoraire.Children.Add(stackHoraire);
            grid.Children.Add(gridHoraire);

            // Class name and instructor
            var gridCours = new Grid { VerticalOptions = LayoutOptions.CenterAndExpand };
            Grid.SetColumn(gridCours, 1);
            var stackCours = new StackLayout { Orientation = StackOrientation.Vertical };

            var lbl_cours = new Label { StyleId = "lbl_cours", FontAttributes = FontAttributes.Bold, FontSize = 12 };
            // This is a nested path, so if cours, cours_translation or fr is null the label gets
            // no text instead of throwing.
            lbl_cours.SetBinding(Label.TextProperty, "cours.cours_translation.fr.cours_libelle");
            lbl_cours.GestureRecognizers.Add(CreateHoraireTap(lbl_Cours_Clicked));
            ((INameScope)nameScope).RegisterName("lbl_cours", lbl_cours);
            stackCours.Children.Add(lbl_cours);

            var lbl_prof = new Label { StyleId = "lbl_prof", FontSize = 10, VerticalOptions = LayoutOptions.Fill };
            lbl_prof.SetBinding(Label.TextProperty, "horaires_prof");
            lbl_prof.GestureRecognizers.Add(CreateHoraireTap(lbl_Cours_Clicked));
            ((INameScope)nameScope).RegisterName("lbl_prof", lbl_prof);
            stackCours.Children.Add(lbl_prof);

            gridCours.Children.Add(stackCours);
            grid.Children.Add(gridCours);

            // Branch
            var gridFiliale = new Grid
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            Grid.SetColumn(gridFiliale, 2);
            var stackFiliale = new StackLayout { Orientation = StackOrientation.Vertical };

            var lbl_filliale = new Label { StyleId = "lbl_filliale", FontSize = 8.5, TextColor = Color.Red };
            lbl_filliale.SetBinding(Label.TextProperty, "filiales_name");
            lbl_filliale.GestureRecognizers.Add(CreateHoraireTap(lbl_Cours_Clicked));
            stackFiliale.Children.Add(lbl_filliale);

            gridFiliale.Children.Add(stackFiliale);
            grid.Children.Add(gridFiliale);

            // Clock icon
            var gridHorloge = new Grid { VerticalOptions = LayoutOptions.CenterAndExpand };
            Grid.SetColumn(gridHorloge, 3);
            // OnPlatform picks the row height for the running platform (40 on Android, 75 on iOS
            // and WinPhone) and converts implicitly to GridLength.
            var hauteurHorloge = new OnPlatform<GridLength> { Android = 40, iOS = 75, WinPhone = 75 };
            gridHorloge.RowDefinitions.Add(new RowDefinition { Height = hauteurHorloge });

            var imgHorloge = new Image { Source = "Horloge.png" };
            imgHorloge.GestureRecognizers.Add(CreateHoraireTap(lbl_Cours_Clicked));
            gridHorloge.Children.Add(imgHorloge);
            grid.Children.Add(gridHorloge);

            // Duration
            var gridDuree = new Grid { VerticalOptions = LayoutOptions.CenterAndExpand };
            Grid.SetColumn(gridDuree, 4);

            var lblDuree = new Label { FontSize = 16 };
            lblDuree.SetBinding(Label.TextProperty, "Duree");
            lblDuree.GestureRecognizers.Add(CreateHoraireTap(lbl_Cours_Clicked));
            gridDuree.Children.Add(lblDuree);
            grid.Children.Add(gridDuree);

            // Add to calendar icon
            var gridCalendrier = new Grid { VerticalOptions = LayoutOptions.CenterAndExpand };
            Grid.SetColumn(gridCalendrier, 5);
            var hauteurCalendrier = new OnPlatform<GridLength> { Android = 40, iOS = 75, WinPhone = 75 };
            gridCalendrier.RowDefinitions.Add(new RowDefinition { Height = hauteurCalendrier });

            var imgCalendrier = new Image { Source = "AjouterCalendrier.png" };
            // This is the only element routed to AddCalendar_Clicked, and every other tap in the
            // row goes to lbl_Cours_Clicked.
            imgCalendrier.GestureRecognizers.Add(CreateHoraireTap(AddCalendar_Clicked));
            gridCalendrier.Children.Add(imgCalendrier);
            grid.Children.Add(gridCalendrier);

            cell.View = grid;
            return cell;
        }

        /// <summary>
        /// Each call makes a new recognizer for one view. The CommandParameter binding resolves
        /// against the binding context the recognizer inherits from its view, so the handler reads
        /// horaires_id from TappedEventArgs.Parameter while the sender is the tapped view.
        /// </summary>
        private TapGestureRecognizer CreateHoraireTap(EventHandler handler)
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += handler;
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "horaires_id");
            return tap;
        }
    }
}
