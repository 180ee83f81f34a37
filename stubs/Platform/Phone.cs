// Stand-in for the phone: Android and the Xamarin.Forms renderers that show the app's pages.
// No phone or Android build exists on these machines, so this library is the platform the app
// runs on: one UI thread with its SynchronizationContext, timers, alerts and action sheets,
// a fixed screen size laid on the pages, the browser (Device.OpenUri), the share sheet, the
// camera, the phone's folders, and the text screen (TextScreen.cs) that shows the page on top.
// It renders nothing: it shows what a renderer would draw as text.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Platform
{
    public class Dialog
    {
        internal Action<string> Answerer;

        public string Title { get; internal set; }
        public string Message { get; internal set; }
        public List<string> Buttons { get; } = new List<string>();
        public string Answer { get; private set; }

        public void Choose(string button)
        {
            if (Answer != null) return;
            Answer = button;
            Phone.Post(() => Answerer(button));
        }
    }

    public static class Phone
    {
        public const double ScreenWidth = 400, ScreenHeight = 720;

        static Loop loop;
        static readonly object subscriber = new object();
        static readonly Queue<string> answers = new Queue<string>();

        /// <summary>The phone's storage: the app's files, the pictures album and the calendar.</summary>
        public static string Folder { get; private set; }
        public static string AppFolder => Path.Combine(Folder, "files");
        public static string PicturesFolder => Path.Combine(Folder, "Pictures");
        public static string CalendarFile => Path.Combine(Folder, "calendar.ics");

        public static List<Dialog> Dialogs { get; } = new List<Dialog>();
        public static List<Uri> OpenedUris { get; } = new List<Uri>();
        public static List<object> Shared { get; } = new List<object>();
        public static List<Exception> Crashes { get; } = new List<Exception>();
        /// <summary>What the phone did outside the page (browser, share sheet, calendar, crash), in order.</summary>
        public static List<string> Events { get; } = new List<string>();
        /// <summary>Controls that a platform screen adds to a page type (the camera's shutter…).</summary>
        public static Dictionary<Type, Func<Page, IEnumerable<Button>>> ScreenControls { get; } = new Dictionary<Type, Func<Page, IEnumerable<Button>>>();

        public static Application Application { get; private set; }
        internal static bool OnUiThread => loop != null && Thread.CurrentThread == loop.Thread;
        public static bool Quitting { get; private set; }

        /// <summary>
        /// Switches the phone on with empty storage in folder (by default the BELBEVO_PHONE
        /// setting, else a folder under the temporary directory). A phone switched on again
        /// drops what the previous UI thread still had to do.
        /// </summary>
        public static void Start(string folder = null)
        {
            loop?.Stop();
            Folder = folder ?? Environment.GetEnvironmentVariable("BELBEVO_PHONE") ?? Path.Combine(Path.GetTempPath(), "belbevo-phone");
            Directory.CreateDirectory(AppFolder);
            Directory.CreateDirectory(PicturesFolder);
            lock (Events)
            {
                Dialogs.Clear(); OpenedUris.Clear(); Shared.Clear(); Crashes.Clear(); Events.Clear(); answers.Clear();
            }
            Quitting = false;
            Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.Reset();
            loop = new Loop();
            Device.PlatformServices = new PlatformServices();
            Device.Info = new ScreenInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) =>
                Show(args.Title, args.Message, args.Accept == null ? new[] { args.Cancel } : new[] { args.Accept, args.Cancel },
                     button => args.SetResult(button == args.Accept)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) =>
                Show(args.Title, null, args.Buttons.Concat(new[] { args.Destruction, args.Cancel }).Where(b => b != null).ToArray(),
                     button => args.SetResult(button)));
        }

        /// <summary>The head's LoadApplication: lays the app out on the screen, then starts it.</summary>
        public static void LoadApplication(Application application)
        {
            Application = application;
            application.DescendantAdded += (s, e) => Enable(e.Element);
            Enable(application.MainPage);
            Sweep();
            application.SendStart();
        }

        public static void Post(Action action) => loop.Post(_ => action(), null);

        /// <summary>Runs f on the UI thread and waits for it.</summary>
        public static T Invoke<T>(Func<T> f)
        {
            if (OnUiThread) return f();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = f(); } catch (Exception ex) { error = ex; }
                    done.Set();
                });
                if (!done.Wait(TimeSpan.FromSeconds(30))) throw new TimeoutException("the UI thread did not answer");
            }
            if (error != null) throw new AggregateException(error);
            return result;
        }

        public static void Invoke(Action action) => Invoke(() => { action(); return 0; });

        /// <summary>Waits until condition (checked on the UI thread) holds; false after timeout.</summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (DateTime.UtcNow < end)
            {
                if (Invoke(condition)) return true;
                Thread.Sleep(25);
            }
            return false;
        }

        /// <summary>Waits until the UI thread has had nothing to do for quietMs.</summary>
        public static void WaitIdle(int quietMs = 400, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (DateTime.UtcNow < end && DateTime.UtcNow - loop.LastBusy < TimeSpan.FromMilliseconds(quietMs))
                Thread.Sleep(25);
        }

        /// <summary>The next dialog is answered with this button as soon as it shows.</summary>
        public static void QueueAnswer(string button)
        {
            lock (Events) answers.Enqueue(button);
        }

        public static Dialog PendingDialog
        {
            get { lock (Events) return Dialogs.FirstOrDefault(d => d.Answer == null); }
        }

        static void Show(string title, string message, string[] buttons, Action<string> answerer)
        {
            var dialog = new Dialog { Title = title, Message = message, Answerer = answerer };
            dialog.Buttons.AddRange(buttons);
            string answer = null;
            lock (Events)
            {
                Dialogs.Add(dialog);
                if (answers.Count > 0) answer = answers.Dequeue();
            }
            if (answer != null) dialog.Choose(answer);
        }

        /// <summary>Records what the phone did outside the page.</summary>
        public static void Report(string text, object what = null)
        {
            lock (Events)
            {
                Events.Add(text);
                if (what is Uri uri) OpenedUris.Add(uri);
                else if (what is Exception ex) Crashes.Add(ex);
                else if (what != null) Shared.Add(what);
            }
        }

        public static void Quit()
        {
            Quitting = true;
        }

        /// <summary>The page the user sees: the top modal page, else the shown page of the main page.</summary>
        public static Page TopPage
        {
            get
            {
                var page = Application?.MainPage;
                if (page == null) return null;
                var modal = page.Navigation.ModalStack.LastOrDefault();
                return Shown(modal ?? page);
            }
        }

        static Page Shown(Page page)
        {
            switch (page)
            {
                case MasterDetailPage md: return Shown(md.IsPresented ? md.Master : md.Detail);
                case NavigationPage nav: return Shown(nav.CurrentPage);
                case IPageContainer<Page> container when container.CurrentPage != null: return Shown(container.CurrentPage);
                default: return page;
            }
        }

        /// <summary>What the renderers do once the UI thread is idle: attach to new elements, lay out pages, load web views.</summary>
        internal static void Sweep()
        {
            var main = Application?.MainPage;
            if (main == null) return;
            foreach (var page in new[] { main }.Concat(main.Navigation.ModalStack))
            {
                Enable(page);
                if (page.Bounds.Width != ScreenWidth) page.Layout(new Rectangle(0, 0, ScreenWidth, ScreenHeight));
            }
            var top = TopPage;
            if (top != null) TextScreen.LoadWebViews(top);
        }

        static void Enable(Element element)
        {
            if (element == null) return;
            if (element is VisualElement visual && !visual.IsPlatformEnabled) visual.IsPlatformEnabled = true;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList()) Enable(child);
            if (element is MasterDetailPage md) { Enable(md.Master); Enable(md.Detail); }
        }

        /// <summary>Taps a view: a button's click, else its tap recognizers.</summary>
        public static void Tap(View view)
        {
            Invoke(() =>
            {
                if (view is Button button) button.SendClicked();
                else if (view is Switch toggle) toggle.IsToggled = !toggle.IsToggled;
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped(view);
            });
        }

        public static void Type(InputView entry, string text)
        {
            Invoke(() =>
            {
                entry.Text = text;
                (entry as Entry)?.SendCompleted();
            });
        }

        public static void Pick(Picker picker, int index) => Invoke(() => picker.SelectedIndex = index);

        /// <summary>Taps the row of a list (ListView.ItemTapped and ItemSelected; a SwitchCell toggles).</summary>
        public static void TapRow(ListView list, int index)
        {
            Invoke(() =>
            {
                var cell = ((ITemplatedItemsView<Cell>)list).TemplatedItems[index];
                if (cell is SwitchCell switchCell) switchCell.On = !switchCell.On;
                else list.NotifyRowTapped(index, cell);
            });
        }

        /// <summary>The hardware back button.</summary>
        public static void Back()
        {
            Invoke(() =>
            {
                var main = Application.MainPage;
                var modal = main.Navigation.ModalStack.LastOrDefault();
                if (modal != null)
                {
                    if (!modal.SendBackButtonPressed()) main.Navigation.PopModalAsync();
                }
                else main.SendBackButtonPressed();
            });
        }

        public static void Menu()
        {
            Invoke(() =>
            {
                if (Application.MainPage is MasterDetailPage md) md.IsPresented = true;
            });
        }

        /// <summary>The stand-in camera: the picture that the BELBEVO_CAMERA setting names, else the one the phone ships.</summary>
        public static byte[] TakePicture()
        {
            var file = Environment.GetEnvironmentVariable("BELBEVO_CAMERA");
            if (!string.IsNullOrEmpty(file)) return File.ReadAllBytes(file);
            using (var stream = typeof(Phone).Assembly.GetManifestResourceStream("camera.png"))
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        class ScreenInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(ScreenWidth, ScreenHeight);
            public override Size ScaledScreenSize => PixelScreenSize;
            public override double ScalingFactor => 1;
        }

        class Loop : SynchronizationContext
        {
            readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
            readonly CancellationTokenSource stop = new CancellationTokenSource();

            public Thread Thread { get; }
            public DateTime LastBusy { get; private set; } = DateTime.UtcNow;

            public Loop()
            {
                Thread = new Thread(Run) { IsBackground = true, Name = "UI" };
                Thread.Start();
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                try { queue.Add((d, state)); }
                catch (InvalidOperationException) { } // a phone switched off drops what it is given
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                Invoke(() => d(state));
            }

            public void Stop()
            {
                stop.Cancel();
                queue.CompleteAdding();
            }

            void Run()
            {
                SetSynchronizationContext(this);
                try
                {
                    while (true)
                    {
                        if (!queue.TryTake(out var work))
                        {
                            try { Sweep(); }
                            catch (Exception ex) { Report("crash: " + ex, ex); }
                            work = queue.Take(stop.Token);
                        }
                        LastBusy = DateTime.UtcNow;
                        try { work.Item1(work.Item2); }
                        catch (Exception ex) { Report("crash: " + ex, ex); }
                        LastBusy = DateTime.UtcNow;
                    }
                }
                catch (OperationCanceledException) { }
                catch (InvalidOperationException) { }
            }
        }
    }
}
