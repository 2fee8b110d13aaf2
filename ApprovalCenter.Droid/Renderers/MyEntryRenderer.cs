/*
 * Renders MyEntry on Android with a plain rectangular outline in place of the EditText's default
 * background. The outline is black for the light and unspecified themes and white for the dark
 * theme.
 */
using PinAuthentication.Controls;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;

using ApprovalCenter;
using ApprovalCenter.Droid.Renderers;

using Xamarin.Essentials;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using AppTheme = Xamarin.Essentials.AppTheme;
using Color = Xamarin.Forms.Color;
using Paint = Android.Graphics.Paint;

[assembly: ExportRenderer(typeof(ApprovalCenter.Controls.MyEntry), typeof(MyEntryRenderer))]
namespace ApprovalCenter.Droid.Renderers
{
	public class MyEntryRenderer : EntryRenderer
	{
		public MyEntryRenderer(Context context) : base(context) { }

		protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
		{
			base.OnElementChanged(e);

			if (Control != null)
			{
				var element = Control;
				var shape = new ShapeDrawable(new RectShape());

				// Unspecified and Light map to black, Dark to white; any other value keeps the
				// paint's default colour.
				switch (AppInfo.RequestedTheme)
				{
					case AppTheme.Unspecified:
						shape.Paint.Color = Color.Black.ToAndroid();
						break;
					case AppTheme.Light:
						shape.Paint.Color = Color.Black.ToAndroid();
						break;
					case AppTheme.Dark:
						shape.Paint.Color = Color.FromHex("#ffffff").ToAndroid();
						break;
				}

				// Stroke draws only the rectangle's border and leaves the inside unfilled.
				shape.Paint.SetStyle(Paint.Style.Stroke);

				// Assigning Background replaces the EditText's default background drawable.
				element.Background = shape;
			}
		}
	}
}
