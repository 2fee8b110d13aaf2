// Stand-in for the FFImageLoading.Forms package (not served here): the CachedImage that 001's
// HomePage.xaml shows the app icons and the animated approval dots (GIFs) with. Here it is a plain
// Forms Image, and the loading hints that the XAML sets are kept as given.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    /// <summary>
    /// Where a loaded image may be cached.
    /// </summary>
    public enum CacheType
    {
        Memory,
        Disk,
        All,
    }

    /// <summary>
    /// An Image; Source, Aspect and the layout properties are the Image's own.
    /// </summary>
    public class CachedImage : Image
    {
        public static readonly BindableProperty LoadingPriorityProperty =
            BindableProperty.Create(nameof(LoadingPriority), typeof(int), typeof(CachedImage), 0);

        public static readonly BindableProperty DownsampleToViewSizeProperty =
            BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        public static readonly BindableProperty CacheTypeProperty =
            BindableProperty.Create(nameof(CacheType), typeof(CacheType), typeof(CachedImage), CacheType.All);

        public int LoadingPriority
        {
            get { return (int)GetValue(LoadingPriorityProperty); }
            set { SetValue(LoadingPriorityProperty, value); }
        }

        public bool DownsampleToViewSize
        {
            get { return (bool)GetValue(DownsampleToViewSizeProperty); }
            set { SetValue(DownsampleToViewSizeProperty, value); }
        }

        public CacheType CacheType
        {
            get { return (CacheType)GetValue(CacheTypeProperty); }
            set { SetValue(CacheTypeProperty, value); }
        }
    }
}
