using System;
using Platform;
using Xamarin.Forms;

namespace BelbeVo.Droid
{
    /// <summary>
    /// The Android head's activity, on the stand-in phone: it sets the phone up, registers this
    /// head's services, loads the app and runs the UI loop with the phone's text screen.
    /// </summary>
    public class MainActivity
    {
        public static void Main(string[] args)
        {
            Phone.Start();
            Phone.Invoke(OnCreate);
            TextScreen.Run(Console.In, Console.Out);
        }

        /// <summary>
        /// What the activity does when it is created (on the UI thread).
        /// </summary>
        public static void OnCreate()
        {
            DependencyService.Register<ISaveAndLoad, SaveAndLoad>();
            DependencyService.Register<ICalendarConnector, CalendarConnector>();
            CameraPageRenderer.Register();
            LoadApplication(new App());
        }

        static void LoadApplication(Application application)
        {
            Phone.LoadApplication(application);
        }
    }
}
