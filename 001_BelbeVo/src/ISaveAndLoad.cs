/*
 * Declares file operations keyed by file name: save and load text or bytes, check for or delete a
 * file, save an image to the photo album, share an image, and find a full name from a partial one.
 */
using System.Threading.Tasks;

namespace BelbeVo
{
public	interface ISaveAndLoad
	{
		Task SaveTextAsync(string filename, string text);
		Task<string> LoadTextAsync(string filename);
		bool FileExists(string filename);
		void DeleteFile(string filename);
		string SaveToPhotosAlbum(byte[] imgToSave, string filename);
		/// <summary>
		/// Takes a Xamarin.Forms ImageSource rather than bytes, and the url may be left null.
		/// </summary>
		Task ShareImageAsync(Xamarin.Forms.ImageSource image, string message, string url = null);
		Task SaveBytesAsync(string filename, byte[] bytes);
		Task<byte[]> LoadBytesAsync(string filename);
		string FindFileName(string partialFilename);
	}
}
