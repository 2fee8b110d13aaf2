/*
 * Wraps the approval server's HTTP endpoints and a local SQLite cache. Every request goes through
 * a new RestApiClient with a two-minute timeout and a posted JSON body; most methods catch
 * exceptions, report them to App Center Crashes and return whatever reply they had, often null.
 * GetSession stores the session, token and user in DataModel and saves the permission flags to
 * SessionModelDB; when those flags differ from the saved ones it sets the shared isChange flag.
 * GetApplicationDetails and GetApprovalDetailListUIConfigurations read that flag to decide whether
 * to refetch and replace their cached tables instead of serving local rows.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ApprovalCenter.Business;
using ApprovalCenter.Business.EnumRepository;
using ApprovalCenter.Data;
using ApprovalCenter.Model;
using ApprovalCenter.Model.ServiceModel;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using SQLiteNetExtensionsAsync.Extensions;
using Xamarin.Forms;
using String = System.String;
using Tuple = ApprovalCenter.Model.ServiceModel.Tuple;

namespace ApprovalCenter
{
    public static class WebServiceMethods
    {
        #region Common Methods
        /// <summary>
        /// Chosen once, when the class is first used, from App.AppEnvironment; an environment other
        /// than the three listed leaves the base URL empty.
        /// </summary>
        private static string WebURLBase = App.AppEnvironment == AppEnvironment.Development ? ServiceConstants.WEBSERVER_BASE_URL_DEV :
                                          App.AppEnvironment == AppEnvironment.UAT ? ServiceConstants.WEBSERVER_BASE_URL_UAT :
                                          App.AppEnvironment == AppEnvironment.Production ? ServiceConstants.WEBSERVER_BASE_URL_PROD : "";
        /// <summary>
        /// Deep-copies by serialising to JSON and reading it back, so only members Json.NET
        /// serialises survive and the copy shares no references with the source; a null source
        /// gives default(T).
        /// </summary>
        public static T Clone<T>(this T source)
        {
			if (source == null)
				return default(T);
			var serialized = JsonConvert.SerializeObject(source);
            return JsonConvert.DeserializeObject<T>(serialized);
        }

        /// <summary>
        /// Builds a query string with keys and values percent-escaped; e.g. {a:"1", b:"x y"} gives
        /// "?a=1&amp;b=x%20y", and an empty dictionary gives just "?". A null value makes
        /// Uri.EscapeDataString throw.
        /// </summary>
        public static string ToQueryString(Dictionary<string, string> nvc)
        {
            var sb = new System.Text.StringBuilder("?");

            // Suppresses the "&" separator before the first pair only.
            bool first = true;

            foreach (string key in nvc.Keys)
            {
                string value = nvc[key];

                if (!first)
                {
                    sb.Append("&");
                }

                sb.AppendFormat("{0}={1}", Uri.EscapeDataString(key), Uri.EscapeDataString(value));

                first = false;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Fills "{key}" placeholders in the template with escaped values; e.g. "/apps/{id}" with
        /// id = "a b" gives "/apps/a%20b". The key is escaped before matching, so the placeholder
        /// must appear in escaped form, and placeholders with no entry stay as they are.
        /// </summary>
        public static string ToURLString(string BaseURL,Dictionary<string, string> nvc)
        {
            var sb = new System.Text.StringBuilder(BaseURL);

            foreach (string key in nvc.Keys)
            {
                string value = nvc[key];

                sb.Replace("{" + Uri.EscapeDataString(key) + "}", Uri.EscapeDataString(value));  
            }

            return sb.ToString();
        }

        /// <summary>
        /// Replaces every occurrence of tag with no escaping, unlike ToURLString.
        /// </summary>
        public static string Replace(string URL, string tag, string item)
        {
            return URL.Replace(tag, item);
        }

        /// <summary>
        /// Shared flag set by GetSession when the server's permission flags differ from the stored
        /// ones; while it is true the two caching methods ask the server again rather than serving
        /// local rows.
        /// </summary>
        public static bool isChange = false;

        #endregion

        #region ApprovalCenter
        /// <summary>
        /// To generate new session after token is expired
        /// </summary>
        /// <returns>Returns a new session</returns>
        public static async Task<SessionDetailsResponse> GenerateSession()
        {
			// Stays null if the request throws, and that null is what the caller then receives.
			SessionDetailsResponse response = null;
            try
            {
				var rstClient = new RestApiClient();
				var reqInfo = new RequestInfo { Endpoint = "/ApprovalCenter/GenerateSession", HttpMethod = HttpMethod.POST };
				// 120000 ms is two minutes, the same timeout every request in this class uses.
				rstClient.Timeout = TimeSpan.FromMilliseconds(120000);
				rstClient.ApiUrlBase = WebURLBase;
                // The body is only the current token, so this request works before any session ID
                // exists.
                reqInfo.RequestBody = JSONParser.SerialiseObject(ApprovalCenter.Model.DataModel.Token);
				response = await rstClient.GetServiceResponse<SessionDetailsResponse>(reqInfo);
				return response;
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex);
                return response;
			}
        }

        /// <summary>
        /// Loads offline json file into object
        /// </summary>
        /// <typeparam name="T">The Type of response object</typeparam>
        /// <param name="fileName">file name which is to be deserialized</param>
        /// <returns>returns reponse object from its json file</returns>
        public static async Task<T> GetOfflineResponse<T>(String fileName) where T:new()
        {
            // The JSON must be embedded in this assembly under the ApprovalCenter.JsonFiles
            // prefix; e.g. fileName "Apps" reads resource "ApprovalCenter.JsonFiles.Apps.json".
            var assembly = Assembly.GetExecutingAssembly();
            var stream = assembly.GetManifestResourceStream("ApprovalCenter.JsonFiles." + fileName + ".json");
            var text = "";
   
            // A missing resource gives a null stream and the StreamReader constructor throws;
            // nothing here catches it, so the exception reaches the caller.
            using (var reader = new System.IO.StreamReader(stream))
            {
                text = await reader.ReadToEndAsync();
            }
            return JsonConvert.DeserializeObject<T>(text);
        }

        /// <summary>
        /// To get list of applications whose are pending for approval
        /// </summary>
        /// <returns>Returns app name with icon</returns>
        public static async Task<ApplicationDetailsResponse> GetApplicationDetails()
        {
            // Creates a session first when none is stored; if GetSession gets no session the ID
            // stays empty and the request below still goes out with it.
            if (String.IsNullOrEmpty(ApprovalCenter.Model.DataModel.SessionId))
            {
                await GetSession();
            }

            ApplicationDetailsResponse response = null; 
            try
            {
                var rstClient = new RestApiClient();
                var reqInfo = new RequestInfo { Endpoint = "/ApprovalCenter/GetApplicationDetails", HttpMethod = HttpMethod.POST };
                rstClient.Timeout = TimeSpan.FromMilliseconds(120000);
                rstClient.ApiUrlBase = WebURLBase;
                reqInfo.RequestBody = JSONParser.SerialiseObject(new ApplicationDetailsRequest
                {
                    SessionID = ApprovalCenter.Model.DataModel.SessionId,
                    Token = ApprovalCenter.Model.DataModel.Token,
                });

                List<Approvals> approvals;

                // The local Approvals table acts as a cache: the server is asked only when the
                // table is empty, or when isChange is set.
                if ((await App.conn.Table<Approvals>().ToListAsync()).Count() == 0) 
                {
                    response = await rstClient.GetServiceResponse<ApplicationDetailsResponse>(reqInfo);

                    if (response.Tuple.Count > 0)
                    {
                        var appDetails = response.Tuple.Select(x => new Approvals
                        {
                            AppID = x.AppID,
                            AppIcon = x.AppIcon,
                            AppName = x.AppName,
                            EmpName = x.EmpName
                        }).ToList();

                        // Only these four fields of each server entry are kept in the table.
                        await App.conn.InsertAllAsync(appDetails);
                    }
                }
                else if (isChange)
                {
                    // With rows already cached, the server is asked again only after GetSession
                    // has flagged a permission change.
                    response = await rstClient.GetServiceResponse<ApplicationDetailsResponse>(reqInfo);

                    // Old rows are cleared before reinsert, once the server has sent a list, so the
                    // table mirrors it; an empty server list leaves it empty.
                    if (response?.Tuple != null)
                        await App.conn.ExecuteAsync("DELETE FROM Approvals");
                    if (response.Tuple.Count > 0)
                    {
                        var appDetails = response.Tuple.Select(x => new Approvals
                        {
                            AppID = x.AppID,
                            AppIcon = x.AppIcon,
                            AppName = x.AppName,
                            EmpName = x.EmpName
                        }).ToList();

                        await App.conn.InsertAllAsync(appDetails);
                    }
                }

                // Whatever path was taken, the result is read back from the table, so callers see
                // cached rows even when no request was made.
                approvals = await App.conn.Table<Approvals>().ToListAsync();

                // The reply is built locally with ErrorID 1 and the message "Successful"; the
                // server's own message and error ID are not passed on.
                return new ApplicationDetailsResponse
                {
                    Message = "Successful",
                    ErrorID = 1,
                    Token = ApprovalCenter.Model.DataModel.Token,
                    Tuple = approvals,
                };
                
            }
            catch (Exception ex)
            {
                // On failure the caller gets the raw server reply if one arrived before the
                // exception, or null.
                Crashes.TrackError(ex);
                return response;
            }
        }

        /// <summary>
        /// This method gets session from server
        /// </summary>
        public static async Task GetSession()
        {
            // GenerateSession already catches its own errors, so a failed request arrives here as
            // a null response.
            SessionDetailsResponse response = await GenerateSession();
            // A reply without session details (a refused session) leaves the session empty, so the
            // next call gets the server's refusal.
            if (response?.Tuple?.sessionDetails != null)
            {
                ApprovalCenter.Model.DataModel.SessionId = response.Tuple.sessionDetails.sessionID;
                // FullName and EmailID are set before the block below because the stored session
                // copies them from DataModel.
                ApprovalCenter.Model.DataModel.FullName = response.Tuple.EmpName;
                ApprovalCenter.Model.DataModel.Token = response.Token;
                ApprovalCenter.Model.DataModel.EmailID = response.Tuple.EmpEmail;

                if (response.Tuple.sessionDetails != null)
                {
                    var sessionDetails = response.Tuple.sessionDetails;
                    // App.sessionmodel is replaced by a fresh object holding the permission flags,
                    // name and email of this session.
                    App.sessionmodel = new SessionModelDB();
                    App.sessionmodel.sessionID = sessionDetails.sessionID;
                    App.sessionmodel.shiftAllowance = sessionDetails.shiftAllowance;
                    App.sessionmodel.timeCard = sessionDetails.timeCard;
                    App.sessionmodel.myExpense = sessionDetails.myExpense;
                    App.sessionmodel.businessCard = sessionDetails.businessCard;
                    App.sessionmodel.acDate = sessionDetails.acDate;
                    App.sessionmodel.lms = sessionDetails.lms;
                    App.sessionmodel.empname = ApprovalCenter.Model.DataModel.FullName;
                    App.sessionmodel.empEmailId = ApprovalCenter.Model.DataModel.EmailID;

                    // The first session is inserted as is; later sessions are compared against the
                    // stored rows.
                    var list = await App.conn.Table<SessionModelDB>().ToListAsync();
                    if (list.Count == 0)
                    {
                        await App.conn.InsertAsync(App.sessionmodel);
                    }
                    else
                    {
                        foreach (var item in list)
                        {
                            // A change in any one of the six permission flags counts; name, email
                            // and session ID are not compared, so a new session ID alone does not
                            // set isChange.
                            if (item.lms != sessionDetails.lms ||
                                 item.myExpense != sessionDetails.myExpense ||
                                 item.shiftAllowance != sessionDetails.shiftAllowance ||
                                 item.timeCard != sessionDetails.timeCard ||
                                 item.acDate != sessionDetails.acDate ||
                                 item.businessCard != sessionDetails.businessCard)
                            {
                                // Setting isChange makes later GetApplicationDetails and UI
                                // configuration calls refetch and replace their cached rows.
                                isChange = true;
                                // permissions update to local DB
                                await App.conn.ExecuteAsync("DELETE FROM SessionModelDB");

                                await App.conn.InsertAsync(App.sessionmodel);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// To get no.of applications count whose are pending for approval
        /// </summary>
        /// <param name="AppId">pass value to get specific application count</param>
        /// <returns>Returns app name with icon and count</returns>
        public static async Task<ApplicationDetailsResponse> GetApplicationCount(string AppId)
        {
            // Unlike GetApplicationDetails, this does not create a session first; it sends
            // whatever session ID and token DataModel holds.
            ApplicationDetailsResponse response = null;
            try
            {
                var rstClient = new RestApiClient();
                var reqInfo = new RequestInfo { Endpoint = "/ApprovalCenter/GetApplicationCount", HttpMethod = HttpMethod.POST };
                rstClient.Timeout = TimeSpan.FromMilliseconds(120000);
                rstClient.ApiUrlBase = WebURLBase;
               
                reqInfo.RequestBody = JSONParser.SerialiseObject(new ApplicationCountRequest
                {
                    SessionID = ApprovalCenter.Model.DataModel.SessionId,
                    Token = ApprovalCenter.Model.DataModel.Token,
                    AppID = AppId,
                });
                // The server reply is returned unchanged and nothing is cached.
                response = await rstClient.GetServiceResponse<ApplicationDetailsResponse>(reqInfo);
                
                return response;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return response;
            }
        }

        /// <summary>
        /// This method gets UI configuration of Approval List from server and caches it in local DB
        /// </summary>
        /// <param name="requestObj">requestObj having Sessionid, Token and AppID</param>
        /// <returns>Returns UI configuration for the passed AppID</returns>
        public static async Task<ApprovalListConfiguration> GetApprovalDetailListUIConfigurations(ApprovalListConfigurationRequest requestObj)
		{
			ApprovalListConfiguration response = null;
            try
            {
                var rstClient = new RestApiClient();
                var reqInfo = new RequestInfo { Endpoint = "/ApprovalCenter/GetUIConfiguration", HttpMethod = HttpMethod.POST };
                rstClient.Timeout = TimeSpan.FromMilliseconds(120000);
                rstClient.ApiUrlBase = WebURLBase;
                reqInfo.RequestBody = JSONParser.SerialiseObject(requestObj);

                // tpl is the object returned at the end; it starts empty and is replaced by the
                // server's tuple when one is fetched.
                Tuple tpl = new Tuple();

                // Loads every cached configuration with its child rows to learn whether this AppID
                // is already stored.
                var tuple = await App.conn.GetAllWithChildrenAsync<Tuple>();
               
                List<string> list = new List<string>();
                foreach (var item in tuple)
                {
                    list.Add(item.AppId);
                }
                
                // SingleOrDefault throws if the AppID appears in more than one cached row; the
                // catch below then returns null.
                var appId = list.SingleOrDefault(s => s == requestObj.AppID);

                // Fetches and caches when the cache is empty or lacks this AppID; otherwise the
                // server is called again only if isChange is set.
                if (tuple.Count == 0 || appId == null)
                {
                    response = await rstClient.GetServiceResponse<ApprovalListConfiguration>(reqInfo);
                    if (response.Tuple != null && response != null)
                    {
                        // The tuple is tagged with the requested AppID before saving, since AppId
                        // is the value the lookups here match on.
                        response.Tuple.AppId = requestObj.AppID;
                        tpl = response.Tuple;
                        
                        await App.conn.InsertWithChildrenAsync(tpl);
                    }
                    else
                    {
                        // A reply without a tuple goes to the caller unchanged and nothing is
                        // cached.
                        return response;
                    }
                }
                else if (isChange)
                {
                    response = await rstClient.GetServiceResponse<ApprovalListConfiguration>(reqInfo);
                    // On refetch a reply counts only when it has a tuple and ErrorID 1.
                    if (response.Tuple != null && response.ErrorID == 1)
                    {
                        // Clears every row of the Tuple table, not just this AppID's, so other
                        // apps' configurations are fetched again on their next call.
                        await App.conn.ExecuteAsync("DELETE FROM Tuple");
                        response.Tuple.AppId = requestObj.AppID;
                        tpl = response.Tuple;
                        await App.conn.InsertWithChildrenAsync(tpl);
                    }
                    else
                    {
                        return response;
                    }
                }
                
                // Reads the cache again so the result reflects what was just stored.
                var uiTuple = await App.conn.GetAllWithChildrenAsync<Tuple>();

                App.conn.FindWithChildrenAsync<Tuple>(requestObj.AppID);

                // As in GetApplicationDetails, the reply is rebuilt locally with ErrorID 1.
                response = new ApprovalListConfiguration
                {
                    Message = "Successful",
                    ErrorID = 1,
                    Token = ApprovalCenter.Model.DataModel.Token,
                };

                foreach (var item in uiTuple)
                {
                    // Copies display flags from the cached row for this AppID onto tpl; when
                    // nothing was fetched, tpl is the empty Tuple from above, so these values come
                    // only from the cache.
                    if (item.AppId == requestObj.AppID)
                    {
                        tpl.AdjustedHrsColorCode = item.AdjustedHrsColorCode;
                        tpl.IsSelectAllRequired = item.IsSelectAllRequired;
                        tpl.IsFloatingButtonRequired = item.IsFloatingButtonRequired;
                        tpl.IsGroupingRequired = item.IsGroupingRequired;
                        tpl.IsSegmentRequired = item.IsSegmentRequired;
                        tpl.IsMoreDetailsRequired = item.IsMoreDetailsRequired;
                        tpl.AdjustedHrsColorCode = item.AdjustedHrsColorCode;
                        tpl.OldHrsColorCode = item.OldHrsColorCode;
                        tpl.IsRejectButtonRequired = item.IsRejectButtonRequired;
                        tpl.IsRejectButtonRequired = item.IsRejectButtonRequired;
                        // Expects at least two entries in Year and in Segment; fewer makes the
                        // indexer throw and the method returns through the catch below.
                        if (item.Year != null)
                        {
                            var yearlist = new List<Int32>();
                            yearlist.Add(item.Year[0]);
                            yearlist.Add(item.Year[1]);
                            tpl.Year = yearlist;
                        }
                        if (item.Segment != null)
                        {
                            var segmentlist = new List<string>();
                            segmentlist.Add(item.Segment[0]);
                            segmentlist.Add(item.Segment[1]);
                            tpl.Segment = segmentlist;
                        }
                    }
                    // Runs for every cached row, matching or not, so response.Tuple is set to tpl
                    // whenever the cache has any row.
                    response.Tuple = tpl;
                }
                return response;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return response;
            }
        }

        /// <summary>
        /// This method gets application details based on appid from server
        /// </summary>
        /// <param name="requestObj">requestObj having Sessionid, Token and AppID</param>
        /// <returns>Returns Approval List Application details for which appId is passed</returns>
        public static async Task<ApprovalListDetailsResponse> GetApprovalDetailList(ApprovalListConfigurationRequest requestObj)     
        {
            ApprovalListDetailsResponse response = null;
            try
            {
                var rstClient = new RestApiClient();
                var reqInfo = new RequestInfo { Endpoint = "/ApprovalCenter/GetApprovalRequests", HttpMethod = HttpMethod.POST };
                rstClient.Timeout = TimeSpan.FromMilliseconds(120000);
                rstClient.ApiUrlBase = WebURLBase;
                reqInfo.RequestBody = JSONParser.SerialiseObject(requestObj);
                // Sends the caller's request object as is and returns the server's list unchanged,
                // or null if the call throws.
                response = await rstClient.GetServiceResponse<ApprovalListDetailsResponse>(reqInfo);
                return response;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return response;
            }
        }

        /// <summary>
        /// Fetches the detail of one approval request using the same request type as the list call;
        /// the reply is returned unchanged, or null if the call throws.
        /// </summary>
        public static async Task<ApprovalDetailResponse> GetApprovalRequestDetail(ApprovalListConfigurationRequest requestObj)
        {
            ApprovalDetailResponse response = null;
            try
            {
                var rstClient = new RestApiClient();
                var reqInfo = new RequestInfo { Endpoint = "/ApprovalCenter/GetApprovalRequestDetails", HttpMethod = HttpMethod.POST };
                rstClient.Timeout = TimeSpan.FromMilliseconds(120000);
                rstClient.ApiUrlBase = WebURLBase;
                reqInfo.RequestBody = JSONParser.SerialiseObject(requestObj);
                response = await rstClient.GetServiceResponse<ApprovalDetailResponse>(reqInfo);
                return response;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return response;
            }
        }

        /// <summary>
        /// Posts the caller's decisions and returns the server's reply, or null if the call throws;
        /// no local table is touched.
        /// </summary>
        public static async Task<SubmitApprovalResponse> SubmitApprovalDetails(SubmitApprovalRequest requestObj)
        {
            SubmitApprovalResponse response = null;
            try
            {
                var rstClient = new RestApiClient();
                var reqInfo = new RequestInfo { Endpoint = "/ApprovalCenter/SubmitApprovalRequests", HttpMethod = HttpMethod.POST };
                rstClient.Timeout = TimeSpan.FromMilliseconds(120000);
                rstClient.ApiUrlBase = WebURLBase;
                reqInfo.RequestBody = JSONParser.SerialiseObject(requestObj);
                response = await rstClient.GetServiceResponse<SubmitApprovalResponse>(reqInfo);
                return response;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return response;
            }
        }

        /// <summary>
        /// Checks the application requries update
        /// </summary>
        /// <returns>The application version async.</returns>
        public static async Task<ForceUpdateResult> CheckAppVersionAsync(AppDetailsReqModel model)
        {
            ForceUpdateResult response = null;
            try
            {
                RestApiClient rstClient = new RestApiClient();
                RequestInfo reqInfo = new RequestInfo();
                reqInfo.Endpoint = "/ForceUpdateByAppName";
                reqInfo.RequestBody = JSONParser.SerialiseObject(model);
                reqInfo.HttpMethod = HttpMethod.POST;
                rstClient.Timeout = TimeSpan.FromMilliseconds(120000);
                // Unlike the other requests, no ApiUrlBase is set here and the reply comes through
                // GetForceUdateResponse.
                response = await rstClient.GetForceUdateResponse<ForceUpdateResult>(reqInfo);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                 return response;
            }
            // The assignment above is the try block's last statement, so any failure leaves
            // response null on both return paths.
            return response;
        }
        #endregion
        
    }
}
