using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Platform;
using Xamarin.Forms;

namespace BelbeVo.Droid
{
    /// <summary>
    /// The app's files in its private folder on the phone, and the phone's photo album and share sheet.
    /// </summary>
    public class SaveAndLoad : ISaveAndLoad
    {
        static string PathOf(string filename) => Path.Combine(Phone.AppFolder, filename);

        public Task SaveTextAsync(string filename, string text) => File.WriteAllTextAsync(PathOf(filename), text);

        /// <summary>
        /// A file that does not exist throws (FileNotFoundException).
        /// </summary>
        public Task<string> LoadTextAsync(string filename) => File.ReadAllTextAsync(PathOf(filename));

        public bool FileExists(string filename) => File.Exists(PathOf(filename));

        public void DeleteFile(string filename) => File.Delete(PathOf(filename));

        public Task SaveBytesAsync(string filename, byte[] bytes) => File.WriteAllBytesAsync(PathOf(filename), bytes);

        public Task<byte[]> LoadBytesAsync(string filename) => File.ReadAllBytesAsync(PathOf(filename));

        /// <summary>
        /// The name of a stored file that starts with partialFilename, or null.
        /// </summary>
        public string FindFileName(string partialFilename)
        {
            return Directory.EnumerateFiles(Phone.AppFolder).Select(Path.GetFileName)
                            .FirstOrDefault(name => name.StartsWith(partialFilename, StringComparison.Ordinal));
        }

        /// <summary>
        /// Adds the picture to the phone's album, under a name of its own, and returns its path.
        /// </summary>
        public string SaveToPhotosAlbum(byte[] imgToSave, string filename)
        {
            var path = Path.Combine(Phone.PicturesFolder, DateTime.Now.ToString("yyyyMMdd_HHmmss_fff_") + (string.IsNullOrEmpty(filename) ? "photo.png" : filename));
            File.WriteAllBytes(path, imgToSave);
            return path;
        }

        public Task ShareImageAsync(ImageSource image, string message, string url = null)
        {
            Phone.Report("share sheet: " + url + (string.IsNullOrEmpty(message) ? "" : " — " + message), image);
            return Task.CompletedTask;
        }
    }
}
