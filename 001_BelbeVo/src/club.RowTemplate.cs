 /*
  * Builds the list cell that shows one schedule row on the club page: a six-column grid holding
  * the day and start time, the course name and teacher, the branch, a clock icon, the duration and
  * an add-to-calendar icon. Its labels take their text from bindings on the row's data item. Every
  * label and image gets a tap recognizer whose command parameter is bound to the row's
  * `horaires_id`. The calendar icon goes to `AddCalendar_Clicked` and all the other elements go to
  * `lbl_Cours_Clicked`. `root` must be set before `LoadDataTemplate` runs, because the handlers
  * are read from it straight away.
  */
 using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
namespace BelbeVo
{
	public partial class club : ContentPage
	{
		private sealed partial class HoraireCellTemplate
		{
			/// <summary>
			/// The page whose handlers are attached to each cell; if it is null, `LoadDataTemplate`
			/// throws at the first use of `root`.
			/// </summary>
			internal club root;

			/// <summary>
			/// Each call builds a new cell with its own name scope, grid and recognizers, so no
			/// view objects are shared between rows.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var cell = new ViewCell();
				var nameScope = new NameScope();
				// Each cell gets its own scope, so every row can register the same label names
				// without them clashing.
				NameScope.SetNameScope(cell, nameScope);
				cell.Appearing += root.Cell_OnAppearing;

				var rowGrid = new Grid { Padding = new Thickness(10) };
				// Fixed columns of 50, 50, 35, 35 and 35 plus 20 of padding use 225 units, and the
				// star column gets the rest; for example, a row 375 wide leaves 150 for the course
				// column.
				rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
				rowGrid.ColumnDefinitions.Add(new ColumnDefinition());
				rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
				rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 35 });
				rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 35 });
				rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 35 });

				// Day and start time
				var dayGrid = new Grid
				{
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Margin = new Thickness(0),
					Padding = new Thickness(0)
				};
				Grid.SetColumn(dayGrid, 0);
				var dayStack = new StackLayout { Orientation = StackOrientation.Vertical };

				var lblJour = new Label
				{
					FontAttributes = FontAttributes.Bold,
					FontSize = 8.5,
					TextColor = Color.FromHex("#E3494B"),
					Margin = new Thickness(0)
				};
				// Bindings are resolved against the cell's binding context, which is the list item
				// for this row.
				lblJour.SetBinding(Label.TextProperty, "JourFormat");
				AddTap(lblJour, root.lbl_Cours_Clicked);
				dayStack.Children.Add(lblJour);

				var lblHoraire = new Label { FontSize = 10 };
				RegisterName(nameScope, "lbl_horaire", lblHoraire);
				lblHoraire.SetBinding(Label.TextProperty, "horaires_debutFormat");
				AddTap(lblHoraire, root.lbl_Cours_Clicked);
				dayStack.Children.Add(lblHoraire);

				dayGrid.Children.Add(dayStack);
				rowGrid.Children.Add(dayGrid);

				// Class name and instructor
				var coursGrid = new Grid { VerticalOptions = LayoutOptions.CenterAndExpand };
				Grid.SetColumn(coursGrid, 1);
				var coursStack = new StackLayout { Orientation = StackOrientation.Vertical };

				var lblCours = new Label { FontAttributes = FontAttributes.Bold, FontSize = 12 };
				RegisterName(nameScope, "lbl_cours", lblCours);
				lblCours.SetBinding(Label.TextProperty, "cours.cours_translation.fr.cours_libelle");
				AddTap(lblCours, root.lbl_Cours_Clicked);
				coursStack.Children.Add(lblCours);

				var lblProf = new Label { FontSize = 10, VerticalOptions = LayoutOptions.Fill };
				RegisterName(nameScope, "lbl_prof", lblProf);
				lblProf.SetBinding(Label.TextProperty, "horaires_prof");
				AddTap(lblProf, root.lbl_Cours_Clicked);
				coursStack.Children.Add(lblProf);

				coursGrid.Children.Add(coursStack);
				rowGrid.Children.Add(coursGrid);

				// Branch
				var filialeGrid = new Grid
				{
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Margin = new Thickness(0),
					Padding = new Thickness(0)
				};
				Grid.SetColumn(filialeGrid, 2);
				var filialeStack = new StackLayout { Orientation = StackOrientation.Vertical };

				var lblFilliale = new Label { FontSize = 8.5, TextColor = Color.Red };
				RegisterName(nameScope, "lbl_filliale", lblFilliale);
				lblFilliale.SetBinding(Label.TextProperty, "filiales_name");
				AddTap(lblFilliale, root.lbl_Cours_Clicked);
				filialeStack.Children.Add(lblFilliale);

				filialeGrid.Children.Add(filialeStack);
				rowGrid.Children.Add(filialeGrid);

				// Clock icon
				var horlogeGrid = new Grid { VerticalOptions = LayoutOptions.CenterAndExpand };
				Grid.SetColumn(horlogeGrid, 3);
				horlogeGrid.RowDefinitions.Add(IconRow());
				// The clock image has no binding, so it is the same in every row; it only serves
				// as a tap target.
				var imgHorloge = new Image { Source = "Horloge.png" };
				AddTap(imgHorloge, root.lbl_Cours_Clicked);
				horlogeGrid.Children.Add(imgHorloge);
				rowGrid.Children.Add(horlogeGrid);

				// Duration
				var dureeGrid = new Grid { VerticalOptions = LayoutOptions.CenterAndExpand };
				Grid.SetColumn(dureeGrid, 4);
				var lblDuree = new Label { FontSize = 16 };
				lblDuree.SetBinding(Label.TextProperty, "Duree");
				AddTap(lblDuree, root.lbl_Cours_Clicked);
				dureeGrid.Children.Add(lblDuree);
				rowGrid.Children.Add(dureeGrid);

				// Add to calendar icon
				var calendrierGrid = new Grid { VerticalOptions = LayoutOptions.CenterAndExpand };
				Grid.SetColumn(calendrierGrid, 5);
				calendrierGrid.RowDefinitions.Add(IconRow());
				var imgCalendrier = new Image { Source = "AjouterCalendrier.png" };
				// This is the only element whose tap goes to the calendar handler instead of the
				// course handler.
				AddTap(imgCalendrier, root.AddCalendar_Clicked);
				calendrierGrid.Children.Add(imgCalendrier);
				rowGrid.Children.Add(calendrierGrid);

				cell.View = rowGrid;
				return cell;
			}

			/// <summary>
			/// Returns a new row definition on each call, because the clock and calendar grids each
			/// need their own row.
			/// </summary>
			private static RowDefinition IconRow()
			{
				var height = new OnPlatform<GridLength>
				{
					Android = 40,
					iOS = 75,
					WinPhone = 75
				};
				// The cast picks the value for the running platform: 40 on Android and 75 on iOS.
				return new RowDefinition { Height = (GridLength)height };
			}

			private static void AddTap(Xamarin.Forms.View view, EventHandler handler)
			{
				var tap = new TapGestureRecognizer();
				tap.Tapped += handler;
				// The recognizer takes the view's binding context, so the tap's parameter is this
				// row's `horaires_id`.
				tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "horaires_id");
				view.GestureRecognizers.Add(tap);
			}

			private static void RegisterName(NameScope scope, string name, Element element)
			{
				((INameScope)scope).RegisterName(name, element);
				// A `StyleId` that is already set is kept; only an empty one takes the registered
				// name.
				if (element.StyleId == null)
				{
					element.StyleId = name;
				}
			}
		}
	}
}
