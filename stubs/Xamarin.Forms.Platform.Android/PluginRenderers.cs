// Stand-in for the Android renderer Init calls of FFImageLoading.Forms.Platform and
// Plugin.Segmented.Control.Droid (not served here). On a phone they make sure the renderer
// assemblies are linked into the app; here CachedImage and SegmentedControl are plain Forms
// views shown by the host, so there is nothing to link or set up.
namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}

namespace Plugin.Segmented.Control.Droid
{
    public class SegmentedControlRenderer
    {
        public static void Init()
        {
        }
    }
}
