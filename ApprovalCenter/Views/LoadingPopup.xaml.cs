/*
 * Shows the given message in a popup that neither a background tap nor the back button can
 * dismiss.
 */
using System;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ApprovalCenter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPopup : PopupPage
    {
        public LoadingPopup(string errorType, String errMsg)
        {
            try
            {
                InitializeComponent();
                generalMsg.IsVisible = true;
                LblMsg.Text = errMsg;
            }
            catch (Exception ex)
            {
                // A failure while building the layout or setting the message is reported to App
                // Center rather than thrown, so the popup may still open without its text.
                Crashes.TrackError(ex);
            }
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the user taps outside it.
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the popup stays open.
            return true;
        }
    }
}
