/*
 * A six-box one-time code input built from entries Pin1–Pin6, each with a BoxView underline inside
 * a StackLayout. Typing in a box trims it to one character, moves focus to the next box and
 * rebuilds EntryText from all six boxes. Clearing a box or pressing backspace moves focus back one
 * box. Setting EntryText to an empty string clears every box and focuses Pin1. The TextChanged and
 * Unfocused handlers share the isTextChanged flag so that focus moving between boxes does not set
 * IsEntryFocus to false.
 */
using System;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PinAuthentication.Controls
{
    public partial class OTPEntry : ContentView
    {
        /// <summary>
        /// Two-way bindable text of the whole control, defaulting to an empty string. The boxes are
        /// its source: the change callback acts only when the new value is empty, and every other
        /// write comes from the six boxes being concatenated.
        /// </summary>
        public static readonly BindableProperty EntryTextProperty =
          BindableProperty.Create("EntryText", typeof(string), typeof(OTPEntry), string.Empty, propertyChanged: EntryTextPropertyChanged, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Hex colour string passed through Color.FromHex to the TextColor of all six entries; the
        /// default "#000000" gives black text.
        /// </summary>
        public static readonly BindableProperty EntryTextColorProperty =
           BindableProperty.Create("EntryTextColor", typeof(string), typeof(OTPEntry), "#000000", propertyChanged: EntryTextColorPropertyChanged, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Hex colour string applied as the BackgroundColor of BoxView1–BoxView6, the underline
        /// under each box.
        /// </summary>
        public static readonly BindableProperty EntryUnderlineColorProperty =
           BindableProperty.Create("EntryUnderlineColor", typeof(string), typeof(OTPEntry), "#000000", propertyChanged: EntryUnderlineColorPropertyChanged, defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty EntryWidthProperty =
           BindableProperty.Create("EntryWidth", typeof(string), typeof(OTPEntry), "30", propertyChanged: EntryWidthPropertyChanged, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Reports whether any of the six boxes holds focus. The focus handlers below set it, and
        /// its change callback does nothing.
        /// </summary>
        public static readonly BindableProperty IsEntryFocusProperty =
           BindableProperty.Create("IsEntryFocus", typeof(bool), typeof(OTPEntry), false, propertyChanged: EntryFocusPropertyChanged, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Set by a TextChanged handler just before it moves focus to another box, then read and
        /// reset by the Unfocused handler of the box that loses focus. This lets a programmatic hop
        /// between boxes pass without reporting that the control lost focus.
        /// </summary>
        private bool isTextChanged;

        public OTPEntry()
        {
            InitializeComponent();
            // Each box's backspace event moves focus one box to the left; Pin1 has no box before
            // it.
            Pin1.OnBackspace += Pin1_backspaceEventHandler;
            Pin2.OnBackspace += Pin2_backspaceEventHandler;
            Pin3.OnBackspace += Pin3_backspaceEventHandler;
            Pin4.OnBackspace += Pin4_backspaceEventHandler;
            Pin5.OnBackspace += Pin5_backspaceEventHandler;
            Pin6.OnBackspace += Pin6_backspaceEventHandler;
        }

        private void Pin6_backspaceEventHandler(object sender, System.EventArgs e)
        {
            Pin5.Focus();
        }

        private void Pin5_backspaceEventHandler(object sender, System.EventArgs e)
        {
            Pin4.Focus();
        }

        private void Pin4_backspaceEventHandler(object sender, System.EventArgs e)
        {
            Pin3.Focus();
        }

        private void Pin3_backspaceEventHandler(object sender, System.EventArgs e)
        {
            Pin2.Focus();
        }

        private void Pin2_backspaceEventHandler(object sender, System.EventArgs e)
        {
            Pin1.Focus();
        }

        /// <summary>
        /// Pin1 is the first box, so backspace there leaves focus where it is.
        /// </summary>
        private void Pin1_backspaceEventHandler(object sender, System.EventArgs e)
        {
        }

        public string EntryText
        {
            // Returns the stored value as a string via ToString.
            get { return GetValue(EntryTextProperty).ToString(); }
            set { SetValue(EntryTextProperty, value); }
        }

        private static void EntryTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var baseObject = (OTPEntry)bindable;
                // Only a cleared value does anything. For example, a binding that resets the code
                // to "" empties all six boxes and returns focus to Pin1. A non-empty value is
                // ignored here because the boxes already hold that text.
                if (newValue != null)
                {
                    if (string.IsNullOrEmpty(Convert.ToString(newValue)))
                    {
                        // Each cleared box runs its own TextChanged handler, which writes the
                        // concatenation of the remaining boxes back into EntryText. The property
                        // therefore passes through partial values before ending empty once Pin6 is
                        // cleared.
                        baseObject.Pin1.Text = "";

                        baseObject.Pin2.Text = "";

                        baseObject.Pin3.Text = "";

                        baseObject.Pin4.Text = "";

                        baseObject.Pin5.Text = "";

                        baseObject.Pin6.Text = "";

                        baseObject.Pin1.Focus();
                    }
                }
            }
            catch (Exception er)
            {
                // Failures are reported to App Center Crashes and not rethrown, so the property
                // change itself does not fail.
                Crashes.TrackError(er);
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // Whenever EntryText is reported as changed, it is set again to the joined text of the
            // boxes, so the bound value follows the boxes. Setting an equal value raises no
            // further change, which ends the cycle. For example, boxes "1", "2" and four empty
            // boxes give "12".
            if (propertyName == "EntryText")
                EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
        }

        public string EntryTextColor
        {
            get { return GetValue(EntryTextColorProperty).ToString(); }
            set { SetValue(EntryTextColorProperty, value); }
        }

        private static void EntryTextColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var baseObject = (OTPEntry)bindable;
            // The same hex string is parsed once per box, so an unparsable value affects all six
            // alike.
            baseObject.Pin1.TextColor = Color.FromHex(newValue.ToString());
            baseObject.Pin2.TextColor = Color.FromHex(newValue.ToString());
            baseObject.Pin3.TextColor = Color.FromHex(newValue.ToString());
            baseObject.Pin4.TextColor = Color.FromHex(newValue.ToString());
            baseObject.Pin5.TextColor = Color.FromHex(newValue.ToString());
            baseObject.Pin6.TextColor = Color.FromHex(newValue.ToString());
        }

        public string EntryUnderlineColor
        {
            get { return GetValue(EntryUnderlineColorProperty).ToString(); }
            set { SetValue(EntryUnderlineColorProperty, value); }
        }

        private static void EntryUnderlineColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var baseObject = (OTPEntry)bindable;
            // Only the underline BoxViews are recoloured; the entries' text colour is left alone.
            baseObject.BoxView1.BackgroundColor = Color.FromHex(newValue.ToString());
            baseObject.BoxView2.BackgroundColor = Color.FromHex(newValue.ToString());
            baseObject.BoxView3.BackgroundColor = Color.FromHex(newValue.ToString());
            baseObject.BoxView4.BackgroundColor = Color.FromHex(newValue.ToString());
            baseObject.BoxView5.BackgroundColor = Color.FromHex(newValue.ToString());
            baseObject.BoxView6.BackgroundColor = Color.FromHex(newValue.ToString());
        }

        public string EntryWidth
        {
            get { return GetValue(EntryWidthProperty).ToString(); }
            set { SetValue(EntryWidthProperty, value); }
        }

        private static void EntryWidthPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var baseObject = (OTPEntry)bindable;
            // For example, "45" becomes 45.0 for every stack, making all six boxes the same width.
            baseObject.Stack1.WidthRequest = Convert.ToDouble(newValue.ToString());
            baseObject.Stack2.WidthRequest = Convert.ToDouble(newValue.ToString());
            baseObject.Stack3.WidthRequest = Convert.ToDouble(newValue.ToString());
            baseObject.Stack4.WidthRequest = Convert.ToDouble(newValue.ToString());
            baseObject.Stack5.WidthRequest = Convert.ToDouble(newValue.ToString());
            baseObject.Stack6.WidthRequest = Convert.ToDouble(newValue.ToString());
        }

        public bool IsEntryFocus
        {
            // Converts the stored object to bool; the default is false.
            get { return Convert.ToBoolean(GetValue(IsEntryFocusProperty)); }
            set { SetValue(IsEntryFocusProperty, value); }
        }

        /// <summary>
        /// Left empty: IsEntryFocus is only set by the focus handlers and read through bindings.
        /// </summary>
        private static void EntryFocusPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Pin1 is the first box, so clearing it moves focus nowhere and does not set
        /// isTextChanged; typing in it advances to Pin2.
        /// </summary>
        private void Pin1_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var entry = sender as Entry;
                // Non-empty text means a character was typed or pasted; empty text means the box
                // was cleared.
                if (!string.IsNullOrEmpty(entry.Text))
                {
                    if (e.NewTextValue.Length > 1)
                    {
                        // Keeps one character when a second is typed into a filled box: the first
                        // occurrence of the old text is removed. For old "3" and new "37", index
                        // is 0 and "7" remains; several characters in an empty box keep the first.
                        // Assigning Text raises TextChanged again, this time with a single
                        // character.
                        var index = entry.Text.IndexOf(e.OldTextValue ?? "");
                        Pin1.Text = string.IsNullOrEmpty(e.OldTextValue) ? entry.Text.Substring(0, 1) : entry.Text.Remove(index, 1);
                    }
                    // The flag must be set before Pin2.Focus(), because moving focus raises
                    // Pin1_Unfocused, which reads the flag to keep IsEntryFocus true.
                    isTextChanged = true;
                    Pin2.Focus();
                    // For example, typing "4" into an empty control gives EntryText "4" while the
                    // other five boxes are still empty.
                    EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
                }
                else
                {
                    // Clearing Pin1 only updates the joined text; focus stays on Pin1.
                    EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
                }
            }
            catch (Exception erro)
            {
                Crashes.TrackError(erro);
            }
        }

        /// <summary>
        /// Same handling as Pin1, except that clearing this box moves focus back to Pin1.
        /// </summary>
        private void Pin2_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var entry = sender as Entry;
                if (!string.IsNullOrEmpty(entry.Text))
                {
                    if (e.NewTextValue.Length > 1)
                    {
                        var index = entry.Text.IndexOf(e.OldTextValue ?? "");
                        Pin2.Text = string.IsNullOrEmpty(e.OldTextValue) ? entry.Text.Substring(0, 1) : entry.Text.Remove(index, 1);
                    }
                    isTextChanged = true;

                    // After a character is entered, focus moves forward one box.
                    if (e.NewTextValue.Length > 0)
                    {
                        Pin3.Focus();
                    }

                    EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
                }
                else
                {
                    // Clearing this box moves focus back, so the flag is set first to keep
                    // Pin2_Unfocused from reporting that the control lost focus.
                    isTextChanged = true;
                    EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
                    Pin1.Focus();
                }
            }
            catch (Exception erro)
            {
                Crashes.TrackError(erro);
            }
        }

        /// <summary>
        /// Same pattern, one box further on: a character moves focus to Pin4, and clearing the box
        /// moves it back to Pin2.
        /// </summary>
        private void Pin3_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var entry = sender as Entry;
                if (!string.IsNullOrEmpty(entry.Text))
                {
                    if (e.NewTextValue.Length > 1)
                    {
                        var index = entry.Text.IndexOf(e.OldTextValue ?? "");
                        Pin3.Text = string.IsNullOrEmpty(e.OldTextValue) ? entry.Text.Substring(0, 1) : entry.Text.Remove(index, 1);
                    }
                    isTextChanged = true;

                    if (e.NewTextValue.Length > 0)
                    {
                        Pin4.Focus();
                    }
                    EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
                }
                else
                {
                    isTextChanged = true;
                    EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
                    Pin2.Focus();
                }
            }
            catch (Exception erro)
            {
                Crashes.TrackError(erro);
            }
        }

        /// <summary>
        /// Same pattern: a character moves focus to Pin5, and clearing the box moves it back to
        /// Pin3.
        /// </summary>
        private void Pin4_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var entry = sender as Entry;
                if (!string.IsNullOrEmpty(entry.Text))
                {
                    if (e.NewTextValue.Length > 1)
                    {
                        var index = entry.Text.IndexOf(e.OldTextValue ?? "");
                        Pin4.Text = string.IsNullOrEmpty(e.OldTextValue) ? entry.Text.Substring(0, 1) : entry.Text.Remove(index, 1);
                    }
                    isTextChanged = true;

                    if (e.NewTextValue.Length > 0)
                    {
                        Pin5.Focus();
                    }
                    EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
                }
                else
                {
                    isTextChanged = true;
                    EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
                    Pin3.Focus();
                }
            }
            catch (Exception erro)
            {
                Crashes.TrackError(erro);
            }
        }

        /// <summary>
        /// Same pattern: a character moves focus to Pin6, and clearing the box moves it back to
        /// Pin4.
        /// </summary>
        private void Pin5_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var entry = sender as Entry;
                if (!string.IsNullOrEmpty(entry.Text))
                {
                    if (e.NewTextValue.Length > 1)
                    {
                        var index = entry.Text.IndexOf(e.OldTextValue ?? "");
                        Pin5.Text = string.IsNullOrEmpty(e.OldTextValue) ? entry.Text.Substring(0, 1) : entry.Text.Remove(index, 1);
                    }
                    isTextChanged = true;

                    if (e.NewTextValue.Length > 0)
                    {
                        Pin6.Focus();
                    }
                    EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
                }
                else
                {
                    isTextChanged = true;
                    EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
                    Pin4.Focus();
                }
            }
            catch (Exception erro)
            {
                Crashes.TrackError(erro);
            }
        }

        /// <summary>
        /// Pin6 is the last box. A character entered here moves focus nowhere, so the flag is not
        /// set in that branch. Focus stays on Pin6 with the full six-character code in EntryText.
        /// </summary>
        private void Pin6_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var entry = sender as Entry;
                if (!string.IsNullOrEmpty(entry.Text))
                {
                    if (e.NewTextValue.Length > 1)
                    {
                        var index = entry.Text.IndexOf(e.OldTextValue ?? "");
                        Pin6.Text = string.IsNullOrEmpty(e.OldTextValue) ? entry.Text.Substring(0, 1) : entry.Text.Remove(index, 1);
                    }

                    EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
                }
                else
                {
                    // Clearing the last box steps focus back to Pin5, with the flag set first so
                    // that IsEntryFocus stays true.
                    isTextChanged = true;
                    EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
                    Pin5.Focus();
                }
            }
            catch (Exception erro)
            {
                Crashes.TrackError(erro);
            }
        }

        /// <summary>
        /// Any box gaining focus reports the control as focused.
        /// </summary>
        private void Pin1_Focused(object sender, FocusEventArgs e)
        {
            IsEntryFocus = true;
        }

        /// <summary>
        /// When the flag is clear, focus left this box without a hop started by a TextChanged
        /// handler, so IsEntryFocus becomes false. If focus then lands on another box, that box's
        /// Focused handler sets it back to true.
        /// </summary>
        private void Pin1_Unfocused(object sender, FocusEventArgs e)
        {
            if (!isTextChanged)
            {
                IsEntryFocus = false;
            }
            // The flag is reset after each use, so it covers only the one focus hop it was set
            // for.
            isTextChanged = false;
        }

        private void Pin2_Focused(object sender, FocusEventArgs e)
        {
            IsEntryFocus = true;
        }

        /// <summary>
        /// Same rule as Pin1_Unfocused: a flagged hop keeps IsEntryFocus true, any other loss of
        /// focus clears it, and the flag is reset.
        /// </summary>
        private void Pin2_Unfocused(object sender, FocusEventArgs e)
        {
            if (!isTextChanged)
            {
                IsEntryFocus = false;
            }
            isTextChanged = false;
        }

        private void Pin3_Focused(object sender, FocusEventArgs e)
        {
            IsEntryFocus = true;
        }

        /// <summary>
        /// Same unfocus rule as the boxes before it.
        /// </summary>
        private void Pin3_Unfocused(object sender, FocusEventArgs e)
        {
            if (!isTextChanged)
            {
                IsEntryFocus = false;
            }
            isTextChanged = false;
        }

        private void Pin4_Focused(object sender, FocusEventArgs e)
        {
            IsEntryFocus = true;
        }

        /// <summary>
        /// Same unfocus rule as the boxes before it.
        /// </summary>
        private void Pin4_Unfocused(object sender, FocusEventArgs e)
        {
            if (!isTextChanged)
            {
                IsEntryFocus = false;
            }
            isTextChanged = false;
        }

        private void Pin5_Focused(object sender, FocusEventArgs e)
        {
            IsEntryFocus = true;
        }

        /// <summary>
        /// Same unfocus rule as the boxes before it.
        /// </summary>
        private void Pin5_Unfocused(object sender, FocusEventArgs e)
        {
            if (!isTextChanged)
            {
                IsEntryFocus = false;
            }
            isTextChanged = false;
        }

        private void Pin6_Focused(object sender, FocusEventArgs e)
        {
            IsEntryFocus = true;
        }

        /// <summary>
        /// For Pin6, only the clearing branch sets the flag, so a hop back to Pin5 keeps
        /// IsEntryFocus true. Any other loss of focus from the last box sets it to false.
        /// </summary>
        private void Pin6_Unfocused(object sender, FocusEventArgs e)
        {
            if (!isTextChanged)
            {
                IsEntryFocus = false;
            }
            isTextChanged = false;
        }
    }
}
