// Stand-in for Mono.Android: only what Resource.Designer.cs calls. On the phone this
// updates the resource ids of referenced libraries; the stand-in phone has none.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
