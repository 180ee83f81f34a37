using System;
using System.IO;
using Platform;
using SkiaSharp;
using Xamarin.Forms;

namespace BelbeVo.Droid
{
    /// <summary>
    /// The camera screen of CameraPage1 (on the phone, its page renderer): under the filter strip,
    /// the shutter takes the picture, draws the chosen overlay over it and hands both to the page;
    /// cancel hands nothing.
    /// </summary>
    public static class CameraPageRenderer
    {
        public static void Register()
        {
            Phone.ScreenControls[typeof(CameraPage1)] = page =>
            {
                var camera = (CameraPage1)page;
                var shutter = new Button { Text = "Prendre la photo" + (string.IsNullOrEmpty(camera.OverLSelect) ? "" : " avec " + camera.OverLSelect) };
                shutter.Clicked += (s, e) => TakePhoto(camera);
                var cancel = new Button { Text = "Annuler" };
                cancel.Clicked += (s, e) => camera.Cancel();
                return new[] { shutter, cancel };
            };
        }

        static void TakePhoto(CameraPage1 page)
        {
            byte[] photo = Phone.TakePicture();
            using (var picture = SKBitmap.Decode(photo))
            using (var surface = SKSurface.Create(new SKImageInfo(picture.Width, picture.Height)))
            {
                surface.Canvas.DrawBitmap(picture, 0, 0);
                if (!string.IsNullOrEmpty(page.OverLSelect))
                {
                    using (var overlay = SKBitmap.Decode(Path.Combine(AppContext.BaseDirectory, "Resources", "drawable", page.OverLSelect)))
                        surface.Canvas.DrawBitmap(overlay, new SKRect(0, 0, picture.Width, picture.Height));
                }
                using (var merged = surface.Snapshot().Encode(SKEncodedImageFormat.Png, 100))
                    page.SetPhotoResult(photo, merged.ToArray(), picture.Width, picture.Height, page.OverLSelect);
            }
        }
    }
}
