/*
 * Runs the PIN login screen. The constructor wires the login and forgot-PIN commands, shows a
 * session-expired alert when one is flagged, and hides the forgot-PIN link for generic logins.
 * Both click handlers take the same path: clear their own enabled flag, check connectivity,
 * encrypt a value with PinDataModel.PublicKey, await a WebServiceMethods call, then either show an
 * error popup or move on, and set the flag back on every exit. State is shared through
 * PinDataModel members, which supply keys and IDs and receive session and forgot-PIN flags, and
 * through the LoginPage, whose AnimateView is called directly.
 */
using Microsoft.AppCenter.Crashes;
using PinAuthentication.DependencyServices;
using PinAuthentication.Encryption;
using PinAuthentication.Model.ServiceModel;
using PinAuthentication.Models;
using PinAuthentication.Service.NavigationService;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PinAuthentication.Views
{
    /// <summary>
    /// Every public property setter stores its value through ObservableObject's SetProperty.
    /// </summary>
    public class LoginViewModel : ObservableObject
    {
        /// <summary>
        /// This page is assigned first in the constructor because IsFocusOn's setter and both
        /// handlers call AnimateView on it; a null page would make those calls throw.
        /// </summary>
        LoginPage _loginPage;
        INavigation _navigation;
        private string _pageTitle;
        private string _pinText;
        private bool _isFocusOn;
        private bool _isForgotPinVisible;
        private bool _isLoginButtonEnabled = true;
        private bool _isForgotPinEnabled = true;
        /// <summary>
        /// These defaults are the same values PinText's setter restores for an empty or
        /// not-four-character PIN, so the button starts in its unhighlighted state.
        /// </summary>
        private string _buttonTextColor = "#2b0a3d";
        private string _buttonBackgroundColor = "#ececec";

        public LoginViewModel(string pageTitle, INavigation navigation, LoginPage loginPage)
        {
            // Any failure during setup is reported to App Center and swallowed, so the view model
            // can be left partly initialised instead of failing page construction.
            try
            {
                _loginPage = loginPage;
                _navigation = navigation;
                PageTitle = pageTitle;
                LoginCommand = new Command(LoginClickAsync);
                ForgotPinCommand = new Command(ForgotPinClickAsync);
                // VerifySession is async void, so its delayed popup work goes on after the
                // constructor has returned.
                VerifySession();
                InitializeComponents();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public void InitializeComponents()
        {
            try
            {
                // Generic logins get no forgot-PIN link; every other login shows it.
                if (PinDataModel.IsGenericLogin)
                {
                    IsForgotPinVisible = false;
                }
                else
                {
                    IsForgotPinVisible = true;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Only acts when a session expired: it waits one second, shows the alert for two, then
        /// pops it. The flag is cleared only after both popup calls succeed, so an exception leaves
        /// it set for the next view model.
        /// </summary>
        public async void VerifySession()
        {
            if (PinDataModel.IsSessionExpired)
            {
                try
                {
                    await Task.Delay(1000);
                    await _navigation.PushPopupAsync(new AuthAlertPopup("Alert", null, "Your Session has Expired. Please Login again!", null));
                    await Task.Delay(2000);
                    await _navigation.PopPopupAsync();
                    PinDataModel.IsSessionExpired = false;
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
        }



        /// <summary>
        /// Requests a PIN reset for PinDataModel.UniqueId and then moves to whichever auth page the
        /// server names.
        /// </summary>
        async void ForgotPinClickAsync()
        {
            // The enabled flag guards against double taps, because the command itself never
            // disables the control. An exception caught below closes the loading popup and sets
            // the flag back.
            if (IsForgotPinEnabled)
            {
                try
                {
                    IsForgotPinEnabled = false;
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        _loginPage.AnimateView(false);
                        await _navigation.PushPopupAsync(new AuthLoadingPopup(null, "Please Wait..."));
                        Cryptography cryptography = new Cryptography();
                        // PinDataModel.DeviceId is filled by MainPinPage before it navigates; the
                        // raw ID is never sent, only its encrypted form.
                        string deviceId = cryptography.OpenSSLEncrypt(PinDataModel.DeviceId, PinDataModel.PublicKey);


                        var request = new ForgotPinReq() { UniqueID = PinDataModel.UniqueId, ApplicationName = "Approval Center", DeviceID = deviceId };
                        var response = await WebServiceMethods.ForgotPinAsync(request);


                        // The loading popup is popped before any branch, so each result path below
                        // pushes and pops only its own alert.
                        await _navigation.PopPopupAsync();
                        if (response == null)
                        {
                            await _navigation.PushPopupAsync(new AuthAlertPopup("Error", null, "Internal Server Error", null));
                            await Task.Delay(2000);
                            await _navigation.PopPopupAsync();
                            IsForgotPinEnabled = true;
                            return;
                        }
                        else if (!string.IsNullOrEmpty(response.ExceptionType))
                        {
                            await _navigation.PushPopupAsync(new AuthAlertPopup("Error", null, response.Message, null));
                            await Task.Delay(2000);
                            await _navigation.PopPopupAsync();
                            IsForgotPinEnabled = true;
                            return;
                        }


                        if (response.Data != null)
                        {
                            // When the response has no Data, IsForgotRequest keeps whatever value
                            // it had before.
                            PinDataModel.IsForgotRequest = response.Data.IsForgotRequest;
                        }
                        // PageNumber selects the next step. Convert.ToInt32 of a null value gives
                        // 0, and a non-numeric string throws, which ends up in the catch.
                        NavigateAuthPage.NavigateTo(Convert.ToInt32(response.PageNumber));
                        IsForgotPinEnabled = true;
                        // The shared IsForgotPINEnabled is set only on this successful path,
                        // whereas the local enabled flag is reset on every path.
                        PinDataModel.IsForgotPINEnabled = true;
                        return;
                    }
                    // Reached only when offline; this alert stays three seconds, one longer than
                    // the server-error alerts.
                    await _navigation.PushPopupAsync(new AuthAlertPopup("Alert", null, "Please check your internet connection", null));
                    await Task.Delay(3000);
                    await _navigation.PopPopupAsync();
                    IsForgotPinEnabled = true;
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    // The loading popup, if it is still up, goes, and the link works again.
                    if (PopupNavigation.Instance.PopupStack.LastOrDefault() is AuthLoadingPopup)
                    {
                        await _navigation.PopPopupAsync();
                    }
                    IsForgotPinEnabled = true;
                }
            }
        }

        /// <summary>
        /// Checks run in order: connectivity, then PIN length, then the encrypted login call. Only
        /// the call shows the loading popup.
        /// </summary>
        async void LoginClickAsync()
        {
            // Same double-tap guard as forgot PIN, set back by the catch too.
            if (IsLoginButtonEnabled)
            {
                try
                {
                    IsLoginButtonEnabled = false;
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        _loginPage.AnimateView(false);
                        // Anything under four characters, such as "123", is rejected before any
                        // network work. A longer PIN like "12345" passes here, even though PinText
                        // only highlights the button at exactly four.
                        if (string.IsNullOrEmpty(PinText) || PinText.Length < 4)
                        {
                            await _navigation.PushPopupAsync(new AuthAlertPopup("Error", null, "Enter a Valid PIN", null));
                            await Task.Delay(3000);
                            await _navigation.PopPopupAsync();
                            IsLoginButtonEnabled = true;
                            return;
                        }
                        // The loading popup is pushed only after validation, so the early error
                        // path above pops just its own alert.
                        await _navigation.PushPopupAsync(new AuthLoadingPopup(null, "Please Wait..."));

                        Cryptography cryptography = new Cryptography();
                        // The PIN is encrypted with the same public key as the device ID before it
                        // leaves the device.
                        string pinNo = cryptography.OpenSSLEncrypt(PinText, PinDataModel.PublicKey);


                        var request = new LoginReq() { UniqueID = PinDataModel.UniqueId, Pin = pinNo, ApplicationName = "Approval Center" };
                        var response = await WebServiceMethods.LoginAsync(request);

                        // Unlike forgot PIN, each failure branch here pops the loading popup
                        // itself before showing its alert.
                        if (response == null)
                        {
                            await _navigation.PopPopupAsync();
                            await _navigation.PushPopupAsync(new AuthAlertPopup("Error", null, "Internal Server Error", null));
                            await Task.Delay(2000);
                            await _navigation.PopPopupAsync();
                            IsLoginButtonEnabled = true;
                            return;
                        }
                        else if (!string.IsNullOrEmpty(response.ExceptionType))
                        {
                            await _navigation.PopPopupAsync();
                            await _navigation.PushPopupAsync(new AuthAlertPopup("Error", null, response.Message, null));
                            await Task.Delay(2000);
                            await _navigation.PopPopupAsync();
                            IsLoginButtonEnabled = true;
                            return;
                        }
                        else if (!response.IsValidPin)
                        {
                            await _navigation.PopPopupAsync();
                            await _navigation.PushPopupAsync(new AuthAlertPopup("Error", null, response.Message, null));
                            await Task.Delay(2000);
                            await _navigation.PopPopupAsync();
                            // Only a wrong PIN clears the entry and drops focus; null or exception
                            // responses keep the typed PIN.
                            ResetPin();
                            IsLoginButtonEnabled = true;
                            return;
                        }

                        // On success the token and login mode go to the platform IAuthNavigation
                        // service resolved through DependencyService, and the button flag is reset
                        // even though the page is being left.
                        DependencyService.Get<IAuthNavigation>().NavigateToHomePage(response.Token, PinDataModel.IsGenericLogin);
                        IsLoginButtonEnabled = true;
                        return;
                    }
                    await _navigation.PushPopupAsync(new AuthAlertPopup("Alert", null, "Please check your internet connection", null));
                    await Task.Delay(3000);
                    await _navigation.PopPopupAsync();
                    IsLoginButtonEnabled = true;
                    // The offline path also drops focus, which calls AnimateView(false) through
                    // the setter.
                    IsFocusOn = false;
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    // The loading popup, if it is still up, goes, and the button works again.
                    if (PopupNavigation.Instance.PopupStack.LastOrDefault() is AuthLoadingPopup)
                    {
                        await _navigation.PopPopupAsync();
                    }
                    IsLoginButtonEnabled = true;
                }
            }
        }

        public void ResetPin()
        {
            // Setting an empty PinText also restores the unhighlighted button colors through its
            // setter.
            PinText = "";
            IsFocusOn = false;
        }

        #region Command

        /// <summary>
        /// These have public setters, but in this code only the constructor assigns them.
        /// </summary>
        public ICommand LoginCommand { get; set; }
        public ICommand ForgotPinCommand { get; set; }

        #endregion

        #region Public Properties

        public string PageTitle
        {
            get
            {
                return _pageTitle;
            }

            set
            {
                SetProperty(ref _pageTitle, value);
            }
        }

        public string PinText
        {
            get
            {
                return _pinText;
            }

            set
            {
                SetProperty(ref _pinText, value);
                // PinText is read back after storing, so the colors follow the new value. For
                // example, "" or "12" give the default pair, "1234" gives white text on a
                // theme-dependent background, and "12345" goes back to the default pair.
                if (string.IsNullOrEmpty(PinText))
                {
                    ButtonTextColor = "#2b0a3d";
                    ButtonBackgroundColor = "#ececec";
                }
                else if (PinText.Length == 4)
                {
                    ButtonTextColor = "#ffffff";
                    // Any theme other than Light, including an unspecified one, takes the second
                    // value.
                    ButtonBackgroundColor = AppInfo.RequestedTheme == AppTheme.Light ? "#2b0a3d" : "#2196F3";
                }
                else
                {
                    ButtonTextColor = "#2b0a3d";
                    ButtonBackgroundColor = "#ececec";
                }
            }
        }

        public bool IsFocusOn
        {
            get
            {
                return _isFocusOn;
            }

            set
            {
                SetProperty(ref _isFocusOn, value);
                // AnimateView runs on every assignment, even one that repeats the current value,
                // so it must not be set before _loginPage exists.
                _loginPage.AnimateView(IsFocusOn);
            }
        }

        public bool IsLoginButtonEnabled
        {
            get
            {
                return _isLoginButtonEnabled;
            }

            set
            {
                SetProperty(ref _isLoginButtonEnabled, value);
            }
        }

        public bool IsForgotPinEnabled
        {
            get
            {
                return _isForgotPinEnabled;
            }

            set
            {
                SetProperty(ref _isForgotPinEnabled, value);
            }
        }

        public bool IsForgotPinVisible
        {
            get
            {
                return _isForgotPinVisible;
            }

            set
            {
                SetProperty(ref _isForgotPinVisible, value);
            }
        }

        public string ButtonTextColor
        {
            get
            {
                return _buttonTextColor;
            }

            set
            {
                SetProperty(ref _buttonTextColor, value);
            }
        }

        public string ButtonBackgroundColor
        {
            get
            {
                return _buttonBackgroundColor;
            }

            set
            {
                SetProperty(ref _buttonBackgroundColor, value);
            }
        }

        #endregion
    }
}
