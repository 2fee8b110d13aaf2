/*
 * Handles the set-PIN screen. SetPinClickAsync checks the network, then the two entries, then
 * encrypts and sends the PIN and follows the server's PageNumber. The button flag stays cleared
 * for the whole call, alerts included, and is set back in finally. Each change to either PIN text
 * recolours the button through ToggleButton. The IsTextCompleted, IsShiftLastFocus and IsFocusOn
 * setters together make the focus shift happen once per completed PIN.
 */
using Microsoft.AppCenter.Crashes;
using PinAuthentication.Encryption;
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
    /// View model for the set-PIN screen, like ChangePinViewModel without the current PIN: a
    /// short PIN and a mismatch are refused, else the PIN goes to the server encrypted and the
    /// server's PageNumber opens the next screen.
    /// </summary>
    public class SetPinViewModel : ObservableObject
    {
        private INavigation _navigation;
        private string _pageTitle;
        private string _pinText;
        private string _confirmPinText;
        private bool _isFocusOn;
        private bool _isTextCompleted;
        private bool _isShiftLastFocus;
        private bool _isButtonEnabled = true;
        private string _buttonTextColor = "#2b0a3d";
        private string _buttonBackgroundColor = "#ececec";

        public SetPinViewModel(string pageTitle, INavigation navigation)
        {
            _navigation = navigation;
            PageTitle = pageTitle;
            SetPinCommand = new Command(SetPinClickAsync);
        }

        private async void SetPinClickAsync()
        {
            // A second tap while a call or alert is out returns here.
            if (!IsButtonEnabled)
            {
                return;
            }
            try
            {
                IsButtonEnabled = false;
                // The network is checked before the PINs, so an offline tap shows this alert even
                // with both boxes empty.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await ShowAlert("Alert", "Please check your internet connection");
                }
                else if (string.IsNullOrEmpty(PinText) || string.IsNullOrEmpty(ConfirmPinText) || PinText.Length < 4 || ConfirmPinText.Length < 4)
                {
                    await ShowAlert("Error", "Enter a Valid PIN");
                }
                else if (PinText != ConfirmPinText)
                {
                    await ShowAlert("Error", "PIN Not Matched");
                    ResetAllPins();
                }
                else
                {
                    await _navigation.PushPopupAsync(new AuthLoadingPopup(null, "Please Wait..."));
                    // A fresh salt each time, so the string sent differs on every attempt, even
                    // for the same PIN.
                    string pin = new Cryptography().OpenSSLEncrypt(PinText, PinDataModel.PublicKey);
                    SetPinResp response = await WebServiceMethods.SetPinAsync(new SetPinReq() { UniqueID = PinDataModel.UniqueId, Pin = pin });
                    await _navigation.PopPopupAsync();
                    // A null reply leaves the boxes filled; a server refusal below clears them.
                    if (response == null)
                    {
                        await ShowAlert("Error", "Internal Server Error");
                    }
                    else if (!string.IsNullOrEmpty(response.ExceptionType))
                    {
                        await ShowAlert("Error", response.Message);
                        ResetAllPins();
                    }
                    else
                    {
                        // Convert.ToInt32 gives 0 for a null PageNumber, and NavigateTo then opens
                        // nothing.
                        NavigateAuthPage.NavigateTo(Convert.ToInt32(response.PageNumber));
                    }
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

        async Task ShowAlert(string heading, string message)
        {
            await _navigation.PushPopupAsync(new AuthAlertPopup(heading, null, message, null));
            await Task.Delay(2000);
            await _navigation.PopPopupAsync();
        }

        /// <summary>
        /// Setting both texts to "" runs ToggleButton, so the button goes grey as well. Setting
        /// IsFocusOn to false also ends any pending shift.
        /// </summary>
        public void ResetAllPins()
        {
            PinText = "";
            ConfirmPinText = "";
            IsFocusOn = false;
        }

        private void ToggleButton()
        {
            // The ?. makes a null text compare as not 4, so a fresh page shows the grey button.
            // Only exactly four characters in both boxes turn it active.
            bool complete = PinText?.Length == 4 && ConfirmPinText?.Length == 4;
            ButtonTextColor = complete ? "#ffffff" : "#2b0a3d";
            ButtonBackgroundColor = complete ? (AppInfo.RequestedTheme == AppTheme.Light ? "#2b0a3d" : "#2196F3") : "#ececec";
        }

        public ICommand SetPinCommand { get; set; }

        public string PageTitle
        {
            get { return _pageTitle; }
            set { SetProperty(ref _pageTitle, value); }
        }

        public string PinText
        {
            get { return _pinText; }
            set
            {
                SetProperty(ref _pinText, value);
                ToggleButton();
            }
        }

        public string ConfirmPinText
        {
            get { return _confirmPinText; }
            set
            {
                SetProperty(ref _confirmPinText, value);
                ToggleButton();
            }
        }

        /// <summary>
        /// Focus coming back to a box after a shift ends the shift, so the next completed PIN
        /// moves focus again.
        /// </summary>
        public bool IsFocusOn
        {
            get { return _isFocusOn; }
            set
            {
                SetProperty(ref _isFocusOn, value);
                if (IsShiftLastFocus)
                {
                    IsShiftLastFocus = false;
                    IsTextCompleted = false;
                }
            }
        }

        /// <summary>The new PIN's four boxes are filled: focus moves to the confirmation.</summary>
        public bool IsTextCompleted
        {
            get { return _isTextCompleted; }
            set
            {
                SetProperty(ref _isTextCompleted, value);
                // Setting it false does not clear IsShiftLastFocus; only the IsFocusOn setter
                // does.
                if (IsTextCompleted)
                {
                    IsShiftLastFocus = true;
                }
            }
        }

        /// <summary>
        /// In this class it is set true only by IsTextCompleted turning true, and it is cleared by
        /// the next IsFocusOn change, whatever that value is. It marks that a focus shift is
        /// pending.
        /// </summary>
        public bool IsShiftLastFocus
        {
            get { return _isShiftLastFocus; }
            set { SetProperty(ref _isShiftLastFocus, value); }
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
