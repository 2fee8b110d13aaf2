/*
 * Handles taps in the slide-out menu. A tap runs the stack layout animation, waits 250 ms and then
 * acts on PageName. ChangePin animates the shared DataModel.SliderMenuDM panel on the main thread
 * and pushes the change-PIN page without animation. Logout clears the session and returns to the
 * PIN page. Any other page name does nothing after the menu animation.
 */
using Microsoft.AppCenter.Crashes;
using PinAuthentication.Views;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using ApprovalCenter.Model;
using System.Threading.Tasks;
using SQLite;

namespace ApprovalCenter.ViewModel
{
    public class SliderMenuVM : BaseViewModel
    {
        private INavigation _navigation;
        string pageName = "";
        DateTime logDate;
        public ICommand MenuItemTappedCommand
        {
            get { return new Command(MenuItemTappedAsync); }
        }
        public ICommand AnimateStackLayoutCommand { get; set; }

        public ICommand AnimateSliderMenuCommand { get; set; }

        public string PageName
        {
            get => pageName;
            set => SetProperty(ref pageName, value);
        }
        public SliderMenuVM(INavigation navigation)
        {
            _navigation = navigation;
        }
        /// <summary>
        /// AnimateStackLayoutCommand is executed without a null check, so it must be assigned
        /// before the first tap; the 250 ms delay comes between that animation and navigation.
        /// </summary>
        public async void MenuItemTappedAsync()
        {
            AnimateStackLayoutCommand.Execute(null);
            await System.Threading.Tasks.Task.Delay(250);
            await NavigatePage();
        }
        public async System.Threading.Tasks.Task NavigatePage()
        {
            // AnimateSliderMenuCommand is optional and is skipped when unset.
            if(AnimateSliderMenuCommand!=null)
            {
                AnimateSliderMenuCommand.Execute(null);
            }
            switch (PageName)
            {
                case "ChangePin":
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // DataModel.SliderMenuDM must already be set for this case.
                        await DataModel.SliderMenuDM.AnimatePanel();
                    });
                    await _navigation.PushAsync(new ChangePinPage(),false);
                    break;
                case "Logout":
                    logDate = System.DateTime.Now;
                    // LogoutAsync is async void and is not awaited, so NavigatePage returns before
                    // the logout call finishes.
                    LogoutAsync();

                    break;
                default:
                    break;
            }

        }     

        public async void LogoutAsync()
        {
            try
            {
                DataModel.SessionId = "";

                // The PIN page replaces the main page before the service call. The token is passed
                // to the call first and is cleared afterwards, whether the call succeeds or fails.
                Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new PinAuthentication.Views.MainPinPage(true));
                await PinAuthentication.WebServiceMethods.Logout(DataModel.Token);
                DataModel.Token = "";
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                DataModel.Token = "";
            }


        }

        public override void InitialiseVM(ContentPage _cp)
        {

        }

        //Inherited methods. Not used currently
        public override void PopulateFromModel()
        {
        }

        public override void SyncToModel()
        {
        }
    }
}
