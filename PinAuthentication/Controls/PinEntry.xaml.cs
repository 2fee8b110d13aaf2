/*
 * A four-box PIN input view. Each box keeps at most one character, and the boxes are joined in
 * order into the two-way EntryText property. A character typed into any of the first three boxes
 * moves focus forward, and the fourth raises IsEntryCompleted instead. Emptying a box or pressing
 * backspace sends focus one box back. Setting EntryText to an empty string from outside clears
 * every box. The isTextChanged flag lets focus moves made by the control itself keep IsEntryFocus
 * true, while a focus loss without it reports the control as left. The colour and width properties
 * copy parsed values onto all four boxes, underlines or stacks.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PinAuthentication.Controls
{
    public partial class PinEntry : ContentView
    {
        #region EntryText bindable property

        /// <summary>
        /// Holds the boxes' characters joined in order; for example "1","2","","" gives "12". Its
        /// default is an empty string, and the two-way mode lets a view model read the PIN and also
        /// reset it.
        /// </summary>
        public static readonly BindableProperty EntryTextProperty =
           BindableProperty.Create("EntryText", typeof(string), typeof(PinEntry), "", BindingMode.TwoWay, propertyChanged: EntryTextPropertyChanged);

        public string EntryText
        {
            get { return GetValue(EntryTextProperty).ToString(); }
            set { SetValue(EntryTextProperty, value); }
        }

        /// <summary>
        /// Only a non-null empty string triggers the reset, which clears all four boxes and puts
        /// the cursor in the first. Any other value leaves the boxes as they are. Failures are
        /// reported to App Center Crashes rather than thrown.
        /// </summary>
        private static void EntryTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                PinEntry control = (PinEntry)bindable;
                if (newValue != null && string.IsNullOrEmpty(Convert.ToString(newValue)))
                {
                    control.Pin1.Text = "";
                    control.Pin2.Text = "";
                    control.Pin3.Text = "";
                    control.Pin4.Text = "";
                    control.Pin1.Focus();
                }
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Each change of EntryText makes it be rebuilt from the four boxes, so an outside value
        /// that differs from what the boxes show is replaced. Writing back an equal value raises no
        /// further change, which ends the cycle.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            try
            {
                base.OnPropertyChanged(propertyName);
                if (propertyName == "EntryText")
                {
                    EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text;
                }
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }

        }
        #endregion

        #region EntryTextColor bindable property

        /// <summary>
        /// Hex colour string for the text of all four boxes, black by default.
        /// </summary>
        public static readonly BindableProperty EntryTextColorProperty =
           BindableProperty.Create("EntryTextColor", typeof(string), typeof(PinEntry), "#000000", BindingMode.TwoWay, propertyChanged: EntryTextColorPropertyChanged);

        public string EntryTextColor
        {
            get { return GetValue(EntryTextColorProperty).ToString(); }
            set { SetValue(EntryTextColorProperty, value); }
        }

        /// <summary>
        /// newValue must not be null, since ToString is called on it directly. The string is parsed
        /// with Color.FromHex and the same colour goes to every box.
        /// </summary>
        private static void EntryTextColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            PinEntry control = (PinEntry)bindable;
            control.Pin1.TextColor = Color.FromHex(newValue.ToString());
            control.Pin2.TextColor = Color.FromHex(newValue.ToString());
            control.Pin3.TextColor = Color.FromHex(newValue.ToString());
            control.Pin4.TextColor = Color.FromHex(newValue.ToString());
        }
        #endregion

        #region EntryUnderlineColor bindable property

        /// <summary>
        /// Hex colour string for the four BoxView underlines, black by default.
        /// </summary>
        public static readonly BindableProperty EntryUnderlineColorProperty =
           BindableProperty.Create("EntryUnderlineColor", typeof(string), typeof(PinEntry), "#000000", BindingMode.TwoWay, propertyChanged: EntryUnderlineColorPropertyChanged);

        public string EntryUnderlineColor
        {
            get { return GetValue(EntryUnderlineColorProperty).ToString(); }
            set { SetValue(EntryUnderlineColorProperty, value); }
        }

        /// <summary>
        /// Uses the same parsing as the text colour, applied to the BackgroundColor of each
        /// BoxView.
        /// </summary>
        private static void EntryUnderlineColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            PinEntry control = (PinEntry)bindable;
            control.BoxView1.BackgroundColor = Color.FromHex(newValue.ToString());
            control.BoxView2.BackgroundColor = Color.FromHex(newValue.ToString());
            control.BoxView3.BackgroundColor = Color.FromHex(newValue.ToString());
            control.BoxView4.BackgroundColor = Color.FromHex(newValue.ToString());
        }
        #endregion

        #region EntryWidth bindable property

        /// <summary>
        /// Width of each box column, stored as a numeric string with default "30" and converted
        /// only when applied.
        /// </summary>
        public static readonly BindableProperty EntryWidthProperty =
           BindableProperty.Create("EntryWidth", typeof(string), typeof(PinEntry), "30", BindingMode.TwoWay, propertyChanged: EntryWidthPropertyChanged);

        public string EntryWidth
        {
            get { return GetValue(EntryWidthProperty).ToString(); }
            set { SetValue(EntryWidthProperty, value); }
        }

        private static void EntryWidthPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            PinEntry control = (PinEntry)bindable;
            control.Stack1.WidthRequest = Convert.ToDouble(newValue.ToString());
            control.Stack2.WidthRequest = Convert.ToDouble(newValue.ToString());
            control.Stack3.WidthRequest = Convert.ToDouble(newValue.ToString());
            control.Stack4.WidthRequest = Convert.ToDouble(newValue.ToString());
        }
        #endregion

        #region IsEntryFocus bindable property

        /// <summary>
        /// Set true by any box gaining focus. It becomes false only on a focus loss that the
        /// control did not cause itself.
        /// </summary>
        public static readonly BindableProperty IsEntryFocusProperty =
           BindableProperty.Create("IsEntryFocus", typeof(Boolean), typeof(PinEntry), false, BindingMode.TwoWay, propertyChanged: EntryFocusPropertyChanged);

        public bool IsEntryFocus
        {
            get { return Convert.ToBoolean(GetValue(IsEntryFocusProperty)); }
            set { SetValue(IsEntryFocusProperty, value); }
        }

        private static void EntryFocusPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }
        #endregion

        #region IsEntryCompleted bindable property

        /// <summary>
        /// Set true when the fourth box receives a character. Nothing in this control sets it back
        /// to false, and setting true again while it is already true raises no change.
        /// </summary>
        public static readonly BindableProperty IsEntryCompletedProperty =
           BindableProperty.Create("IsEntryCompleted", typeof(Boolean), typeof(PinEntry), false, BindingMode.TwoWay, propertyChanged: EntryCompletedPropertyChanged);

        public bool IsEntryCompleted
        {
            get { return Convert.ToBoolean(GetValue(IsEntryCompletedProperty)); }
            set { SetValue(IsEntryCompletedProperty, value); }
        }

        private static void EntryCompletedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }
        #endregion

        #region IsLastEntryCompleted bindable property

        public static readonly BindableProperty IsLastEntryCompletedProperty =
           BindableProperty.Create("IsLastEntryCompleted", typeof(Boolean), typeof(PinEntry), false, BindingMode.TwoWay, propertyChanged: LastEntryCompletedPropertyChanged);

        public bool IsLastEntryCompleted
        {
            get { return Convert.ToBoolean(GetValue(IsLastEntryCompletedProperty)); }
            set { SetValue(IsLastEntryCompletedProperty, value); }
        }

        private static void LastEntryCompletedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }
        #endregion

        #region IsNextFocus bindable property

        /// <summary>
        /// A change in either direction, true or false, moves focus to the first box. Writing the
        /// value it already holds does nothing, so refocusing needs a value different from the
        /// current one.
        /// </summary>
        public static readonly BindableProperty IsNextFocusProperty =
           BindableProperty.Create("IsNextFocus", typeof(Boolean), typeof(PinEntry), false, BindingMode.TwoWay, propertyChanged: IsNextFocusPropertyChanged);

        public bool IsNextFocus
        {
            get { return Convert.ToBoolean(GetValue(IsNextFocusProperty)); }
            set { SetValue(IsNextFocusProperty, value); }
        }

        private static void IsNextFocusPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            PinEntry control = (PinEntry)bindable;
            control.Pin1.Focus();
        }
        #endregion

        #region IsLastFocus bindable property

        /// <summary>
        /// Works the same as IsNextFocus: a change in either direction focuses the first box, not
        /// the last.
        /// </summary>
        public static readonly BindableProperty IsLastFocusProperty =
           BindableProperty.Create("IsLastFocus", typeof(Boolean), typeof(PinEntry), false, BindingMode.TwoWay, propertyChanged: IsLastFocusPropertyChanged);

        public bool IsLastFocus
        {
            get { return Convert.ToBoolean(GetValue(IsLastFocusProperty)); }
            set { SetValue(IsLastFocusProperty, value); }
        }

        private static void IsLastFocusPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            PinEntry control = (PinEntry)bindable;
            control.Pin1.Focus();
        }
        #endregion

        /// <summary>
        /// Set just before a box moves focus on its own after a text change, so that the Unfocused
        /// handler of the box being left keeps IsEntryFocus true. Each Unfocused handler clears it
        /// again.
        /// </summary>
        private bool isTextChanged = false;
        /// <summary>
        /// Backspace handlers are attached only to boxes 2 to 4, and each sends focus one box back;
        /// the first box has no earlier box to go to.
        /// </summary>
        public PinEntry()
        {
            InitializeComponent();
            Pin2.OnBackspace += Pin2_backspaceEventHandler;
            Pin3.OnBackspace += Pin3_backspaceEventHandler;
            Pin4.OnBackspace += Pin4_backspaceEventHandler;
        }

        private void Pin4_backspaceEventHandler(object sender, EventArgs e)
        {
            Pin3.Focus();
        }

        private void Pin3_backspaceEventHandler(object sender, EventArgs e)
        {
            Pin2.Focus();
        }

        private void Pin2_backspaceEventHandler(object sender, EventArgs e)
        {
            Pin1.Focus();
        }

        /// <summary>
        /// Each box keeps one character. If the new text is longer than one character, the first
        /// occurrence of the old text is removed. For example, old "3" and new "37" leaves "7", so
        /// the latest keystroke replaces the earlier digit. Several characters in an empty box keep
        /// the first.
        /// </summary>
        private void Pin1_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                Entry entry = sender as Entry;
                if (!string.IsNullOrEmpty(entry.Text))
                {
                    // When OldTextValue is null or empty, several characters arrived at once (a
                    // paste or autofill), and the box keeps the first of them.
                    if (e.NewTextValue.Length > 1)
                    {
                        // Old "5" and new "55" give index 0 and leave "5". Old "3" and new "73",
                        // typed before the digit, give index 1 and leave "7".
                        int index = entry.Text.IndexOf(e.OldTextValue ?? "");
                        Pin1.Text = string.IsNullOrEmpty(e.OldTextValue) ? entry.Text.Substring(0, 1) : entry.Text.Remove(index, 1);
                    }
                    // Raised before Pin2.Focus() so that the focus loss this causes on the first
                    // box is not read as the user leaving the control.
                    isTextChanged = true;
                    Pin2.Focus();
                    EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text;
                }
                else
                {
                    // An emptied first box only republishes the shorter PIN; focus stays here
                    // because there is no earlier box.
                    EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text;
                }
            }
            catch (Exception ee)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ee);
            }
        }

        /// <summary>
        /// Trims to one character the same way as the first box. A character moves focus to the
        /// third box, and an emptied box moves it back to the first. isTextChanged is set in both
        /// cases, so these moves keep IsEntryFocus true.
        /// </summary>
        private void Pin2_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                Entry entry = sender as Entry;
                if (!string.IsNullOrEmpty(entry.Text))
                {
                    if (e.NewTextValue.Length > 1)
                    {
                        int index = entry.Text.IndexOf(e.OldTextValue ?? "");
                        Pin2.Text = string.IsNullOrEmpty(e.OldTextValue) ? entry.Text.Substring(0, 1) : entry.Text.Remove(index, 1);
                    }
                    isTextChanged = true;
                    if (e.NewTextValue.Length > 0)
                    {
                        Pin3.Focus();
                    }
                    EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text;
                }
                else
                {
                    isTextChanged = true;
                    EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text;
                    Pin1.Focus();
                }
            }
            catch (Exception ee)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ee);
            }
        }

        /// <summary>
        /// Follows the second box one position later: a filled box moves focus to Pin4, and an
        /// emptied one moves it to Pin2.
        /// </summary>
        private void Pin3_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                Entry entry = sender as Entry;
                if (!string.IsNullOrEmpty(entry.Text))
                {
                    if (e.NewTextValue.Length > 1)
                    {
                        int index = entry.Text.IndexOf(e.OldTextValue ?? "");
                        Pin3.Text = string.IsNullOrEmpty(e.OldTextValue) ? entry.Text.Substring(0, 1) : entry.Text.Remove(index, 1);
                    }
                    isTextChanged = true;
                    if (e.NewTextValue.Length > 0)
                    {
                        Pin4.Focus();
                    }
                    EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text;
                }
                else
                {
                    isTextChanged = true;
                    EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text;
                    Pin2.Focus();
                }
            }
            catch (Exception ee)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ee);
            }
        }

        /// <summary>
        /// The last box does not move focus when filled. It leaves isTextChanged unset on that
        /// path, so a later focus loss from Pin4 reports IsEntryFocus false. An emptied box moves
        /// focus to Pin3.
        /// </summary>
        private void Pin4_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                Entry entry = sender as Entry;
                if (!string.IsNullOrEmpty(entry.Text))
                {
                    if (e.NewTextValue.Length > 1)
                    {
                        int index = entry.Text.IndexOf(e.OldTextValue ?? "");
                        Pin4.Text = string.IsNullOrEmpty(e.OldTextValue) ? entry.Text.Substring(0, 1) : entry.Text.Remove(index, 1);
                    }
                    // Set even when earlier boxes are empty; here completion only means that the
                    // fourth box holds a character.
                    IsEntryCompleted = true;
                    EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text;
                }
                else
                {
                    isTextChanged = true;
                    EntryText = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text;
                    Pin3.Focus();
                }
            }
            catch (Exception ee)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ee);
            }
        }

        /// <summary>
        /// Every box reports focus the same way, and gaining focus marks the whole control as
        /// focused.
        /// </summary>
        private void Pin1_Focused(object sender, FocusEventArgs e)
        {
            IsEntryFocus = true;
        }

        /// <summary>
        /// A flag left by an automatic move keeps IsEntryFocus true for this one focus loss and is
        /// then cleared, so the next loss not caused by the control sets it false.
        /// </summary>
        private void Pin1_Unfocused(object sender, FocusEventArgs e)
        {
            if (!isTextChanged)
                IsEntryFocus = false;

            isTextChanged = false;
        }

        private void Pin2_Focused(object sender, FocusEventArgs e)
        {
            IsEntryFocus = true;
        }

        private void Pin2_Unfocused(object sender, FocusEventArgs e)
        {
            if (!isTextChanged)
                IsEntryFocus = false;

            isTextChanged = false;
        }

        private void Pin3_Focused(object sender, FocusEventArgs e)
        {
            IsEntryFocus = true;
        }

        private void Pin3_Unfocused(object sender, FocusEventArgs e)
        {
            if (!isTextChanged)
                IsEntryFocus = false;

            isTextChanged = false;
        }

        private void Pin4_Focused(object sender, FocusEventArgs e)
        {
            IsEntryFocus = true;
        }

        private void Pin4_Unfocused(object sender, FocusEventArgs e)
        {
            if (!isTextChanged)
                IsEntryFocus = false;

            isTextChanged = false;
        }
    }
}
