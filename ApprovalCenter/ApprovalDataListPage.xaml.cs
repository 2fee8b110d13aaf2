using ApprovalCenter.Converter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Newtonsoft.Json;
using ApprovalCenter.DependencyServices;
using ApprovalCenter.Model;
using System.Collections.ObjectModel;
using ApprovalCenter.ViewModel;
using ApprovalCenter.Model.ServiceModel;
using ApprovalCenter.Miscellaneous;
using Plugin.InputKit.Shared.Controls;
using ApprovalCenter.Views;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Extensions;
using Attribute = ApprovalCenter.Model.ServiceModel.Attribute;

namespace ApprovalCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApprovalDataListPage : ContentPage
    {
        /// <summary>
        /// Page title passed to the constructor. Its exact value ("Time Card", "LMS", "Shift
        /// Allowance") picks branches all through the page, so a title spelled or cased differently
        /// gets the generic behaviour.
        /// </summary>
        private String Header { get; set; }

        /// <summary>
        /// Copied into submitApprovalRequest.Comments when the reject confirmation popup is
        /// answered. Being static, one value is shared by every instance of this page.
        /// </summary>
        public static String Rejectcomment;
        /// <summary>
        /// Year text taken from the checked radio button in LoadDefaultYearSelectedData and used
        /// there as the text that a row's Year must contain. Static, so it is shared across page
        /// instances.
        /// </summary>
        private static String SelectedYear;
        /// <summary>
        /// Every row of the latest response, one Grouping per ResponseData with its Attributes as
        /// the items. BindAndDisplayData rebuilds it. The row tap handler and the attachment frame
        /// look rows up here by the RequestID of the first Attribute, so they see all rows whatever
        /// segment or year is shown.
        /// </summary>
        ObservableCollection<Grouping<ResponseData, Attribute>> GroupList { get; set; } = new ObservableCollection<Grouping<ResponseData, Attribute>>();
        /// <summary>
        /// Rows in scope for Select All and the button logic. It is normally a deferred LINQ Where
        /// over GroupList, so each Count() runs the filter again and reads
        /// SegmentControl.SelectedSegment at that moment, not at assignment. For "Time Card",
        /// Select All and row taps point it at YearfilteredList.
        /// </summary>
        IEnumerable<Grouping<ResponseData, Attribute>> SegmentList { get; set; } = new ObservableCollection<Grouping<ResponseData, Attribute>>();
        /// <summary>
        /// Time Card rows of the segment whose Year text contains the chosen year. It is also a
        /// deferred query, built over whatever SegmentList was when it was created.
        /// </summary>
        IEnumerable<Grouping<ResponseData, Attribute>> YearfilteredList { get; set; } = new ObservableCollection<Grouping<ResponseData, Attribute>>();
        /// <summary>
        /// Segment switch built in code. It is styled on every configuration load, but its options
        /// are added, and it is attached to segmentGrid, only once per page.
        /// </summary>
        Plugin.Segmented.Control.SegmentedControl SegmentControl = new Plugin.Segmented.Control.SegmentedControl();
        /// <summary>
        /// Request IDs of the ticked rows, kept in step with SelectedRoleId: entry i of each list
        /// belongs to the same request. Approve_Clicked pairs them by index, so every add or remove
        /// has to touch both lists.
        /// </summary>
        public List<string> SelectedRequestedId = new List<string>();
        public List<string> SelectedRoleId = new List<string>();
        /// <summary>
        /// Built by Approve_Clicked or Reject_Clicked and read later by the popup handlers, so a
        /// popup submits whatever the last click put here.
        /// </summary>
        SubmitApprovalRequest submitApprovalRequest = new SubmitApprovalRequest();
        /// <summary>
        /// Replaced in the constructor by the instance set as BindingContext, so the XAML bindings
        /// and this code share one view model.
        /// </summary>
        ApprovalDataListPageViewModel objApprovalDataListViewModel = new ApprovalDataListPageViewModel();

        /// <summary>
        /// Runs each time the page shows again, for example after a pushed DetailsPage is popped.
        /// When DataModel.IsApprovalActionDone is set and the list held exactly one request, the
        /// flag is cleared and the page pops. Otherwise GetUIConfigurationsAndListData runs; it
        /// sees the flag and removes the handled rows from the list held in memory.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                if (DataModel.IsApprovalActionDone)
                {
                    if (objApprovalDataListViewModel.ApprovalList.Count == 1)
                    {
                        DataModel.IsApprovalActionDone = false;
                        Navigation.PopAsync();
                    }
                    else
                    {
                        GetUIConfigurationsAndListData();
                    }
                }

            }
            catch (Exception ex)
            {
                // Failures are reported to App Center Crashes, and the user sees a short alert
                // instead of a crash.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                CommonAlerts.ShowAlert("Something went wrong.Please contact administrator.", 2000);
            }
        }
        /// <summary>
        /// InitializeComponent has to run first, because the named elements such as UCNavigation
        /// exist only after it. The title goes to the navigation control, to this page and to
        /// DataModel.Header. GetUIConfigurationsAndListData is async void, so the constructor
        /// returns while the fetch is still running, and that method handles its own failures.
        /// </summary>
        public ApprovalDataListPage(String header)
        {
            try
            {

                InitializeComponent();
                BindingContext = new ApprovalDataListPageViewModel();
                objApprovalDataListViewModel = BindingContext as ApprovalDataListPageViewModel;
                UCNavigation.HeaderTitle = Header = header;
                // The navigation control raises this with its Select All label as the sender. The
                // handler reads the label's text to choose between ticking and clearing.
                UCNavigation.SelectAllClick += Header_SelectAllClicked;
                NavigationPage.SetHasNavigationBar(this, false);
                SegmentControl.IsVisible = false;
                // A fresh dictionary per page, so the "personTemplate" and "HeaderTemplate" keys
                // that CreateDataTemplate registers are absent on every new page.
                Resources = new ResourceDictionary();
                objApprovalDataListViewModel.IsApproveRejectButtonsVisible = false;
                DataModel.Header = Header;
                GetUIConfigurationsAndListData();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                CommonAlerts.ShowAlert("Something went wrong.Please contact administrator.", 2000);


            }
        }

        /// <summary>
        /// Ticks or clears every row in scope. When the label reads "unselect all" (any case), each
        /// row's first Attribute gets IsSelected, SelectedItemCount goes up by one per row, and
        /// both ID lists are replaced with the IDs of the scope. "select all" clears the flags,
        /// zeroes the count and empties both lists. Example: three rows in scope and a label
        /// reading "Unselect All" give a count of 3 and three ID pairs, so
        /// ShowHideApproveRejectButton then sees every row ticked.
        /// </summary>
        private async void Header_SelectAllClicked(object sender, EventArgs e)
        {
            try
            {
                Label label = sender as Label;
                // The count starts from zero and is rebuilt in the loop, so earlier taps are not
                // added on top of it.
                objApprovalDataListViewModel.SelectedItemCount = 0;
                // Any loading popup still open is hidden before the new one is shown.
                await CommonAlerts.HideLodingPopup();
                await CommonAlerts.ShowLoadingPopup("Please Wait...");
                // For "Time Card" with no rows in the chosen year, the loop is skipped, so only
                // the count reset and the label branch below take effect.
                if (Header != "Time Card" || YearfilteredList.Count() != 0)
                {
                    if (Header == "Time Card")
                    {
                        // From here on SegmentList refers to the year-filtered rows, until a
                        // segment switch, a year click or a new bind assigns it again.
                        SegmentList = YearfilteredList;
                    }

                    for (int i = 0; i < SegmentList.Count(); i++)
                    {
                        ApprovalCenter.Model.ServiceModel.Attribute childs = SegmentList.ElementAt(i)[0];

                        // With segments on, only rows whose Segment matches the text of the
                        // selected option, ignoring case, are changed. SegmentList is normally
                        // filtered that way already, so this is a second check.
                        if (objApprovalDataListViewModel.UIConfig.Tuple.IsSegmentRequired)
                        {
                            if (childs.Segment.ToLower() == SegmentControl.Children[SegmentControl.SelectedSegment].Text.ToLower())
                            {
                                childs.IsSelected = label.Text.ToLower() == "unselect all";
                            }
                        }
                        else
                        {
                            childs.IsSelected = label.Text.ToLower() == "unselect all";
                        }
                        if (label.Text.ToLower() == "unselect all")
                        {
                            objApprovalDataListViewModel.SelectedItemCount += 1;
                            // Both lists are rebuilt from the whole scope in the same order, which
                            // keeps the index pairing. The assignment repeats on each pass with
                            // the same result.
                            SelectedRequestedId = SegmentList.Select(f => f.First().RequestID).ToList();
                            SelectedRoleId = SegmentList.Select(f => f.First().RoleID).ToList();
                        }
                    }
                }
                // The label text alone decides IsSelectAll. The popup handlers later use that flag
                // to choose between popping the page and reloading it.
                if (label.Text.ToLower() == "select all")
                {
                    objApprovalDataListViewModel.SelectedItemCount = 0;
                    SelectedRequestedId.Clear();
                    SelectedRoleId.Clear();
                    objApprovalDataListViewModel.IsSelectAll = false;
                }
                else
                {
                    objApprovalDataListViewModel.IsSelectAll = true;
                }
                ShowHideApproveRejectButton();
                await CommonAlerts.HideLodingPopup();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                await CommonAlerts.ShowAlert("Please Wait...", 2000);
            }
        }

        private void ListviewItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing SelectedItem stops the ListView from keeping a highlighted row. Rows are
            // ticked through the tap gesture on each cell, not through ListView selection.
            try
            {
                (sender as ListView).SelectedItem = null;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return;
            }
        }

        #region Get UI Configurations and List Data

        /// <summary>
        /// Loads the page in two stages, configuration and then list, and runs again after each
        /// approve or reject. On a normal load both come from the web service. When
        /// DataModel.IsApprovalActionDone is set, the cached DataModel.UIConfigDataModel is reused
        /// and the list is not fetched again; the handled rows are removed from the response held
        /// in memory instead. An ErrorID of 1 is the only value that leads to binding, and 222
        /// sends the user to the PIN screen. Being async void, it cannot be awaited by callers and
        /// catches its own errors.
        /// </summary>
        async void GetUIConfigurationsAndListData()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    // Kept on the view model because BindUpdatedIndirectRequest reuses this
                    // request object later with a different Directflag.
                    objApprovalDataListViewModel.ApprovalListConfigurationRequest = new ApprovalListConfigurationRequest()
                    {
                        AppID = DataModel.SelectedAppID,
                        SessionID = DataModel.SessionId,
                        Token = DataModel.Token,

                    };
                    await CommonAlerts.ShowLoadingPopup("Fetching details...Please Wait");

                    ///// Get UI Configurations /////
                    if (!DataModel.IsApprovalActionDone)
                    {
                        // Only a normal load asks the service for the configuration; the reload
                        // after an action takes the copy cached on the first success.
                        objApprovalDataListViewModel.UIConfig = await WebServiceMethods.GetApprovalDetailListUIConfigurations(objApprovalDataListViewModel.ApprovalListConfigurationRequest);
                    }
                    else
                    {
                        objApprovalDataListViewModel.UIConfig = DataModel.UIConfigDataModel;
                    }

                    if (objApprovalDataListViewModel.UIConfig != null && objApprovalDataListViewModel.UIConfig.ErrorID == 1)
                    {
                        // Cached so the reload after an action can use the configuration without a
                        // new call.
                        DataModel.UIConfigDataModel = objApprovalDataListViewModel.UIConfig;

                        if (objApprovalDataListViewModel.UIConfig.Tuple.IsSegmentRequired)
                        {
                            // Colours follow the system theme as read on this call. A theme change
                            // after that is picked up only on the next load.
                            SegmentControl.BackgroundColor = AppInfo.RequestedTheme == AppTheme.Light ? Color.White : Color.FromHex("#262525");
                            SegmentControl.BorderColor = Color.FromHex("#0070ad");
                            SegmentControl.TintColor =Color.FromHex("#0070ad");
                            SegmentControl.Margin = new Thickness(0, 10, 0, 0);
                            SegmentControl.BorderWidth = 2;
                            SegmentControl.HorizontalOptions = LayoutOptions.CenterAndExpand;
                            SegmentControl.WidthRequest = 200;

                            // The segments are added once. The method runs again after every
                            // action, and without the guard the same segments would be added again.
                            if (SegmentControl.Children.Count() == 0)
                            {
                                foreach (string sData in DataModel.UIConfigDataModel.Tuple.Segment)
                                {
                                    // At most three options are added: the check passes at Count
                                    // 0, 1 and 2, so any further entries in Segment are ignored.
                                    if (SegmentControl.Children.Count <= 2)
                                    {
                                        SegmentControl.Children.Add(new Plugin.Segmented.Control.SegmentedControlOption
                                        {
                                            Text = sData,
                                            HeightRequest = 50

                                        });

                                        SegmentControl.TextColor = AppInfo.RequestedTheme == AppTheme.Light ? Color.FromHex("#0070AD") : Color.White;

                                    }
                                }
                                if (Header == "Time Card")
                                {
                                    // Time Card shows the year radio buttons, with Year[1] on the
                                    // current-year button and Year[0] on the previous-year one.
                                    // This needs at least two entries in Year.
                                    yearfilter.IsVisible = true;
                                    //parse int to string
                                    rdoCurrentYear.Text = DataModel.UIConfigDataModel.Tuple.Year[1].ToString();
                                    rdoPriviousYear.Text = DataModel.UIConfigDataModel.Tuple.Year[0].ToString();
                                }
                                // The control is attached to segmentGrid and the handler is
                                // subscribed only while it has no parent, so a reload does not
                                // subscribe twice.
                                if (SegmentControl.Parent == null)
                                {
                                    this.segmentGrid.Children.Add(SegmentControl);
                                    SegmentControl.OnSegmentSelected += SegmentedControl_OnSegmentSelected;
                                }

                            }
                            SegmentControl.IsVisible = true;
                            // The reject flag is taken from the configuration only when segments
                            // are used. Otherwise it keeps its earlier value until a row tap or
                            // ShowHideApproveRejectButton changes it.
                            objApprovalDataListViewModel.IsRejectRequired = objApprovalDataListViewModel.UIConfig.Tuple.IsRejectButtonRequired;

                        }
                    }
                    else
                    {
                        // ErrorID 222 sends the user back to the PIN screen by replacing MainPage.
                        // With no configuration (none came, or the service refused) the list
                        // cannot be built, so the page says so.
                        if (objApprovalDataListViewModel.UIConfig?.ErrorID.ToString() == "222")
                        {
                            await CommonAlerts.ShowAlert(objApprovalDataListViewModel.UIConfig.Message.ToString(), 2000);
                            App.Current.MainPage = new NavigationPage(new PinAuthentication.Views.MainPinPage(false));
                        }
                        else
                        {
                            await CommonAlerts.HideLodingPopup();
                            DisplayUnableToProcesMessage();
                            return;
                        }
                    }

                    ///// Get List Data /////
                    if (Header == "Time Card")
                    {
                        // Time Card lists are requested per segment, so the text of the selected
                        // option goes out as Directflag.
                        objApprovalDataListViewModel.ApprovalListConfigurationRequest.Directflag = SegmentControl.Children[SegmentControl.SelectedSegment].Text;
                    }
                    // When DataModel.GroupListModel holds a list and no action is pending, no list
                    // call is made here at all.
                    if (DataModel.GroupListModel == null || DataModel.IsApprovalActionDone)
                    {
                        if (!DataModel.IsApprovalActionDone)
                        {
                            // The service call runs inside Task.Run, off the UI thread. Awaiting
                            // it brings control back here before the popup is hidden and the data
                            // is bound.
                            await Task.Run(async () =>
                            {
                                objApprovalDataListViewModel.ApprovalDetailsResponse = await WebServiceMethods.GetApprovalDetailList(objApprovalDataListViewModel.ApprovalListConfigurationRequest);
                            });
                            await CommonAlerts.HideLodingPopup();
                            if (objApprovalDataListViewModel.ApprovalDetailsResponse != null && objApprovalDataListViewModel.ApprovalDetailsResponse.ErrorID == 1)
                            {
                                await BindAndDisplayData();
                            }
                            else if (objApprovalDataListViewModel.ApprovalDetailsResponse?.ErrorID.ToString() == "222")
                            {
                                await CommonAlerts.ShowAlert(objApprovalDataListViewModel.ApprovalDetailsResponse.Message.ToString(), 2000);
                                App.Current.MainPage = new NavigationPage(new PinAuthentication.Views.MainPinPage(false));
                            }
                            else if (DataModel.RequestCount == "0" || objApprovalDataListViewModel.ApprovalDetailsResponse?.Tuple == null || objApprovalDataListViewModel.ApprovalDetailsResponse == null)
                            {
                                // Among the failures, this branch is reached when the response is
                                // missing, has no Tuple, or DataModel.RequestCount is "0". Any
                                // other non-success reply that has a Tuple shows nothing new.
                                EmptyGrid.IsVisible = true;
                            }

                        }
                        else
                        {

                            // This step runs after an approve or reject. Any row whose first
                            // attribute's RequestID is in StoredRequestIDs is dropped, and
                            // SelectedItemCount goes down by one for each dropped row that was
                            // selected. The walk goes backward so a removal skips no row.
                            for (int index = objApprovalDataListViewModel.ApprovalDetailsResponse.Tuple.Count() - 1; index >= 0; index--)
                            {
                                for (int i = 0; i < DataModel.StoredRequestIDs.Count(); i++)
                                {
                                    // Only the first Attribute of each row is compared, because it
                                    // carries the RequestID and the selection flag for the whole
                                    // row.
                                    if (DataModel.StoredRequestIDs[i] == objApprovalDataListViewModel.ApprovalDetailsResponse.Tuple[index].Attributes[0].RequestID)
                                    {
                                        if (objApprovalDataListViewModel.ApprovalDetailsResponse.Tuple[index].Attributes[0].IsSelected)
                                        {
                                            objApprovalDataListViewModel.SelectedItemCount -= 1;
                                        }
                                        objApprovalDataListViewModel.ApprovalDetailsResponse.Tuple.RemoveAt(index);
                                        // The handled request leaves both ID lists at the same
                                        // index, so the rows still ticked keep their pairs.
                                        int selected = SelectedRequestedId.IndexOf(DataModel.StoredRequestIDs[i]);
                                        if (selected >= 0)
                                        {
                                            SelectedRequestedId.RemoveAt(selected);
                                            SelectedRoleId.RemoveAt(selected);
                                        }
                                        // Without the break, the scan would go on comparing
                                        // Tuple[index], which after the removal is the next row or
                                        // lies past the end.
                                        break;
                                    }

                                }
                            }

                            // The count left after pruning decides the buttons. With nothing
                            // ticked they are hidden; otherwise ShowHideApproveRejectButton sets
                            // them against the current scope.
                            if (objApprovalDataListViewModel.SelectedItemCount == 0)
                            {
                                StackApproveReject.IsVisible = false;
                            }
                            else
                            {
                                StackApproveReject.IsVisible = true;
                                ShowHideApproveRejectButton();
                            }

                            // Clearing the IDs and the flag makes the next call of this method a
                            // normal load, with fresh service calls.
                            DataModel.StoredRequestIDs = null;
                            DataModel.IsApprovalActionDone = false;
                            await CommonAlerts.HideLodingPopup();
                            // BindAndDisplayData rebuilds GroupList and the filtered lists from
                            // the pruned response.
                            await BindAndDisplayData();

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
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                await CommonAlerts.HideLodingPopup();
            }
        }
        #endregion


        /// <summary>
        /// Fetches the list again for the selected segment; it is used when a Time Card segment
        /// changes. It reuses the request object built by GetUIConfigurationsAndListData with only
        /// Directflag changed. Success binds the data, ErrorID 222 goes to the PIN screen, and any
        /// other result, null included, shows the empty view. It does not look at
        /// DataModel.IsApprovalActionDone.
        /// </summary>
        public async Task BindUpdatedIndirectRequest()
        {
            try
            {
                await CommonAlerts.ShowLoadingPopup("Fetching details...Please Wait");
                objApprovalDataListViewModel.ApprovalListConfigurationRequest.Directflag = SegmentControl.Children[SegmentControl.SelectedSegment].Text;

                objApprovalDataListViewModel.ApprovalDetailsResponse = await WebServiceMethods.GetApprovalDetailList(objApprovalDataListViewModel.ApprovalListConfigurationRequest);
                if (objApprovalDataListViewModel.ApprovalDetailsResponse != null && objApprovalDataListViewModel.ApprovalDetailsResponse.ErrorID == 1)
                {
                    await BindAndDisplayData();
                }
                else if (objApprovalDataListViewModel.ApprovalDetailsResponse?.ErrorID.ToString() == "222")
                {
                    await CommonAlerts.ShowAlert(objApprovalDataListViewModel.ApprovalDetailsResponse.Message.ToString(), 2000);
                    App.Current.MainPage = new NavigationPage(new PinAuthentication.Views.MainPinPage(false));
                }
                else
                {
                    EmptyGrid.IsVisible = true;
                }
                await CommonAlerts.HideLodingPopup();
            }
            catch(Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                await CommonAlerts.HideLodingPopup();
            }
        }

        /// <summary>
        /// Turns the current response into list rows. A cached DataModel.GroupListModel takes
        /// priority and is bound directly. Otherwise the first row shapes the cell template, and
        /// every ResponseData becomes a Grouping keyed by itself with its Attributes as items. The
        /// source is then all rows when segments are off, the selected segment's rows when they are
        /// on, and for "Time Card" the year-filtered rows through LoadDefaultYearSelectedData. An
        /// empty Tuple clears the list and shows the empty view; a null Tuple or an ErrorID other
        /// than 1 shows the go-back message.
        /// </summary>
        private async Task BindAndDisplayData()
        {
            try
            {
                if (DataModel.GroupListModel == null)
                {
                    if (objApprovalDataListViewModel.ApprovalDetailsResponse.ErrorID == 1)
                    {

                        objApprovalDataListViewModel.ApprovalList = objApprovalDataListViewModel.ApprovalDetailsResponse.Tuple;
                        if (objApprovalDataListViewModel.ApprovalDetailsResponse.Tuple != null)
                        {
                            if (objApprovalDataListViewModel.ApprovalDetailsResponse.Tuple.Count > 0)
                            {
                                // Only the first row is looked at, so every row is laid out as if
                                // it had the same RequestData fields. Once built, the item
                                // template is reused on later calls.
                                CreateDataTemplate(objApprovalDataListViewModel.ApprovalList.First());
                                GroupList = new ObservableCollection<Grouping<ResponseData, Attribute>>();

                                for (int i = 0; i < objApprovalDataListViewModel.ApprovalList.Count; i++)
                                {
                                    var info = new Grouping<ResponseData, Attribute>(objApprovalDataListViewModel.ApprovalList[i], objApprovalDataListViewModel.ApprovalList[i].Attributes);

                                    GroupList.Add(info);
                                }

                                if (objApprovalDataListViewModel.UIConfig.Tuple.IsSegmentRequired)
                                {

                                    // Case-insensitive match of each row's first Segment against
                                    // the selected option. Example: with the option text "B" and
                                    // rows whose Segment is "b", "A" and "B", SegmentList yields
                                    // the first and the third. The query is deferred and reads the
                                    // selected option each time it is enumerated.
                                    SegmentList = GroupList.Where(f => f.First().Segment.ToLower() == SegmentControl.Children[SegmentControl.SelectedSegment].Text.ToLower());

                                    if (SegmentList.Count() == 0)
                                    {
                                        EmptyGrid.IsVisible = true;

                                    }
                                    else
                                    {
                                        EmptyGrid.IsVisible = false;
                                    }

                                    if (Header == "Time Card")
                                    {
                                        LoadDefaultYearSelectedData();
                                    }
                                    else
                                    {
                                        DynamicListView.ItemsSource = SegmentList;

                                    }
                                }
                                else
                                {
                                    SegmentList = GroupList;
                                    DynamicListView.ItemsSource = SegmentList;

                                }

                            }
                            else
                            {
                                // An empty list clears the ListView; its element type plays no
                                // part.
                                DynamicListView.ItemsSource = new List<ApprovalListDetailsResponse>();
                                EmptyGrid.IsVisible = true;

                            }
                        }
                        else
                        {
                            DisplayUnableToProcesMessage();
                        }

                    }
                    else
                    {
                        DisplayUnableToProcesMessage();
                    }
                }
                else
                {
                    // The cached grouped list is bound as it is. GroupList and SegmentList are
                    // left untouched, so taps and the button logic still work on their earlier
                    // contents.
                    DynamicListView.ItemsSource = DataModel.GroupListModel;
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                await CommonAlerts.HideLodingPopup();
            }
        }

        /// <summary>
        /// Tells the user the request could not be processed and takes them back a page. On Android
        /// it goes through the IAlert dependency service and pops when its Action event fires; the
        /// handler is attached after ShowAlert is called. On iOS it uses DisplayAlert on the main
        /// thread.
        /// </summary>
        void DisplayUnableToProcesMessage()
        {
            if (Device.RuntimePlatform == "Android")
            {
                // Android
                IAlert objAlert = DependencyService.Get<IAlert>();
                objAlert.ShowAlert("Approval Center", "We are unable to process your request at this moment. Please try again later.", "GO BACK");
                objAlert.Action += (sender, e) =>
                {
                    try
                    {
                        Navigation.PopAsync();
                    }
                    catch (Exception ex)
                    {
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                        return;
                    }
                };
            }
            else
            {
                // iOS
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // With accept set to null only the "GO BACK" button exists. That cancel button
                    // makes DisplayAlert return false, which triggers the pop.
                    if (!await this.DisplayAlert("Approval Center", "We are unable to process your request at this moment. Please try again later.", null, "GO BACK"))
                    {
                        await this.Navigation.PopAsync();
                    }
                });
            }
        }


        /// <summary>
        /// Item template built on the first call of CreateDataTemplate and kept for the life of the
        /// page, so the field layout stays fixed to the first row seen.
        /// </summary>
        DataTemplate personDataTemplate;
        /// <summary>
        /// Builds the item and group header templates in code and registers them on the ListView.
        /// Each item cell is a bordered card: a tick image in column 0 that follows IsSelected, a
        /// grid of field names and values in column 1, an arrow to DetailsPage in column 2, and an
        /// attachment note across a second row. Field rows are bound by position (RequestData[i]),
        /// using the count and types of the sample row passed in.
        /// </summary>
        private void CreateDataTemplate(ApprovalCenter.Model.ServiceModel.ResponseData obj)
        {

            try
            {
                if (personDataTemplate == null)
                {
                    var data = obj.Attributes.First();
                    // The sample's field count is captured once. Every cell created later gets
                    // this many grid rows and index bindings, whatever its own RequestData holds.
                    var innerListCount = data.RequestData.Count();


                    personDataTemplate = new DataTemplate(() =>
                    {

                        ContentViewWithBorder con = new ContentViewWithBorder
                        {

                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            BackgroundColor = AppInfo.RequestedTheme== AppTheme.Light ?Color.White: Color.FromHex("#262525"),
                            CornerRadius = 5,
                            Margin = new Thickness(10, 0, 10, 10),
                            Padding = new Thickness(0, 0)
                        };
                        Grid gridWithChildren = new Grid
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            BackgroundColor = Color.Transparent,
                            Padding = new Thickness(7, 0, 5, 0),
                            ColumnDefinitions = new ColumnDefinitionCollection() {
                                new ColumnDefinition{Width =GridLength.Auto },
                                new ColumnDefinition{Width =GridLength.Star },
                                new ColumnDefinition{Width =GridLength.Auto },
                        },
                            RowDefinitions = new RowDefinitionCollection()
                        {
                            new RowDefinition {Height=GridLength.Auto},
                            new RowDefinition { Height=GridLength.Auto }
                        },
                        };
                        Image imgcheck = new Image()
                        {
                            VerticalOptions = LayoutOptions.Start,
                            WidthRequest = 20,
                            HeightRequest = 20,
                            Margin = new Thickness(10, 15, 0, 0),
                        };
                        // The image source comes from IsSelected through
                        // BoolToImageSourceConverter, so the tick reflects the state kept on the
                        // Attribute.
                        imgcheck.SetBinding(Image.SourceProperty, new Binding("IsSelected", converter: new BoolToImageSourceConverter()));

                        TapGestureRecognizer imageTapRecognizer = new TapGestureRecognizer();
                        // The tap recognizer sits on the whole card grid, not only on the image.
                        gridWithChildren.GestureRecognizers.Add(imageTapRecognizer);
                        // The "." binding hands the cell's Attribute to the recognizer as
                        // CommandParameter, which the Tapped handler reads back from
                        // TappedEventArgs.Parameter.
                        imageTapRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                        // Toggles one row. The row is found in GroupList by RequestID and its
                        // first Attribute is flipped. A tick adds one to the count and appends the
                        // request's ID pair; an untick subtracts one and removes those values.
                        // ShowHideApproveRejectButton then compares the count with the scope.
                        imageTapRecognizer.Tapped += (sender, e) =>
                        {
                            var parameter = (e as TappedEventArgs).Parameter;
                            var attribute = parameter as ApprovalCenter.Model.ServiceModel.Attribute;

                            int index = GroupList.IndexOf(GroupList.Where(f => f.First().RequestID == attribute.RequestID).FirstOrDefault());
                            Attribute child = GroupList[index][0];
                            child.IsSelected = !child.IsSelected;

                            if (Header == "Time Card")
                            {
                                // For Time Card the scope is the year-filtered rows, so the button
                                // logic counts only the rows on screen.
                                SegmentList = YearfilteredList;
                            }

                            if (child.IsSelected)
                            {
                                // Time Card and LMS allow reject on a new tick.
                                // ShowHideApproveRejectButton narrows this again when more than
                                // one row is ticked.
                                if (Header == "Time Card" || Header == "LMS")
                                {
                                    objApprovalDataListViewModel.IsRejectRequired = true;
                                }
                                objApprovalDataListViewModel.SelectedItemCount += 1;
                                SelectedRequestedId.Add(child.RequestID);
                                SelectedRoleId.Add(child.RoleID);
                            }
                            else
                            {
                                // Any untick means not every row is ticked, so the header button
                                // goes back to "Select All".
                                UCNavigation.ResetSelectButton("Select All");
                                objApprovalDataListViewModel.SelectedItemCount -= 1;
                                SelectedRequestedId.Remove(child.RequestID);
                                SelectedRoleId.Remove(child.RoleID);
                            }
                            ShowHideApproveRejectButton();
                        };
                        gridWithChildren.Children.Add(imgcheck, 0, 0);

                        var attachmentFrame = new Frame();
                        var attachmentContent = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = {
                                new Image(){Source="infoicon.png",HeightRequest = 20,HorizontalOptions=LayoutOptions.Start ,VerticalOptions =LayoutOptions.Center },
                                new Label(){Text = "Attachment available on LMS Portal only.",TextColor=Color.FromHex("#860864"),FontSize=14, HorizontalOptions=LayoutOptions.StartAndExpand,
                                VerticalOptions=LayoutOptions.Center},
                        },

                        };

                        // A note shown under the fields of rows that flag an attachment. Its
                        // visibility is set per item in the BindingContextChanged handler below.
                        attachmentFrame = new Frame
                        {
                            Content = attachmentContent,
                            BorderColor = Color.FromHex("#88D5ED"),
                            BackgroundColor = Color.FromHex("#EDFBFF"),
                            Margin = new Thickness(10, 0, 20, 20),
                            HeightRequest = 30,
                            Padding = new Thickness(5),
                        };
                        // A "." Binding makes the frame share the cell's Attribute.
                        // BindingContextChanged then fires each time a recycled cell gets a new
                        // item.
                        attachmentFrame.SetBinding(BindingContextProperty, new Binding("."));

                        // Example: a row whose last RequestData entry has FieldType "Flag" and
                        // FieldValue "True" shows the note. "true" in lower case, a different last
                        // field type or any other value hides it, because both comparisons are
                        // exact and case-sensitive.
                        attachmentFrame.BindingContextChanged += (sender, e) =>
                        {
                            var attachFrameBindingContext = (sender as Frame).BindingContext;
                            var attribute = attachFrameBindingContext as Attribute;
                            var item = GroupList.IndexOf(GroupList.Where(f => f.First().RequestID == attribute.RequestID).FirstOrDefault());
                            if (attribute.RequestData.LastOrDefault().FieldType == "Flag" && attribute.RequestData.LastOrDefault().FieldValue == "True")
                            {
                                attachmentFrame.IsVisible = true;
                            }
                            else
                            {
                                attachmentFrame.IsVisible = false;
                            }

                        };


                        // Horizontal stack holding the field grid; it fills column 1 of the card.
                        StackLayout vSL = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            BackgroundColor = Color.Transparent,
                            Padding = new Thickness(5, 10, 5, 10),
                        };

                        // Three columns: names, a fixed 10-unit column for the colon, and values.
                        // The two text columns share the remaining width equally.
                        var grid = new Grid
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            RowDefinitions = new RowDefinitionCollection(),
                            ColumnDefinitions = new ColumnDefinitionCollection{
                                new ColumnDefinition{Width=GridLength.Star},
                                new ColumnDefinition{Width=10},
                                new ColumnDefinition{Width=GridLength.Star},
                            },
                        };

                        for (int i = 0; i < innerListCount; i++)
                        {
                            // One row per field: a fixed height of 30 on iOS and sized to content
                            // elsewhere. Fields that are not labels leave their row empty, and on
                            // iOS that row still takes 30.
                            grid.RowDefinitions.Add(new RowDefinition { Height = Device.RuntimePlatform == "iOS" ? new GridLength(30) : GridLength.Auto });
                        }

                        for (int i = 0; i < innerListCount; i++)
                        {
                            // Only fields typed "Label" on the sample row get cells. The name goes
                            // to column 0, a colon to column 1, and the value to column 2, cut off
                            // at the end when too long.
                            if (data.RequestData[i].FieldType == "Label")
                            {
                                var fieldNameLabel = new Label
                                {
                                    Style = (Style)Application.Current.Resources["LblReg14"],
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                    FontAttributes=FontAttributes.None,
                                };
                                // Bound by index, so the label shows the i-th field name of
                                // whichever Attribute the cell displays.
                                fieldNameLabel.SetBinding(Label.TextProperty, "RequestData[" + i + "].FieldName", stringFormat: "{0}");
                                grid.Children.Add(fieldNameLabel, 0, i);

                                grid.Children.Add(new Label
                                {
                                    Text = ":",
                                    Style = (Style)Application.Current.Resources["LblReg14"],
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                    VerticalTextAlignment = TextAlignment.Start,
                                }, 1, i);

                                var fieldValueLabel = new Label
                                {
                                    Style = (Style)Application.Current.Resources["LblReg14"],
                                    LineBreakMode = LineBreakMode.TailTruncation,
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                };
                                fieldValueLabel.SetBinding(Label.TextProperty, "RequestData[" + i + "].FieldValue");
                                grid.Children.Add(fieldValueLabel, 2, i);
                                vSL.Children.Add(grid);
                            }
                        }



                        // Row 0 holds the tick, the fields and the arrow. Row 1 holds the
                        // attachment note across all three columns.
                        gridWithChildren.Children.Add(vSL, 1, 0);

                        gridWithChildren.Children.Add(attachmentFrame, 0, 1);

                        Grid.SetColumnSpan(attachmentFrame, 3);

                        Image arrowImage = new Image()
                        {
                            Source = "arrowright.png",
                            HeightRequest = 30,
                            Aspect = Aspect.AspectFit,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.End,
                            Margin = new Thickness(10),
                        };

                        TapGestureRecognizer arrowTapRecognizer = new TapGestureRecognizer();
                        arrowImage.GestureRecognizers.Add(arrowTapRecognizer);
                        arrowTapRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                        // Opens DetailsPage for the tapped row under the DataModel.IsBusy guard.
                        // Time Card also passes the row's last RequestData entry; other pages pass
                        // null. PushAsync is not awaited, so IsBusy is reset as soon as the push
                        // has started.
                        arrowTapRecognizer.Tapped += (sender, e) =>
                        {
                            if (!DataModel.IsBusy)
                            {
                                DataModel.IsBusy = true;
                                var parameter = (e as TappedEventArgs).Parameter;
                                var attribute = parameter as ApprovalCenter.Model.ServiceModel.Attribute;

                                if (Header == "Time Card")
                                {
                                    Navigation.PushAsync(new ApprovalCenter.Views.DetailsPage(attribute.RequestID.ToString(), Header, attribute.RequestData.LastOrDefault()));
                                }
                                else
                                {
                                    Navigation.PushAsync(new ApprovalCenter.Views.DetailsPage(attribute.RequestID, Header, null));
                                }

                                DataModel.IsBusy = false;
                            }
                        };

                        gridWithChildren.Children.Add(arrowImage, 2, 0);

                        con.Content = gridWithChildren;


                        return new ViewCell
                        {
                            View = con
                        };
                    });


                }

                // The group header template is rebuilt on each call from IsGroupingRequired. With
                // grouping on it is a silver bar showing the group key's EmpEmailID; otherwise it
                // is an empty cell one unit high.
                var headerTemplate = new DataTemplate();

                if (objApprovalDataListViewModel.UIConfig.Tuple.IsGroupingRequired)
                {
                    headerTemplate = new DataTemplate(() =>
                    {

                        Grid grid = new Grid
                        {
                            BackgroundColor = Color.Silver,
                            Padding = 20,
                            Margin = new Thickness(0, 20, 0, 0),
                        };

                        Label lbl = new Label
                        {
                            TextColor = Color.Black,
                            FontAttributes = FontAttributes.Bold
                        };


                        // Key is the ResponseData the Grouping was built from, so the header shows
                        // that row's EmpEmailID.
                        lbl.SetBinding(Label.TextProperty, "Key.EmpEmailID");
                        grid.Children.Add(lbl);



                        return new ViewCell
                        {
                            View = grid,
                        };
                    });
                }
                else
                {
                    headerTemplate = new DataTemplate(() =>
                    {
                        Grid grid = new Grid { HeightRequest = 0 };

                        try
                        {
                            return new ViewCell { View = grid, Height = 1 };
                        }
                        catch (Exception ex)
                        {
                            return ex;
                        }
                    });


                    // Without grouping, the ListView header is cleared as well.
                    DynamicListView.Header = null;
                }

                // Each key is registered once per page. After the first call the stored templates
                // stay in use, so a header template built on a later call is not registered.
                if (!Resources.ContainsKey("personTemplate"))
                {
                    Resources.Add("personTemplate", personDataTemplate);
                }

                if (!Resources.ContainsKey("HeaderTemplate"))
                {
                    Resources.Add("HeaderTemplate", headerTemplate);
                }

                // The ListView takes its templates from the page resources, so it always shows the
                // first registered pair.
                DynamicListView.ItemTemplate = (DataTemplate)Resources["personTemplate"];

                DynamicListView.GroupHeaderTemplate = (DataTemplate)Resources["HeaderTemplate"];

            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return;
            }
        }

        /// <summary>
        /// Handles a change of segment. With rows ticked the change is refused: an alert asks the
        /// user to act first, and the control is set back to the other option. With nothing ticked,
        /// Time Card fetches the list for the new segment from the service. Other pages filter
        /// GroupList locally and show the empty view when the segment has no rows.
        /// </summary>
        private async void SegmentedControl_OnSegmentSelected(object sender, Plugin.Segmented.Event.SegmentSelectEventArgs e)
        {
            try
            {
                if (objApprovalDataListViewModel.SelectedItemCount > 0)
                {
                    // isRepeated alternates while rows are ticked. One event shows the alert and
                    // sets the control back; the next passes without an alert and resets the flag.
                    if (!isRepeated)
                    {
                        isRepeated = true;
                        await DisplayAlert("Message", "Some items are selected, Please take action", "Ok");
                        // Only two options are flipped back: choosing 0 returns to 1, and choosing
                        // 1 returns to 0.
                        if (e.NewValue == 0)
                        {
                            (sender as Plugin.Segmented.Control.SegmentedControl).SelectedSegment = 1;
                        }
                        else if (e.NewValue == 1)
                        {
                            (sender as Plugin.Segmented.Control.SegmentedControl).SelectedSegment = 0;
                        }
                    }
                    else
                    {
                        isRepeated = false;
                    }
                }
                else
                {
                    // Index of the option just chosen, used below to read its text.
                    var result = ((Plugin.Segmented.Control.SegmentedControl)sender).SelectedSegment;

                    if (Header == "Time Card")
                    {
                        // The list is cleared first, so rows of the old segment are not shown
                        // while the new ones load.
                        DynamicListView.ItemsSource = new List<ApprovalListDetailsResponse>();
                        await BindUpdatedIndirectRequest();
                    }
                    else
                    {
                        // The same deferred filter as in BindAndDisplayData, but using the option
                        // index captured above.
                        SegmentList = GroupList.Where(f => f.First().Segment.ToLower() == SegmentControl.Children[result].Text.ToLower());

                        if (Header != "Time Card")
                        {
                            if (SegmentList.Count() == 0)
                            {
                                EmptyGrid.IsVisible = true;
                            }
                            else
                            {
                                EmptyGrid.IsVisible = false;
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(Header) && Header == "Time Card")
                        {
                            DynamicListView.ItemsSource = SegmentList;
                        }
                        else
                        {
                            DynamicListView.ItemsSource = SegmentList;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return;
            }

        }
        /// <summary>
        /// Alternating flag for SegmentedControl_OnSegmentSelected while rows are ticked.
        /// </summary>
        bool isRepeated = false;

        /// <summary>
        /// Updates data on list selection and showhides Approve and Reject button
        /// </summary>
        private void ShowHideApproveRejectButton()
        {
            // Four cases, decided by the count and the scope. If every row of a non-empty
            // SegmentList is ticked, the header reads "Unselect All" and the buttons show. The
            // other cases are exactly one ticked, more than one ticked, and none ticked; the last
            // resets the header to "Select All" and hides the buttons. For Time Card and LMS,
            // reject is offered only while exactly one row is ticked. Example: three rows in scope
            // with one ticked turns reject on; all three ticked turns reject off and sets
            // "Unselect All"; a scope of one ticked row gives both.
            try
            {
                if (SegmentList.Count() == objApprovalDataListViewModel.SelectedItemCount && (SegmentList.Count() > 0))
                {
                    UCNavigation.ResetSelectButton("Unselect All");
                    if (UCNavigation.HeaderTitle == "Time Card" || UCNavigation.HeaderTitle == "LMS")
                    {
                        if (objApprovalDataListViewModel.SelectedItemCount == 1)
                        {
                            objApprovalDataListViewModel.IsRejectRequired = false;
                            objApprovalDataListViewModel.IsRejectRequired = true;
                            objApprovalDataListViewModel.IsApproveRejectButtonsVisible = true;
                        }
                        else
                        {
                            objApprovalDataListViewModel.IsRejectRequired = false;
                        }
                    }

                    StackApproveReject.IsVisible = true;
                }
                else if (objApprovalDataListViewModel.SelectedItemCount == 1)
                {
                    if (UCNavigation.HeaderTitle == "Time Card" || UCNavigation.HeaderTitle == "LMS")
                    {
                        objApprovalDataListViewModel.IsRejectRequired = false;
                        objApprovalDataListViewModel.IsRejectRequired = true;
                    }
                    StackApproveReject.IsVisible = true;
                    objApprovalDataListViewModel.IsApproveRejectButtonsVisible = true;
                }
                else if (objApprovalDataListViewModel.SelectedItemCount > 1)
                {
                    if (UCNavigation.HeaderTitle == "Time Card" || UCNavigation.HeaderTitle == "LMS")
                    {
                        objApprovalDataListViewModel.IsRejectRequired = false;
                    }
                    objApprovalDataListViewModel.IsApproveRejectButtonsVisible = true;
                    StackApproveReject.IsVisible = true;
                }
                else
                {
                    UCNavigation.ResetSelectButton("Select All");
                    objApprovalDataListViewModel.IsApproveRejectButtonsVisible = false;
                    StackApproveReject.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return;
            }
        }

        /// <summary>
        /// Starts a reject (Decision 0) for the ticked requests. Time Card and LMS open
        /// RejectConfirmationPopup, whose answer and comment arrive in
        /// RejectConfirmationPopup_ActionEvent. Other pages open a yes/no ActionPopup worded for
        /// one request or several. The request is sent only from those handlers, and IsBusy is
        /// released here once the popup is pushed.
        /// </summary>
        protected async void Reject_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (!DataModel.IsBusy)
                    {
                        String actionType = "";
                        DataModel.IsBusy = true;
                        submitApprovalRequest = new SubmitApprovalRequest
                        {
                            AppID = DataModel.SelectedAppID,
                            SessionID = DataModel.SessionId,
                            Token = DataModel.Token,
                            Decision = 0,
                            RequestIDs = SelectedRequestedId.ToArray(),
                        };
                        // Empty IDs are dropped: an ID list of "a", "" and "b" is sent as "a" and
                        // "b".
                        submitApprovalRequest.RequestIDs = submitApprovalRequest.RequestIDs.Where(x => !string.IsNullOrEmpty(x)).ToArray();
                        if (Header == "Time Card" || Header =="LMS")
                        {
                            RejectConfirmationPopup objRejectConfirmationPopup = new RejectConfirmationPopup();
                            objRejectConfirmationPopup.ActionEvent += RejectConfirmationPopup_ActionEvent;
                            await Navigation.PushPopupAsync(objRejectConfirmationPopup);
                        }
                        else
                        {
                            if (objApprovalDataListViewModel.SelectedItemCount > 1)
                            {
                                actionType = "Do you want to reject all the selected requests?";
                            }
                            else
                            {
                                actionType = "Do you want to reject the selected request?";
                            }
                            ActionPopup objActionPopup = new ActionPopup("Alert", actionType);
                            objActionPopup.ActionEvent += ActionPopup_ActionEvent;
                            await Navigation.PushPopupAsync(objActionPopup);
                        }

                        DataModel.IsBusy = false;


                    }
                }
                else
                {
                    await CommonAlerts.ShowAlert("Please check your internet connection", 2000);
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                await this.DisplayAlert("ERROR!", "Something went wrong.Please contact administrator.", "Ok");
            }
        }

        /// <summary>
        /// Starts an approve (Decision 1, IsMultiple 1) for the ticked requests and opens a yes/no
        /// ActionPopup. The request is sent from ActionPopup_ActionEvent. Shift Allowance also
        /// sends one RequestID and RoleID pair per ticked row, built by index from the two ID
        /// lists.
        /// </summary>
        protected async void Approve_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (!DataModel.IsBusy)
                    {
                        var actionType = "";
                        DataModel.IsBusy = true;
                        List<SubmitAppDetailBaseInfoShifts> submitAppDetailBaseInfoShifts = new List<SubmitAppDetailBaseInfoShifts>();
                        // Pairs are made by index, so SelectedRoleId needs at least as many
                        // entries as SelectedRequestedId. A shorter list throws, and the catch
                        // below takes over.
                        for (int i = 0; i < SelectedRequestedId.Count; i++)
                        {
                            var excludeRequestDetails = new SubmitAppDetailBaseInfoShifts
                            {
                                RequestID = SelectedRequestedId[i],
                                RoleID = SelectedRoleId[i]
                            };
                            submitAppDetailBaseInfoShifts.Add(excludeRequestDetails);
                        }
                        submitApprovalRequest = new SubmitApprovalRequest
                        {
                            AppID = DataModel.SelectedAppID,
                            SessionID = DataModel.SessionId,
                            Token = DataModel.Token,
                            Decision = 1,
                            RequestIDs = SelectedRequestedId.ToArray(),
                            IsMultiple = 1,
                            Comments = null,

                        };
                        submitApprovalRequest.RequestIDs = submitApprovalRequest.RequestIDs.Where(x => !string.IsNullOrEmpty(x)).ToArray();
                        // Only Shift Allowance attaches the pairs; other pages send the plain ID
                        // array.
                        if (Header == "Shift Allowance")
                        {
                            submitApprovalRequest.SubmitAppDetailBaseInfoShifts = submitAppDetailBaseInfoShifts;
                        }
                        // The wording compares the count with the scope. With 4 of 4 ticked it
                        // asks about all of them, with 2 of 4 about the selected requests, and
                        // with 1 about the single request. A scope of one ticked row counts as
                        // all.
                        if (objApprovalDataListViewModel.SelectedItemCount == SegmentList.Count())
                        {
                            actionType = "Do you want to approve all the selected requests?";
                        }
                        else if (objApprovalDataListViewModel.SelectedItemCount > 1)
                        {
                            actionType = "Do you want to approve the selected requests?";
                        }
                        else
                        {
                            actionType = "Do you want to approve the selected request?";
                        }

                        ActionPopup objActionPopup = new ActionPopup("Alert", actionType);
                        objActionPopup.ActionEvent += ActionPopup_ActionEvent;
                        await Navigation.PushPopupAsync(objActionPopup);

                    }
                    DataModel.IsBusy = false;
                }
                else
                {
                    await CommonAlerts.ShowAlert("Please check your internet connection", 2000);
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                await CommonAlerts.ShowAlert("Something went wrong.Please contact administrator.", 2000);

            }

        }

        /// <summary>
        /// Answers the reject popup. The sender is a Frame wrapping the pressed Button, and the
        /// Button's text names the choice. Rejectcomment is copied in as Comments first. "Cancel"
        /// only closes the popup; anything else closes it and submits through ActionDetail. If
        /// DataModel.IsApprovalActionDone is then set, the page pops when the list held one request
        /// or Select All covered every row of GroupList. Otherwise GetUIConfigurationsAndListData
        /// reloads and removes the handled rows.
        /// </summary>
        private async void RejectConfirmationPopup_ActionEvent(object sender, EventArgs e)
        {

            try
            {
                var actionbtn = sender as Frame;
                var btn = actionbtn.Content as Button;
                var actionType = btn.Text;
                var bindingctx = btn.BindingContext;
                submitApprovalRequest.Comments = Rejectcomment;

                if (actionType == "Cancel")
                {

                    await Navigation.PopPopupAsync();

                }
                else
                {

                    await Navigation.PopPopupAsync();

                    ActionDetail objActionDetail = new ActionDetail(Navigation, submitApprovalRequest);
                    await objActionDetail.SubmitActionDetails();
                }
                // IsBusy is released whichever button was pressed, Cancel included.
                DataModel.IsBusy = false;

                if (DataModel.IsApprovalActionDone)

                {
                    StackApproveReject.IsVisible = false;
                    // Example: with IsSelectAll true and 5 of 5 rows in GroupList ticked, the page
                    // pops; with 5 of 7 ticked it reloads instead.
                    if ((objApprovalDataListViewModel.ApprovalList.Count == 1) || (objApprovalDataListViewModel.IsSelectAll && (GroupList.Count == objApprovalDataListViewModel.SelectedItemCount)))
                    {
                        await Navigation.PopAsync();
                        DataModel.IsApprovalActionDone = false;
                    }
                    else
                    {
                        GetUIConfigurationsAndListData();
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                DataModel.IsBusy = false;
            }
        }

        /// <summary>
        /// Answers the yes/no popup used for approve, and for reject outside Time Card and LMS.
        /// "no", in any case, only closes the popup. Any other text closes it and submits
        /// submitApprovalRequest through ActionDetail. The same pop-or-reload choice as in
        /// RejectConfirmationPopup_ActionEvent then follows.
        /// </summary>
        private async void ActionPopup_ActionEvent(object sender, EventArgs e)
        {
            try
            {
                var actionbtn = sender as Frame;
                var btn = actionbtn.Content as Button;
                var actionType = btn.Text;
               
                if (actionType.ToLower() == "no")
                {
                    await Navigation.PopPopupAsync();
                }
                else
                {
                    await Navigation.PopPopupAsync();
                    ActionDetail objActionDetail = new ActionDetail(Navigation, submitApprovalRequest);
                    await objActionDetail.SubmitActionDetails();
                }

                DataModel.IsBusy = false;

                if (DataModel.IsApprovalActionDone)
                {
                    StackApproveReject.IsVisible = false;
                    if ((objApprovalDataListViewModel.ApprovalList.Count == 1) || (objApprovalDataListViewModel.IsSelectAll && (GroupList.Count == objApprovalDataListViewModel.SelectedItemCount)))
                    {
                        await Navigation.PopAsync();
                        DataModel.IsApprovalActionDone = false;
                    }
                    else
                    {
                        GetUIConfigurationsAndListData();
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                DataModel.IsBusy = false;
            }
        }

        /// <summary>
        /// Pull to refresh. The built-in spinner is stopped at once and the loading popup is shown
        /// instead. A new request is built for the call, with the selected segment as Directflag
        /// for Time Card; the ticks on the old rows are cleared, and the fresh list is bound.
        /// Afterwards all selection state, IsSelectAll and DataModel.IsApprovalActionDone are
        /// reset, so the page starts with nothing ticked.
        /// </summary>
        async void DynamicListView_Refreshing(object sender, EventArgs e)
        {
            try
            {
                DynamicListView.IsRefreshing = false;
                // This request object is local. The one on the view model, which
                // BindUpdatedIndirectRequest reuses, is left as it was.
                var ApprovalListConfigurationRequest = new ApprovalListConfigurationRequest()
                {
                    AppID = DataModel.SelectedAppID,
                    SessionID = DataModel.SessionId,
                    Token = DataModel.Token
                };

                if (Header == "Time Card")
                {
                    ApprovalListConfigurationRequest.Directflag = SegmentControl.Children[SegmentControl.SelectedSegment].Text;
                }

                await CommonAlerts.ShowLoadingPopup("Fetching details...Please Wait");

                // To reset already selected items count
                objApprovalDataListViewModel.SelectedItemCount = 0;
                // SelectedItemCount was just set to 0, so the check holds on each pass and every
                // row's first Attribute is unticked. When there is no response or no Tuple, the
                // null-conditional Count() makes the comparison false and the loop is skipped.
                for (int i = 0; i < objApprovalDataListViewModel.ApprovalDetailsResponse?.Tuple?.Count(); i++)
                {
                    if (objApprovalDataListViewModel.SelectedItemCount == 0)
                    {
                        objApprovalDataListViewModel.ApprovalDetailsResponse.Tuple[i].Attributes[0].IsSelected = false;
                    }
                }

                objApprovalDataListViewModel.ApprovalDetailsResponse = await WebServiceMethods.GetApprovalDetailList(ApprovalListConfigurationRequest);
               
                await CommonAlerts.HideLodingPopup();

                if (objApprovalDataListViewModel.ApprovalDetailsResponse != null && objApprovalDataListViewModel.ApprovalDetailsResponse.ErrorID == 1)
                {
                    await BindAndDisplayData();
                }
                else if (objApprovalDataListViewModel.ApprovalDetailsResponse.ErrorID.ToString() == "222")
                {
                    await CommonAlerts.ShowAlert(objApprovalDataListViewModel.ApprovalDetailsResponse.Message.ToString(), 2000);
                    App.Current.MainPage = new NavigationPage(new PinAuthentication.Views.MainPinPage(false));
                }

                DataModel.IsApprovalActionDone = false;
                objApprovalDataListViewModel.IsSelectAll = false;
                objApprovalDataListViewModel.SelectedItemCount = 0;
                SelectedRequestedId.Clear();
                SelectedRoleId.Clear();
                ShowHideApproveRejectButton();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                DynamicListView.IsRefreshing = false;                
                try
                {
                    await CommonAlerts.HideLodingPopup();
                }
                catch (Exception exx)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(exx);
                }
                await CommonAlerts.ShowAlert("Something went wrong.Please contact administrator.", 2000);
            }
        }

        #region YearlyFilter

        // This method Loads the data on the load time
        private void LoadDefaultYearSelectedData()
        {
            // Time Card only: applies the checked year to SegmentList and binds the result. The
            // filter runs when the current-year button is checked, or when the previous-year one
            // is checked and the segment index is 0 or 1. With neither checked, the ListView
            // source is not set here. An empty result shows the empty view and clears the count,
            // IsSelectAll and the header button.
            try
            {
                var result = SegmentControl.SelectedSegment;
                if (rdoCurrentYear.IsChecked || (rdoPriviousYear.IsChecked && (result == 0 || result == 1)))

                {
                    SelectedYear = rdoCurrentYear.IsChecked ? rdoCurrentYear.Text : rdoPriviousYear.Text;
                    // A row is kept when any of its Attributes has a Year whose text contains the
                    // chosen text. The match is on a substring, not on equality.
                    YearfilteredList = SegmentList.Where(o => o.Any(p => p.Year.ToString().Contains(SelectedYear.ToLower())));
                    if (!string.IsNullOrWhiteSpace(Header) && Header == "Time Card")
                    {
                        if ((YearfilteredList.Count()) == 0)
                        {
                            EmptyGrid.IsVisible = true;
                            DynamicListView.ItemsSource = new List<ApprovalListDetailsResponse>();
                            objApprovalDataListViewModel.SelectedItemCount = 0;
                            objApprovalDataListViewModel.IsSelectAll = false;
                            UCNavigation.ResetSelectButton("select all");
                        }
                        else
                        {
                            EmptyGrid.IsVisible = false;
                            DynamicListView.ItemsSource = YearfilteredList;
                        }
                    }
                    else
                    {
                        DynamicListView.ItemsSource = YearfilteredList;
                    }
                }

            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return;
            }
        }

        /// <summary>
        /// Switches Time Card rows to the year of the clicked button. With rows ticked the switch
        /// is refused and the radio buttons are flipped back. Otherwise SegmentList is restored to
        /// the full segment if needed. YearfilteredList is then rebuilt for the button's text and
        /// bound, with the empty view shown when no row matches.
        /// </summary>
        private async void PriviousYear_Clicked(object sender, EventArgs e)
        {
            try
            {
                string item = (sender as Plugin.InputKit.Shared.Controls.RadioButton).Text;
                if (objApprovalDataListViewModel.SelectedItemCount > 0)
                {
                    await DisplayAlert("Alert", "Some items are selected, Please take action", "Ok");
                    if (rdoCurrentYear.IsChecked)
                    {
                        rdoPriviousYear.IsChecked = true;
                    }
                    else if (rdoPriviousYear.IsChecked)
                    {
                        rdoCurrentYear.IsChecked = true;
                    }
                }
                else
                {
                    await CommonAlerts.HideLodingPopup();
                    await CommonAlerts.ShowLoadingPopup("Loading");
                    // Select All and row taps can leave SegmentList pointing at YearfilteredList.
                    // Equal counts are taken to mean that case, and the full segment is rebuilt
                    // from GroupList. Example: a segment has 5 rows, 3 of them in the current
                    // year; after a row is ticked and unticked both lists count 3, so SegmentList
                    // returns to 5 rows and the new year is filtered from those.
                    if (YearfilteredList.Count() == SegmentList.Count())
                    {
                        SegmentList = GroupList.Where(f => f.First().Segment.ToLower() == SegmentControl.Children[SegmentControl.SelectedSegment].Text.ToLower());
                    }
                    YearfilteredList = SegmentList.Where(o => o.Any(p => p.Year.ToString().Contains(item.ToLower())));

                    if (!string.IsNullOrWhiteSpace(Header) && Header == "Time Card")

                    {
                        // FirstOrDefault runs the deferred filter only as far as the first match.
                        if ((YearfilteredList.FirstOrDefault()) == null)
                        {
                            EmptyGrid.IsVisible = true;
                            DynamicListView.ItemsSource = new List<ApprovalListDetailsResponse>();

                        }
                        else
                        {
                            EmptyGrid.IsVisible = false;
                            DynamicListView.ItemsSource = YearfilteredList;
                        }
                        await CommonAlerts.HideLodingPopup();
                    }
                    else
                    {
                        DynamicListView.ItemsSource = YearfilteredList;
                        await CommonAlerts.HideLodingPopup();
                    }
                    await CommonAlerts.HideLodingPopup();
                }


            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                await CommonAlerts.HideLodingPopup();
            }
        }

        /// <summary>
        /// Works like PriviousYear_Clicked for the current-year button. With rows ticked, it only
        /// moves the check back to the previous-year button, and only when the current-year one is
        /// checked.
        /// </summary>
        private async void CurrentYear_Clicked(object sender, EventArgs e)
        {
            try
            {
                string item = (sender as Plugin.InputKit.Shared.Controls.RadioButton).Text;

                if (objApprovalDataListViewModel.SelectedItemCount > 0)
                {
                    await DisplayAlert("Alert", "Some items are selected, Please take action", "Ok");
                    if (rdoCurrentYear.IsChecked)
                    {
                        rdoPriviousYear.IsChecked = true;
                    }
                }
                else
                {

                    await CommonAlerts.HideLodingPopup();
                    await CommonAlerts.ShowLoadingPopup("Loading");
                    // The same rebuild as in PriviousYear_Clicked: equal counts mean SegmentList
                    // was left pointing at the year-filtered rows.
                    if (YearfilteredList.Count() == SegmentList.Count())
                    {
                        SegmentList = GroupList.Where(f => f.First().Segment.ToLower() == SegmentControl.Children[SegmentControl.SelectedSegment].Text.ToLower());
                    }
                    YearfilteredList = SegmentList.Where(o => o.Any(p => p.Year.ToString().Contains(item.ToLower())));

                    if (!string.IsNullOrWhiteSpace(Header) && Header == "Time Card")

                    {
                        if ((YearfilteredList.FirstOrDefault()) == null)
                        {
                            EmptyGrid.IsVisible = true;
                            DynamicListView.ItemsSource = new List<ApprovalListDetailsResponse>();

                        }
                        else
                        {
                            EmptyGrid.IsVisible = false;
                            DynamicListView.ItemsSource = YearfilteredList;
                        }
                        await CommonAlerts.HideLodingPopup();
                    }
                    else
                    {
                        DynamicListView.ItemsSource = YearfilteredList;
                        await CommonAlerts.HideLodingPopup();
                    }
                    await CommonAlerts.HideLodingPopup();
                }


            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                await CommonAlerts.HideLodingPopup();
            }
        }

        #endregion

    }
}
