/*
 * Hosts the OTP entry screen. The constructor hides the navigation bar and binds an OTPViewModel
 * that receives this page, whose AnimateView shifts the content up on focus and back to zero
 * otherwise.
 */
using Microsoft.AppCenter.Crashes;
using PinAuthentication.DependencyServices;
using PinAuthentication.Encryption;
using PinAuthentication.Model.ServiceModel;
using PinAuthentication.Models;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PinAuthentication.Views
{
    public partial class SetOtpPage : ContentPage
    {
        public SetOtpPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new OTPViewModel("Enter OTP", Navigation, this);
        }

        public async void AnimateView(bool IsFocus)
        {
            if (IsFocus)
            {
                // With a ScreenHeight of 900, the grid moves up 180 over 100 ms, then the frame
                // jumps up 300 with no duration.
                await ContentGrid.TranslateTo(0, -PinDataModel.ScreenHeight / 5, 100, Easing.SpringIn);
                await ContentFrame.TranslateTo(0, -PinDataModel.ScreenHeight / 3, 0, Easing.SpringIn);
            }
            else
            {
                await ContentGrid.TranslateTo(0, 0, 100, Easing.SpringOut);
                await ContentFrame.TranslateTo(0, 0, 0, Easing.SpringOut);
            }
        }
    }
}
