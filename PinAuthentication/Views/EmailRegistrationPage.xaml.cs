/*
 * Hosts the e-mail registration screen. It hides the navigation bar and binds a RegisterViewModel,
 * handing it this page so it can call AnimateView, while the entry focus and unfocus handlers
 * slide the content up and back down. An exception during construction is reported to Crashes and
 * swallowed, which leaves the page without a binding context.
 */
using Microsoft.AppCenter.Crashes;
using PinAuthentication.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PinAuthentication.Views
{
    public partial class EmailRegistrationPage : ContentPage
    {
        public EmailRegistrationPage(string pageTitle)
        {
            try
            {
                InitializeComponent();
                NavigationPage.SetHasNavigationBar(this, false);
                BindingContext = new RegisterViewModel(pageTitle, Navigation, this);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        private void Handle_Focused(object sender, FocusEventArgs e)
        {
            AnimateView(true);
        }
        private void Handle_Unfocused(object sender, FocusEventArgs e)
        {
            AnimateView(false);
        }

        public async void AnimateView(bool IsFocus)
        {
            try
            {
                if (IsFocus)
                {
                    // ContentGrid rises by a fifth of ScreenHeight over 100 ms, and only then does
                    // ContentFrame jump by ScreenHeight / 2.5; with a height of 800 that gives
                    // -160 and -320.
                    await ContentGrid.TranslateTo(0, -PinDataModel.ScreenHeight / 5, 100, Easing.SpringIn);
                    await ContentFrame.TranslateTo(0, -PinDataModel.ScreenHeight / 2.5, 0, Easing.SpringIn);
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
