using System;
using Microsoft.AppCenter.Crashes;
using PinAuthentication.Enums;
using PinAuthentication.Views;
using Xamarin.Forms;

namespace PinAuthentication.Service.NavigationService
{
    /// <summary>
    /// Opens the sign-in screen that the server's PageNumber names (AuthPageEnum) as the new root
    /// page; change PIN is pushed, since its back button pops. 0 or an unknown number does nothing.
    /// </summary>
    public static class NavigateAuthPage
    {
        public static void NavigateTo(int pageNumber)
        {
            try
            {
                switch ((AuthPageEnum)pageNumber)
                {
                    case AuthPageEnum.EmailScreen:
                        Application.Current.MainPage = new NavigationPage(new EmailRegistrationPage("Registration"));
                        break;
                    case AuthPageEnum.OTPScreen:
                        Application.Current.MainPage = new NavigationPage(new SetOtpPage());
                        break;
                    case AuthPageEnum.SetPinScreen:
                        Application.Current.MainPage = new NavigationPage(new SetPinPage());
                        break;
                    case AuthPageEnum.LoginScreen:
                        Application.Current.MainPage = new NavigationPage(new LoginPage());
                        break;
                    case AuthPageEnum.ChangePinScreen:
                        Application.Current.MainPage.Navigation.PushAsync(new ChangePinPage());
                        break;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
