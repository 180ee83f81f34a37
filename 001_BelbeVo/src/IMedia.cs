/*
 * Declares a media service with camera-capability flags, an async Initialize, and async calls that
 * pick or take a photo or video and return a MediaFile.
 */
using System.Threading.Tasks;

namespace BelbeVo
{
	public enum CameraDevice
	{
		Rear,
		Front
	}

	public enum PhotoSize
	{
		Small,

		Medium,

		Large,

		Full,

		Custom,

		MaxWidthHeight
	}

	public enum VideoQuality
	{
		Low,   

		Medium, 

		High   
	}

	public interface IMedia
	{
		Task<bool> Initialize();

		bool IsCameraAvailable { get; }
		bool IsTakePhotoSupported { get; }
		bool IsPickPhotoSupported { get; }
		bool IsTakeVideoSupported { get; }
		bool IsPickVideoSupported { get; }

		/// <summary>
		/// Only the photo-picking call takes optional options; video picking takes none.
		/// </summary>
		Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
		Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
		Task<MediaFile> PickVideoAsync();
		Task<MediaFile> TakeVideoAsync(StoreVideoOptions options);
	}
}
