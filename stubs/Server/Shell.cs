// Part of the stand-in web site (see Program.cs): the side menu, the home slides and the
// image service that serves the site's pictures at the width asked for.
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using SkiaSharp;

namespace Server
{
    public static partial class Site
    {
        static partial void MapShell(WebApplication app)
        {
            app.MapGet("/fr/flux/menu/", () => Json(Data("menu.json")));
            app.MapGet("/fr/flux/slidershome/", () => Json(Data("slidershome.json")));
            app.MapGet("/fr/stream/index.html", (string image, int? width) => Picture(image, width ?? 0));
        }

        /// <summary>The stored picture at image (a site path), scaled to width when one is given.</summary>
        static IResult Picture(string image, int width)
        {
            var path = DataPath((image ?? "").TrimStart('/'));
            if (string.IsNullOrEmpty(image) || image.Contains("..") || !File.Exists(path)) return Results.NotFound();
            using var bitmap = SKBitmap.Decode(path);
            if (bitmap == null) return Results.NotFound();
            var scaled = bitmap;
            if (width > 0 && width != bitmap.Width)
                scaled = bitmap.Resize(new SKImageInfo(width, bitmap.Height * width / bitmap.Width), SKSamplingOptions.Default);
            using var data = scaled.Encode(SKEncodedImageFormat.Png, 100);
            if (scaled != bitmap) scaled.Dispose();
            return Results.Bytes(data.ToArray(), "image/png");
        }
    }
}
