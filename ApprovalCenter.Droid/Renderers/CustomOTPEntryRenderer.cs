/*
 * An Android renderer for one-time-code boxes that reports backspaces to the CustomEntry element
 * in two ways. The first is the input filter, which fires when an edit inserts blank text. The
 * second is the key handler, which fires when Delete is pressed while the box is already blank.
 */
using System;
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

namespace ApprovalCenter.Droid.Renderers
{
	class CustomOTPEntryRenderer : EntryRenderer, IInputFilter
	{
		public CustomOTPEntryRenderer(Context context) : base(context)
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
				Control.SetFilters(new IInputFilter[] { this });
				Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
				Control.SetTextSize(ComplexUnitType.Dip, (float)e.NewElement.FontSize);
			}
		}

		public override bool DispatchKeyEvent(KeyEvent e)
		{
			// Only key-down is checked, so one press is not counted again on key-up.
			if (e.Action == KeyEventActions.Down)
			{
				bool isDel = e.KeyCode == Keycode.Del;

				if (isDel)
				{
					if (string.IsNullOrWhiteSpace(Control.Text))
					{
						var myEntry = (CustomEntry)Element;
						myEntry.OnBackspacePressed();
					}
				}
			}

			// Calling the base handler for every key lets the control still process it, Delete
			// included.
			return base.DispatchKeyEvent(e);
		}

		Java.Lang.ICharSequence IInputFilter.FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
		{
			if (string.IsNullOrWhiteSpace(source.ToString()))
			{
				// Element must be a CustomEntry; any other Entry makes this cast throw.
				var myEntry = (CustomEntry)Element;
				myEntry.OnBackspacePressed();
			}

			return source;
		}
	}
}
