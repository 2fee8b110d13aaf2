/*
 * Finishes a PIN login for the app. It records whether the login was generic. When a token came
 * back, it stores the token, clears the session id, closes the top popup and makes a new
 * navigation page rooted at HomePage the main page.
 */
using ApprovalCenter.Model;
using ApprovalCenter.Views;
using PinAuthentication.DependencyServices;
using PinAuthentication.Views;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ApprovalCenter.DependencyImpl.AuthNavigation))]
namespace ApprovalCenter.DependencyImpl
{
    public class AuthNavigation : IAuthNavigation
    {
        public AuthNavigation()
        {
        }

        public async void NavigateToHomePage(string token, bool IsGenericLogin)
        {
            Model.DataModel.IsGenericLogin = IsGenericLogin;
            if (!string.IsNullOrEmpty(token))
            {
                DataModel.Token = token;
                DataModel.SessionId = "";
                // The popup is closed through the old main page before that page is replaced.
                await App.Current.MainPage.Navigation.PopPopupAsync();
                App.Current.MainPage = new NavigationPage(new HomePage());
            }
        }
    }
}
