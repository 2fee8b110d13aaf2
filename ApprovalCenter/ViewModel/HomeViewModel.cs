/*
 * Drives the home screen that lists approval applications. The constructor starts
 * GetApplicationDetails, which fetches the application list, puts each entry into a loading state
 * and then asks the service for each application's pending count one at a time, setting the
 * entry's count fields as each result arrives. Tapping an entry stores its AppID in DataModel and,
 * unless its count is "0", pushes the approval list page for it. A 222 error ID from either call
 * replaces the main page with the PIN page. Exceptions are reported to App Center Crashes and
 * shown as a generic alert.
 */
using ApprovalCenter.Model;
using ApprovalCenter.Model.ServiceModel;
using ApprovalCenter.Miscellaneous;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;


namespace ApprovalCenter.ViewModel
{
    public class HomeViewModel : BaseViewModel
    {
        INavigation Navigation;
        private List<Approvals> _approvalList;
        private List<Approvals> _appList;
        private bool _isNoData;
        private bool _isApprovalDataPresent;

        string _username = "";
        /// <summary>
        /// A new Command is built on every read, and the tapped Approvals item arrives as the
        /// command parameter.
        /// </summary>
        public ICommand ApprovalCenterTapCommand
        {
            get { return new Command<Approvals>(ApprovalCenterTapped); }
        }
        public List<Approvals> ApprovalList
        {
            get => _approvalList;
            set => SetProperty(ref _approvalList, value);
        }
        public List<Approvals> AppList
        {
            get => _appList;
            set => SetProperty(ref _appList, value);
        }

        public string UserName
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }
        public bool IsNoData
        {
            get => _isNoData;
            set
            {
                SetProperty(ref _isNoData, value);
            }
        }
        public bool IsApprovalDataPresent
        {
            get => _isApprovalDataPresent;
            set
            {
                SetProperty(ref _isApprovalDataPresent, value);
            }
        }
        /// <summary>
        /// GetApplicationDetails is started without being awaited, so the constructor returns while
        /// loading continues. Exceptions inside that method are stored in its task rather than
        /// thrown here, and the method catches its own errors.
        /// </summary>
        public HomeViewModel(INavigation navigation)
        {
            try
            {
                Navigation = navigation;
              
                GetApplicationDetails();
                  
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        private async void ApprovalCenterTapped(Approvals selectedApproval)
        {
            try
            {
                // The AppID is stored before the count check, so it changes even when the tap is
                // refused.
                DataModel.SelectedAppID = selectedApproval.AppID;
                // RequestCount is a string, and only the exact text "0" blocks navigation; any
                // other value opens the list page.
                if (selectedApproval.RequestCount == "0")
                {
                    await CommonAlerts.ShowAlert("There is no pending request for " + selectedApproval.AppName, 2000);
                    return;
                }
                else
                {
                    // The popup stays up while the page is pushed and is hidden once PushAsync
                    // completes; the catch hides it too, so an exception does not leave it
                    // showing.
                    await CommonAlerts.ShowLoadingPopup("Please Wait...");
                    await Navigation.PushAsync(new ApprovalDataListPage(selectedApproval.AppName));
                    await CommonAlerts.HideLodingPopup();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await CommonAlerts.HideLodingPopup();
                await CommonAlerts.ShowAlert("Something went wrong.Please contact administrator.", 2000);
            }
        }

        public async Task GetApplicationDetails()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    await CommonAlerts.ShowLoadingPopup("Fetching details...Please Wait");
                    // The popup is hidden right after this call, before the per-application counts
                    // are fetched. A null response leaves the screen unchanged, with no alert.
                    ApplicationDetailsResponse applicationDetails = await WebServiceMethods.GetApplicationDetails();
                    await CommonAlerts.HideLodingPopup();
                    if (applicationDetails != null)
                    {
                        if (applicationDetails.ErrorID == 1)
                        {
                            // A null Tuple is treated as a server error and stops here, leaving
                            // ApprovalList as it was; an empty list is a valid result that shows
                            // the no-data state.
                            if (applicationDetails.Tuple != null)
                            {
                                if (applicationDetails.Tuple.Count > 0)
                                {
                                    IsApprovalDataPresent = true;
                                    IsNoData = false;
                                }
                                else
                                {
                                    IsApprovalDataPresent = false;
                                    IsNoData = true;
                                }
                            }
                            else
                            {
                                await CommonAlerts.ShowAlert("Internal Server Error. Please Contact Administrator", 2000);
                                return;
                            }
                            ApprovalList = applicationDetails.Tuple;

                            // Every entry is put into its loading state, with the animation shown
                            // and the count hidden, before any count request is made.
                            foreach (var item in ApprovalList)
                            {
                                item.IsAnimationVisible = true;
                                item.IsRequestCountVisible = false;

                            }
                            foreach (var item in ApprovalList)
                            {
                                ApplicationDetailsResponse CountDetails = new ApplicationDetailsResponse();
                                // Each count call runs on a thread-pool task and is awaited before
                                // the next entry starts, so counts are fetched in list order
                                // rather than in parallel; CountDetails is replaced by the service
                                // result.
                                await Task.Run(async () =>
                                {
                                    CountDetails = await WebServiceMethods.GetApplicationCount(item.AppID);
                                });
                                if (CountDetails.ErrorID == 1)
                                {
                                    // An empty count tuple means zero pending requests for this
                                    // entry.
                                    if (CountDetails.Tuple.Count == 0)
                                    {
                                        item.IsAnimationVisible = false;
                                        item.IsRequestCountVisible = true;
                                        item.RequestCount = "0";
                                    }
                                    else
                                    {
                                        foreach (var details in CountDetails.Tuple)
                                        {
                                            // Each entry sets this item's count: the entry's
                                            // RequestCount when its AppID matches and the count is
                                            // non-null, otherwise "0".
                                            if (details.RequestCount != null && item.AppID == details.AppID)
                                            {
                                                item.IsAnimationVisible = false;
                                                item.IsRequestCountVisible = true;
                                                item.RequestCount = details.RequestCount;
                                            }
                                            else
                                            {
                                                item.IsAnimationVisible = false;
                                                item.IsRequestCountVisible = true;
                                                item.RequestCount = "0";
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    // Any other non-success error ID leaves this entry in its
                                    // loading state and moves on to the next one.
                                    if (CountDetails.ErrorID.ToString() == "222")
                                    {
                                        await CommonAlerts.ShowAlert(CountDetails.Message?.ToString(), 2000);
                                        // Replacing MainPage discards the whole navigation stack,
                                        // and the remaining apps are not asked.
                                        Application.Current.MainPage = new NavigationPage(new PinAuthentication.Views.MainPinPage(false));
                                        break;
                                    }
                                    
                                }
                            }
                            await CommonAlerts.HideLodingPopup();
                        }
                        else
                        {
                            // 222 is compared as text, as in ActionDetail, and sends the user to
                            // the PIN page; any other error ID gets the server error alert.
                            if (applicationDetails.ErrorID.ToString() == "222")
                            {
                                await CommonAlerts.ShowAlert(applicationDetails.Message.ToString(), 2000);
                                Application.Current.MainPage = new NavigationPage(new PinAuthentication.Views.MainPinPage(false));
                            }
                            else
                            {
                                await CommonAlerts.ShowAlert("Internal Server Error. Please Contact Administrator", 2000);
                            }
                            
                        }
                    }
                }
                else
                {
                    await CommonAlerts.ShowAlert("Please check your internet connection", 2000);
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await CommonAlerts.HideLodingPopup();
                await CommonAlerts.ShowAlert("Something went wrong.Please contact administrator.", 2000);
            }
        }
        /// <summary>
        /// Fills ApprovalList from an embedded JSON resource instead of the service, looked up by
        /// its full manifest name. A missing resource makes GetManifestResourceStream return null
        /// and the StreamReader constructor throw; that lands in the catch and leaves ApprovalList
        /// unchanged.
        /// </summary>
        private void ReadJson()
        {
            try
            {
                var assembly = typeof(HomeViewModel).GetTypeInfo().Assembly;
                var resource = "ApprovalCenter.JsonFiles.approvalList.json";
                using (var reader = new System.IO.StreamReader(assembly.GetManifestResourceStream(resource)))
                {
                    ApprovalList = JsonConvert.DeserializeObject<List<Approvals>>(reader.ReadToEnd());

                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        public override void InitialiseVM(ContentPage _cp)
        {
        }

        public override void PopulateFromModel()
        {
        }
        public override void SyncToModel()
        {
        }
    }
}
