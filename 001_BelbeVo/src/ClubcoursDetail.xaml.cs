/*
 * Shows one course's details in a modal page. The constructor looks the course up by id in
 * MainPage.DataCours, fills the labels, and starts loading a cached picture sized to the screen
 * width while a spinner runs. The two constructors differ only in which schedule object they keep:
 * a Planning2 in P or a Horaire in H. That choice decides how AddCalendar_Clicked builds the
 * calendar event. The image callbacks stop the spinner on success or failure, and the constructors
 * and button handlers swallow any exception silently.
 */
using FFImageLoading.Forms;
using BelbeVo.Class;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClubcoursDetail : ContentPage
    {
        public MainPage MainPage;
        /// <summary>
        /// Set by the caller after construction; TapGestureRecognizer_Tapped_Title checks clubPage
        /// before planningsPage.
        /// </summary>
        public club clubPage;
        public plannings planningsPage;
        /// <summary>
        /// "true" when the signed-in member has the course among their favourites.
        /// </summary>
        public string coursFavorie = "false";

        /// <summary>
        /// Null when no course matches the id, and set back to null when the page is closed.
        /// </summary>
        public Cours cours;
        /// <summary>
        /// Only the first constructor sets P and only the second sets H; AddCalendar_Clicked tests
        /// H first.
        /// </summary>
        public Planning2 P;
        public Horaire H;
        /// <summary>
        /// Kept with nomCentre2 to build the calendar event location as "centre address".
        /// </summary>
        public string filiales_adresse2;
        public string nomCentre2;
        /// <summary>
        /// Shared with Img_Success, which places this same view inside a sized grid once loading
        /// succeeds.
        /// </summary>
        public CachedImage img;

        public ClubcoursDetail(string coursID, string nomCentre, string hor, Planning2 h, string filiales_adresse)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            try
            {
                P = h;
                filiales_adresse2 = filiales_adresse;
                nomCentre2 = nomCentre;
                // If no course has this id, the labels keep their XAML values and no picture is
                // requested.
                cours = MainPage.DataCours.Find(X => X.cours_id == coursID);
                if (cours != null)
                {
                    lbl_cours_libelle.Text = cours.cours_translation.fr.cours_libelle ?? "";
                    lbl_cours_centre.Text = nomCentre ?? "";
                    // A time such as "18:30" is shown as "18H30"; a null hor throws here and the
                    // catch skips the rest of the setup.
                    lbl_cours_heure.Text = hor.Replace(":", "H") ?? "";
                    slt_img.Children.Clear();
                    busyImg.IsVisible = true;
                    busyImg.IsRunning = true;
                    // The main page width is passed as the thumbnail size so the download matches
                    // the screen.
                    double _width = Application.Current.MainPage.Width;

                    img = new CachedImage();


                    img.DownsampleToViewSize = true;
                    img.Success += Img_Success;
                    img.Error += Img_Error;
                    img.CacheDuration = TimeSpan.FromDays(30);
                    // With zero retries, a failed download goes straight to Img_Error.
                    img.RetryCount = 0;
                    img.RetryDelay = 250;
                    img.Source = DataHelper.Thumbnailizer(cours.cours_image_menu, (int)_width) ?? "";

                    img.Aspect = Aspect.AspectFill;
                    img.VerticalOptions = LayoutOptions.FillAndExpand;
                    img.HorizontalOptions = LayoutOptions.FillAndExpand;

                    // The image is first added directly so loading starts; Img_Success later puts
                    // it inside a fixed-size grid.
                    slt_img.Children.Add(img);
                    lbl_cours_description.Text = cours.cours_translation.fr.cours_description_convert;
                }
            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// Same setup as the Planning2 constructor; only the stored schedule object differs.
        /// </summary>
        public ClubcoursDetail(string coursID, string nomCentre, string hor, Horaire h, string filiales_adresse)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            try
            {
                H = h;
                filiales_adresse2 = filiales_adresse;
                nomCentre2 = nomCentre;
                cours = MainPage.DataCours.Find(X => X.cours_id == coursID);
                if (cours != null)
                {
                    lbl_cours_libelle.Text = cours.cours_translation.fr.cours_libelle ?? "";
                    lbl_cours_centre.Text = nomCentre ?? "";
                    lbl_cours_heure.Text = hor.Replace(":", "H") ?? "";
                    slt_img.Children.Clear();
                    busyImg.IsVisible = true;
                    busyImg.IsRunning = true;
                    double _width = Application.Current.MainPage.Width;

                    img = new CachedImage();


                    img.DownsampleToViewSize = true;
                    img.Success += Img_Success;
                    img.Error += Img_Error;
                    img.CacheDuration = TimeSpan.FromDays(30);
                    img.RetryCount = 0;
                    img.RetryDelay = 250;
                    img.Source = DataHelper.Thumbnailizer(cours.cours_image_menu, (int)_width) ?? "";

                    img.Aspect = Aspect.AspectFill;
                    img.VerticalOptions = LayoutOptions.FillAndExpand;
                    img.HorizontalOptions = LayoutOptions.FillAndExpand;

                    slt_img.Children.Add(img);
                    lbl_cours_description.Text = cours.cours_translation.fr.cours_description_convert;
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unsubscribes first so the wrapping below runs only once for this image.
        /// </summary>
        private void Img_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            img.Success -= Img_Success;
            Device.BeginInvokeOnMainThread(() =>
            {
                // A single cell sized to the image's original pixel dimensions, so a 1200×800
                // source gives a 1200×800 cell.
                var tmp = new Grid
                {
#pragma warning disable CS0618 // Le type ou le membre est obsolète
                    ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(e.ImageInformation.OriginalWidth, GridUnitType.Absolute) } },
#pragma warning restore CS0618 // Le type ou le membre est obsolète
#pragma warning disable CS0618 // Le type ou le membre est obsolète
                    RowDefinitions = { new RowDefinition { Height = new GridLength(e.ImageInformation.OriginalHeight, GridUnitType.Absolute) } },
#pragma warning restore CS0618 // Le type ou le membre est obsolète
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                img.Aspect = Aspect.AspectFill;
                img.VerticalOptions = LayoutOptions.FillAndExpand;
                img.HorizontalOptions = LayoutOptions.FillAndExpand;
                tmp.Children.Add(img);

                slt_img.Children.Add(tmp);
                // The busy indicator is hidden here, or by Img_Error when loading fails.
                busyImg.IsVisible = false;
                busyImg.IsRunning = false;
            });
        }

        /// <summary>
        /// A picture that fails leaves the page without one; the spinner stops.
        /// </summary>
        private void Img_Error(object sender, FFImageLoading.Forms.CachedImageEvents.ErrorEventArgs e)
        {
            // Marshalled to the main thread so the spinner is changed from the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                busyImg.IsVisible = false;
                busyImg.IsRunning = false;
            });
        }

        private async void BT_Close_Clicked(object sender, EventArgs e)
        {
            try
            {
                this.cours = null;
                // Pops the top modal from the application's main page navigation stack.
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception)
            {
            }
        }

        private void AddCalendar_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (H != null)
                {
                    double _duree = 0;
                    // Duree such as "45'" becomes 45 minutes; text that fails to parse leaves 0,
                    // so the event has no length.
                    double.TryParse(H.Duree.Replace("'", ""), out _duree);
                    int _hour = 0;
                    int _min = 0;
                    // "18:30" gives hour 18 and minute 30; a value without a colon leaves 00:00.
                    string[] dt = H.horaires_debut.Split(':');
                    if (dt.Count() > 1)
                    {
                        int.TryParse(dt[0], out _hour);
                        int.TryParse(dt[1], out _min);
                    }
                    DateTime _today = DateTime.Now;
                    int day = 0;
                    // Day 7 is mapped to 0 to match DayOfWeek, where Sunday is 0; text that fails
                    // to parse also gives 0, Sunday.
                    int.TryParse(H.horaires_jour, out day);
                    if (day == 7)
                    {
                        day = 0;
                    }
                    // If the class day is today, today's date is used; a start time that has already
                    // passed moves to next week's session below.
                    if (day == (int)DateTime.Now.DayOfWeek)
                    {
                        _today = DateTime.Now;
                    }
                    else
                    {
                        if (day > (int)DateTime.Now.DayOfWeek)
                        {
                            // Later in the same week: on a Tuesday (2), a Friday class (5) is 3
                            // days ahead.
                            _today = DateTime.Now.AddDays(day - (double)(int)DateTime.Now.DayOfWeek);
                        }
                        else
                        {
                            if (day < (int)DateTime.Now.DayOfWeek)
                            {
                                // Wraps into next week: on a Friday (5), a Monday class (1) gives
                                // 7 - 5 + 1 = 3 days ahead.
                                double diff = 7 - (int)DateTime.Now.DayOfWeek + day;
                                _today = DateTime.Now.AddDays(diff);
                            }
                        }
                    }
                    var start = new DateTime(_today.Year, _today.Month, _today.Day, _hour, _min, 0);
                    // Only a same-day start can already be past, so a class at 09:00 viewed at
                    // 10:00 moves to next week.
                    if (start < DateTime.Now) start = start.AddDays(7);

                    // The end time is the start plus the parsed duration in minutes.
                    MainPage.AddCalendar(start, start.AddMinutes(_duree), H.CoursLabel, nomCentre2 + " " + filiales_adresse2
                        , H.horaires_prof, false, AppointmentReminder.none, AppointmentStatus.busy);
                    // The button is hidden so the same session is not added twice from this page.
                    AddCal.IsVisible = false;
                }
                else
                {
                    if (P != null)
                    {
                        // P carries full date-time strings; a parse failure throws, so the button
                        // stays visible.
                        DateTime debut = DateTime.Parse(P.horaires_debut);
                        DateTime fin = DateTime.Parse(P.horaires_fin);

                        MainPage.AddCalendar(debut, fin, P.cours.cours_translation.fr.cours_libelle, nomCentre2 + " " + filiales_adresse2
                        , P.horaires_prof, false, AppointmentReminder.none, AppointmentStatus.busy);
                        AddCal.IsVisible = false;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void TapGestureRecognizer_Tapped_Title(object sender, EventArgs e)
        {
            try
            {
                // Not awaited, so the previous page's title handler runs while the modal is still
                // closing.
                Navigation.PopModalAsync(true);
                if (clubPage != null)
                {
                    // Null arguments are passed because the target handler is called directly
                    // rather than raised by a gesture.
                    clubPage.TapGestureRecognizer_Tapped_Title(null, null);
                }
                else if (planningsPage != null)
                {
                    planningsPage.TapGestureRecognizer_Tapped_Title(null, null);
                }
            }
            catch (Exception)
            {

            }

        }


    }
}
