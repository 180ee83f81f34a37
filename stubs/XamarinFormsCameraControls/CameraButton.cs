// Stand-in for the camera-control package that Webcamcs names (not served): a button that
// holds a camera; a capture takes the picture from the stand-in phone's camera.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace XamarinFormsCameraControls
{
    public class CameraButton : Button
    {
        public CameraControl CameraControl { get; } = new CameraControl();
    }

    public class CameraControl
    {
        public Task<byte[]> CapturePictureAsync()
        {
            return Task.Run(() => Platform.Phone.TakePicture());
        }
    }
}
