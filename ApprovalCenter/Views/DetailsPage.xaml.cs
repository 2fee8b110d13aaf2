/*
 * Shows the details of one approval request and lets the user approve or reject it. The
 * constructor stores the header and status, then starts GetRequestDetails. That method fetches the
 * request's fields from the web service, turns each field into grid rows according to its
 * FieldType, and then reveals the approve and reject buttons. State is shared through the static
 * view model ObjdetailsPageViewModel and the static DataModel: the radio choice, business unit,
 * role, shift list and total, and the comment typed into the editor all land there. Approve and
 * reject clicks build a SubmitApprovalRequest on the view model and open a confirmation popup. The
 * popup's handler submits the request through ActionDetail and then usually pops this page, with
 * DataModel.IsBusy guarding against repeated taps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using ApprovalCenter.Controls;
using ApprovalCenter.Miscellaneous;
using ApprovalCenter.Model;
using ApprovalCenter.Model.ServiceModel;
using ApprovalCenter.ViewModel;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.InputKit.Shared.Controls;
using PinAuthentication.Views;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using RadioButton = Plugin.InputKit.Shared.Controls.RadioButton;


namespace ApprovalCenter.Views
{
    public partial class DetailsPage : ContentPage
    {
        /// <summary>
        /// Static, so it is shared by every DetailsPage. Each constructor replaces it with that
        /// page's binding context, and all handlers below read and write whichever instance was
        /// assigned last.
        /// </summary>
        public static DetailsPageViewModel ObjdetailsPageViewModel = new DetailsPageViewModel();

        /// <summary>
        /// One radio group for the whole page. Every Radio field adds its options to this group,
        /// and the group is placed in the grid as a single view.
        /// </summary>
        private RadioButtonGroupView radio = new RadioButtonGroupView();
        /// <summary>
        /// Request id read by the approve and reject handlers. GetRequestDetails gets the id as its
        /// own argument instead.
        /// </summary>
        private string _requestID;
        /// <summary>
        /// Static list that is filled from a HoursWorked field and replaced each time one is
        /// loaded. The DetailTable built for it gets this page as its binding context.
        /// </summary>
        public static ObservableCollection<HoursWorkedItems> HoursWorkedTableList { get; set; }
        /// <summary>
        /// Static; set from the row for "Time Card" pages and cleared for the others.
        /// </summary>
        public static string Status;
        /// <summary>
        /// Header text passed to the constructor. The approve and reject handlers compare it with
        /// "Shift Allowance" to decide whether shift data is attached to the submission.
        /// </summary>
        public string header { get; set; }
        /// <summary>
        /// Builds the page for one request: header title and view model first, then the detail
        /// fetch. The status argument is read only when Header is "Time Card".
        /// </summary>
        public DetailsPage(string requestID, string Header, object status)
        {
            try
            {
                InitializeComponent();
                UCNavigation.HeaderTitle = Header;
                // The new view model becomes both the binding context and the static reference, so
                // XAML bindings and the code below work on the same instance.
                BindingContext = new DetailsPageViewModel(); ;
                ObjdetailsPageViewModel = BindingContext as DetailsPageViewModel;
                // Cleared before the check, so a status left by an earlier Time Card page is not
                // sent with this request.
                Status = null;
                if (Header == "Time Card")
                {
                    // If status is not an ApprovalItem, the cast yields null and the dereference
                    // throws. The catch below then reports it, and the rest of the constructor,
                    // including the detail fetch, is skipped.
                    Status = (status as ApprovalItem).FieldValue;

                }
                
                header = Header;
                // Hidden until a successful load fills the grid, so approve and reject cannot be
                // pressed for a request whose details failed to load.
                StackApproveReject.IsVisible = false;
                NavigationPage.SetHasNavigationBar(this, false);
                // Async void: the call runs until its first await and then returns here, so
                // _requestID is assigned while the fetch is still in progress. The fetch itself
                // uses its argument.
                GetRequestDetails(requestID);
                _requestID = requestID;
            }
            catch (Exception ex)
            {
                // Failures in the steps above are only reported to App Center. The page keeps
                // whatever was set before the exception.
                Crashes.TrackError(ex);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Loads the request details and builds the field grid. The outcome depends on ErrorID: 1
        /// builds and shows the grid, 222 sends the user to the PIN page, any other value shows the
        /// server message, and a null response shows a server-error alert. Without a connection,
        /// nothing is requested.
        /// </summary>
        public async void GetRequestDetails(string RequestID)
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    // Status is the static field set by the constructor, so it is null for every
                    // header except "Time Card".
                    ApprovalListConfigurationRequest RequestDetail = new ApprovalListConfigurationRequest()
                    {
                        AppID = DataModel.SelectedAppID,
                        SessionID = DataModel.SessionId,
                        Token = DataModel.Token,
                        RequestID = RequestID,
                    Status = Status
                };

                // This loading popup is hidden near the end of the connected branch or in the
                // catch. The offline branch never shows it.
                await CommonAlerts.ShowLoadingPopup("Fetching details...Please Wait");
                var data = await WebServiceMethods.GetApprovalRequestDetail(RequestDetail);

                    // The first pass over the fields only picks up "Total Hours" for DataModel; if
                    // several fields carry that name, the last one wins. The grid itself is built
                    // in the second pass below.
                    if (data != null && data.ErrorID == 1)
                    {
                        var response = data.Tuple.Attributes[0].RequestData;

                        for (int i = 0; i < response.Count; i++)
                        {
                            if (response[i].FieldName == "Total Hours")
                            {
                                DataModel.TotalHours = response[i].FieldValue;
                            }
                        }
                    }
                    else if (data != null)
                    {

                    }
                    else
                    {
                        // On a null response, nothing is added to the page after this alert, and
                        // the approve and reject buttons stay hidden.
                        await CommonAlerts.ShowAlert("Internal Server Error. Please Contact Administrator", 2000);
                        DataModel.IsBusy = false;

                    }
                    StackLayout layout = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Vertical,
                        BackgroundColor = AppInfo.RequestedTheme == AppTheme.Light ? Color.FromHex("#ffffff") : Color.FromHex("#262525"),
                        Padding = new Thickness(5, 10, 5, 10)
                    };

                    // The background follows the device theme: white for Light, dark grey
                    // otherwise. The same check appears on most of the controls built below.
                    Grid grid = new Grid()
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Margin = new Thickness(10, -10, 10, 10),
                        BackgroundColor = AppInfo.RequestedTheme == AppTheme.Light ? Color.FromHex("#ffffff") : Color.FromHex("#262525"),
                        Padding = new Thickness(10, 10, 10, 20)

                    };
                    grid.RowDefinitions = new RowDefinitionCollection();

                    if (data != null && data.ErrorID == 1)
                    {
                        var response = data.Tuple.Attributes[0].RequestData;
                        // Row spacing is 25 for the LMS header and 35 for every other header. It
                        // reads the header from UCNavigation, which the constructor set.
                        if (UCNavigation.HeaderTitle == "LMS")
                        {
                            grid.RowSpacing= 25;
                        }
                        else
                        {
                            grid.RowSpacing= 35;
                        }
                    // One Auto-height row per field, so field i can be placed at row i. A field
                    // whose type places nothing leaves its row empty, but the row spacing still
                    // applies.
                    for (int i = 0; i < response.Count; i++)
                        {
                            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                        }
                        // Two equal star columns with a fixed 10-unit column between them for the
                        // colon: field name on the left, value on the right.
                        grid.ColumnDefinitions = new ColumnDefinitionCollection()
                        {
                            new ColumnDefinition{Width=new GridLength(5,GridUnitType.Star)},
                            new ColumnDefinition{Width=10},
                            new ColumnDefinition{Width=new GridLength(5,GridUnitType.Star)}
                        };
                        // Each field is tested against every FieldType check in turn, with
                        // case-sensitive comparisons. A type that matches none of them adds
                        // nothing.
                        for (int i = 0; i < response.Count; i++)
                        {
                            // A Label field fills one row: the field name in column 0, a colon in
                            // column 1 and the value in column 2, with word wrap on both text
                            // sides.
                            if (response[i].FieldType == "Label")
                            {
                                StackLayout stackleft = new StackLayout
                                {
                                    Children =
                                    {
                                        new Label
                                        {
                                            Style = (Style)Application.Current.Resources["LblReg14"],
                                            VerticalOptions=LayoutOptions.CenterAndExpand,
                                            LineBreakMode=LineBreakMode.WordWrap,
                                            Margin=new Thickness(0,0,10,0),
                                            HorizontalOptions=LayoutOptions.FillAndExpand,
                                            VerticalTextAlignment=TextAlignment.Center,
                                            Text=response[i].FieldName,
                                            FontAttributes=FontAttributes.None
                                        }
                                    }
                                };

                                grid.Children.Add(stackleft, 0, i);
                                grid.Children.Add(
                                    new Label
                                    {
                                        Style = (Style)Application.Current.Resources["LblReg14"],
                                        VerticalOptions=LayoutOptions.CenterAndExpand,
                                        VerticalTextAlignment=TextAlignment.Center,
                                        Text=":",
                                        FontAttributes=FontAttributes.None
                                    }, 1, i);
                                StackLayout stackright = new StackLayout
                                {
                                    Children =
                                    {
                                        new Label
                                        {
                                            Style = (Style)Application.Current.Resources["LblReg14"],
                                            VerticalOptions=LayoutOptions.CenterAndExpand,
                                            LineBreakMode=LineBreakMode.WordWrap,
                                            VerticalTextAlignment=TextAlignment.Center,
                                            HorizontalOptions=LayoutOptions.FillAndExpand,
                                            Text=response[i].FieldValue,
                                            FontAttributes=FontAttributes.None
                                        }
                                    }
                                };

                                grid.Children.Add(stackright, 2, i);
                            }

                            // A Flag field adds an attachment notice. The notice is always created
                            // and placed, but it is visible only when FieldValue is exactly
                            // "True", so "true" keeps it hidden.
                            if (response[i].FieldType == "Flag")
                            {
                                Frame bView = new Frame()
                                {
                                    Content = new StackLayout
                                    {
                                        Orientation = StackOrientation.Horizontal,
                                        Children =
                                    {
                                        new Image { Source="infoicon.png",HeightRequest=20, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions=LayoutOptions.Start},
                                        new Label {Text="This leave has an attachment that can only be accessed through LMS Portal.", TextColor=Color.FromHex("#860864"), FontSize=14,VerticalOptions=LayoutOptions.EndAndExpand, HorizontalOptions=LayoutOptions.StartAndExpand,LineBreakMode=LineBreakMode.WordWrap,}
                                    }
                                    },
                                    BorderColor = Color.FromHex("#88D5ED"),
                                    BackgroundColor = Color.FromHex("#EDFBFF"),
                                    Padding = new Thickness(5)
                                };
                                grid.Children.Add(bView, 0, i);
                                // Given a column span of 4, so the notice is not limited to the
                                // name column.
                                Grid.SetColumnSpan(bView, 4);
                                if (response[i].FieldValue == "True")
                                {
                                    bView.IsVisible = true;
                                }
                                else
                                {
                                    bView.IsVisible = false;
                                }

                            }

                            // A Radio field puts its caption and colon on row i - 1, the row of
                            // the field before it, and the option group goes in column 2 of that
                            // same row.
                            if (response[i].FieldType == "Radio")
                            {
                                grid.Children.Add(new Label { Style = (Style)Application.Current.Resources["LblReg14"], VerticalTextAlignment = TextAlignment.Center, Text = response[i].FieldName, FontAttributes = FontAttributes.None }, 0, i - 1);
                                grid.Children.Add(new Label { Style = (Style)Application.Current.Resources["LblReg14"], VerticalTextAlignment = TextAlignment.Center, Text = ":", FontAttributes = FontAttributes.None }, 1, i - 1);
                                // Each RadioList key becomes one option. A key whose value is true
                                // starts checked and is recorded as SelectedRadio; if several are
                                // true, the last such key stays in SelectedRadio.
                                foreach (var key in response[i].RadioList.Keys)
                                {

                                    RadioButton rbtn = new RadioButton();
                                    if (response[i].RadioList[key] == true)
                                    {
                                        rbtn.IsChecked = true;
                                        ObjdetailsPageViewModel.SelectedRadio = key;
                                    }
                                    rbtn.Text = key; rbtn.TextFontSize = 14; rbtn.Color = Color.FromHex("#0070ad");
                                rbtn.CircleColor= AppInfo.RequestedTheme == AppTheme.Light ? Color.Black : Color.White;
                                rbtn.TextColor = AppInfo.RequestedTheme == AppTheme.Light ? Color.Black : Color.White;
                                
                                    // Clicks update SelectedRadio and IsEditable through
                                    // RadioButton_Click.
                                    rbtn.Clicked += RadioButton_Click;
                                    radio.Children.Add(rbtn);
                                }
                                // IsEditable is computed here only if the BU hidden field came
                                // earlier; otherwise the Hidden branch computes it when BU
                                // arrives. Either order gives true only for Billable with BU FS,
                                // compared case-insensitively. For example, "BILLABLE" with "fs"
                                // gives true, and "Billable" with any other BU gives false.
                                if (!string.IsNullOrEmpty(ObjdetailsPageViewModel.BU))
                                {
                                    if (ObjdetailsPageViewModel.SelectedRadio.ToLower().Equals("billable") && ObjdetailsPageViewModel.BU.ToLower().Equals("fs"))
                                    {
                                        ObjdetailsPageViewModel.IsEditable = true;
                                    }
                                    else
                                    {
                                        ObjdetailsPageViewModel.IsEditable = false;
                                    }
                                }

                                grid.Children.Add(radio, 2, i - 1);

                            }
                            // Replaces the shift list but adds each Value onto the existing Total
                            // without resetting it first; GetTotal recomputes Total from zero. The
                            // table is added only when the list has items, so an empty list leaves
                            // its row blank.
                            if (response[i].FieldType == "ShiftDetails")
                            {
                                ObjdetailsPageViewModel.ShiftTableList = new ObservableCollection<ShiftItems>();
                                foreach (var res in response[i].ShiftDetails)
                                {
                                    ObjdetailsPageViewModel.ShiftTableList.Add(res);
                                    ObjdetailsPageViewModel.Total += res.Value;
                                }
                                if (response[i].ShiftDetails.Count > 0)
                                {
                                    // InformationTable receives the row count up front and this
                                    // page as its binding context.
                                    View shiftTable = new InformationTable(ObjdetailsPageViewModel.ShiftTableList.Count) { BindingContext=this };

                                    grid.Children.Add(shiftTable, 0, i);
                                    Grid.SetColumnSpan(shiftTable, 4);
                                }
                            }

                            // A HoursWorked field fills the static list and always adds a
                            // DetailTable, even with zero rows.
                            if (response[i].FieldType == "HoursWorked")
                            {
                                HoursWorkedTableList = new ObservableCollection<HoursWorkedItems>();
                                foreach (var res in response[i].HourWorked)
                                {
                                    HoursWorkedTableList.Add(res);
                                }
                                DetailTable hoursTable = new DetailTable(HoursWorkedTableList.Count) { BindingContext=this };
                                grid.Children.Add(hoursTable, 0, i);
                                Grid.SetColumnSpan(hoursTable, 4);
                            }
                            // Hidden fields add nothing visible. BU and roleid, matched
                            // case-insensitively, go to the view model; TotalHours, matched with
                            // exact case, goes to DataModel.
                            if (response[i].FieldType == "Hidden")
                            {
                                if (response[i].FieldName.ToLower().Equals("bu"))
                                {
                                    // Counterpart of the check in the Radio branch, and it runs
                                    // only if the radio field came first. BU is stored afterwards,
                                    // so the Radio branch sees it when the order is reversed.
                                    if (!string.IsNullOrEmpty(ObjdetailsPageViewModel.SelectedRadio))
                                    {
                                        if (response[i].FieldValue.ToLower().Equals("fs") && ObjdetailsPageViewModel.SelectedRadio.ToLower().Equals("billable"))
                                        {
                                            ObjdetailsPageViewModel.IsEditable = true;
                                        }
                                        else
                                        {
                                            ObjdetailsPageViewModel.IsEditable = false;
                                        }
                                    }
                                    ObjdetailsPageViewModel.BU = response[i].FieldValue;
                                }

                                else if (response[i].FieldName.ToLower().Equals("roleid"))
                                {
                                    // RoleID is sent with the shift record on approve and reject.
                                    ObjdetailsPageViewModel.RoleID = response[i].FieldValue;
                                }

                                if (response[i].FieldName.Equals("TotalHours"))
                                {
                                    DataModel.hoursTotal = Convert.ToDouble(response[i].FieldValue);
                                    // Removes the row definition at index 8, whichever row this
                                    // field uses. The grid needs at least nine row definitions
                                    // here; with fewer, RemoveAt throws, and the catch below shows
                                    // the error alert and pops the page.
                                    grid.RowDefinitions.RemoveAt(8);

                                }
                            }

                            // A TextBox field becomes a read-only Description block: a bold
                            // caption, then the value in a 70-high scrolling frame. The block is
                            // hidden when the value is null or empty.
                            if (response[i].FieldType == "TextBox")
                            {
                                StackLayout descLabel = new StackLayout
                                {
                                    Orientation = StackOrientation.Vertical,
                                    Children =
                                    {
                                    new Label{Style = (Style)Application.Current.Resources["LblBold14"],Text="Description", FontAttributes=FontAttributes.None }
                                }

                                };
                                Label descValue = new Label
                                {
                                    Style = (Style)Application.Current.Resources["LblReg14"],
                                    Text = response[i].FieldValue,
                                    TextColor = AppInfo.RequestedTheme == AppTheme.Light ? Color.FromHex("#666666") : Color.FromHex("#FFFFFF")
                                };
                                Frame BView = new Frame()
                                {
                                    Padding = new Thickness(10),
                                    HeightRequest = 70,
                                    BorderColor = Color.LightGray,
                                    BackgroundColor = AppInfo.RequestedTheme == AppTheme.Light ? Color.FromHex("#ECECEC") : Color.FromHex("#4d4d4d"),
                                    Content = new ScrollView { Content = descValue }
                                };
                                descLabel.Children.Add(BView);
                                grid.Children.Add(descLabel, 0, i);
                                Grid.SetColumnSpan(descLabel, 4);
                                if (string.IsNullOrEmpty(response[i].FieldValue))
                                {
                                    descLabel.IsVisible = false;
                                }
                                else
                                {
                                    descLabel.IsVisible = true;
                                }
                            }

                            // An Editor or Editable field adds the comment box. Its presence makes
                            // a comment compulsory for rejection, through the Comment flag set at
                            // the end of this branch.
                            if (response[i].FieldType == "Editor" || response[i].FieldType == "Editable")
                            {
                                StackLayout stackLabel = new StackLayout
                                {
                                    Orientation = StackOrientation.Vertical,
                                    Children =
                                    {
                                    new Label{Style = (Style)Application.Current.Resources["LblBold14"],Text="Comments", FontAttributes=FontAttributes.None }
                                }
                                };
                                // Input is capped at 200 characters, matching the "Max 200
                                // characters" hint added below the frame.
                                Editor commentEditor = new Editor
                                {
                                    Style = (Style)Application.Current.Resources["LblReg14"],
                                    BackgroundColor = AppInfo.RequestedTheme == AppTheme.Light ? Color.FromHex("#ECECEC") : Color.FromHex("#4d4d4d"),
                                    HeightRequest = 130,
                                    MaxLength = 200,
                                    PlaceholderColor= AppInfo.RequestedTheme == AppTheme.Light ? Color.Black : Color.White,
                                };
                                Frame frame = new Frame
                                {
                                    BorderColor = Color.Gray,
                                    Padding = new Thickness(0),
                                    BackgroundColor = AppInfo.RequestedTheme == AppTheme.Light ? Color.Transparent : Color.LightGray,
                                    Content = new StackLayout
                                    {
                                        Children =
                                    {
                                        commentEditor
                                    }
                                    }
                                };
                                if (UCNavigation.HeaderTitle == "LMS" || UCNavigation.HeaderTitle == "Time Card")
                                {
                                    commentEditor.Placeholder = "  Comments are mandatory for rejection"; ;
                                }

                                else
                                {
                                    commentEditor.Placeholder = "Comments is mandatory";
                                }
                                // Reject starts disabled and grey. EditorText_Changed enables it
                                // once the editor holds non-blank text.
                                RejectBtn.IsEnabled = false;
                                RejectBtn.BackgroundColor = Color.LightGray;
                                commentEditor.TextChanged += this.EditorText_Changed;
                                stackLabel.Children.Add(frame);
                                stackLabel.Children.Add(new Label { Style = (Style)Application.Current.Resources["LblReg14"], Text = "Max 200 characters", HorizontalOptions = LayoutOptions.EndAndExpand, FontAttributes = FontAttributes.None });
                                // Grid.Children.Add(view, left, right, top, bottom) treats right
                                // and bottom as exclusive bounds, so the block covers columns 0 to
                                // 3 and rows i to i + 3.
                                grid.Children.Add(stackLabel, 0, 4, i, i + 4);
                                ObjdetailsPageViewModel.Comment = true;
                            }
                        }
                        // The finished grid is added to mainGrid, defined in XAML, only when
                        // ErrorID is 1, and only then are the approve and reject buttons revealed.
                        mainGrid.Children.Add(grid);
                        DataModel.IsBusy = false;
                        StackApproveReject.IsVisible = true;
                    }
                    else if (data != null && data.ErrorID.ToString()== "222")
                    {
                        // 222 is compared as text after ToString. The app's main page is then
                        // replaced by a new NavigationPage over MainPinPage, which drops this page
                        // and its navigation stack.
                        await CommonAlerts.ShowAlert(data.Message.ToString(), 2000);
                        Application.Current.MainPage = new NavigationPage(new MainPinPage(false));
                    }
                    else if (data != null)
                    {
                        await CommonAlerts.ShowAlert(data.Message.ToString(), 2000);
                    }
                    // Reached for every connected outcome that does not throw, including the
                    // null-response case.
                    await CommonAlerts.HideLodingPopup();
                    data = null;
                }
                else
                {
                    // No request is made and no loading popup was shown, so the buttons remain
                    // hidden.
                    DataModel.IsBusy = false;
                    await CommonAlerts.ShowAlert("Please check your internet connection", 2000);
                }


            }
            catch (Exception exception)
            {
                // Any exception during the fetch or grid building is reported, an alert is shown,
                // the loading popup is closed, and PopAsync leaves this page.
                Crashes.TrackError(exception);
                await CommonAlerts.ShowAlert("Something went wrong.Please contact administrator.", 2000);
                DataModel.IsBusy = false;
                await CommonAlerts.HideLodingPopup();
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Keeps Reject's enabled state and RejectComment in step with the comment editor. Leading
        /// whitespace is stripped as it is typed, so a comment never starts with a space.
        /// </summary>
        void EditorText_Changed(object sender, TextChangedEventArgs e)
        {
            // Reject is enabled first. The branches below turn it off again for empty text (also
            // after trimming) or the literal "Comment is mandatory".
            RejectBtn.IsEnabled = true;
            RejectBtn.BackgroundColor = Color.FromHex("#0571AC");
            var editor = sender as Editor;
            Regex regex = new Regex(@"^\s+");
            // Leading whitespace is detected before trimming. Writing the trimmed text back raises
            // TextChanged again, and that second pass decides Reject's state, so this pass stops.
            // For example, "  ok" becomes "ok" and the second pass leaves Reject enabled.
            bool haveLeadingWhiteSpace = regex.IsMatch(editor.Text);
            var txt = editor.Text.TrimStart();
            editor.Text = txt;
            if (haveLeadingWhiteSpace)
            {
                return;
            }

            // Any text other than that literal takes this branch and becomes RejectComment, which
            // both approve and reject send as Comments. For the literal itself, RejectComment is
            // not updated and keeps the text from the previous change.
            if (!txt.Equals("Comment is mandatory") || txt.Equals("Comment are mandatory for rejection"))
            {
                ObjdetailsPageViewModel.RejectComment = txt;
                // Text that trims to nothing ends here: "   " becomes "" on the first pass, and
                // the second pass stores "" and disables Reject. OnRejectClicked treats that empty
                // value as a missing comment.
                if (ObjdetailsPageViewModel.RejectComment == "" || haveLeadingWhiteSpace)
                {
                    RejectBtn.IsEnabled = false;
                    RejectBtn.BackgroundColor = Color.LightGray;
                }
            }
            else
            {
                RejectBtn.IsEnabled = false;
                RejectBtn.BackgroundColor = Color.LightGray;

            }
           
        }
        /// <summary>
        /// Recomputes Total from zero as the sum of the shift values; for example, values 2 and 3
        /// give 5. The loading loop, by contrast, adds onto whatever Total already held.
        /// ShiftTableList must be set before this runs.
        /// </summary>
        public void GetTotal()
        {
            ObjdetailsPageViewModel.Total = 0;
            foreach (var item in ObjdetailsPageViewModel.ShiftTableList)
            {
                ObjdetailsPageViewModel.Total += item.Value;
            }
        }

        /// <summary>
        /// Records the clicked option as SelectedRadio and recomputes IsEditable, which is true
        /// only for Billable when BU is FS. If the option is Billable and BU was never set, ToLower
        /// throws and the catch only reports it, leaving SelectedRadio updated but IsEditable
        /// unchanged.
        /// </summary>
        public void RadioButton_Click(object sender, EventArgs e)
        {
            try
            {
                var btn = sender as RadioButton;
                var text = btn.Text;
                ObjdetailsPageViewModel.SelectedRadio = text;

                if (text.ToLower().Equals("billable"))
                {
                    if (ObjdetailsPageViewModel.BU.ToLower().Equals("fs"))
                    {
                        ObjdetailsPageViewModel.IsEditable = true;
                    }
                    else
                    {
                        ObjdetailsPageViewModel.IsEditable = false;
                    }
                }
                else
                {
                    ObjdetailsPageViewModel.IsEditable = false;
                }

            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception);
            }
        }
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
        }
        /// <summary>
        /// DataModel.IsBusy guards against a second tap while this runs. It is cleared once the
        /// popup is shown, and the popup handler clears it again after submitting.
        /// </summary>
        protected async void OnApproveClicked(object sender, EventArgs eventArgs)
        {
            if (!DataModel.IsBusy)
            {
                DataModel.IsBusy = true;
                // The shift record always carries the role, billability, Total, shift list and
                // comment, but it is attached to the request only for the Shift Allowance header.
                var submitShifts = new List<SubmitAppDetailBaseInfoShifts>();
                var shift = new SubmitAppDetailBaseInfoShifts()
                {
                    RoleID = ObjdetailsPageViewModel.RoleID,
                    RequestID = _requestID,
                    Billability = ObjdetailsPageViewModel.SelectedRadio,
                    TotalAmount = ObjdetailsPageViewModel.Total,
                    ShiftDetails = ObjdetailsPageViewModel.ShiftTableList,
                    Comment = ObjdetailsPageViewModel.RejectComment
                };

                submitShifts.Add(shift);
                // Kept on the view model; ActionPopup_ApproveEvent reads it from there after the
                // user confirms.
                ObjdetailsPageViewModel.SubmitApprovalRequest = new SubmitApprovalRequest
                {
                    AppID = DataModel.SelectedAppID,
                    SessionID = DataModel.SessionId,
                    Token = DataModel.Token,
                    Decision = 1, //For Approve
                    RequestIDs = new[] { _requestID },
                    IsMultiple = 0,
                    Comments = ObjdetailsPageViewModel.RejectComment,
                };

                if (header == "Shift Allowance")
                {
                    ObjdetailsPageViewModel.SubmitApprovalRequest.SubmitAppDetailBaseInfoShifts = submitShifts;
                }
                var actionPopup = new ActionPopup("Alert", "Do you want to approve this request?");
                
                // The handler decides from the pressed button's text. A new popup and a new
                // subscription are created for every click.
                actionPopup.ActionEvent += ActionPopup_ApproveEvent;
                await Navigation.PushPopupAsync(actionPopup);
                DataModel.IsBusy = false;

            }
           
        }

        /// <summary>
        /// Builds the same payload as approve, with Decision 0. Unlike approve, it stops with an
        /// alert when an editor field was shown and RejectComment is null or empty.
        /// </summary>
        protected async void OnRejectClicked(object sender, EventArgs eventArgs)
        {
            if (!DataModel.IsBusy)
            {
                DataModel.IsBusy = true;
                var submitShifts = new List<SubmitAppDetailBaseInfoShifts>();
                var shift = new SubmitAppDetailBaseInfoShifts()
                {
                    RoleID = ObjdetailsPageViewModel.RoleID,
                    RequestID = _requestID,
                    Billability = ObjdetailsPageViewModel.SelectedRadio,
                    TotalAmount = ObjdetailsPageViewModel.Total,
                    ShiftDetails = ObjdetailsPageViewModel.ShiftTableList,
                    Comment = ObjdetailsPageViewModel.RejectComment
                };

                submitShifts.Add(shift);
                ObjdetailsPageViewModel.SubmitApprovalRequest = new SubmitApprovalRequest
                {
                    AppID = DataModel.SelectedAppID,
                    SessionID = DataModel.SessionId,
                    Token = DataModel.Token,
                    Decision = 0, //For Rejection
                    RequestIDs = new[] { _requestID },
                    IsMultiple = 0,
                    Comments = ObjdetailsPageViewModel.RejectComment,

                };
                if (header == "Shift Allowance")
                {
                    ObjdetailsPageViewModel.SubmitApprovalRequest.SubmitAppDetailBaseInfoShifts = submitShifts;
                }

                
                // Comment is set only when an Editor or Editable field was loaded, so a request
                // without one can be rejected with no comment.
                if (ObjdetailsPageViewModel.Comment && string.IsNullOrEmpty(ObjdetailsPageViewModel.RejectComment))
                {
                    await CommonAlerts.ShowAlert("Comments is mandatory", 2000);
                    DataModel.IsBusy = false;
                }
                else
                {
                    var actionPopup = new ActionPopup("Alert", "Do you want to reject this request?");
                    actionPopup.ActionEvent += ActionPopup_RejectEvent;
                    await Navigation.PushPopupAsync(actionPopup);
                }
                // Runs on both branches, so the busy flag is released after the alert or after the
                // popup is pushed.
                DataModel.IsBusy = false;
            }

        }

        /// <summary>
        /// The sender is expected to be a Frame whose Content is the pressed Button. "No", in any
        /// letter case, only closes the popup; any other text closes it and submits the stored
        /// request through ActionDetail.
        /// </summary>
        private async void ActionPopup_ApproveEvent(object sender, EventArgs e)
        {
            try
            {
                if ((((sender as Frame).Content as Button).Text).ToLower() == "no")
                {
                    await Navigation.PopPopupAsync();
                }
                else
                {
                    await Navigation.PopPopupAsync();

                    ActionDetail ad = new ActionDetail(Navigation, ObjdetailsPageViewModel.SubmitApprovalRequest);
                    await ad.SubmitActionDetails();
                    // When DataModel.SubmitUnsuccess equals "SubmitUnsuccess", this page stays
                    // open; any other value pops back. It is reset to "" either way, so the next
                    // submission starts clear.
                    if (DataModel.SubmitUnsuccess == "SubmitUnsuccess")
                    {
                        DataModel.SubmitUnsuccess = "";
                    }
                    else
                    {
                        DataModel.SubmitUnsuccess = "";
                        await Navigation.PopAsync();
                    }
                }
                
                DataModel.IsBusy = false;

            }
            catch (Exception exception)
            {
                // A sender that is not a Frame with Button content arrives here through a null
                // dereference. The busy flag is released and an alert is shown.
                Crashes.TrackError(exception);
                DataModel.IsBusy = false;
                await CommonAlerts.ShowAlert("Something went wrong.Please contact administrator.", 2000);
            }

        } 
        
        /// <summary>
        /// Same confirmation flow as approve, but after a submit it always pops this page without
        /// reading DataModel.SubmitUnsuccess.
        /// </summary>
        private async void ActionPopup_RejectEvent(object sender, EventArgs e)
        {
            try
            {
                if ((((sender as Frame).Content as Button).Text).ToLower() == "no")
                {
                    await Navigation.PopPopupAsync();
                }
                else
                {
                    await Navigation.PopPopupAsync();

                    ActionDetail ad = new ActionDetail(Navigation, ObjdetailsPageViewModel.SubmitApprovalRequest);
                    await ad.SubmitActionDetails();
                    await Navigation.PopAsync();
                }

                DataModel.IsBusy = false;
            }
            catch (Exception exception)
            {
                // Reports the error and shows an alert; this page stays open.
                Crashes.TrackError(exception);
                await CommonAlerts.ShowAlert("Something went wrong.Please contact administrator.", 2000);
            }

        }
    }
}
