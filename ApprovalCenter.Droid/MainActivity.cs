/*
 * Hosts the Android entry activity of a Xamarin.Forms app, plus a renderer that draws bordered,
 * rounded content views. On creation the activity sets up Forms and its plugin renderers and
 * records the screen size in device-independent units. It then starts a background advertising-ID
 * lookup, asks for storage and install permissions, and loads the Forms app only when the root
 * check is negative; otherwise it shows a blocking dialog. Back presses go to the popup plugin
 * first. The renderer rebuilds a gradient background whenever its element or any of its properties
 * change, and can clip child drawing to a rounded rectangle inside the view's padding.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Ads.Identifier;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using ApprovalCenter.Droid.PlatformServices;
using FFImageLoading.Forms.Platform;
using Microsoft.AppCenter.Crashes;
using Plugin.Permissions;
using Plugin.Segmented.Control.Droid;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ApprovalCenter.ContentViewWithBorder), typeof(ApprovalCenter.Droid.ContentViewWithBorderRenderer))]
namespace ApprovalCenter.Droid
{
    /// <summary>
    /// Portrait only; SingleTop means a launch while this activity is already on top reuses the
    /// instance instead of stacking another.
    /// </summary>
    [Activity(Label = "Approval Center", Icon = "@drawable/logo", Theme = "@style/Theme.Splash", MainLauncher = false, NoHistory = false, ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : FormsAppCompatActivity
    {
        public static readonly int PickImageId = 1000;
        public static string AdvertisingId;
        public static Task AdvertisingIdLookup;
        /// <summary>
        /// Holds the application context rather than the activity, so it stays valid beyond this
        /// activity's lifetime; it is null until OnCreate reaches this point.
        /// </summary>
        public static Context CurrentContext;

        public static new MainActivity Current { get; private set; }

        /// <summary>
        /// All setup shares one try block, so an exception is reported to App Center and every
        /// later step is skipped, which can leave the activity without a loaded Forms app or status
        /// bar styling.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                // Experimental flags only take effect if set before Forms.Init below.
                Forms.SetFlags("RadioButton_Experimental");

                // These layouts must be assigned before base.OnCreate, which is where the Forms
                // activity inflates them.
                FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;
                FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;

                // Replaces the splash theme named in the Activity attribute before base.OnCreate
                // builds the window.
                SetTheme(Resource.Style.MainTheme);
                base.OnCreate(bundle);

                // Pixels divided by density give dp, e.g. 1080x2340 px at density 3.0 gives
                // 360x780; the int cast truncates any fraction.
                var size = new Size((int)(this.Resources.DisplayMetrics.WidthPixels / this.Resources.DisplayMetrics.Density),
                               (int)(this.Resources.DisplayMetrics.HeightPixels / this.Resources.DisplayMetrics.Density));

                App.ScreenWidth = Convert.ToInt32(size.Width);
                App.ScreenHeight = Convert.ToInt32(size.Height);

                // The popup plugin is initialised before Forms.Init.
                Rg.Plugins.Popup.Popup.Init(this);
                Forms.Init(this, bundle);

                // Registers these types so shared code can resolve them through DependencyService.
                DependencyService.Register<Dynatrace.Dynatrace>();
                DependencyService.Register<Dynatrace.Action>();

                CachedImageRenderer.Init(true);
                SegmentedControlRenderer.Init();

                // Not awaited; AdvertisingId stays null until the background lookup finishes, so
                // early readers may see null unless they await AdvertisingIdLookup.
                AdvertisingIdLookup = SetAdvertisingID();

                CurrentContext = ApplicationContext; 

                RequestAppPermissions();

                // DeviceRooted is computed by its field initializer when the activity is
                // constructed, so the check is already done here; a rooted device gets only the
                // dialog and no Forms content.
                if (!DeviceRooted)
                {
                    LoadApplication(new App());
                }
                else
                {
                    Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this);
                    Android.App.AlertDialog alert = dialog.Create();
                    alert.SetTitle("Not Allowed");
                    alert.SetMessage("Your Device is Rooted. You Are Unauthorised to proceed !!!");
                    alert.Show();
                    // Non-cancelable, so back or an outside touch does not dismiss it.
                    alert.SetCancelable(false);
                }
                var context = ApplicationContext;
                var packageManager = context.PackageManager;
                string packageName = context.PackageName;

                try
                {
                    // Reads VersionName from the installed package; flag 0 asks for no extra
                    // package details.
                    App.AppVersionName = packageManager.GetPackageInfo(packageName, 0).VersionName;
                }
                catch (Android.Content.PM.PackageManager.NameNotFoundException e)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                    e.StackTrace.ToString();
                }

                Window window = Window;

                // Clearing translucent status and enabling system bar backgrounds are both needed
                // for SetStatusBarColor to show the colour.
                window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                window.SetStatusBarColor(Android.Graphics.Color.Rgb(0, 112, 173));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public override void OnBackPressed()
        {
            // SendBackPressed returns true while the popup stack is not empty, and then the top
            // popup is popped; with no popup it runs the callback, giving the normal back
            // behaviour.
            if (Rg.Plugins.Popup.Popup.SendBackPressed(() => { base.OnBackPressed(); }))
            {
                PopupNavigation.Instance.PopAsync();
            }
        }

        /// <summary>
        /// GetAdvertisingIdInfo is a blocking call, so it runs on a pool thread; any failure is
        /// caught, leaving AdvertisingId null.
        /// </summary>
        public async Task SetAdvertisingID()
        {
            try
            {
                await Task.Run(() => {
                    AdvertisingId = AdvertisingIdClient.GetAdvertisingIdInfo(this.ApplicationContext).Id;
                });
            }
            catch (Exception exception)
            {
            }
        }

        public TaskCompletionSource<string> PickImageTaskCompletionSource { set; get; }

      
        /// <summary>
        /// Initialised during construction, before OnCreate runs.
        /// </summary>
        public bool DeviceRooted = RootUtil.IsDeviceRooted();
      
        /// <summary>
        /// Request code passed with the permission request and returned in
        /// OnRequestPermissionsResult.
        /// </summary>
        private static int REQUEST_WRITE_STORAGE = 112;

        /// <summary>
        /// Returns early below API 21; otherwise it checks three permissions.
        /// </summary>
        private void RequestAppPermissions()
        {
            // RUNTIME-PERMISSIONS POPUP MSG
            // CHECK SDK VERISON
            if ((int)Build.VERSION.SdkInt < 21)
            {
                return;
            }

            // If any one is missing, all three are requested in one call; the system prompts only
            // for those not yet granted.
            if (!HasReadPermissions() || !HasWritePermissions() || !HasInstallPermissions())
            {
                ActivityCompat.RequestPermissions(this, new string[] {
                    Manifest.Permission.WriteExternalStorage,
                    Manifest.Permission.ReadExternalStorage,
                    Manifest.Permission.RequestInstallPackages
                    }, REQUEST_WRITE_STORAGE);
            }
        }

        private bool HasReadPermissions()
        {
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.ReadExternalStorage) == Permission.Granted)
                return true;
            else
                return false;
        }

        private bool HasWritePermissions()
        {
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.WriteExternalStorage) == Permission.Granted)
                return true;
            else
                return false;
        }
        private bool HasInstallPermissions()
        {
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.RequestInstallPackages) == Permission.Granted)
                return true;
            else
                return false;
        }

        /// <summary>
        /// A failure in base.OnResume is reported instead of propagating.
        /// </summary>
        protected override void OnResume()
        {
            try
            {
                base.OnResume();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Forwards results to the Permissions plugin so its pending permission requests
            // complete; the base implementation is not called.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }

    /// <summary>
    /// Drawing helpers used by ContentViewWithBorderRenderer.
    /// </summary>
    public static class BorderRendererVisual
    {
        /// <summary>
        /// With a positive stroke, the background is a two-layer LayerDrawable: an outer gradient
        /// in the background colour with a stroke in the Stroke colour, and an inner gradient inset
        /// by the stroke width on each side. Without a stroke it is one plain rounded gradient. The
        /// view's padding becomes stroke plus element padding, converted from dp to px. For
        /// example, stroke 2, Padding.Left 10 and density 3 give a 6 px inset and 36 px of left
        /// padding.
        /// </summary>
        public static void UpdateBackground(ContentViewWithBorder border, Android.Views.View view)
        {
            var borderSize = border.StrokeThickness;
            var context = view.Context;

            // ClipToOutline clips children to the background's outline, so the rounded corners
            // also apply to content when IsClippedToBounds is true.
            view.ClipToOutline = border.IsClippedToBounds;
            Android.Graphics.Drawables.GradientDrawable outlineGradient = null;

            if (borderSize + borderSize > 0)
            {
                outlineGradient = new Android.Graphics.Drawables.GradientDrawable();

                outlineGradient.SetColor(border.BackgroundColor.ToAndroid());
                outlineGradient.SetStroke((int)context.ToPixels(borderSize), border.Stroke.ToAndroid());
                outlineGradient.SetCornerRadius(context.ToPixels(border.CornerRadius));
            }

            var gradient = new Android.Graphics.Drawables.GradientDrawable();
            gradient.SetColor(border.BackgroundColor.ToAndroid());
            gradient.SetCornerRadius(context.ToPixels(border.CornerRadius));

            if (outlineGradient != null)
            {
                var layerList = new Android.Graphics.Drawables.LayerDrawable(new Android.Graphics.Drawables.Drawable[] { outlineGradient, gradient });
                layerList.SetLayerInset(1, (int)context.ToPixels(borderSize), (int)context.ToPixels(borderSize), (int)context.ToPixels(borderSize), (int)context.ToPixels(borderSize));
                view.SetBackground(layerList);
            }
            else
            {
                view.SetBackground(gradient);
            }

            view.SetPadding((int)context.ToPixels(borderSize + border.Padding.Left), (int)context.ToPixels(borderSize + border.Padding.Top), (int)context.ToPixels(borderSize + border.Padding.Right), (int)context.ToPixels(borderSize + border.Padding.Bottom));
        }

        private static double ThickestSide(this Thickness t)
        {
            // Returns the largest side, e.g. (4, 8, 2, 0) gives 8.
            return new[] { t.Left, t.Top, t.Right, t.Bottom }.Max();
        }

        public static void SetClipPath(this ContentViewWithBorderRenderer br, Android.Graphics.Canvas canvas)
        {
            var clipPath = new Android.Graphics.Path();

            // Shrinks the corner radius by the largest padding side so the inner clip follows the
            // border's curve. For example, CornerRadius 20, largest padding 8 and density 2 give
            // 40 - 16 = 24 px.
            float roundedCornerRadius = br.Context.ToPixels(br.Element.CornerRadius) - br.Context.ToPixels((float)br.Element.Padding.ThickestSide());
            int viewCanvasWidth = br.Width;
            int viewCanvasHeight = br.Height;
            // The rectangle is the view minus the padding set in UpdateBackground, i.e. the area
            // inside stroke and padding.
            clipPath.AddRoundRect(
                new Android.Graphics.RectF(
                    br.ViewGroup.PaddingLeft,
                    br.ViewGroup.PaddingTop,
                    viewCanvasWidth - br.ViewGroup.PaddingRight,
                    viewCanvasHeight - br.ViewGroup.PaddingBottom),
                roundedCornerRadius,
                roundedCornerRadius,
                Android.Graphics.Path.Direction.Cw);
            canvas.ClipPath(clipPath);
        }
    }

    public class ContentViewWithBorderRenderer : VisualElementRenderer<ContentViewWithBorder>
    {
        public ContentViewWithBorderRenderer(Android.Content.Context context) : base(context)
        {

        }

        /// <summary>
        /// Any property change rebuilds the background and padding from the element's current
        /// values.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            BorderRendererVisual.UpdateBackground(Element, ViewGroup);
        }

        /// <summary>
        /// Applies the background as soon as an element is attached.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<ContentViewWithBorder> e)
        {
            base.OnElementChanged(e);
            BorderRendererVisual.UpdateBackground(Element, ViewGroup);
        }

        protected override void DispatchDraw(Android.Graphics.Canvas canvas)
        {
            try
            {
                // Save and Restore limit the clip to the children drawn in between, leaving later
                // drawing on this canvas unclipped.
                if (Element.IsClippedToBorder)
                {
                    canvas.Save();
                    this.SetClipPath(canvas);
                    base.DispatchDraw(canvas);
                    canvas.Restore();
                }
                else
                {
                    base.DispatchDraw(canvas);
                }
            }
            catch (Exception ex)
            {
                // A drawing exception is logged and swallowed, so the children are not drawn for
                // that pass instead of the app crashing.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                System.Console.WriteLine("Exception: " + ex.StackTrace);
            }
        }
    }
}
