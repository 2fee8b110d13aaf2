/*
 * Shows a modal popup that asks for a rejection comment and offers Confirm and Cancel. Each edit
 * strips leading whitespace from the comment, stores it in the shared static
 * ApprovalDataListPage.Rejectcomment, and enables or greys out the Confirm frame. Both buttons
 * raise the same ActionEvent, so the subscriber tells them apart by sender. Exceptions from setup
 * and from editing are reported to App Center and swallowed.
 */
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Pages;
using System;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ApprovalCenter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RejectConfirmationPopup : PopupPage
    {
        private bool _isConfirmbtnEnb;
        public event EventHandler ActionEvent;

        /// <summary>
        /// If InitializeComponent throws, the error is tracked and the page is still constructed,
        /// possibly without its controls.
        /// </summary>
        public RejectConfirmationPopup()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public bool IsConfirmbtnEnb
        {
            get { return _isConfirmbtnEnb; }
            set
            {
                if (_isConfirmbtnEnb != value)
                {
                    _isConfirmbtnEnb = value;
                    // The notification fires only on a real change, and OnPropertyChanged takes
                    // the property name from the caller.
                    OnPropertyChanged();
                }
            }
        }
        void ConfirmButton_Tapped(object sender, EventArgs e)
        {
            // The tapped control is passed as sender, which is how subscribers distinguish Confirm
            // from Cancel.
            ActionEvent?.Invoke(sender, e);
        }

        void Cancel_Tapped(object sender, EventArgs e)
        {
            ActionEvent.Invoke(sender, e);
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the background is tapped, so it closes
            // only through the buttons.
            return false;
        }
        protected override bool OnBackButtonPressed()
        {
            return false;
        }

        void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // isValid is true exactly when the text starts with whitespace, meaning the trim
                // below will change it.
                Regex regex = new Regex(@"^\s+");
                bool isValid = regex.IsMatch(EditorComment.Text);
                
                ConfirmButtonFrame.IsEnabled = true;
                // Writing the trimmed text back raises TextChanged again. That nested pass sees no
                // leading whitespace and leaves the text unchanged, so it stops there and decides
                // the final button state, and this pass returns after it. For example, "  ok"
                // becomes "ok" and Confirm is enabled.
                ApprovalDataListPage.Rejectcomment = EditorComment.Text.TrimStart();
                EditorComment.Text = ApprovalDataListPage.Rejectcomment;
                // The nested TextChanged pass has already set the button state, so returning here
                // keeps this pass from overwriting it.
                if (isValid)
                {
                    return;
                }
                ConfirmButtonFrame.BackgroundColor = Color.FromHex("#1072AB");
                // If the text equals this message, Confirm is disabled in plain light gray.
                // Otherwise empty text disables it in a theme-dependent gray, and any other text
                // enables it in blue.
                if (!EditorComment.Text.Equals("Comment are mandatory for rejection"))
                {
                    if (EditorComment.Text == "" || isValid)
                    {
                        ConfirmButtonFrame.IsEnabled = false;
                        ConfirmButtonFrame.BackgroundColor = AppInfo.RequestedTheme == AppTheme.Light ? Color.LightGray : Color.FromHex("#4d4d4d");
                    }
                    else if (!isValid && EditorComment.Text != "")
                    {
                        ConfirmButtonFrame.IsEnabled = true;
                        ConfirmButtonFrame.BackgroundColor = Color.FromHex("#1072AB");
                    }
                }
                else
                {
                    ConfirmButtonFrame.IsEnabled = false;
                    ConfirmButtonFrame.BackgroundColor = Color.LightGray;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
