/*
 * Drives the OTP screen's three buttons through one shared path, CallServerAsync. It refuses taps
 * while a call is out, checks the network, wraps the call in a loading popup, and then either
 * shows the server's refusal or opens the screen its PageNumber names. Request objects are built
 * inside lambdas, so they read PinDataModel only once the guards have passed. OtpText also
 * recolours the Verify button, and IsFocusOn drives SetOtpPage.AnimateView.
 */
using Microsoft.AppCenter.Crashes;
using PinAuthentication.Model.ServiceModel;
using PinAuthentication.Models;
using PinAuthentication.Service.NavigationService;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PinAuthentication.Views
{
    /// <summary>
    /// View model for the OTP screen: verify the mailed OTP, have a new one sent, or go back to
    /// change the e-mail. Each call shows a loading popup, then goes to the server's PageNumber
    /// or shows its refusal, as LoginViewModel does.
    /// </summary>
    public class OTPViewModel : ObservableObject
    {
        /// <summary>
        /// Kept only to call AnimateView on the page that built this view model.
        /// </summary>
        SetOtpPage _setOtpPage;
        INavigation _navigation;
        private string _pageTitle;
        private string _otpText;
        private bool _isFocusOn;
        /// <summary>
        /// Starts true so the first tap passes CallServerAsync's guard.
        /// </summary>
        private bool _isButtonEnabled = true;
        private string _buttonTextColor = "#2b0a3d";
        private string _buttonBackgroundColor = "#ececec";

        public OTPViewModel(string pageTitle, INavigation navigation, SetOtpPage setOtpPage)
        {
            _setOtpPage = setOtpPage;
            _navigation = navigation;
            PageTitle = pageTitle;
            VerifyCommand = new Command(VerifyClickAsync);
            ResendCommand = new Command(ResendClickAsync);
            ChangeEmailCommand = new Command(ChangeEmailClickAsync);
        }

        async void VerifyClickAsync()
        {
            // Fewer than six characters is refused here. Longer input passes this check, though
            // the button only turns active at exactly six.
            if (string.IsNullOrEmpty(OtpText) || OtpText.Length < 6)
            {
                await ShowAlert("Error", "Enter a Valid OTP");
                return;
            }
            // The lambda defers building the request and calling the service until CallServerAsync
            // has checked the button flag and the network.
            await CallServerAsync(() => WebServiceMethods.OTPVerificationAsync(new OTPVerificationReq()
            {
                UniqueID = PinDataModel.UniqueId,
                EmailID = PinDataModel.EmailAddress,
                OTP = OtpText,
                ApplicationName = "Approval Center",
                IsForgotRequest = PinDataModel.IsForgotRequest
            }));
        }

        async void ResendClickAsync()
        {
            await CallServerAsync(() => WebServiceMethods.ResendPinAsync(new ResendPinReq() { UniqueID = PinDataModel.UniqueId, EmailID = PinDataModel.EmailAddress, ApplicationName = "Approval Center" }));
        }

        async void ChangeEmailClickAsync()
        {
            // Sends no e-mail; the reply's PageNumber picks the screen to go back to.
            await CallServerAsync(() => WebServiceMethods.ReEnterEmailAsync(new ReEnterEmailReq() { UniqueID = PinDataModel.UniqueId, ApplicationName = "Approval Center" }));
        }

        /// <summary>
        /// The button flag guards against double taps while a call is out; every exit sets it
        /// back.
        /// </summary>
        async Task CallServerAsync<T>(Func<Task<T>> call) where T : PinServiceResponse
        {
            if (!IsButtonEnabled)
            {
                return;
            }
            try
            {
                IsButtonEnabled = false;
                // Calls AnimateView(false), as losing focus does through IsFocusOn, before any
                // popup appears.
                _setOtpPage.AnimateView(false);
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await ShowAlert("Alert", "Please check your internet connection");
                    // The finally block still runs, so the button is enabled again.
                    return;
                }
                await _navigation.PushPopupAsync(new AuthLoadingPopup(null, "Please Wait..."));
                var response = await call();
                await _navigation.PopPopupAsync();
                if (response == null)
                {
                    await ShowAlert("Error", "Internal Server Error");
                }
                else if (!string.IsNullOrEmpty(response.ExceptionType))
                {
                    await ShowAlert("Error", response.Message);
                }
                else
                {
                    // A null PageNumber converts to 0, so NavigateTo does nothing and the user
                    // stays on this screen. A non-numeric one throws FormatException, which is
                    // caught below.
                    NavigateAuthPage.NavigateTo(Convert.ToInt32(response.PageNumber));
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                IsButtonEnabled = true;
            }
        }

        /// <summary>
        /// Holds the alert for two seconds. Callers await it, so the button stays disabled for that
        /// time too.
        /// </summary>
        async Task ShowAlert(string heading, string message)
        {
            await _navigation.PushPopupAsync(new AuthAlertPopup(heading, null, message, null));
            await Task.Delay(2000);
            await _navigation.PopPopupAsync();
        }

        public ICommand VerifyCommand { get; set; }
        public ICommand ResendCommand { get; set; }
        public ICommand ChangeEmailCommand { get; set; }

        /// <summary>
        /// Read from PinDataModel on each get; no change notice is raised for it.
        /// </summary>
        public string EmailText => PinDataModel.EmailAddress;

        public string PageTitle
        {
            get { return _pageTitle; }
            set { SetProperty(ref _pageTitle, value); }
        }

        public string OtpText
        {
            get { return _otpText; }
            set
            {
                SetProperty(ref _otpText, value);
                // Active colours only for exactly six characters: "12345" stays grey, while
                // "123456" gives the theme's colour.
                bool complete = !string.IsNullOrEmpty(OtpText) && OtpText.Length == 6;
                ButtonTextColor = complete ? "#ffffff" : "#2b0a3d";
                ButtonBackgroundColor = complete ? (AppInfo.RequestedTheme == AppTheme.Light ? "#2b0a3d" : "#2196F3") : "#ececec";
            }
        }

        public bool IsFocusOn
        {
            get { return _isFocusOn; }
            set
            {
                SetProperty(ref _isFocusOn, value);
                _setOtpPage.AnimateView(IsFocusOn);
            }
        }

        public bool IsButtonEnabled
        {
            get { return _isButtonEnabled; }
            set { SetProperty(ref _isButtonEnabled, value); }
        }

        public string ButtonTextColor
        {
            get { return _buttonTextColor; }
            set { SetProperty(ref _buttonTextColor, value); }
        }

        public string ButtonBackgroundColor
        {
            get { return _buttonBackgroundColor; }
            set { SetProperty(ref _buttonBackgroundColor, value); }
        }
    }
}
