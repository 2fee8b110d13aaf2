/*
 * Shows an app-update popup in one of three modes picked by an integer state: mandatory (1),
 * optional (2) or store redirect (3). The constructor sets the title, button and description text
 * for that state and stores the state, URL and name in fields that the click handlers read later.
 * The update button shows a loading popup, calls the platform downloader, then pops the loading
 * popup. What the cancel button does depends on the stored state: it closes the app or pops the
 * top popup. Tapping the background never closes the popup.
 */
using ApprovalCenter.DependencyServices;
using Microsoft.AppCenter.Crashes;
using PinAuthentication.DependencyServices;
using PinAuthentication.Views;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ApprovalCenter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateAppPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Set once in the constructor. It also controls Cancel_ButtonClicked, where any value
        /// other than 1, 2 or 3 makes the button do nothing.
        /// </summary>
        int _updateState;
        string _url;
        string _app_name;
        public UpdateAppPopupPage(string app_name, string url, int updateState = 0)
        {
            InitializeComponent();

            _updateState = updateState;
            _url = url;
            _app_name = app_name;
            if (updateState == 1)
            {
                CancelButtonFrame.IsVisible = true;
                CancelButton.Text = "Quit";
                PopupTitle.Text = "Mandatory Update";
                AlertButton.Text = "Update";
            }
            else if (updateState == 2)
            {
                CancelButtonFrame.IsVisible = true;
                CancelButton.Text = "Not Now";
                AlertButton.Text = "Update";
                PopupTitle.Text = "Update Available";
            }
            else if (updateState == 3)
            {
                CancelButtonFrame.IsVisible = true;
                CancelButton.Text = "Cancel";
                AlertButton.Text = "OK";
                lblDescLine1.Text = "App is available on the public app Store. You will be navigated to Store for further action.";
                PopupTitle.Text = _app_name;
                lblDescLine2.IsVisible = false;
            }
            else
            {
                // State 0 (the default) or any unknown value only makes the page invisible and
                // leaves it where it is.
                this.IsVisible = false;
            }
        }

        /// <summary>
        /// DownloadFile is async void, so this catch sees only exceptions thrown before its first
        /// await; later failures are handled inside DownloadFile.
        /// </summary>
        void UpdateApp_ButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // Update app by downloading the available update
                DownloadFile();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        async void DownloadFile()
        {
            try
            {

                // The loading popup is pushed on top of this one, so the PopPopupAsync below
                // (or the hide in the catch) removes only the loading popup.
                await Navigation.PushPopupAsync(new AuthLoadingPopup(null, "Downloading update..."));
                // Call downloader to download update
                switch (Device.RuntimePlatform)
                {
                    // iOS passes only the URL, and Android also passes "ApprovalCenter". On any
                    // other platform nothing is downloaded and the loading popup is popped at
                    // once.
                    case Device.iOS:
                        await DependencyService.Get<IDownloader>().DownloadFile(_url);
                        break;
                    case Device.Android:
                        await DependencyService.Get<IDownloader>().DownloadIndivisualFile(_url, "ApprovalCenter");
                        break;
                };
                await Navigation.PopPopupAsync();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // On failure the loading popup is removed through a shared helper, and the update
                // popup stays open.
                await Miscellaneous.CommonAlerts.HideLodingPopup();
            }
        }

        async void Cancel_ButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // In state 1 the only choices are to update or to close the app.
                if (_updateState == 1)
                {
                    // On force update, quit the app
                    // Close application
                    DependencyService.Get<IAuthAppClose>().CloseApp(); ;
                }
                else if (_updateState == 2)
                {
                    // Dismiss UpdatePopup for opt update state
                    if (PopupNavigation.Instance.PopupStack.Any())
                    {
                        // Pops only when the global popup stack is non-empty. States 2 and 3
                        // behave the same here.
                        await Navigation.PopPopupAsync();
                    }
                }
                else if(_updateState == 3)
                {
                    // Dismiss UpdatePopup for store update state
                    if (PopupNavigation.Instance.PopupStack.Any())
                    {
                        await Navigation.PopPopupAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        protected override bool OnBackgroundClicked()
        {
            // Return false to disable closing popup page by clicking background
            return false;
        }
    }
}
