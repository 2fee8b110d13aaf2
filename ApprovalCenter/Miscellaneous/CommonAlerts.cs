/*
 * Shows and hides popups on the current main page through the popup stack: a timed alert, and a
 * loading popup that stays until it is hidden. Errors while popping, and while pushing the loading
 * popup, are reported to App Center instead of thrown. An error while pushing the alert does reach
 * the caller.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ApprovalCenter.DependencyServices;
using ApprovalCenter.DependencyImpl;

namespace ApprovalCenter.Miscellaneous
{
    public static class CommonAlerts
    {
        public static async Task ShowAlert(string message, int AlertTime = 2000)
        {
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushPopupAsync(new Views.AlertPopup(null,message));
            await Task.Delay(AlertTime);
            // Removes whichever popup is on top when the delay ends, so a popup pushed in the
            // meantime would be the one removed.
            try { await Xamarin.Forms.Application.Current.MainPage.Navigation.PopPopupAsync();


            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public static async Task ShowLoadingPopup(string message)
        {

            try
            {
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushPopupAsync(new Views.LoadingPopup(null, message));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public static async Task HideLodingPopup()
        {

            try
            {
                // With no popup open the call does nothing, so an extra call has no effect.
                if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopPopupAsync();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

        }
    }
}
