/*
 * Sends one approve or reject decision to the web service and reports the outcome in timed alerts.
 * SubmitActionDetails checks connectivity, shows a loading popup, escapes the comment when the
 * shared DataModel.Header is "Time Card", awaits the call and then hides the popup. It writes the
 * outcome into static DataModel members: IsApprovalActionDone and StoredRequestIDs on success,
 * SubmitUnsuccess on failure. An error ID of 222 sends the user to the PIN page.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using ApprovalCenter.Model.ServiceModel;
using Plugin.Connectivity;
using Newtonsoft.Json;
using ApprovalCenter.Miscellaneous;
using Microsoft.AppCenter.Crashes;
using PinAuthentication.Views;
using System.Linq;

namespace ApprovalCenter.Model
{
    public class ActionDetail
    {
        INavigation _navigation;
        SubmitApprovalRequest _submitApprovalRequest;
        /// <summary>
        /// The request is held by reference, so rewriting its Comments below also changes the
        /// object the caller passed in.
        /// </summary>
        public ActionDetail(INavigation navigation, SubmitApprovalRequest submitApprovalRequest)
        {
            _navigation = navigation;
            _submitApprovalRequest = submitApprovalRequest;
        }

        public async Task SubmitActionDetails()
        {
            
                  if (CrossConnectivity.Current.IsConnected)
            { 
                await CommonAlerts.ShowLoadingPopup("Submitting your action...Please wait...");

                if (DataModel.Header == "Time Card" )
                {
                    var timecardreq = JsonConvert.SerializeObject(_submitApprovalRequest);
                    // Only time card submissions with a non-empty comment are rewritten; any other
                    // header sends the comment unchanged.
                    if (!(string.IsNullOrEmpty(_submitApprovalRequest.Comments)))
                    {
                        string asciiString = Newtonsoft.Json.JsonConvert.ToString(_submitApprovalRequest.Comments);
                        var sb = new StringBuilder(asciiString.Length);
                        foreach (var c in asciiString)
                            sb.AppendFormat(string.Format("\\u{0:x4}", (int)c));
                        var resultString = sb.ToString();
                        _submitApprovalRequest.Comments = resultString;
                    }
                }
                SubmitApprovalResponse response = await WebServiceMethods.SubmitApprovalDetails(_submitApprovalRequest);
                
                await CommonAlerts.HideLodingPopup();
                if (response != null)
                {
                    if (response.ErrorID == 1)
                    {
                        // A success error ID alone is not enough: the tuple's Result must also be
                        // 0 or 1, and any other value ends with no alert and no flag change.
                        if (response.Tuple.Result == 1 || response.Tuple.Result == 0)
                        {
                            DataModel.IsApprovalActionDone = true;
                            // ToList copies the submitted IDs into a new list, so later changes to
                            // the request's collection do not alter the stored copy.
                            DataModel.StoredRequestIDs = _submitApprovalRequest.RequestIDs.ToList();
                            if (_submitApprovalRequest.Decision == 1)
                                await CommonAlerts.ShowAlert("Your request has been approved", 2000);
                            else
                                await CommonAlerts.ShowAlert("Your request has been rejected", 2000);
                        }
                    }
                    else
                    {
                        // 222 is compared as text and replaces the whole page stack with a PIN
                        // page, after which the failure flag below is still set.
                        if (response.ErrorID.ToString() == "222")
                        {
                            await CommonAlerts.ShowAlert(response.Message.ToString(), 2000);
                            Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new PinAuthentication.Views.MainPinPage(false));
                        }
                        else
                        {
                            if (_submitApprovalRequest.Decision == 1)
                                await CommonAlerts.ShowAlert("We are not able to approve your request. Please try again later", 2000);
                            else
                                await CommonAlerts.ShowAlert("We are not able to reject your request. Please try again later", 2000);
                        }
                        DataModel.SubmitUnsuccess = "SubmitUnsuccess";
                    }
                }
                else
                {
                    if (_submitApprovalRequest.Decision == 1)
                        await CommonAlerts.ShowAlert("We are not able to approve your request. Please try again later", 2000);
                    else
                        await CommonAlerts.ShowAlert("We are not able to reject your request. Please try again later", 2000);
                    // A null response is handled like any failed submission: the decision-specific
                    // retry alert followed by the failure flag.
                    DataModel.SubmitUnsuccess = "SubmitUnsuccess";
                }

            }
            else
            {
                await CommonAlerts.ShowAlert("Please check your internet connection", 2000);
            }
        }

    }
}
