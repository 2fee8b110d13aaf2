/*
 * Drives the e-mail registration step. The bound EmailText recolors the submit button, and the
 * submit command checks connectivity and the address format before sending an EmailVerificationReq
 * through WebServiceMethods.EmailVerificationAsync. It then moves to whichever page number the
 * service returns, through NavigateAuthPage. State is shared through PinDataModel: the constructor
 * prefills the text from EmailAddress, and a submission writes EmailText, plus EmailAddress and
 * IsGenericLogin when a page number comes back. Failures show an alert popup for 2 or 3 seconds,
 * after which the button works again.
 */
using Microsoft.AppCenter.Crashes;
using PinAuthentication.Model.ServiceModel;
using PinAuthentication.Models;
using PinAuthentication.Service.NavigationService;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PinAuthentication.Views
{
    public class RegisterViewModel : ObservableObject
    {
        private INavigation _navigation;
        private EmailRegistrationPage _emailRegistrationPage;
        private string _pageTitle;
        private string _emailText;
        private string _buttonTextColor = "#2b0a3d";
        private string _buttonBackgroundColor = "#ececec";
        /// <summary>
        /// Starts true. SubmitClickAsync clears it before its first await and sets it back on every
        /// branch, so a second tap during a request does nothing.
        /// </summary>
        private bool _isButtonEnabled = true;

        public RegisterViewModel(string pageTitle, INavigation navigation, EmailRegistrationPage emailRegistrationPage)
        {
            try
            {
                PageTitle = pageTitle;
                _navigation = navigation;
                _emailRegistrationPage = emailRegistrationPage;
                // SubmitClickAsync takes no parameter, so the Action overload of Command is used
                // and any command parameter is ignored.
                SubmitCommand = new Command(SubmitClickAsync);
                // Prefilling EmailText through its setter also switches the button to its active
                // colors; with no stored address, the field and colors keep their defaults.
                if (!string.IsNullOrEmpty(PinDataModel.EmailAddress))
                {
                    EmailText = PinDataModel.EmailAddress;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>  
        /// Email Validation  
        /// </summary>  
        /// <param name="email"></param>  
        /// <returns>True for valid e-mail and False for invalid e-mail</returns>  
        public bool IsValidEmail(string email)
        {
            try
            {
                // MailAddress throws on null, empty or malformed input; the catch turns that into
                // false. The regex then requires a final label of at least 2 characters, and the
                // address must parse back to exactly the typed text, so display-name forms are
                // rejected.
                var address = new MailAddress(email);
                Regex regex = new Regex(@"^([\w\.\-\+]+)@([\w\-]+)((\.(\w){2,})+)$");
                if (regex.IsMatch(email))
                    return address.Address == email;
                else
                    return false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }
        }

        private async void SubmitClickAsync()
        {
            try
            {
                if (IsButtonEnabled)
                {
                    // The page slides down before the button is disabled and before any popup
                    // shows.
                    _emailRegistrationPage.AnimateView(false);
                    IsButtonEnabled = false;
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        // The typed text is stored before validation, so an address that is
                        // rejected below still ends up in PinDataModel.EmailText.
                        PinDataModel.EmailText = EmailText;
                        if (IsValidEmail(EmailText))
                        {
                            if (string.IsNullOrEmpty(EmailText))
                            {
                                await _navigation.PushPopupAsync(new AuthAlertPopup("Error", null, "Enter Valid E-mail ID", null, "", 0));
                                await Task.Delay(3000);
                                await _navigation.PopPopupAsync();
                                IsButtonEnabled = true;
                            }
                            else
                            {
                                // The loading popup covers only the service call. The request
                                // carries PinDataModel.UniqueId, the typed address and a fixed
                                // application name.
                                await _navigation.PushPopupAsync(new AuthLoadingPopup(null, "Please Wait..."));
                                EmailVerificationReq emailVerificationReq = new EmailVerificationReq() { UniqueID = PinDataModel.UniqueId, EmailID = EmailText, ApplicationName = "Approval Center" };
                                EmailVerificationResp response = await WebServiceMethods.EmailVerificationAsync(emailVerificationReq);
                                // Removed before the response is inspected so the alerts below
                                // replace it; if the call throws, the catch removes it instead.
                                await _navigation.PopPopupAsync();
                                // A null response is shown as a server error.
                                if (response == null)
                                {
                                    await _navigation.PushPopupAsync(new AuthAlertPopup("Error", null, "Internal Server Error", null, "", 0));
                                    await Task.Delay(2000);
                                    await _navigation.PopPopupAsync();
                                    IsButtonEnabled = true;
                                }
                                /// Invalid email id returned from API
                                else if (string.IsNullOrEmpty(response.PageNumber))
                                {
                                    // The service's own message is not shown; the same fixed text
                                    // as the local format check is used instead.
                                    await _navigation.PushPopupAsync(new AuthAlertPopup("Error", null, "Enter Valid E-mail ID", null, "", 0));
                                    await Task.Delay(2000);
                                    await _navigation.PopPopupAsync();
                                    IsButtonEnabled = true;
                                }
                                else /// Valid email id and dynamic pagenumber from API
                                {
                                    // The address comes from the request rather than from
                                    // EmailText, so an edit made while the call was pending is not
                                    // stored.
                                    PinDataModel.EmailAddress = emailVerificationReq.EmailID;
                                    // With no Data, IsGenericLogin keeps whatever value it had
                                    // before.
                                    if (response.Data != null)
                                    {
                                        PinDataModel.IsGenericLogin = response.Data.IsGenericLogin;
                                    }
                                    // Convert.ToInt32 throws on a non-numeric page number; the
                                    // catch then logs it and enables the button again.
                                    NavigateAuthPage.NavigateTo(Convert.ToInt32(response.PageNumber));
                                    // Re-enabled only after NavigateTo returns; when the
                                    // conversion fails, this line is skipped and the catch
                                    // re-enables the button instead.
                                    IsButtonEnabled = true;
                                }
                            }
                        }
                        else
                        {
                            // The format check failed, which includes null or empty text, since
                            // IsValidEmail returns false for those.
                            await _navigation.PushPopupAsync(new AuthAlertPopup("Error", null, "Enter Valid E-mail ID", null, "", 0));
                            await Task.Delay(3000);
                            await _navigation.PopPopupAsync();
                            IsButtonEnabled = true;
                        }
                    }
                    else
                    {
                        // No connection: the text is neither stored nor sent on this path.
                        await _navigation.PushPopupAsync(new AuthAlertPopup("Alert", null, "Please check your internet connection", null, "", 0));
                        await Task.Delay(3000);
                        await _navigation.PopPopupAsync();
                        IsButtonEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reports any exception from the steps above, such as a failed service call, to
                // Crashes instead of letting it leave the async void method.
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
        /// Bound to SubmitClickAsync in the constructor.
        /// </summary>
        public ICommand SubmitCommand { get; set; }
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
        public string EmailText
        {
            get
            {
                return _emailText;
            }
            set
            {
                SetProperty(ref _emailText, value);
                // Any non-empty text, even a single space or an invalid address, switches the
                // button to the active colors; the active background depends on whether the
                // requested theme is light.
                if (string.IsNullOrEmpty(EmailText))
                {
                    ButtonTextColor = "#2b0a3d";
                    ButtonBackgroundColor = "#ececec";
                }
                else
                {
                    ButtonTextColor = "#ffffff";
                    ButtonBackgroundColor = AppInfo.RequestedTheme == AppTheme.Light ? "#2b0a3d" : "#2196F3";
                }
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
        /// <summary>
        /// The re-entry guard for SubmitClickAsync. It does not change the button colors, which the
        /// EmailText setter sets.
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
    }
}
