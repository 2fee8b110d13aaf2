/*
 * Renders the shared CustomEntry on Android as a PIN box. When the element attaches, the native
 * EditText gets a transparent background, the element's font size and grey text. The renderer then
 * installs itself as the input filter. Android calls FilterFormatted on every edit. A deletion
 * arrives with empty replacement text, so it is reported to the element as a backspace.
 */
using PinAuthentication.Controls;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Text;
using Android.Views;
using Java.Lang;
using Xamarin.Essentials;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using AppTheme = Xamarin.Essentials.AppTheme;

[assembly: ExportRenderer(typeof(PinAuthentication.Controls.CustomEntry), typeof(ApprovalCenter.Droid.Renderers.CustomEntryRendererPin))]
namespace ApprovalCenter.Droid.Renderers
{
	public class CustomEntryRendererPin : EntryRenderer, IInputFilter
	{
		public CustomEntryRendererPin(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
		{
			base.OnElementChanged(e);

			if (Control == null)
			{
				return;
			}

			if (Control != null)
			{
				Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
				// The Forms FontSize value is applied in density-independent pixels, so 20 gives
				// 20 dip.
				Control.SetTextSize(ComplexUnitType.Dip, (float)e.NewElement.FontSize);

				// All three theme cases set the same grey.
				switch (AppInfo.RequestedTheme)
				{
					case AppTheme.Unspecified:
						Control.SetTextColor(Android.Graphics.Color.ParseColor("#bfbfbf")); break;
					case AppTheme.Light:
						Control.SetTextColor(Android.Graphics.Color.ParseColor("#bfbfbf")); break;
					case AppTheme.Dark:
						Control.SetTextColor(Android.Graphics.Color.ParseColor("#bfbfbf")); break;
					default:
						break;
				}
			}

			// SetFilters replaces the control's whole filter array with this renderer alone.
			Control.SetFilters(new IInputFilter[] { this });
		}

		Java.Lang.ICharSequence IInputFilter.FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
		{
			if (string.IsNullOrWhiteSpace(source.ToString()))
			{
				var myEntry = (CustomEntry)Element;
				myEntry.OnBackspacePressed();
			}

			// The source is returned unchanged, so the edit is always applied as typed.
			return source;
		}
	}
}
