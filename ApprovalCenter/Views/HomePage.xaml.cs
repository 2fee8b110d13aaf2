/*
 * Shows the home approval list. The constructor builds a HomeViewModel from the page's navigation
 * and binds it, and OnAppearing rebuilds it when other pages sit on the stack. Pull-to-refresh
 * asks the view model for application details. The back button either animates the slider panel or
 * asks to exit through a platform close service. A static helper downloads a URL's bytes with gzip
 * decompression, and failures throughout are reported to App Center Crashes rather than thrown.
 */
using ApprovalCenter.Converter;
using ApprovalCenter.DependencyServices;
using ApprovalCenter.Model;
using ApprovalCenter.ViewModel;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ModernHttpClient;
using Newtonsoft.Json;
using PinAuthentication.Models;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ApprovalCenter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        
        HomeViewModel homeViewModel;

        public HomePage()
        {
            try
            {
                InitializeComponent();
                NavigationPage.SetHasNavigationBar(this, false);
                // Tags App Center analytics and crash reports with the email address held in
                // PinDataModel.
                Microsoft.AppCenter.AppCenter.SetUserId(PinDataModel.EmailAddress);
                homeViewModel = new HomeViewModel(Navigation);
                BindingContext = homeViewModel;
            }
            catch (Exception ex)
            {
                // A construction failure is only reported, so the page can still appear without a
                // binding context.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }       

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // With more than one page on the stack, a fresh view model replaces the earlier one
            // and is rebound.
            if (Navigation.NavigationStack.Count > 1)
            {
                homeViewModel = new HomeViewModel(Navigation);
                BindingContext = homeViewModel;
            }
        }
        
        private void Handle_Refreshing(object sender, EventArgs e)
        {            
            // GetApplicationDetails is not awaited here, so the refresh indicator is cleared as
            // soon as the call returns.
            ApprovalListView.IsRefreshing = true;
            homeViewModel.GetApplicationDetails();
            ApprovalListView.IsRefreshing = false;

        }

        
        /// <summary>
        /// Returns the response body, or null when the status is not a success code or anything
        /// throws, including an invalid URL given to Uri.
        /// </summary>
        public static async Task<byte[]> GetImageByteArray(string url)
        {
            try
            { 
                var handler = new NativeMessageHandler
                {
                    AutomaticDecompression = System.Net.DecompressionMethods.GZip,
                };
                using (HttpClient client = new HttpClient(handler))
                {
                    Uri fileLink = new Uri(url);

                    HttpResponseMessage response = await client.GetAsync(fileLink);

                    if (response.IsSuccessStatusCode)
                    {
                        return await response.Content.ReadAsByteArrayAsync();
                    }

                    return null;
                }
            }
            catch(Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return null;
            }

        }

        protected override bool OnBackButtonPressed()
        {

            // When SliderMenu.ShouldSlide is true, the back press animates the slider panel
            // instead of asking to exit.
            if (SliderMenu.ShouldSlide)
            {               
                Device.BeginInvokeOnMainThread(async () => await Model.DataModel.SliderMenuDM.AnimatePanel());
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (await DisplayAlert("Approval Center", "Are you sure you want to exit?", "Yes", "No"))
                    {
                        CloseApp();
                    }
                });
            }
           
            // Returning true always consumes the back press, so the platform never navigates back
            // on its own; the app only exits through CloseApp.
            return true;
        }

        private void CloseApp()
        {   
            try
            { 
                // Any exception from resolving or calling the platform's IAppClose service is
                // reported rather than allowed to crash the app.
                DependencyService.Get<IAppClose>().CloseApp();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        } 

    }
}
