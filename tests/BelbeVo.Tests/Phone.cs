using System;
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

        /// <summary>A config.xml as the app writes it.</summary>
        public static void Config(string appFolder, string mail = "", string pass = "", string idClubFav = "", int nbNotif = 4, params string[] topics)
        {
            var conf = new Class.Config { Mail = mail, Pass = pass, IdClubFav = idClubFav, nbNotif = nbNotif, Notifications = new[] { "general" }.Concat(topics).ToArray() };
            File.WriteAllText(Path.Combine(appFolder, "config.xml"), DataHelper.SerializeConfig(conf));
        }
    }
}
