using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using BelbeVo.Droid;
using Microsoft.AspNetCore.Builder;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelbeVo.Tests
{
    /// <summary>
    /// Starts the stand-in server once (on a free loopback port, which the app's setting then
    /// names) and the app on a fresh stand-in phone, the way MainActivity does.
    /// </summary>
    public static class Start
    {
        static WebApplication server;

        public static string ServerUrl { get; private set; }

        public static void Server()
        {
            if (server != null) return;
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ServerUrl = "http://127.0.0.1:" + port;
            server = global::Server.Site.Build(new[] { "--urls", ServerUrl });
            server.StartAsync().Wait();
            Environment.SetEnvironmentVariable("BELBEVO_SERVER", ServerUrl);
        }

        /// <summary>
        /// A new phone whose app folder prepare may fill (config.xml…), then the app started on
        /// it; the app is on screen once the UI thread is idle.
        /// </summary>
        public static MainPage App(Action<string> prepare = null)
        {
            Server();
            var folder = Path.Combine(Path.GetTempPath(), "belbevo-tests", Guid.NewGuid().ToString("N"));
            Platform.Phone.Start(folder);
            prepare?.Invoke(Platform.Phone.AppFolder);
            Platform.Phone.Invoke(MainActivity.OnCreate);
            Platform.Phone.WaitIdle();
            return (MainPage)Platform.Phone.Application.MainPage;
        }

        /// <summary>Runs act with the server setting pointing at a closed port: every download fails.</summary>
        public static void Unreachable(Action act)
        {
            Server();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Environment.SetEnvironmentVariable("BELBEVO_SERVER", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            listener.Stop();
            try { act(); }
            finally { Environment.SetEnvironmentVariable("BELBEVO_SERVER", ServerUrl); }
        }

        /// <summary>Opens the side menu's entry with this title; returns the page then on top.</summary>
        public static Page Open(MainPage main, string title)
        {
            var master = (MasterPage)main.Master;
            Assert.True(Platform.Phone.WaitFor(() => master.masterPageItems.Any(i => i.Title == title), 30000));
            Platform.Phone.Menu();
            Platform.Phone.TapRow(master.ListView, Platform.Phone.Invoke(() => master.masterPageItems.FindIndex(i => i.Title == title)));
            Platform.Phone.WaitIdle();
            return Platform.Phone.TopPage;
        }

        /// <summary>The page shown in the shell's Detail.</summary>
        public static Page Shown(MainPage main) => Platform.Phone.Invoke(() => ((NavigationPage)main.Detail).CurrentPage);

        /// <summary>The app's config.xml, or null while it is being written.</summary>
        public static Class.Config SavedConfig()
        {
            try { return DataHelper.DeserializeToConfig(File.ReadAllText(Path.Combine(Platform.Phone.AppFolder, "config.xml"))); }
            catch (IOException) { return null; }
        }

        /// <summary>An element and all it holds.</summary>
        public static IEnumerable<Element> Within(Element e) =>
            new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Within));

        /// <summary>A config.xml as the app writes it.</summary>
        public static void Config(string appFolder, string mail = "", string pass = "", string idClubFav = "", int nbNotif = 4, params string[] topics)
        {
            var conf = new Class.Config { Mail = mail, Pass = pass, IdClubFav = idClubFav, nbNotif = nbNotif, Notifications = new[] { "general" }.Concat(topics).ToArray() };
            File.WriteAllText(Path.Combine(appFolder, "config.xml"), DataHelper.SerializeConfig(conf));
        }
    }
}
