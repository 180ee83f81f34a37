// Stand-in for the FFImageLoading.Forms package (not served): an Image that downloads its
// source once it has a parent, and then raises exactly one Success (with the picture's
// original size) or one Error, later on the UI thread, never from the setter itself.
// Like the app's downloads, it sends https://host/... to the server that BELBEVO_SERVER names.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using FFImageLoading.Work;
using SkiaSharp;
using Xamarin.Forms;

namespace FFImageLoading.Work
{
    public class ImageInformation
    {
        public int OriginalWidth { get; set; }
        public int OriginalHeight { get; set; }
    }
}

namespace FFImageLoading.Forms
{
    public static class CachedImageEvents
    {
        public class SuccessEventArgs : EventArgs
        {
            public ImageInformation ImageInformation { get; set; }
        }

        public class ErrorEventArgs : EventArgs
        {
            public Exception Exception { get; set; }
        }
    }

    public class CachedImage : Image
    {
        static readonly HttpClient client = new HttpClient();
        ImageSource loading;

        /// <summary>
        /// This stub only stores DownsampleToViewSize, CacheDuration, RetryCount and RetryDelay.
        /// FFImageLoading uses them to downsample, cache and retry loads.
        /// </summary>
        public bool DownsampleToViewSize { get; set; }
        public TimeSpan? CacheDuration { get; set; }
        public int RetryCount { get; set; }
        public int RetryDelay { get; set; }

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;
        public event EventHandler<CachedImageEvents.ErrorEventArgs> Error;

        protected override void OnParentSet()
        {
            base.OnParentSet();
            Load();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == SourceProperty.PropertyName) Load();
        }

        void Load()
        {
            if (Parent == null || Source == null || Source == loading) return;
            loading = Source;
            Fetch(Source);
        }

        async void Fetch(ImageSource source)
        {
            EventArgs result;
            try
            {
                var bytes = await Download(source);
                using (var codec = SKCodec.Create(new MemoryStream(bytes)))
                {
                    if (codec == null) throw new InvalidDataException("not an image");
                    result = new CachedImageEvents.SuccessEventArgs
                    {
                        ImageInformation = new ImageInformation { OriginalWidth = codec.Info.Width, OriginalHeight = codec.Info.Height }
                    };
                }
            }
            catch (Exception ex)
            {
                result = new CachedImageEvents.ErrorEventArgs { Exception = ex };
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                if (result is CachedImageEvents.SuccessEventArgs success) Success?.Invoke(this, success);
                else Error?.Invoke(this, (CachedImageEvents.ErrorEventArgs)result);
            });
        }

        static async Task<byte[]> Download(ImageSource source)
        {
            // Only file and URI sources load in this stub; any other source fails the cast and
            // raises Error. FFImageLoading also loads stream sources.
            if (source is FileImageSource file) return File.ReadAllBytes(file.File);
            var uri = ((UriImageSource)source).Uri;
            var server = Environment.GetEnvironmentVariable("BELBEVO_SERVER");
            if (!string.IsNullOrEmpty(server) && uri.Scheme == "https")
                uri = new Uri(server.TrimEnd('/') + uri.PathAndQuery);
            using (var response = await client.GetAsync(uri))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsByteArrayAsync();
            }
        }
    }
}
