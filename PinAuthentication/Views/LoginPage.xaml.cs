/*
 * Hosts the login screen with its navigation bar hidden and a LoginViewModel titled "Welcome" as
 * the binding context, handing that view model this page. AnimateView is public and is not wired
 * to any handler in this class; it reports animation failures to Crashes instead of throwing.
 */
using Microsoft.AppCenter.Crashes;
using PinAuthentication.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PinAuthentication.Views
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            try
            {
                InitializeComponent();
                NavigationPage.SetHasNavigationBar(this, false);
                BindingContext = new LoginViewModel("Welcome", Navigation, this);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async void AnimateView(bool IsFocus)
        {
            try
            {
                if (IsFocus)
                {
                    await ContentGrid.TranslateTo(0, -PinDataModel.ScreenHeight / 5, 100, Easing.SpringIn);
                    // The frame offset here is a third of ScreenHeight, so with a height of 900
                    // the grid moves to -180 and the frame to -300.
                    await ContentFrame.TranslateTo(0, -PinDataModel.ScreenHeight / 3, 0, Easing.SpringIn);
                }
                else
                {
                    await ContentGrid.TranslateTo(0, 0, 100, Easing.SpringOut);
                    await ContentFrame.TranslateTo(0, 0, 0, Easing.SpringOut);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
