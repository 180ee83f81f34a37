/*
 * Tests the download, cache and JSON helpers against the local test server. Each test starts the
 * app on a fresh app folder, usually with a saved config, then drives a DataHelper.DownloadData
 * through Events. Events starts the call on the UI thread and collects every success, warning or
 * error event it raises. The cache tests look in the app folder for files named from the MD5 of
 * the cache id and a bracketed tick stamp, and age a file by renaming it. The converter tests call
 * the static converters directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using BelbeVo.Class;
using BelbeVo.Helpers;
using BelbeVo.View.ContentViews;
using Platform;
using Xamarin.Forms;
using Xunit;
using Download = BelbeVo.Helpers.DataHelper.DownloadData;

using static BelbeVo.Tests.Start;

namespace BelbeVo.Tests
{
    public class HelpersTests
    {
        /// <summary>
        /// Feed address the download tests request; it succeeds against the test server and fails
        /// inside Unreachable.
        /// </summary>
        const string Menu = "https://www.belbevo.example/fr/flux/menu/";

        /// <summary>Runs call on the UI thread and returns the events it raised once none has come for a while.</summary>
        static List<ResultArgs> Events(Action<Download> call)
        {
            var events = new List<ResultArgs>();
            var download = new Download();
            // The three handlers share one list and lock it, because the test thread polls the
            // list while events arrive.
            download.OnDownloadSuccess += (o, a) => { lock (events) events.Add(a); };
            download.OnDownloadWarning += (o, a) => { lock (events) events.Add(a); };
            download.OnDownloadError += (o, a) => { lock (events) events.Add(a); };
            Phone.Invoke(() => call(download));
            // Waits up to ten seconds for a first event and ignores the timeout result, so a call
            // that raises nothing returns an empty list and the caller's Single() fails.
            SpinWait.SpinUntil(() => { lock (events) return events.Count > 0; }, 10000);
            // Waiting for idle after the first event lets any further events arrive, so a
            // duplicate raise also makes the caller's Single() fail.
            Phone.WaitIdle();
            return events;
        }

        /// <summary>
        /// The pattern is the hash followed by '[', the name form built in the tests below
        /// (hash[ticks].tmp); only * and ? are wildcards, so '[' is matched literally.
        /// </summary>
        static string[] CacheFiles(string cacheID) => Directory.GetFiles(Phone.AppFolder, MD5Core.GetHashString(cacheID) + "[*").Select(Path.GetFileName).ToArray();

        [Fact]
        public void Cached_download_answers_fresh_then_from_the_file_then_fresh_again_once_expired()
        {
            Start.App(folder => Start.Config(folder));
            var menu = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data", "menu.json"));

            // No cache file exists yet, so the first request must download; the cache file is
            // written afterwards, hence the wait.
            var fresh = Events(d => d.DownloadClassic(ToolsHelper.TypeDownload.Get, Menu, null, "menu")).Single();
            Assert.Equal(ToolsHelper.TypeEvent.SuccessClassic_NewData, fresh.Type);
            Assert.True(SpinWait.SpinUntil(() => CacheFiles("menu").Length == 1, 5000));

            // A second request right away is answered from the file with the same bytes.
            var cached = Events(d => d.DownloadClassic(ToolsHelper.TypeDownload.Get, Menu, null, "menu")).Single();
            Assert.Equal(ToolsHelper.TypeEvent.SuccessClassic_Local, cached.Type);
            Assert.Equal(fresh.Result, cached.Result);

            // A stamp six minutes in the past; the next assertion expects such a file to count as
            // expired.
            var stale = MD5Core.GetHashString("menu") + "[" + ToolsHelper.ConvertDateTimeToTicks(DateTime.UtcNow.AddMinutes(-6)) + "].tmp";
            File.Move(Path.Combine(Phone.AppFolder, CacheFiles("menu")[0]), Path.Combine(Phone.AppFolder, stale));
            var renewed = Events(d => d.DownloadClassic(ToolsHelper.TypeDownload.Get, Menu, null, "menu")).Single();
            Assert.Equal(ToolsHelper.TypeEvent.SuccessClassic_NewData, renewed.Type);
            // The renewed data replaces the stale file rather than adding a second one.
            Assert.True(SpinWait.SpinUntil(() => CacheFiles("menu").Length == 1 && CacheFiles("menu")[0] != stale, 5000));
        }

        [Fact]
        public void A_stale_cache_is_answered_with_a_warning_and_no_cache_with_an_error_when_the_site_is_unreachable()
        {
            Start.App(folder => Start.Config(folder));
            // Writes a stale cache file by hand so its content is known.
            var stale = MD5Core.GetHashString("menu") + "[" + ToolsHelper.ConvertDateTimeToTicks(DateTime.UtcNow.AddMinutes(-6)) + "].tmp";
            File.WriteAllText(Path.Combine(Phone.AppFolder, stale), "[\"gardé\"]");

            Unreachable(() =>
            {
                var warning = Events(d => d.DownloadClassic(ToolsHelper.TypeDownload.Get, Menu, null, "menu")).Single();
                // With the server unreachable, the stale file's content comes back with a warning
                // instead of an error.
                Assert.Equal((ToolsHelper.TypeEvent.Warning_NoDataMAJ_ReadFileSuccess, "[\"gardé\"]"), (warning.Type, Encoding.UTF8.GetString(warning.Result)));
                // Cache id "x" has no file, so the same failure ends in an error.
                Assert.Equal(ToolsHelper.TypeEvent.ErrorClassic_NoData, Events(d => d.DownloadClassic(ToolsHelper.TypeDownload.Get, Menu, null, "x")).Single().Type);
            });
        }

        [Fact]
        public void Downloads_that_fail_raise_their_errors()
        {
            Start.App(folder => Start.Config(folder));
            const string missing = "https://www.belbevo.example/fr/flux/inconnu/";

            // An unknown feed fails in both modes, and the forced download still succeeds on the
            // known feed.
            Assert.Equal(ToolsHelper.TypeEvent.ErrorClassic_NoData, Events(d => d.DownloadClassic(ToolsHelper.TypeDownload.Get, missing, null, "x")).Single().Type);
            Assert.Equal(ToolsHelper.TypeEvent.ErrorForced_NoData, Events(d => d.DownloadForced(ToolsHelper.TypeDownload.Get, missing, null)).Single().Type);
            Assert.Equal(ToolsHelper.TypeEvent.SuccessForced, Events(d => d.DownloadForced(ToolsHelper.TypeDownload.Get, Menu, null)).Single().Type);
            // The failed classic download with cache id "x" must leave no cache file behind.
            Assert.Empty(CacheFiles("x"));
        }

        [Fact]
        public void Upload_is_accepted_with_content_and_refused_without()
        {
            Start.App(folder => Start.Config(folder));
            const string url = "https://www.belbevo.example/fr/flux/envoi/";

            // The expected reply body is the text that was sent; empty content is refused with an
            // error.
            var sent = Events(d => d.UploadData(ToolsHelper.TypeDownload.Post, url, new StringContent("compte rendu"), null)).Single();
            var refused = Events(d => d.UploadData(ToolsHelper.TypeDownload.Post, url, new StringContent(""), null)).Single();

            Assert.Equal((ToolsHelper.TypeEvent.SuccessForced, "compte rendu"), (sent.Type, Encoding.UTF8.GetString(sent.Result)));
            Assert.Equal(ToolsHelper.TypeEvent.ErrorForced_NoData, refused.Type);
        }

        [Fact]
        public void Converters_answer_null_on_malformed_json_or_the_wrong_root()
        {
            // Each converter must answer null here: truncated JSON, an array where keyed objects
            // are expected, a wrong root, non-JSON text or a bad base64 string.
            Assert.Null(DataHelper.ConvertJSON("{\"1\": {", typeof(MenuItems)));
            Assert.Null(DataHelper.ConvertJSON("[{\"menuitems_id\": \"1\"}]", typeof(MenuItems)));
            Assert.Null(DataHelper.ConvertJSON2<Cours>("{\"1\": {}}"));
            Assert.Null(DataHelper.ConvertJSON4<Utilisateur>("[\"-1\"]"));
            Assert.Null(DataHelper.ConvertJSON5("[]"));
            Assert.Null(DataHelper.ConvertJSON6<Agenda>("not json"));
            Assert.Null(DataHelper.ConvertJSON7("{}"));
            Assert.Null(DataHelper.DeserializeToConfig("<Config>"));
            Assert.Null(DataHelper.Base64Decode("%%"));
            // Object keys become item ids: key "12" yields one Actualite whose id is "12".
            Assert.Equal("12", DataHelper.ConvertJSON("{\"12\": {\"actualites_titre_fr\": \"T\"}}", typeof(Actualite)).Cast<Actualite>().Single().id);
        }

        [Fact]
        public void Page_download_reads_data_xml_unless_forced()
        {
            // Only data.xml is prepared, holding JSON, so an unforced page download can read it
            // back.
            Start.App(folder => File.WriteAllText(Path.Combine(folder, "data.xml"), "{\"gardé\": \"en cache\"}"));

            // Unforced reads data.xml; forced downloads the feed, which the test expects to hold
            // 13 entries.
            var cached = (Items)Phone.Invoke(() => DataHelper.DownloadPageAsync2(false, typeof(Items), Menu)).Result;
            var downloaded = (Items)Phone.Invoke(() => DataHelper.DownloadPageAsync2(true, typeof(Items), Menu)).Result;

            Assert.Equal("en cache", cached["gardé"]);
            Assert.Equal(13, downloaded.Count);
        }

        [Fact]
        public void Pdf_viewer_opens_its_address_outside()
        {
            var main = Start.App(folder => Start.Config(folder));
            const string pdf = "https://www.belbevo.example/medias/reglement-interieur.pdf";
            var viewer = Phone.Invoke(() => new PdfViewer(pdf));
            Phone.Invoke(() => main.Navigation.PushModalAsync(viewer));

            // Tapping the viewer's only label must hand the PDF address to the phone once, without
            // a crash.
            Phone.Tap(Within(viewer.Content).OfType<Label>().Single());

            Assert.Equal(pdf, Phone.OpenedUris.Single().OriginalString);
            Assert.Empty(Phone.Crashes);
        }
    }
}
