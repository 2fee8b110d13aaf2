/*
 * Hosts the change-PIN screen with no navigation bar, bound to a ChangePinViewModel, and can slide
 * its content upward on focus and back down when focus is lost.
 */
using System;
using Xamarin.Forms;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using PinAuthentication.Models;

namespace PinAuthentication.Views
{
    public partial class ChangePinPage : ContentPage
    {
        public ChangePinPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            this.BindingContext = new ChangePinViewModel("Change PIN", this.Navigation, this);
        }

        /// <summary>
        /// When focused, moves ContentGrid up by a quarter and ContentFrame up by a third of
        /// PinDataModel.ScreenHeight; for a height of 900 that is -225 and -300. The grid animates
        /// over 100 ms and the frame then jumps, since its duration is 0. Because the method is
        /// async void, callers cannot await it.
        /// </summary>
        public async void AnimateView(bool IsFocus)
        {
            if (IsFocus)
            {
                await ContentGrid.TranslateTo(0, -(PinDataModel.ScreenHeight / 4), 100, Easing.SpringIn);
                await ContentFrame.TranslateTo(0, -(PinDataModel.ScreenHeight / 3), 0, Easing.SpringIn);
            }
            else
            {
                await ContentGrid.TranslateTo(0, 0, 100, Easing.SpringOut);
                await ContentFrame.TranslateTo(0, 0, 0, Easing.SpringOut);
            }
        }
    }
}
