/*
 * Drives a PIN change screen: three bound text fields (current, new and confirm) recolor the
 * submit button as they change. The submit command checks connectivity and the entries, then
 * encrypts the current and new PIN with PinDataModel.PublicKey. It sends them with
 * PinDataModel.UniqueId through WebServiceMethods.ChangePinAsync and reports each outcome in a
 * popup. A chain of focus flags runs through the setters: a completed entry raises a shift flag
 * chosen by EntryLevel, and the IsFocusOn setter consumes pending shift flags before asking the
 * page to animate. The page passed to the constructor is called directly from the command and from
 * IsFocusOn, so it must not be null.
 */
using Microsoft.AppCenter.Crashes;
using PinAuthentication.Encryption;
using PinAuthentication.Enums;
using PinAuthentication.Model.ServiceModel;
using PinAuthentication.Models;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PinAuthentication.Views
{
    public class ChangePinViewModel : ObservableObject
    {
        private ChangePinPage _changePinPage;
        private INavigation _navigation;
        private string _pageTitle;

        /// <summary>
        /// Records which PIN field was written last: the CurrentPinText setter sets 1 and the
        /// PinText setter sets 2, while ConfirmPinText leaves it alone. IsTextCompleted reads it
        /// and picks IsShiftFocus for 1 and IsShiftLastFocus for anything else, including the
        /// starting 0.
        /// </summary>
        private int EntryLevel = 0;
        private string _currentPinText;
        private string _pinText;
        private string _confirmPinText;
        private bool _isFocusOn;
        private bool _isTextCompleted;
        private bool _isShiftFocus;
        private bool _isLastTextCompleted;
        private bool _isShiftLastFocus;
        /// <summary>
        /// Starts true so the first tap runs; ChangePinClickAsync uses it to ignore taps while a
        /// request is in progress.
        /// </summary>
        private bool _isButtonEnabled = true;

        /// <summary>
        /// Idle colors, the same values ToggleButton restores whenever any PIN field is empty or
        /// not exactly 4 characters long.
        /// </summary>
        private string _buttonTextColor = "#2b0a3d";
        private string _buttonBackgroundColor = "#ececec";

        public ChangePinViewModel(string pageTitle, INavigation navigation, ChangePinPage changePinPage)
        {
            _changePinPage = changePinPage;
            _navigation = navigation;
            PageTitle = pageTitle;
            // ChangePinClickAsync takes no parameter, so the Action overload of Command is used
            // and any command parameter from the view is ignored.
            ChangePinCommand = new Command(ChangePinClickAsync);
            BackCommand = new Command(BackClickAsync);
        }

        /// <summary>
        /// Pops the current page from the navigation stack given to the constructor.
        /// </summary>
        private async void BackClickAsync(object obj)
        {
            await _navigation.PopAsync();
        }

        /// <summary>
        /// IsButtonEnabled is the re-entry guard: it is cleared before any await and set back on
        /// every branch, so a second tap while a request runs does nothing. An exception that reaches
        /// the catch also closes the loading popup.
        /// </summary>
        private async void ChangePinClickAsync()
        {
            try
            {
                if (IsButtonEnabled)
                {
                    IsButtonEnabled = false;
                    // Slides the page content back down before any popup appears; this is the same
                    // call the IsFocusOn setter makes with false.
                    _changePinPage.AnimateView(false);
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        // Each field must be non-empty and at least 4 characters long. For
                        // example, a current PIN of "123" fails here and shows the alert for 3
                        // seconds without clearing the fields.
                        if (string.IsNullOrEmpty(CurrentPinText) || string.IsNullOrEmpty(PinText) || string.IsNullOrEmpty(ConfirmPinText) || PinText.Length < 4 || ConfirmPinText.Length < 4 || CurrentPinText.Length < 4)
                        {
                            await _navigation.PushPopupAsync(new AuthAlertPopup("Error", null, "Enter a Valid PIN", null, "", 0));
                            await Task.Delay(3000);
                            await _navigation.PopPopupAsync();
                            IsButtonEnabled = true;
                        }
                        else if (PinText == ConfirmPinText)
                        {
                            // Reached only when the new and confirm PINs match. A new PIN equal to
                            // the current one, such as "1234" for both, goes to the else branch,
                            // which clears all three fields.
                            if (CurrentPinText != PinText)
                            {
                                await _navigation.PushPopupAsync(new AuthLoadingPopup(null, "Please Wait..."));
                                // Both PINs are encrypted with the same public key, and only the
                                // encrypted strings go into the request.
                                Cryptography cryptography = new Cryptography();
                                string oldPin = cryptography.OpenSSLEncrypt(CurrentPinText, PinDataModel.PublicKey);
                                string newPin = cryptography.OpenSSLEncrypt(PinText, PinDataModel.PublicKey);
                                ChangePinResp response = await WebServiceMethods.ChangePinAsync(new ChangePinReq() { UniqueID = PinDataModel.UniqueId, OldPin = oldPin, Pin = newPin });
                                // The loading popup is removed before the response is inspected,
                                // so each alert below takes its place. If the call throws instead,
                                // the catch removes it.
                                await _navigation.PopPopupAsync();
                                // A null response is shown as a server error, and the entered PINs
                                // are kept.
                                if (response == null)
                                {
                                    await _navigation.PushPopupAsync(new AuthAlertPopup("Error", null, "Internal Server Error", null, "", 0));
                                    await Task.Delay(2000);
                                    await _navigation.PopPopupAsync();
                                    IsButtonEnabled = true;
                                }
                                else if (!string.IsNullOrEmpty(response.ExceptionType))
                                {
                                    // A non-empty ExceptionType marks a failure reported by the
                                    // service; the service's own Message is shown and the fields
                                    // are kept.
                                    await _navigation.PushPopupAsync(new AuthAlertPopup("Error", null, response.Message, null, "", 0));
                                    await Task.Delay(2000);
                                    await _navigation.PopPopupAsync();
                                    IsButtonEnabled = true;
                                }
                                else
                                {
                                    // PageNumber "4" is the only success case. This alert is left
                                    // up with no delay or pop, carries a "Login" action tied to
                                    // AuthPageEnum.LoginScreen, and the fields are not cleared.
                                    if (response.PageNumber == "4")
                                    {
                                        await _navigation.PushPopupAsync(new AuthAlertPopup("Success", null, response.Message, null, "Login", (int)AuthPageEnum.LoginScreen, true));
                                        IsButtonEnabled = true;
                                    }
                                    else
                                    {
                                        // Any other page number shows the service message for 2
                                        // seconds and then clears all three fields.
                                        await _navigation.PushPopupAsync(new AuthAlertPopup("Error", null, response.Message, null, "", 0));
                                        await Task.Delay(2000);
                                        await _navigation.PopPopupAsync();
                                        IsButtonEnabled = true;
                                        ResetAllPins();
                                    }
                                }
                            }
                            else
                            {
                                await _navigation.PushPopupAsync(new AuthAlertPopup("Error", null, "Please Enter a New PIN different than Current PIN", null, "", 0));
                                await Task.Delay(2000);
                                await _navigation.PopPopupAsync();
                                ResetAllPins();
                                IsButtonEnabled = true;
                            }
                        }
                        else
                        {
                            // The new and confirm PINs differ, for example "1234" and "1243": the
                            // alert shows and all fields are cleared so entry starts over.
                            await _navigation.PushPopupAsync(new AuthAlertPopup("Error", null, "PIN Not Matched", null, "", 0));
                            await Task.Delay(2000);
                            await _navigation.PopPopupAsync();
                            ResetAllPins();
                            IsButtonEnabled = true;
                        }
                    }
                    else
                    {
                        // No connection: nothing is encrypted or sent, and the fields are kept.
                        await _navigation.PushPopupAsync(new AuthAlertPopup("Alert", null, "Please check your internet connection", null, "", 0));
                        await Task.Delay(3000);
                        await _navigation.PopPopupAsync();
                        IsButtonEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reports the exception to Crashes instead of letting it leave the async void
                // method, where no caller could observe it.
                Crashes.TrackError(ex);
                // The loading popup, if it is still up, goes, and the button works again.
                if (PopupNavigation.Instance.PopupStack.LastOrDefault() is AuthLoadingPopup)
                {
                    await _navigation.PopPopupAsync();
                }
                IsButtonEnabled = true;
            }
        }

        /// <summary>
        /// Each assignment goes through its setter, so ToggleButton runs three times and ends on
        /// the idle colors. EntryLevel ends at 1 because CurrentPinText is written last.
        /// </summary>
        public void ResetAllPins()
        {
            PinText = "";
            ConfirmPinText = "";
            CurrentPinText = "";
            // If a shift flag is pending, the IsFocusOn setter turns this false into true;
            // otherwise it animates the page back down.
            IsFocusOn = false;
        }

        /// <summary>
        /// Runs from every PIN setter. The active colors need all three fields at exactly 4
        /// characters; for example, lengths 4, 4 and 3 keep the idle colors. The active background
        /// takes one value under the light theme and another under any other theme.
        /// </summary>
        public void ToggleButton()
        {
            try
            {
                if (!string.IsNullOrEmpty(PinText) && !string.IsNullOrEmpty(ConfirmPinText) && !string.IsNullOrEmpty(CurrentPinText))
                {
                    if (PinText.Length == 4 && ConfirmPinText.Length == 4 && CurrentPinText.Length == 4)
                    {
                        ButtonTextColor = "#ffffff";
                        ButtonBackgroundColor = AppInfo.RequestedTheme == AppTheme.Light ? "#2b0a3d" : "#2196F3";
                    }
                    else
                    {
                        ButtonTextColor = "#2b0a3d";
                        ButtonBackgroundColor = "#ececec";
                    }
                }
                else
                {
                    ButtonTextColor = "#2b0a3d";
                    ButtonBackgroundColor = "#ececec";
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public ICommand ChangePinCommand { get; set; }
        public ICommand BackCommand { get; set; }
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
        public string CurrentPinText
        {
            get
            {
                return _currentPinText;
            }
            set
            {
                SetProperty(ref _currentPinText, value);
                // Marks the current-PIN field as the last one written, so a completed entry now
                // raises IsShiftFocus.
                EntryLevel = 1;
                ToggleButton();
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
                // Marks the new-PIN field as the last one written, so a completed entry now raises
                // IsShiftLastFocus.
                EntryLevel = 2;
                ToggleButton();
            }
        }
        public string ConfirmPinText
        {
            get
            {
                return _confirmPinText;
            }
            set
            {
                SetProperty(ref _confirmPinText, value);
                // Leaves EntryLevel as it was; only the button colors are refreshed.
                ToggleButton();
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
                // A pending shift flag is consumed here. Both shift flags and both completed flags
                // are cleared first, so the nested IsFocusOn = true takes the else branch instead
                // of recursing again. That nested call animates with true, and this call then
                // animates with true once more, whatever value was assigned.
                if (IsShiftFocus || IsShiftLastFocus)
                {
                    IsShiftFocus = false;
                    IsShiftLastFocus = false;
                    IsTextCompleted = false;
                    IsLastTextCompleted = false;
                    IsFocusOn = true;
                    _changePinPage.AnimateView(IsFocusOn);
                }
                else
                {
                    _changePinPage.AnimateView(IsFocusOn);
                }
            }
        }
        public bool IsTextCompleted
        {
            get
            {
                return _isTextCompleted;
            }
            set
            {
                SetProperty(ref _isTextCompleted, value);
                // Only a true value raises a shift flag; setting false, as the IsFocusOn setter
                // does, has no further effect.
                if (IsTextCompleted)
                {
                    if (EntryLevel == 1)
                    {
                        IsShiftFocus = true;
                    }
                    else
                    {
                        IsShiftLastFocus = true;
                    }
                }
            }
        }
        /// <summary>
        /// Set by IsTextCompleted and cleared, within this class, only by the IsFocusOn setter.
        /// </summary>
        public bool IsShiftFocus
        {
            get
            {
                return _isShiftFocus;
            }
            set
            {
                SetProperty(ref _isShiftFocus, value);
            }
        }
        public bool IsLastTextCompleted
        {
            get
            {
                return _isLastTextCompleted;
            }
            set
            {
                SetProperty(ref _isLastTextCompleted, value);
                // Unlike IsTextCompleted, this raises IsShiftLastFocus whatever EntryLevel holds.
                if (IsLastTextCompleted)
                {
                    IsShiftLastFocus = true;
                }
            }
        }
        /// <summary>
        /// Set by IsTextCompleted or IsLastTextCompleted and cleared by the IsFocusOn setter.
        /// </summary>
        public bool IsShiftLastFocus
        {
            get
            {
                return _isShiftLastFocus;
            }
            set
            {
                SetProperty(ref _isShiftLastFocus, value);
            }
        }
        /// <summary>
        /// Within this class it only decides whether a tap does any work; the button colors are set
        /// separately by ToggleButton.
        /// </summary>
        public bool IsButtonEnabled
        {
            get
            {
                return _isButtonEnabled;
            }
            set
            {
                SetProperty(ref _isButtonEnabled, value);
            }
        }
        /// <summary>
        /// Written by ToggleButton and starts at the idle value.
        /// </summary>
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
    }
}
