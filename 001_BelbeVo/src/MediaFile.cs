namespace BelbeVo
{
    /// <summary>
    /// The types that IMedia's capture and pick methods take and return.
    /// </summary>
    public class MediaFile
    {
    }

    public class PickMediaOptions
    {
    }

    public class StoreCameraMediaOptions
    {
    }

    public class StoreVideoOptions
    {
    }
}
