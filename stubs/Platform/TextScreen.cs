// Part of the stand-in phone (see Phone.cs): the text screen. It prints the page on top as
// text, numbering what can be tapped, typed into or picked, and takes the typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Platform
{
    public class TextScreen
    {
        const string Help = "commands: tap N | type N text | pick N i | back | menu | notify key=value | quit";

        static readonly ConditionalWeakTable<WebView, string> shownUrls = new ConditionalWeakTable<WebView, string>();
        static readonly ConditionalWeakTable<WebView, WebViewSource> loadedSources = new ConditionalWeakTable<WebView, WebViewSource>();
        static readonly ConditionalWeakTable<Cell, object> appeared = new ConditionalWeakTable<Cell, object>();

        readonly List<object> targets = new List<object>();
        int eventsShown;

        /// <summary>The stand-in phone's screen on the console: shows, reads a command, runs it, until quit.</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            var screen = new TextScreen();
            while (!Phone.Quitting)
            {
                Phone.WaitIdle();
                output.Write(Phone.Invoke(screen.Render));
                output.Write("> ");
                output.Flush();
                var line = input.ReadLine();
                if (line == null || line.Trim() == "quit") break;
                var error = screen.Execute(line);
                if (error != null) output.WriteLine(error);
            }
        }

        /// <summary>Runs one typed command; returns an error text, or null.</summary>
        public string Execute(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return null;
            try
            {
                switch (words[0])
                {
                    case "back": Phone.Back(); return null;
                    case "menu": Phone.Menu(); return null;
                    case "notify":
                        var data = words.Skip(1).SelectMany(w => w.Split(' ')).Select(w => w.Split(new[] { '=' }, 2))
                                        .ToDictionary(kv => kv[0], kv => (object)(kv.Length > 1 ? kv[1] : ""));
                        Phone.Invoke(() => CrossFirebasePushNotification.Current.OpenNotification(data));
                        return null;
                }
                var target = targets[int.Parse(words[1]) - 1];
                switch (words[0])
                {
                    case "tap":
                        if (target is Action action) Phone.Invoke(action);
                        else if (target is View view) Phone.Tap(view);
                        else return "this cannot be tapped";
                        return null;
                    case "type":
                        if (!(target is InputView input)) return "this is not a text field";
                        Phone.Type(input, words.Length > 2 ? words[2] : "");
                        return null;
                    case "pick":
                        if (!(target is Picker picker)) return "this is not a picker";
                        Phone.Pick(picker, int.Parse(words[2]));
                        return null;
                }
                return "unknown command; " + Help;
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentOutOfRangeException || ex is IndexOutOfRangeException)
            {
                return "no such number; " + Help;
            }
        }

        /// <summary>The page on top as text (on the UI thread).</summary>
        public string Render()
        {
            targets.Clear();
            var text = new StringBuilder();
            lock (Phone.Events)
            {
                foreach (var e in Phone.Events.Skip(eventsShown)) text.AppendLine("> " + e);
                eventsShown = Phone.Events.Count;
            }
            var dialog = Phone.PendingDialog;
            if (dialog != null)
            {
                text.AppendLine("*** " + dialog.Title + " ***");
                if (!string.IsNullOrEmpty(dialog.Message)) text.AppendLine(dialog.Message);
                foreach (var button in dialog.Buttons) text.AppendLine(Number((Action)(() => dialog.Choose(button))) + " " + button);
                return text.AppendLine(Help).ToString();
            }
            var page = Phone.TopPage;
            if (page == null) return text.AppendLine("(nothing on the screen)").ToString();
            text.AppendLine("=== " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : " — " + page.Title) + " ===");
            Block(page is ContentPage content ? content.Content : page, text, "");
            if (Phone.ScreenControls.TryGetValue(page.GetType(), out var controls))
                foreach (var button in controls(page)) text.AppendLine(Number(button) + " (" + button.Text + ")");
            return text.AppendLine(Help).ToString();
        }

        string Number(object target)
        {
            targets.Add(target);
            return "[" + targets.Count + "]";
        }

        static bool Hidden(Element e) => e is VisualElement v && !v.IsVisible;

        static bool Tappable(Element e) =>
            e is Button || e is Switch || (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());

        static IEnumerable<Element> Children(Element e) => ((IElementController)e).LogicalChildren;

        void Block(Element e, StringBuilder text, string indent)
        {
            if (e == null || Hidden(e)) return;
            switch (e)
            {
                case ListView list:
                    var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    for (int i = 0; i < cells.Count; i++)
                    {
                        int row = i;
                        var cell = cells[i];
                        // Every row is rendered, and each cell gets Appearing only once, the first
                        // time it is shown, whereas a list on a device realizes only the rows that
                        // come into view.
                        if (!appeared.TryGetValue(cell, out _)) { appeared.Add(cell, null); cell.SendAppearing(); }
                        text.AppendLine(indent + Number((Action)(() => Phone.TapRow(list, row))) + " " + CellText(cell));
                    }
                    return;
                case WebView web:
                    // Nothing is fetched or drawn: the line gives only the address last reached
                    // through Navigate, or (blank), and an HtmlWebViewSource adds its text with
                    // tags stripped and its double-quoted links numbered, whereas a web view on a
                    // device loads and renders the page.
                    text.AppendLine(indent + "web view: " + (shownUrls.TryGetValue(web, out var url) ? url : "(blank)"));
                    if (web.Source is HtmlWebViewSource html)
                    {
                        text.AppendLine(indent + "  " + WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html.Html ?? "", "<[^>]*>", " "), @"\s+", " ").Trim()));
                        foreach (Match link in Regex.Matches(html.Html ?? "", "<a[^>]*href=\"([^\"]*)\"[^>]*>(.*?)</a>"))
                            text.AppendLine(indent + "  " + Number((Action)(() => Navigate(web, link.Groups[1].Value))) + " link " + link.Groups[2].Value);
                    }
                    return;
                case Xamarin.Forms.Maps.Map map:
                    text.AppendLine(indent + "map, " + map.Pins.Count + " pins:");
                    foreach (var pin in map.Pins)
                        text.AppendLine(indent + "  pin " + pin.Label + " — " + pin.Address + " (" + pin.Position.Latitude.ToString(CultureInfo.InvariantCulture) + ", " + pin.Position.Longitude.ToString(CultureInfo.InvariantCulture) + ")");
                    return;
                case Picker picker:
                    // The items are listed inline and chosen with pick N i, whereas a picker on a
                    // device opens a list to choose from when tapped.
                    text.AppendLine(indent + Number(picker) + " picker " + picker.Title + ": " + PickerItem(picker, picker.SelectedIndex));
                    text.AppendLine(indent + "    " + string.Join("  ", Enumerable.Range(0, picker.Items.Count).Select(i => i + ":" + PickerItem(picker, i))));
                    return;
            }
            if (e is Image picture && !(picture.Source is FileImageSource) && !Tappable(e))
            {
                if (picture.Source is StreamImageSource stream)
                    using (var bytes = stream.Stream(System.Threading.CancellationToken.None).Result)
                        text.AppendLine(indent + "picture (" + bytes.Length + " bytes)");
                else if (picture.Source != null) text.AppendLine(indent + Name(picture));
                return;
            }
            if (Tappable(e) || e is Label || e is InputView || e is ActivityIndicator)
            {
                var line = Inline(e, true);
                if (line.Length > 0) text.AppendLine(indent + line);
                return;
            }
            foreach (var child in Children(e)) Block(child, text, indent);
        }

        /// <summary>A tappable view, with what it holds, on one line.</summary>
        string Inline(Element e, bool top)
        {
            if (e == null || Hidden(e)) return "";
            if (Tappable(e) && !top) return Inline(e, true);
            switch (e)
            {
                case Button button:
                    return Number(button) + " (" + (button.Text ?? Name(button)) + ")";
                case Switch toggle:
                    return Number(toggle) + " switch " + (toggle.IsToggled ? "on" : "off");
                case Entry entry:
                    return Number(entry) + " entry «" + entry.Placeholder + "»: " + (entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text);
                case InputView input:
                    return Number(input) + " text: " + input.Text;
                case Label label:
                    return (Tappable(label) ? Number(label) + " " : "") + (label.Text ?? label.FormattedText?.ToString() ?? "");
                case ActivityIndicator busy:
                    return busy.IsRunning ? "(loading…)" : "";
            }
            var inner = string.Join(" | ", Children(e).Select(c => Inline(c, false)).Where(s => s.Length > 0));
            if (!Tappable(e)) return inner;
            return Number(e) + " " + (inner.Length > 0 ? "{ " + inner + " }" : Name(e));
        }

        string CellText(Cell cell)
        {
            switch (cell)
            {
                case SwitchCell s: return "switch " + s.Text + ": " + (s.On ? "on" : "off");
                case TextCell t: return t.Text + (string.IsNullOrEmpty(t.Detail) ? "" : " — " + t.Detail);
                case ViewCell v:
                    var colour = v.View?.BackgroundColor ?? Color.Default;
                    return Inline(v.View, true) + (colour == Color.Default ? "" : "  (" + colour.ToHex() + ")");
                default: return cell.ToString();
            }
        }

        static string Name(Element e)
        {
            if (e is Image image && image.Source is FileImageSource file) return file.File;
            if (e is Image picture && picture.Source is UriImageSource uri) return "picture " + uri.Uri.AbsolutePath + uri.Uri.Query;
            return string.IsNullOrEmpty(e.StyleId) ? e.GetType().Name : e.StyleId;
        }

        static string PickerItem(Picker picker, int index)
        {
            if (index < 0 || index >= picker.Items.Count) return "";
            return picker.Items[index];
        }

        /// <summary>What the web view renderer does when its source changes: Navigating, then Navigated unless cancelled.</summary>
        internal static void LoadWebViews(Element e)
        {
            if (Hidden(e)) return;
            if (e is WebView web)
            {
                if (web.Source == null || (loadedSources.TryGetValue(web, out var loaded) && loaded == web.Source)) return;
                loadedSources.Remove(web);
                loadedSources.Add(web, web.Source);
                Navigate(web, web.Source is UrlWebViewSource u ? u.Url : ((HtmlWebViewSource)web.Source).BaseUrl ?? "about:blank");
                return;
            }
            foreach (var child in Children(e).ToList()) LoadWebViews(child);
        }

        static void Navigate(WebView web, string url)
        {
            var controller = (IWebViewController)web;
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, url);
            controller.SendNavigating(navigating);
            if (navigating.Cancel) return;
            shownUrls.Remove(web);
            shownUrls.Add(web, url);
            // Navigated always reports Success at once, whereas a real web view reports it after
            // the page loads and gives Failure when the page cannot be loaded.
            controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, url, WebNavigationResult.Success));
        }
    }
}
