/*
 * Groups static helpers for building request URLs and deep-copying objects with JSON, plus one
 * async wrapper per backend endpoint. Each wrapper creates a new RestApiClient and a RequestInfo
 * holding a relative endpoint, an HTTP method and, for POSTs, a JSON body from JSONParser. It then
 * sets a 30-second timeout and awaits GetServiceResponse. Failures are reported to App Center
 * Crashes. After a failure most wrappers return null (KeepSession returns an empty string), while
 * DeviceVerificationAsync rethrows, so each caller has to know which of the two it must handle.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using PinAuthentication.Model.ServiceModel;
using System.Text;

namespace PinAuthentication
{
    public static class WebServiceMethods
    {
        /// <summary>
        /// Makes a deep copy by serialising to JSON and back with Newtonsoft, so only members that
        /// Json.NET serialises survive the copy. A null source gives default(T), and a failed round
        /// trip is tracked and also gives default(T).
        /// </summary>
        public static T Clone<T>(this T source)
        {
            try
            {
                return source != null ? JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source)) : default(T);
            }
            catch (Exception ex)
            {
                #region Exception-Handling
                Crashes.TrackError(ex);
                #endregion
                return default(T);
            }
        }
        /// <summary>
        /// Builds a query string in dictionary enumeration order, with keys and values
        /// percent-escaped; for example, {"a":"x y","b":"1"} gives "?a=x%20y&amp;b=1". An empty
        /// dictionary gives just "?". A null dictionary or a null value throws, is tracked, and the
        /// method returns null.
        /// </summary>
        public static string ToQueryString(Dictionary<string, string> nvc)
        {
            try
            {
                StringBuilder sb = new StringBuilder("?");
                bool first = true;
                foreach (string key in nvc.Keys)
                {
                    string value = nvc[key];
                    // The first flag keeps an '&' from being placed before the first pair.
                    if (!first)
                    {
                        sb.Append("&");
                    }
                    sb.AppendFormat("{0}={1}", Uri.EscapeDataString(key), Uri.EscapeDataString(value));
                    first = false;
                }
                return sb.ToString();
            }
            catch (Exception webServiceException)
            {
                #region Exception-Logger
                Crashes.TrackError(webServiceException);
                #endregion
                return null;
            }
        }

        /// <summary>
        /// Fills "{key}" placeholders in BaseURL with escaped values; for example, "/User/{id}"
        /// with {"id":"a b"} gives "/User/a%20b". The key is escaped before matching, so a
        /// placeholder has to contain the escaped form of its key. Placeholders with no matching
        /// key are left unchanged.
        /// </summary>
        public static string ToURLString(string BaseURL, Dictionary<string, string> nvc)
        {
            try
            {
                StringBuilder sb = new StringBuilder(BaseURL);
                foreach (string key in nvc.Keys)
                {
                    string value = nvc[key];
                    sb.Replace("{" + Uri.EscapeDataString(key) + "}", Uri.EscapeDataString(value));
                }
                return sb.ToString();
            }
            catch (Exception webServiceException)
            {
                #region Exception-Logger
                Crashes.TrackError(webServiceException);
                #endregion
                return null;
            }
        }
        /// <summary>
        /// Replaces every occurrence of tag with item. A null URL or an empty tag makes
        /// string.Replace throw, which is tracked, and the method returns null.
        /// </summary>
        public static string Replace(string URL, string tag, string item)
        {
            try
            {
                return URL.Replace(tag, item);
            }
            catch (Exception webServiceException)
            {
                #region Exception-Logger
                Crashes.TrackError(webServiceException);
                #endregion
                return null;
            }
        }

        #region Webservice methods
        /// <summary>
        /// Posts the device to /User/RegisterDevice. Because response is assigned only after the
        /// awaited call completes, any failure returns null.
        /// </summary>
        public static async Task<RegisterDevice> DeviceRegistration(UserDevice device)
        {
            RegisterDevice response = null;
            try
            {
                RestApiClient client = new RestApiClient();
                RequestInfo req = new RequestInfo
                {
                    Endpoint = "/User/RegisterDevice",
                    HttpMethod = HttpMethod.POST,
                    RequestBody = JSONParser.SerialiseObject(device)
                };
                // 30000 ms is 30 seconds. It is set on this client instance before the request is
                // sent.
                client.Timeout = TimeSpan.FromMilliseconds(30000.0);
                response = await client.GetServiceResponse<RegisterDevice>(req);
                return response;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return response;
            }
        }

        public static async Task<DeviceVerificationResp> DeviceVerificationAsync(DeviceVerificationReq deviceVerificationReq)
        {
            try
            {
                RestApiClient client = new RestApiClient();
                RequestInfo req = new RequestInfo
                {
                    Endpoint = "/RegisterAndVerifyDevice",
                    HttpMethod = HttpMethod.POST,
                    RequestBody = JSONParser.SerialiseObject(deviceVerificationReq)
                };
                client.Timeout = TimeSpan.FromMilliseconds(30000.0);
                // Unlike its siblings, this wrapper does not hold a response variable and does not
                // return null on failure.
                return await client.GetServiceResponse<DeviceVerificationResp>(req);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // The bare throw rethrows after tracking and keeps the original stack trace, so
                // callers must catch the exception themselves.
                throw;
            }
        }

        public static async Task<EmailVerificationResp> EmailVerificationAsync(EmailVerificationReq emailVerificationReq)
        {
            EmailVerificationResp response = null;
            try
            {
                RestApiClient client = new RestApiClient();
                RequestInfo req = new RequestInfo
                {
                    Endpoint = "/RegisterAndVerifyEmail",
                    HttpMethod = HttpMethod.POST,
                    RequestBody = JSONParser.SerialiseObject(emailVerificationReq)
                };
                client.Timeout = TimeSpan.FromMilliseconds(30000.0);
                response = await client.GetServiceResponse<EmailVerificationResp>(req);
                return response;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return response;
            }
        }

        public static async Task<OTPVerificationResp> OTPVerificationAsync(OTPVerificationReq oTPVerificationReq)
        {
            OTPVerificationResp response = null;
            try
            {
                RestApiClient client = new RestApiClient();
                RequestInfo req = new RequestInfo
                {
                    Endpoint = "/VerifyOTP",
                    HttpMethod = HttpMethod.POST,
                    RequestBody = JSONParser.SerialiseObject(oTPVerificationReq)
                };
                client.Timeout = TimeSpan.FromMilliseconds(30000.0);
                response = await client.GetServiceResponse<OTPVerificationResp>(req);
                return response;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return response;
            }
        }

        /// <summary>
        /// This wrapper posts to /ResetPin, not to an endpoint named SetPin.
        /// </summary>
        public static async Task<SetPinResp> SetPinAsync(SetPinReq setPinReq)
        {
            SetPinResp response = null;
            try
            {
                RestApiClient client = new RestApiClient();
                RequestInfo req = new RequestInfo
                {
                    Endpoint = "/ResetPin",
                    HttpMethod = HttpMethod.POST,
                    RequestBody = JSONParser.SerialiseObject(setPinReq)
                };
                client.Timeout = TimeSpan.FromMilliseconds(30000.0);
                response = await client.GetServiceResponse<SetPinResp>(req);
                return response;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return response;
            }
        }

        /// <summary>
        /// Posts the login request to /SignIN. On any failure the caller receives null rather than
        /// a LoginResp describing the error.
        /// </summary>
        public static async Task<LoginResp> LoginAsync(LoginReq loginReq)
        {
            LoginResp response = null;
            try
            {
                RestApiClient client = new RestApiClient();
                RequestInfo req = new RequestInfo
                {
                    Endpoint = "/SignIN",
                    HttpMethod = HttpMethod.POST,
                    RequestBody = JSONParser.SerialiseObject(loginReq)
                };
                client.Timeout = TimeSpan.FromMilliseconds(30000.0);
                response = await client.GetServiceResponse<LoginResp>(req);
                return response;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return response;
            }
        }

        public static async Task<ChangePinResp> ChangePinAsync(ChangePinReq changePinReq)
        {
            ChangePinResp response = null;
            try
            {
                RestApiClient client = new RestApiClient();
                RequestInfo req = new RequestInfo
                {
                    Endpoint = "/ChangePin",
                    HttpMethod = HttpMethod.POST,
                    RequestBody = JSONParser.SerialiseObject(changePinReq)
                };
                client.Timeout = TimeSpan.FromMilliseconds(30000.0);
                response = await client.GetServiceResponse<ChangePinResp>(req);
                return response;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return response;
            }
        }

        public static async Task<ForgotPinResp> ForgotPinAsync(ForgotPinReq forgotPinReq)
        {
            ForgotPinResp response = null;
            try
            {
                RestApiClient client = new RestApiClient();
                RequestInfo req = new RequestInfo
                {
                    Endpoint = "/ForgotPin",
                    HttpMethod = HttpMethod.POST,
                    RequestBody = JSONParser.SerialiseObject(forgotPinReq)
                };
                client.Timeout = TimeSpan.FromMilliseconds(30000.0);
                response = await client.GetServiceResponse<ForgotPinResp>(req);
                return response;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return response;
            }
        }

        /// <summary>
        /// This wrapper posts to /ResendOTP, not to an endpoint named ResendPin.
        /// </summary>
        public static async Task<ResendPinResp> ResendPinAsync(ResendPinReq resendPinReq)
        {
            ResendPinResp response = null;
            try
            {
                RestApiClient client = new RestApiClient();
                RequestInfo req = new RequestInfo
                {
                    Endpoint = "/ResendOTP",
                    HttpMethod = HttpMethod.POST,
                    RequestBody = JSONParser.SerialiseObject(resendPinReq)
                };
                client.Timeout = TimeSpan.FromMilliseconds(30000.0);
                response = await client.GetServiceResponse<ResendPinResp>(req);
                return response;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return response;
            }
        }

        public static async Task<ReEnterEmailResp> ReEnterEmailAsync(ReEnterEmailReq reEnterEmailReq)
        {
            ReEnterEmailResp response = null;
            try
            {
                RestApiClient client = new RestApiClient();
                RequestInfo req = new RequestInfo
                {
                    Endpoint = "/ReEnterEmail",
                    HttpMethod = HttpMethod.POST,
                    RequestBody = JSONParser.SerialiseObject(reEnterEmailReq)
                };
                client.Timeout = TimeSpan.FromMilliseconds(30000.0);
                response = await client.GetServiceResponse<ReEnterEmailResp>(req);
                return response;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return response;
            }
        }

        /// <summary>
        /// Sends a GET with no body to a service path unlike the other endpoints, and uses the
        /// non-generic GetServiceResponse, which returns the raw response string. Because response
        /// starts as "", a failure returns an empty string, not null.
        /// </summary>
        public static async Task<string> KeepSession()
        {
            string response = "";
            try
            {
                RestApiClient client = new RestApiClient();
                RequestInfo req = new RequestInfo
                {
                    Endpoint = "/CDE/CDEService.svc/IsValidSession",
                    HttpMethod = HttpMethod.GET
                };
                client.Timeout = TimeSpan.FromMilliseconds(30000.0);
                response = await client.GetServiceResponse(req);
                return response;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return response;
            }
        }

        public static async Task<LogoutResp> Logout(string token)
        {
            LogoutResp response = null;
            try
            {
                RestApiClient client = new RestApiClient();

                // Encoding.ASCII turns any non-ASCII character in the token into '?'. A null token
                // throws here, is tracked, and the method returns null.
                byte[] ASCIIBytes = Encoding.ASCII.GetBytes(token);
                // The body is the serialised byte array of the encoded token, not the token string
                // itself.
                RequestInfo req = new RequestInfo
                {
                    Endpoint = "/SignOut",
                    RequestBody = JSONParser.SerialiseObject(ASCIIBytes),
                    HttpMethod = HttpMethod.POST
                };
                client.Timeout = TimeSpan.FromMilliseconds(30000.0);
                response = await client.GetServiceResponse<LogoutResp>(req);
                return response;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return response;
            }
        }
        #endregion
    }
}
