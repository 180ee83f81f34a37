/*
 * UI tests of the camera flows, driven by taps on the phone's controls. The camera page opens from
 * the home header's photo image. A chosen filter is merged into the taken picture, and the result
 * can be saved and shared. Cancel returns home, and the daily report's webcam page stores the
 * captured picture and hands over to the filter strip.
 */
using System.IO;
using System.Linq;
using System.Threading;
using BelbeVo.View.ContentViews;
using Platform;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

using static BelbeVo.Tests.Start;

namespace BelbeVo.Tests
{
    public class PhotoTests
    {
        /// <summary>
        /// Finds a camera button by text prefix among the controls the phone lists for the
        /// CameraPage1 type.
        /// </summary>
        static Button Control(CameraPage1 camera, string text) => Phone.Invoke(() => Phone.ScreenControls[typeof(CameraPage1)](camera).Single(b => b.Text.StartsWith(text)));

        static CameraPage1 OpenCamera(MainPage main)
        {
            Phone.Tap(Shown(main).FindByName<Image>("BTAppPhoto"));
            Assert.True(Phone.WaitFor(() => Phone.TopPage is CameraPage1));
            return (CameraPage1)Phone.TopPage;
        }

        [Fact]
        public void A_photo_with_a_filter_is_merged_saved_and_shared()
        {
            var main = Start.App(folder => Start.Config(folder));
            var camera = OpenCamera(main);
            // Filter thumbnails are told apart only by their image file name.
            var lunette = Phone.Invoke(() => camera.FindByName<Grid>("GRD_List").Children.OfType<Image>().Single(i => ((FileImageSource)i.Source).File == "filtrelunette.png"));

            Phone.Tap(lunette);
            Phone.Tap(Control(camera, "Prendre la photo"));

            Assert.True(Phone.WaitFor(() => Shown(main) is FullCameraPagePage && Phone.TopPage is FullCameraPagePage));
            var result = (FullCameraPagePage)Shown(main);
            var shown = Phone.Invoke(() => ((StreamImageSource)result.FindByName<Image>("Photo").Source).Stream(CancellationToken.None)).Result;
            using (var merged = SKBitmap.Decode(shown))
            using (var photo = SKBitmap.Decode(Phone.TakePicture()))
            {
                // The filter must change the centre pixel but leave the bottom-left pixel as in
                // the raw picture.
                Assert.NotEqual(photo.GetPixel(photo.Width / 2, photo.Height / 2), merged.GetPixel(photo.Width / 2, photo.Height / 2));
                Assert.Equal(photo.GetPixel(0, photo.Height - 1), merged.GetPixel(0, photo.Height - 1));
            }
            Phone.Tap(result.FindByName<Button>("btn_Save"));
            // Saving writes exactly one file, whose name ends with the chosen filter's file name.
            var saved = Assert.Single(Directory.GetFiles(Phone.PicturesFolder));
            Assert.EndsWith("filtrelunette.png", saved);
            Phone.Tap(result.FindByName<Image>("btn_Share"));
            Assert.IsType<StreamImageSource>(Assert.Single(Phone.Shared));
            // Sharing passes the image as a stream and opens the share sheet on the saved file's
            // path.
            Assert.Contains("share sheet: " + saved, Phone.Events);
        }

        [Fact]
        public void Cancel_closes_the_camera_without_a_result()
        {
            var main = Start.App(folder => Start.Config(folder));
            var camera = OpenCamera(main);

            Phone.Tap(Control(camera, "Annuler"));

            // Cancelling leaves the home page on top and raises no crash.
            Assert.True(Phone.WaitFor(() => Phone.TopPage is accueil));
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void The_daily_report_keeps_the_captured_photo_and_the_filter_strip_chooses()
        {
            var main = Start.App(folder => Start.Config(folder));
            var report = new CompteRenduDuJour();
            var webcam = Phone.Invoke(() => new Webcamcs(report));
            var strip = Phone.Invoke(() => new CameraView());
            Phone.Invoke(() => main.Navigation.PushModalAsync(strip));
            Phone.Invoke(() => main.Navigation.PushModalAsync(webcam));

            Phone.Tap(webcam.FindByName<Button>("ButtonCamera"));

            // Capturing adds the picture's bytes to the report and closes the webcam page, which
            // leaves the filter strip on top.
            Assert.True(Phone.WaitFor(() => report.images.Count == 1 && Phone.TopPage == strip));
            Assert.Equal(Phone.TakePicture(), report.images[0]);
            Phone.Tap(Phone.Invoke(() => strip.FindByName<Grid>("GRD_List").Children.OfType<Image>().First()));
            // The strip's first thumbnail selects the banner filter.
            Assert.Equal("filtrebandeau.png", strip.OverLSelect);
        }
    }
}
