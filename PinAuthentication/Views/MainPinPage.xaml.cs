/*
 * Starts PIN authentication by verifying the device with the server and passing the page number it
 * returns to NavigateAuthPage. The constructor picks DisplayLoginPage or SetFirstPage. Both read
 * the device identifier, encrypt it and the runtime platform with PinDataModel.PublicKey, call
 * DeviceVerificationAsync, and store UniqueId, IsGenericLogin and EmailAddress before navigating.
 * Failures go through ShowMessage, whose callback retries the flow, or through UntrustedDeviceMsg,
 * which closes the app. PinDataModel.IsAuthorized records that the untrusted message was shown, so
 * a later missing page number gets a retry prompt instead.
 */
using PinAuthentication.DependencyServices;
using PinAuthentication.Encryption;
using PinAuthentication.Model.ServiceModel;
using PinAuthentication.Models;
using PinAuthentication.Service.NavigationService;
using PinAuthentication.Service.Provider;
using Plugin.Connectivity;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PinAuthentication.Views
{
    public partial class MainPinPage : ContentPage
    {

        bool _isPermissionGranted = true;

        /// <summary>
        /// Both branches start async void methods, so the constructor returns before verification
        /// ends, and their exceptions are not caught here.
        /// </summary>
        public MainPinPage(bool IsLoginRequired)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            if (IsLoginRequired)
            {
                DisplayLoginPage();
            }
            else
            {
                SetFirstPage();
            }
        }

        public async void DisplayLoginPage()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                // The identifier is read again on every attempt, so each retry sends a fresh
                // value.
                PinDataModel.DeviceId = await DependencyService.Get<IAuthDeviceService>().GetIdentifier();
                DeviceVerificationReq request = new DeviceVerificationReq();
                Cryptography cryptography = new Cryptography();
                string devId = cryptography.OpenSSLEncrypt(PinDataModel.DeviceId, PinDataModel.PublicKey);
                string devicePlatForm = cryptography.OpenSSLEncrypt(Device.RuntimePlatform, PinDataModel.PublicKey);

                request.DeviceID = devId;
                request.DevicePlatform = devicePlatForm;
                var response = await WebServiceMethods.DeviceVerificationAsync(request);
                // Here a null response is first treated as an untrusted device. Once IsAuthorized
                // is set, a retry is offered instead, and that retry goes through SetFirstPage,
                // not this method.
                if (response == null)
                {
                    if (!PinDataModel.IsAuthorized)
                    {
                        PinDataModel.IsAuthorized = true;
                        UntrustedDeviceMsg();
                        return;
                    }
                    await ShowMessage("Approval Center", "Unable to connect to server.Please try again later", "Retry", () =>
                    {
                        SetFirstPage();
                    });
                }
                else if (!string.IsNullOrEmpty(response.ExceptionType))
                {
                    // A server-reported error shows its message for two seconds and stops there,
                    // with no retry and no navigation.
                    await Navigation.PushPopupAsync(new AuthAlertPopup("Error", null, response.Message, null));
                    await Task.Delay(2000);
                    await Navigation.PopPopupAsync();
                }
                else if (response.PageNumber == null)
                {
                    if (!PinDataModel.IsAuthorized)
                    {
                        PinDataModel.IsAuthorized = true;
                        UntrustedDeviceMsg();
                    }
                    else
                    {
                        await ShowMessage("Approval Center", "Unable to connect to server.Please try again later", "Retry", () =>
                        {
                            SetFirstPage();
                        });
                    }
                }
                else
                {
                    PinDataModel.UniqueId = response.UniqueID;
                    if (response.Data != null)
                    {
                        PinDataModel.IsGenericLogin = response.Data.IsGenericLogin;
                        PinDataModel.EmailAddress = response.Data.EmailID;
                    }
                    // PageNumber is text here; Convert.ToInt32 parses it, and a non-numeric value
                    // throws out of this async void method uncaught.
                    NavigateAuthPage.NavigateTo(Convert.ToInt32(response.PageNumber));
                }
            }
            else
            {
                // Offline: after a one-second wait, each Retry calls this method again, so the
                // prompt repeats for as long as the device stays offline.
                await Task.Delay(1000);
                await ShowMessage("Approval Center", "Application needs Active Internet Connection to Proceed", "Retry", () =>
                {
                    DisplayLoginPage();
                });
            }
        }

        /// <summary>
        /// A denied result asks again while Android would still show the request, so a permanent
        /// denial ends the prompting.
        /// </summary>
        public async Task RequestPhonePermissions()
        {
            // If the permission is already granted, only the identifier is read, with no prompt.
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync<PhonePermission>();
            if (status == PermissionStatus.Granted)
            {
                _isPermissionGranted = true;
                PinDataModel.DeviceId = await DependencyService.Get<IAuthDeviceService>().GetIdentifier();
                return;
            }

            var permissions = new System.Collections.Generic.List<Permission>();
            if (status != PermissionStatus.Granted)
            {
                permissions.Add(Permission.Phone);
            }
            var results = await CrossPermissions.Current.RequestPermissionsAsync(permissions.ToArray());
            foreach (var res in results)
            {
                if (res.Value != PermissionStatus.Granted)
                {
                    if (res.Key == Permission.Phone && await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Phone))
                    {
                        await RequestPhonePermissions();
                    }
                }
                else
                {
                    if (res.Key == Permission.Phone)
                    {
                        // A granted result reads the identifier the same way the already-granted
                        // path does.
                        PinDataModel.DeviceId = await DependencyService.Get<IAuthDeviceService>().GetIdentifier();
                    }
                }
            }
        }

        /// <summary>
        /// Repeats DisplayLoginPage's verification with three differences: a null response checks
        /// IsTaskCanceled to choose a timeout message, a null response never shows the untrusted
        /// message, and page "1" sets IsEmailFirstPage.
        /// </summary>
        public async void SetFirstPage()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                PinDataModel.DeviceId = await DependencyService.Get<IAuthDeviceService>().GetIdentifier();
                DeviceVerificationReq request = new DeviceVerificationReq();
                Cryptography cryptography = new Cryptography();
                string devId = cryptography.OpenSSLEncrypt(PinDataModel.DeviceId, PinDataModel.PublicKey);
                string devicePlatForm = cryptography.OpenSSLEncrypt(Device.RuntimePlatform, PinDataModel.PublicKey);

                request.DeviceID = devId;
                request.DevicePlatform = devicePlatForm;
                var response = await WebServiceMethods.DeviceVerificationAsync(request);
                if (response == null)
                {
                    if (PinDataModel.IsTaskCanceled)
                    {
                        await ShowMessage("Approval Center", "Request Timed Out. Please try again", "Retry", () =>
                        {
                            // The cancel flag is cleared only when the user taps Retry, just
                            // before the new attempt starts.
                            PinDataModel.IsTaskCanceled = false;
                            SetFirstPage();
                        });
                        return;
                    }
                    await ShowMessage("Approval Center", "Unable to connect to server.Please try again later", "Retry", () =>
                    {
                        SetFirstPage();
                    });
                }
                else if (!string.IsNullOrEmpty(response.ExceptionType))
                {
                    await Navigation.PushPopupAsync(new AuthAlertPopup("Error", null, response.Message, null));
                    await Task.Delay(2000);
                    await Navigation.PopPopupAsync();
                }
                else if (response.PageNumber == null)
                {
                    if (!PinDataModel.IsAuthorized)
                    {
                        PinDataModel.IsAuthorized = true;
                        UntrustedDeviceMsg();
                    }
                    else
                    {
                        await ShowMessage("Approval Center", "Unable to connect to server.Please try again later", "Retry", () =>
                        {
                            SetFirstPage();
                        });
                    }
                }
                else
                {
                    PinDataModel.UniqueId = response.UniqueID;
                    // This is a text comparison, so "01" would still navigate to page 1 through
                    // Convert.ToInt32 but would not set IsEmailFirstPage.
                    if (response.PageNumber == "1")
                    {
                        PinDataModel.IsEmailFirstPage = true;
                    }
                    if (response.Data != null)
                    {
                        PinDataModel.IsGenericLogin = response.Data.IsGenericLogin;
                        PinDataModel.EmailAddress = response.Data.EmailID;
                    }
                    NavigateAuthPage.NavigateTo(Convert.ToInt32(response.PageNumber));
                }
            }
            else
            {
                await Task.Delay(1000);
                await ShowMessage("Approval Center", "Application needs Active Internet Connection to Proceed", "Retry", () =>
                {
                    SetFirstPage();
                });
            }
        }

        /// <summary>
        /// After a one-second wait the alert is shown; its only button closes the app through the
        /// IAuthAppClose platform service.
        /// </summary>
        public async void UntrustedDeviceMsg()
        {
            await Task.Delay(1000);
            await ShowMessage("Error", "You are currently unauthorized to use the app from this device", "EXIT", () =>
            {
                DependencyService.Get<IAuthAppClose>().CloseApp();
            });
        }

        /// <summary>
        /// The callback runs only after DisplayAlert's task completes, that is, once the alert is
        /// dismissed; a null callback is skipped. Callers chain their retries this way.
        /// </summary>
        public async Task ShowMessage(string title, string message, string buttonText, Action afterHideCallback)
        {
            await DisplayAlert(title, message, buttonText);
            afterHideCallback?.Invoke();
        }
    }
}
