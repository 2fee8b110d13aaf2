/*
 * Shows a blocking popup with a message label that back presses and background taps cannot close,
 * so other code has to remove it.
 */
using System;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace PinAuthentication.Views
{
    public partial class AuthLoadingPopup : PopupPage
    {
        public AuthLoadingPopup(string errorType, string errMsg)
        {
            try
            {

                InitializeComponent();
                generalMsg.IsVisible = true;
                LblMsg.Text = errMsg;
            }
            catch (Exception ex)
            {
                // If setup fails, the error is tracked, and the popup may show without its
                // message.
                Crashes.TrackError(ex);
            }
        }
        protected override bool OnBackgroundClicked()
        {
            return false;
        }
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
