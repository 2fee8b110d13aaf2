/*
 * Sends HTTP requests through one HttpClient per instance and turns the replies into typed
 * objects, text or files on disk. The constructor sets process-wide TLS settings and picks the
 * base address. It also installs PinPublicKey as the certificate callback, which accepts a
 * certificate only when its public key matches one of four stored keys. Each request method then
 * reapplies the buffer limit, timeout and headers, sends by the request's HttpMethod and maps the
 * status code onto its result. Default headers and RequestResponse are shared by all calls on an
 * instance; TempRecords, LastServiceCallTime, AccessToken and the PinDataModel flags are shared
 * across instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using System.Net;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using static PinAuthentication.Service.WebService.Config;
using PinAuthentication.Service.WebService;
using Microsoft.AppCenter.Crashes;
using PinAuthentication.Models;

namespace PinAuthentication
{
    #region API CLIENT

    public class RestApiClient
    {
        #region Properties
        /// <summary>
        /// Chooses the base address in the constructor and, on each single-argument
        /// GetServiceResponse&lt;T&gt; call, which subscription-key headers go out. Setting it
        /// after construction changes those headers but not BaseAddress, which is set once in the
        /// constructor.
        /// </summary>
        public AppEnvironment AppEnvironment { get; set; }
        public string ApiUrlBase;
        /// <summary>
        /// One HttpClient per instance, created in the constructor. Its DefaultRequestHeaders keep
        /// headers across calls, so the methods remove a header before adding it again or assign
        /// Authorization outright.
        /// </summary>
        HttpClient client;

        /// <summary>
        /// Sent as the X-Authorization header by the overload that posts form fields; static, so
        /// one value serves every instance.
        /// </summary>
        public static string AccessToken = "";

        public static string AuthorizationToken = "";

        /// <summary>
        /// Request timeout for this instance. Null means each method's own default: 30 seconds for
        /// the typed calls and 80 for the string call.
        /// </summary>
        public TimeSpan? Timeout = null;


        /// <summary>
        /// Filled by SaveCookiesOld and keyed by the upper-cased cookie name, so a later cookie of
        /// the same name replaces the earlier one.
        /// </summary>
        public Dictionary<string, CookieJar> Cookies = new Dictionary<string, CookieJar>();
        /// <summary>
        /// Static time of the latest reply with status 200, 201 or 202 in the service methods;
        /// GetForceUdateResponse does not update it. Until such a reply arrives it holds the time
        /// the class was initialized.
        /// </summary>
        public static DateTime LastServiceCallTime = DateTime.Now;

        /// <summary>
        /// Latest reply received on this instance. Each call overwrites it, and every method reads
        /// its status after the send.
        /// </summary>
        public HttpResponseMessage RequestResponse = null;
        /// <summary>
        /// Static. Cleared at the start of GetServiceResponse&lt;T&gt; and GetForceUdateResponse,
        /// and set in GetServiceResponse&lt;T&gt; to the body of a POST reply whose reason phrase
        /// is "Bad Request". Callers read it right after that call.
        /// </summary>
        public static string TempRecords = "";

        /// <summary>
        /// Optional filter asked by ShouldSave for each parsed cookie and endpoint; null lets every
        /// cookie be stored.
        /// </summary>
        public Func<CookieJar, string, bool> ShouldSaveCookie;

        /// <summary>
        /// Holds the outcome of the most recent PinPublicKey check: true on a key match, false when
        /// no key matched.
        /// </summary>
        private static bool IsCertificateTrusted = false;

        /// <summary>
        /// Hex strings that PinPublicKey compares in full with the server certificate's public key;
        /// a match with any one of the four accepts the certificate. The comparison is ordinal, so
        /// these must keep their exact characters and case.
        /// </summary>
        private static readonly string PublicKey1 = "3082010A0282010100C62BEBD08D3CCFBF30DBE60650AB643FE5F675850B284460819E48D9A4EEAD7FCAFC5BD5269845E36DAADD1ADD050FB6B985298B5975E61F908B6C59200DD932CA4FF409BB0AF4FA874F09FD88FED0D67E1C60CE5BEFE04D801247B653B3FE1A471E34D883FA955903789CF3BC8C507E027FFB09DA44445632F28598B888B9F74CCFB2AA1B59383073B725642FD453A636B953F79E05B6AB386680B1D888D3A9E3FAF138FAD81229575FDFE4A608CF4A919B2DC263BC2F05BAECB956E43E10440FB9E1C4207B7C507AE9536A5478D0CDC8197C1681D748E96DEEAD9FD8B3C2B7485E629A1BE4E0C61E5DC588B4804B8F657464549F28B3373C4CBDDA09F85C830203010001";

        private static readonly string PublicKeyWifi = "3082010A0282010100D9A141BB669EF661AA708FCCF08D55650D183147C593E30B7496EBD3C460AD8DEEF587A6063DA0F9DDFC9E8B235E4B9684BDDB2AB7BF43EE1670D5B9EE2B7819DEFDBABBA0836103DF32736CADE560E582DC89BBE0AD5B02CF8118C0D4E14B2F500207855EDDFFBB9129548EF60240BE1DBED37F6E71EA96695052A55EB818836844217D8B1558CFF575C5154D7B3C7F7943DA1597560C71EEED10EE367F6826E3A40FED33FAE1389A97BCCA0E8E30C91298DEC688ABE268474E837BA62A77805A3E16CFB9AB61E326B927F58AFBF40B617AF80497DAC4B27DF4D896240863EC7119B4459FD4255B8B53B1E787813DEC238F195788B1301E3F89059161FA90510203010001";

        private static readonly string PublicKeyNew = "3082010A0282010100B81C2115AD2E9DC2AC614DFE5C09A1EB9054168AA1AC3B8DD1E48DACD91DC988F4DC7B3D0295D53E5D23C7E1CF9ED1DB3138A5EF6CCACAACF8DDC718B66961BF13AF678A56664A68A9818F4C80F28472C0A71C349F22B9C0F7143684CEBC2786166B3FA1C11FC5B48D5B9A3954BF8668A71A99C27A146A45EA3F514085972B03E1C609CB232612CF7D71F8886C2D612E6991EB91B4FD737E1360B1817A246AE301B6653FF32366ACDB7FCFE02537F4FF0CCB1D376A762AFE133352417D0710B452770CDBF136B9D853AA9CF1D99F2499BF5CA8E27BC1B5FEB69E9E35FD0CA81178214F045BD9EDB56DE2714B9B798262628FBE2BF3D9583EB73E9825499F80C10203010001";

        private static readonly string PublicKeyprod = "3082010A0282010100E2E8B09E2910BC9F74E4D00F294689507797DB3F66F9D1901A05574D1A81DF47FCC782F9B917750ADD40A1535EA9B11D5AE97C767D446F4BB3295BF0545EEBA50EB3B1ABBE768A22DF470F52C5F3E7997C4249D3FE4A908760F98E8A3F8B07339F3012C5249ED997AF86A489838D0F802C6B6448E8FDA60A6B1F63971594FFAFB329AABAA06CD3FF9C740910BEF8F6C12E8042EBF9E2F96453AAC733D46A2B873DEE0E06E3A40DCE3B2E3430CC3AF524BA2907A5D9F834C9158717911FE96FC69E5135CFF7DAFF72AC2527756DC2739B47C73D2212DB24EAF07244C8E902FAF4876C1203538E80C208D2E79761F05B57E7A304742A41730062F0CDF55AED8D130203010001";


        #endregion

        public RestApiClient()
        {
            try
            {
                // Process-wide setting: it limits ServicePointManager-based connections in the
                // whole app to TLS 1.2, not just this client's, and each new instance writes it
                // again.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;


                // Zero idle time means an idle ServicePoint is dropped at once instead of being
                // kept for reuse.
                ServicePointManager.MaxServicePointIdleTime = 0;
                // The callback is static and app-wide. Each constructor installs the same
                // PinPublicKey lambda, replacing any callback set elsewhere.
                ServicePointManager.ServerCertificateValidationCallback =
                    (s, x509Cert, chain, sslPolicyErrors) => RestApiClient.PinPublicKey(s, x509Cert, chain, sslPolicyErrors);

                // Set just before the branch below, so the constructor always takes the production
                // base URL branch.
                AppEnvironment = AppEnvironment.Production; //Production
                // GZip-compressed reply bodies are unpacked by the handler before any read below
                // sees them.
                client = new HttpClient(new ModernHttpClient.NativeMessageHandler(false, true)
                {
                    AutomaticDecompression = DecompressionMethods.GZip
                });
                if (AppEnvironment == AppEnvironment.Development || AppEnvironment == AppEnvironment.UAT)
                {
                    client.BaseAddress = new Uri(ServiceConstants.PIN_AUTH_BASE_URL_DEV);
                }
                else
                {
                    client.BaseAddress = new Uri(ServiceConstants.PIN_AUTH_BASE_URL_PROD);
                }

            }
            catch (Exception ex)
            {
                // Errors are reported, not rethrown, so the instance is returned even when part of
                // this setup did not complete.
                Crashes.TrackError(ex);
            }
        }

        #region API


        /// <summary>
        /// Sends one request and maps the reply onto T. It returns default(T) on a send failure, a
        /// 408 reply or any exception. Any status other than 200, 201 or 202 gives a new T marked
        /// StatusCode 0. Otherwise it returns the parsed body, or a new T for file transfers or a
        /// null parse, marked StatusCode 1. The marking applies only when T is a BaseResponse.
        /// </summary>
        public async Task<T> GetServiceResponse<T>(RequestInfo theRequest) where T : new()
        {
            // TempRecords is static, so clearing it first keeps a Bad Request body from an earlier
            // call, on any instance, from being read as this call's.
            TempRecords = "";
            T response = default(T);

            DateTime? requestTime = DateTime.Now;
            DateTime? responseTime = DateTime.Now;

            try
            {
                // Base and endpoint are joined as plain text, not resolved as a URI, so the slash
                // between them must come from one side only. For example, a base ending in /api/
                // plus endpoint login gives .../api/login. With no BaseAddress the endpoint is
                // used alone.
                string resource = client.BaseAddress?.ToString() + theRequest.Endpoint;

                // 49,999,999 bytes is the most a buffered response may hold. Larger bodies make
                // the read throw, and the catch below reports it. HttpClient takes a setting only
                // before its first request, so a later call on this instance sets only a change.
                if (client.MaxResponseContentBufferSize != 49999999) client.MaxResponseContentBufferSize = 49999999;

                // Same write-only-on-change guard as the buffer size; a null Timeout falls back to
                // 30 seconds.
                if (Timeout != null)
                {
                    if (client.Timeout != Timeout.Value) client.Timeout = Timeout.Value;
                }
                else
                {
                    if (client.Timeout != TimeSpan.FromSeconds(30)) client.Timeout = TimeSpan.FromSeconds(30);
                }



                if (theRequest.AdditionalRequestHeaders != null)
                {
                    foreach (KeyValuePair<string, string> pair in theRequest.AdditionalRequestHeaders)
                    {
                        // Headers added to DefaultRequestHeaders go on every later request this
                        // client sends, not just this one; a header sent again replaces its value.
                        client.DefaultRequestHeaders.Remove(pair.Key);
                        client.DefaultRequestHeaders.Add(pair.Key, pair.Value);
                    }
                }


                string sessiontoken = ServiceConstants.ServiceUsername + ":" + ServiceConstants.ServicePassword;
                sessiontoken = Convert.ToBase64String(Encoding.Default.GetBytes(sessiontoken));

                // Both headers are removed before being added so they never carry two values. For
                // an AppEnvironment that matches neither case below, both are left off.
                client.DefaultRequestHeaders.Remove("Ocp-Apim-Subscription-Key");
                client.DefaultRequestHeaders.Remove("Ocp-Apim-Trace");
                if (AppEnvironment == AppEnvironment.Development || AppEnvironment == AppEnvironment.UAT)
                {
                    client.DefaultRequestHeaders.Add("Ocp-Apim-Subscription-Key", "<DEV_SUBSCRIPTION_KEY>");
                    client.DefaultRequestHeaders.Add("Ocp-Apim-Trace", "true");

                }

                else if (AppEnvironment == AppEnvironment.Production)
                {
                    client.DefaultRequestHeaders.Add("Ocp-Apim-Subscription-Key", "<PROD_SUBSCRIPTION_KEY>");
                    client.DefaultRequestHeaders.Add("Ocp-Apim-Trace", "true");
                }

                const string contentType = "application/json";
                StringContent content = null;
                try
                {
                    // Only the POST branch catches its own send errors. A failure or timeout in
                    // the other branches reaches the catch further down, is reported and returns
                    // default(T) without setting IsTaskCanceled.
                    switch (theRequest.HttpMethod)
                    {
                        case HttpMethod.GET:
                            RequestResponse = await client.GetAsync(resource);
                            break;
                        case HttpMethod.POST:
                            content = new StringContent(theRequest.RequestBody, Encoding.UTF8, contentType);
                            try
                            {
                                RequestResponse = await client.PostAsync(resource, content);
                            }
                            catch (TaskCanceledException ex)
                            {
                                // HttpClient signals a timeout as TaskCanceledException. The
                                // shared flag lets callers tell a timeout apart from other
                                // failures, which are only reported. Either ends the call, so
                                // an earlier reply on this instance is not read as this one's.
                                Crashes.TrackError(ex);
                                PinDataModel.IsTaskCanceled = true;
                                return response;
                            }
                            catch (Exception ex)
                            {
                                Crashes.TrackError(ex);
                                return response;
                            }
                            finally
                            {
                            }

                            // The reason phrase is compared as text, so only a reply reading
                            // exactly "Bad Request" fills TempRecords. The default send buffers
                            // the body, so reading it here does not stop the later reads.
                            if (RequestResponse.ReasonPhrase == "Bad Request")
                            {
                                TempRecords = await RequestResponse.Content.ReadAsStringAsync();
                            }
                            else
                            {
                                TempRecords = "";
                            }
                            break;
                        case HttpMethod.PUT:
                            content = new StringContent(theRequest.RequestBody, Encoding.UTF8, contentType);
                            RequestResponse = await client.PutAsync(resource, content);

                            break;
                        case HttpMethod.DELETE:
                            RequestResponse = await client.DeleteAsync(resource);

                            break;
                        case HttpMethod.FILE_DOWNLOAD:


                            string path = theRequest.FileFullPath;

                            StringContent req = new StringContent(theRequest.RequestBody, Encoding.UTF8, contentType);


                            RequestResponse = await client.PostAsync(resource, req);
                            // A non-2xx status throws here, so no file is written and the catch
                            // below returns default(T).
                            RequestResponse.EnsureSuccessStatusCode();
                            // A 2xx outside these three, such as 204, passes the check above but
                            // writes nothing. It then gets StatusCode 0 from the status check
                            // after the switch.
                            if (RequestResponse.StatusCode == HttpStatusCode.OK || RequestResponse.StatusCode == HttpStatusCode.Created
                                 || RequestResponse.StatusCode == HttpStatusCode.Accepted)
                            {
                                Stream stream = await RequestResponse.Content.ReadAsStreamAsync();
                                byte[] data = null;
                                // The whole body is held in memory before FileHelper writes it in
                                // one call, so a download is bounded by the buffer limit set
                                // above.
                                data = ReadFully(stream);
                                Providers.FileHelper.WriteAllBytes(path, data);
                            }
                            break;
                        case HttpMethod.FILE_UPLOAD:
                            string file = theRequest.FileFullPath;
                            // This clears RequestBody on the caller's RequestInfo object, so the
                            // caller sees it empty after the upload.
                            theRequest.RequestBody = "";


                            MultipartFormDataContent form = new MultipartFormDataContent();
                            StreamContent strContent = new StreamContent(Providers.FileHelper.FileStreamOpen(file));

                            // Name and FileName fill the disposition's name and filename
                            // parameters. The two Parameters.Add calls below append more
                            // parameters to the same header, and the part keeps this disposition
                            // when added to the form.
                            strContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                            {
                                Name = "file",
                                FileName = theRequest.FileName /// change file name on portal.
                            };
                            strContent.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("name", "contentFile"));
                            strContent.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("filename", "\"" + theRequest.FileName + "\""));


                            form.Add(strContent, "files");

                            RequestResponse = await client.PostAsync(resource, form);

                            break;
                    }
                    requestTime = DateTime.Now;

                    // A 408 reply returns default(T), which is null for a reference type, without
                    // the StatusCode marking. This lets a caller tell it apart from the other
                    // failures.
                    if (RequestResponse.StatusCode == HttpStatusCode.RequestTimeout)
                    {
                        return response;
                    }
                    // Any other status, e.g. 500, yields a new T with HttpStatusCode 500 and
                    // StatusCode 0. A 401 also clears the shared PinDataModel.IsAuthorized flag
                    // first.
                    if (RequestResponse.StatusCode != HttpStatusCode.OK &&
                        RequestResponse.StatusCode != HttpStatusCode.Created &&
                        RequestResponse.StatusCode != HttpStatusCode.Accepted)
                    {

                        if (RequestResponse.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            PinDataModel.IsAuthorized = false;
                        }
                        // The new() constraint makes this failure result a real object, never
                        // null, so callers can read its HttpStatusCode.
                        response = new T();
                        if (response is PinAuthentication.Model.ServiceModel.BaseResponse br)
                        {
                            br.HttpStatusCode = RequestResponse.StatusCode;
                            br.StatusCode = 0;
                        }
                        return response;
                    }

                    LastServiceCallTime = DateTime.Now;

                    // File transfers have no JSON body to read, so success returns a fresh T
                    // marked StatusCode 1.
                    if (theRequest.HttpMethod == HttpMethod.FILE_UPLOAD || theRequest.HttpMethod == HttpMethod.FILE_DOWNLOAD)
                    {
                        response = new T();
                        if (response is PinAuthentication.Model.ServiceModel.BaseResponse br)
                        {
                            br.HttpStatusCode = RequestResponse.StatusCode;
                            br.StatusCode = 1;
                        }
                        return response;
                    }

                    // The default send buffers the body, so these reads do not consume it; only
                    // the stream from the third read is parsed.
                    await RequestResponse.Content.ReadAsStringAsync();

                    await RequestResponse.Content.ReadAsStreamAsync();

                    var responseStream = await RequestResponse.Content.ReadAsStreamAsync();

                    response = JSONParser.CreateFromJsonStream<T>(responseStream);
                    // When parsing gives null, a new T takes its place, so a successful reply
                    // never yields null here. Either way a BaseResponse gets StatusCode 1.
                    if (response == null)
                    {
                        response = new T();
                        if (response is PinAuthentication.Model.ServiceModel.BaseResponse br)
                        {
                            br.HttpStatusCode = RequestResponse.StatusCode;
                            br.StatusCode = 1;
                        }
                    }
                    else
                    {
                        if (response is PinAuthentication.Model.ServiceModel.BaseResponse br)
                        {
                            br.HttpStatusCode = RequestResponse.StatusCode;
                            br.StatusCode = 1;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // The error is reported and response is returned as it stands: default(T)
                    // unless a value was already assigned.
                    Crashes.TrackError(ex);
                }
                finally
                {

                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            finally
            {

            }
            return response;
        }


        /// <summary>
        /// Always POSTs the JSON body with the force-update Basic credentials. Endpoint is not
        /// joined to BaseAddress here: HttpClient uses it as is when absolute and resolves it
        /// against BaseAddress when relative. It returns default(T) on a send error, a timeout or
        /// an exception, none of which is reported. Otherwise it returns a T marked StatusCode 1
        /// whatever the status, so callers must read HttpStatusCode to detect a failure.
        /// </summary>
        public async Task<T> GetForceUdateResponse<T>(RequestInfo theRequest) where T : new()
        {
            TempRecords = "";
            DateTime? requestTime = DateTime.Now;
            DateTime? responseTime = DateTime.Now;
            T response = default(T);
            StringContent content = null;
            try
            {
                string resource = theRequest.Endpoint;

                if (client.MaxResponseContentBufferSize != 49999999) client.MaxResponseContentBufferSize = 49999999;

                if (Timeout != null)
                {
                    if (client.Timeout != Timeout.Value) client.Timeout = Timeout.Value;
                }
                else
                {
                    if (client.Timeout != TimeSpan.FromSeconds(30)) client.Timeout = TimeSpan.FromSeconds(30);
                }

                // Standard Basic scheme: user and password joined with a colon, encoded as UTF-8
                // and then Base64.
                string sessiontoken = string.Format("{0}:{1}", ServiceConstants.ServerUsernameForceFullyUpdate, ServiceConstants.ServerPasswordForceFullyUpdate);
                sessiontoken = Convert.ToBase64String(Encoding.UTF8.GetBytes(sessiontoken));

                // This Authorization stays on the shared client. Later calls that set no
                // Authorization of their own, such as GetServiceResponse<T>, send these
                // credentials too until another call replaces them.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", sessiontoken);

                const string contentType = "application/json";

                content = new StringContent(theRequest.RequestBody, Encoding.UTF8, contentType);
                try
                {
                    RequestResponse = await client.PostAsync(resource, content);
                }
                catch (TaskCanceledException)
                {
                    // A timeout also sets the shared flag. A send error is not reported and ends
                    // the call with the default result.
                    PinDataModel.IsTaskCanceled = true;
                    return response;
                }
                catch (Exception)
                {
                    return response;
                }
                finally
                {
                }

                // Only 200 is parsed; 201, 202 and error statuses leave response at default and
                // fall to the branch below.
                if (RequestResponse.StatusCode == HttpStatusCode.OK)
                {
                    await RequestResponse.Content.ReadAsStringAsync();
                    response = JSONParser.CreateFromJsonStream<T>(await RequestResponse.Content.ReadAsStreamAsync());

                }
                // For example, a 503 reply parses nothing, so a new T is made with HttpStatusCode
                // 503 and still StatusCode 1.
                if (response == null)
                {
                    response = new T();
                    if (response is PinAuthentication.Model.ServiceModel.BaseResponse br)
                    {
                        br.HttpStatusCode = RequestResponse.StatusCode;
                        br.StatusCode = 1;
                    }
                }
                else
                {
                    if (response is PinAuthentication.Model.ServiceModel.BaseResponse br)
                    {
                        br.HttpStatusCode = RequestResponse.StatusCode;
                        br.StatusCode = 1;
                    }
                }
            }
            catch (Exception)
            {
                // Errors here are not reported either; response is returned as it stands.
                return response;
            }
            finally
            {

            }
            return response;
        }



        /// <summary>
        /// Sends one request and returns the raw body text. It returns the body for 200, 201 or 202
        /// and null for a 408 reply. Other statuses, file transfers, a POST send failure or any
        /// exception return an empty string. A null Timeout falls back to 80 seconds here.
        /// </summary>
        public async Task<String> GetServiceResponse(RequestInfo theRequest)
        {
            String response = "";

            DateTime? requestTime = DateTime.Now;
            DateTime? responseTime = DateTime.Now;

            try
            {
                string resource = client.BaseAddress?.ToString() + theRequest.Endpoint;
                if (client.MaxResponseContentBufferSize != 49999999) client.MaxResponseContentBufferSize = 49999999;

                if (Timeout != null)
                {
                    if (client.Timeout != Timeout.Value) client.Timeout = Timeout.Value;

                }
                else
                {
                    if (client.Timeout != TimeSpan.FromSeconds(80)) client.Timeout = TimeSpan.FromSeconds(80);
                }
                if (theRequest.AdditionalRequestHeaders != null)
                {
                    foreach (KeyValuePair<string, string> pair in theRequest.AdditionalRequestHeaders)
                    {
                        client.DefaultRequestHeaders.Remove(pair.Key);
                        client.DefaultRequestHeaders.Add(pair.Key, pair.Value);
                    }
                }


                string sessiontoken = ServiceConstants.ServiceUsername + ":" + ServiceConstants.ServicePassword;
                sessiontoken = Convert.ToBase64String(Encoding.Default.GetBytes(sessiontoken));
                // Sets the Basic Authorization header on DefaultRequestHeaders, replacing any
                // earlier value, so it applies to every later request on this client.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", sessiontoken);


                const string contentType = "application/json";
                StringContent content = null;
                try
                {
                    // This method sets no subscription-key headers, so any that an earlier
                    // GetServiceResponse<T> call left on this client go out with this request too.
                    // As in the typed overload, only POST catches its own send errors.
                    switch (theRequest.HttpMethod)
                    {
                        case HttpMethod.GET:
                            RequestResponse = await client.GetAsync(resource);
                            break;
                        case HttpMethod.POST:
                            content = new StringContent(theRequest.RequestBody, Encoding.UTF8, contentType);
                            try
                            {
                                RequestResponse = await client.PostAsync(resource, content);
                            }
                            catch (TaskCanceledException)
                            {
                                // Only this POST failure sets the shared flag here; the return is
                                // the empty string set at the start.
                                PinDataModel.IsTaskCanceled = true;
                                return response;
                            }
                            catch (Exception)
                            {
                                return response;
                            }
                            break;
                        case HttpMethod.PUT:

                            content = new StringContent(theRequest.RequestBody, Encoding.UTF8, contentType);
                            RequestResponse = await client.PutAsync(resource, content);

                            break;
                        case HttpMethod.DELETE:

                            RequestResponse = await client.DeleteAsync(resource);

                            break;
                        case HttpMethod.FILE_DOWNLOAD:

                            string path = theRequest.FileFullPath;

                            StringContent req = new StringContent(theRequest.RequestBody, Encoding.UTF8, contentType);


                            RequestResponse = await client.PostAsync(resource, req);
                            // A non-2xx status throws into the catch below, which reports it and
                            // returns an empty string.
                            RequestResponse.EnsureSuccessStatusCode();
                            if (RequestResponse.StatusCode == HttpStatusCode.OK || RequestResponse.StatusCode == HttpStatusCode.Created
                                 || RequestResponse.StatusCode == HttpStatusCode.Accepted)
                            {
                                Stream stream = await RequestResponse.Content.ReadAsStreamAsync();
                                byte[] data = null;
                                data = ReadFully(stream);
                                Providers.FileHelper.WriteAllBytes(path, data);

                            }
                            break;
                        case HttpMethod.FILE_UPLOAD:

                            string file = theRequest.FileFullPath;
                            theRequest.RequestBody = "";


                            MultipartFormDataContent form = new MultipartFormDataContent();
                            StreamContent strContent = new StreamContent(Providers.FileHelper.FileStreamOpen(file));

                            strContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                            {
                                Name = "file",
                                FileName = theRequest.FileName /// change file name on portal.
                            };
                            strContent.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("name", "contentFile"));
                            strContent.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("filename", "\"" + theRequest.FileName + "\""));

                            form.Add(strContent, "files");
                            RequestResponse = await client.PostAsync(resource, form);



                            break;

                    }

                    requestTime = DateTime.Now;

                    // Null here and an empty string below let a caller tell a 408 reply from other
                    // failures.
                    if (RequestResponse.StatusCode == HttpStatusCode.RequestTimeout)
                    {
                        return null;
                    }
                    if (RequestResponse.StatusCode != HttpStatusCode.OK &&
                        RequestResponse.StatusCode != HttpStatusCode.Created &&
                        RequestResponse.StatusCode != HttpStatusCode.Accepted)
                    {
                        return "";
                    }

                    LastServiceCallTime = DateTime.Now;

                    if (theRequest.HttpMethod == HttpMethod.FILE_UPLOAD || theRequest.HttpMethod == HttpMethod.FILE_DOWNLOAD)
                    {
                        return "";
                    }

                    // Returned as text with no parsing, after LastServiceCallTime has been
                    // updated.
                    response = await RequestResponse.Content.ReadAsStringAsync();

                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
                finally
                {
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
            }

            return response;
        }

        /// <summary>
        /// Works like GetServiceResponse&lt;T&gt; but has no new() constraint, so T is never
        /// constructed. Non-success statuses, file transfers, send failures and exceptions all
        /// return default(T), and success returns whatever the parser gives, null included. It sets
        /// no Authorization, subscription-key or X-Authorization header and leaves TempRecords
        /// alone. Headers left on this client by earlier calls still go out, and a 408 is treated
        /// like any other failure.
        /// </summary>
        public async Task<T> GetServiceResponseNonAbstract<T>(RequestInfo theRequest)
        {
            T response = default(T);

            DateTime? requestTime = DateTime.Now;
            DateTime? responseTime = DateTime.Now;

            try
            {
                string resource = client.BaseAddress?.ToString() + theRequest.Endpoint;
                if (client.MaxResponseContentBufferSize != 49999999) client.MaxResponseContentBufferSize = 49999999;

                if (Timeout != null)
                {
                    if (client.Timeout != Timeout.Value) client.Timeout = Timeout.Value;
                }
                else
                {
                    if (client.Timeout != TimeSpan.FromSeconds(30)) client.Timeout = TimeSpan.FromSeconds(30);
                }
                if (theRequest.AdditionalRequestHeaders != null)
                {
                    foreach (KeyValuePair<string, string> pair in theRequest.AdditionalRequestHeaders)
                    {
                        client.DefaultRequestHeaders.Remove(pair.Key);
                        client.DefaultRequestHeaders.Add(pair.Key, pair.Value);
                    }
                }


                const string contentType = "application/json";
                StringContent content = null;
                try
                {
                    switch (theRequest.HttpMethod)
                    {
                        case HttpMethod.GET:
                            RequestResponse = await client.GetAsync(resource);
                            break;
                        case HttpMethod.POST:
                            content = new StringContent(theRequest.RequestBody, Encoding.UTF8, contentType);
                            try
                            {
                                RequestResponse = await client.PostAsync(resource, content);
                            }
                            catch (TaskCanceledException)
                            {
                                // A POST timeout sets the shared flag. It and any other send error
                                // return default(T) without being reported.
                                PinDataModel.IsTaskCanceled = true;
                                return response;
                            }
                            catch (Exception)
                            {
                                return response;
                            }
                            break;
                        case HttpMethod.PUT:

                            content = new StringContent(theRequest.RequestBody, Encoding.UTF8, contentType);
                            RequestResponse = await client.PutAsync(resource, content);

                            break;
                        case HttpMethod.DELETE:

                            RequestResponse = await client.DeleteAsync(resource);

                            break;
                        case HttpMethod.FILE_DOWNLOAD:

                            string path = theRequest.FileFullPath;

                            StringContent req = new StringContent(theRequest.RequestBody, Encoding.UTF8, contentType);


                            RequestResponse = await client.PostAsync(resource, req);
                            RequestResponse.EnsureSuccessStatusCode();
                            if (RequestResponse.StatusCode == HttpStatusCode.OK || RequestResponse.StatusCode == HttpStatusCode.Created
                                 || RequestResponse.StatusCode == HttpStatusCode.Accepted)
                            {
                                Stream stream = await RequestResponse.Content.ReadAsStreamAsync();
                                byte[] data = null;
                                data = ReadFully(stream);
                                Providers.FileHelper.WriteAllBytes(path, data);

                            }
                            break;
                        case HttpMethod.FILE_UPLOAD:

                            string file = theRequest.FileFullPath;
                            theRequest.RequestBody = "";


                            MultipartFormDataContent form = new MultipartFormDataContent();
                            StreamContent strContent = new StreamContent(Providers.FileHelper.FileStreamOpen(file));

                            strContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                            {
                                Name = "file",
                                FileName = theRequest.FileName /// change file name on portal.
                            };
                            strContent.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("name", "contentFile"));
                            strContent.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("filename", "\"" + theRequest.FileName + "\""));

                            form.Add(strContent, "files");
                            RequestResponse = await client.PostAsync(resource, form);



                            break;

                    }

                    requestTime = DateTime.Now;

                    if (RequestResponse.StatusCode != HttpStatusCode.OK &&
                        RequestResponse.StatusCode != HttpStatusCode.Created &&
                        RequestResponse.StatusCode != HttpStatusCode.Accepted)
                    {
                        if (response is PinAuthentication.Model.ServiceModel.BaseResponse br)
                        {
                            br.HttpStatusCode = RequestResponse.StatusCode;
                            br.StatusCode = 0;
                        }
                        return response;
                    }

                    LastServiceCallTime = DateTime.Now;

                    if (theRequest.HttpMethod == HttpMethod.FILE_UPLOAD || theRequest.HttpMethod == HttpMethod.FILE_DOWNLOAD)
                    {
                        if (response is PinAuthentication.Model.ServiceModel.BaseResponse br)
                        {
                            br.HttpStatusCode = RequestResponse.StatusCode;
                            br.StatusCode = 1;
                        }
                        return response;
                    }

                    await RequestResponse.Content.ReadAsStringAsync();
                    await RequestResponse.Content.ReadAsStreamAsync();


                    var responseStream = await RequestResponse.Content.ReadAsStreamAsync();
                    // The parsed object is returned as is; when it is a BaseResponse it is marked
                    // with the HTTP status and StatusCode 1.
                    response = JSONParser.CreateFromJsonStream<T>(responseStream);
                    if (response == null)
                    {
                        if (response is PinAuthentication.Model.ServiceModel.BaseResponse br)
                        {
                            br.HttpStatusCode = RequestResponse.StatusCode;
                            br.StatusCode = 1;
                        }
                    }
                    else
                    {
                        if (response is PinAuthentication.Model.ServiceModel.BaseResponse br)
                        {
                            br.HttpStatusCode = RequestResponse.StatusCode;
                            br.StatusCode = 1;
                        }
                    }

                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
                finally
                {
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
            }
            return response;
        }


        /// <summary>
        /// Follows the same result rules as the single-argument GetServiceResponse&lt;T&gt;, but
        /// the AdditionalRequestHeaders argument supplies form fields, not headers, and POST sends
        /// it as a URL-encoded form body. Headers still come from
        /// theRequest.AdditionalRequestHeaders, and X-Authorization carries AccessToken. No
        /// subscription-key header is set and TempRecords is not cleared.
        /// </summary>
        public async Task<T> GetServiceResponse<T>(RequestInfo theRequest, Dictionary<string, string> AdditionalRequestHeaders) where T : new()
        {
            T response = default(T);

            DateTime? requestTime = DateTime.Now;
            DateTime? responseTime = DateTime.Now;


            try
            {
                string resource = client.BaseAddress?.ToString() + theRequest.Endpoint;

                if (client.MaxResponseContentBufferSize != 49999999) client.MaxResponseContentBufferSize = 49999999;

                if (Timeout != null)
                {
                    if (client.Timeout != Timeout.Value) client.Timeout = Timeout.Value;
                }
                else
                {
                    if (client.Timeout != TimeSpan.FromSeconds(30)) client.Timeout = TimeSpan.FromSeconds(30);
                }

                if (theRequest.AdditionalRequestHeaders != null)
                {
                    foreach (KeyValuePair<string, string> pair in theRequest.AdditionalRequestHeaders)
                    {
                        client.DefaultRequestHeaders.Remove(pair.Key);
                        client.DefaultRequestHeaders.Add(pair.Key, pair.Value);
                    }
                }
                // Replaced on every call, so a change to the static AccessToken takes effect on
                // the next request.
                client.DefaultRequestHeaders.Remove("X-Authorization");
                client.DefaultRequestHeaders.Add("X-Authorization", AccessToken);

                // This content type also labels the raw RequestBody sent by PUT and file download,
                // not only the form.
                const string contentType = "application/x-www-form-urlencoded";
                StringContent content = null;

                try
                {
                    switch (theRequest.HttpMethod)
                    {
                        case HttpMethod.GET:
                            RequestResponse = await client.GetAsync(resource);
                            break;
                        case HttpMethod.POST:
                            content = new StringContent(theRequest.RequestBody ?? "", Encoding.UTF8, contentType);
                            // Fields are URL-encoded in the dictionary's enumeration order, e.g.
                            // a=1 and b="x y" become a=1&b=x+y. A null dictionary throws here, and
                            // the catch below reports it and returns default(T).
                            FormUrlEncodedContent form = new FormUrlEncodedContent(AdditionalRequestHeaders);

                            RequestResponse = await client.PostAsync(resource, form);

                            break;
                        case HttpMethod.PUT:

                            content = new StringContent(theRequest.RequestBody, Encoding.UTF8, contentType);
                            RequestResponse = await client.PutAsync(resource, content);

                            break;
                        case HttpMethod.DELETE:

                            RequestResponse = await client.DeleteAsync(resource);

                            break;
                        case HttpMethod.FILE_DOWNLOAD:

                            string path = theRequest.FileFullPath;

                            StringContent req = new StringContent(theRequest.RequestBody, Encoding.UTF8, contentType);


                            RequestResponse = await client.PostAsync(resource, req);
                            // As in the other overloads, a non-2xx status throws and the catch
                            // returns default(T) with no file written.
                            RequestResponse.EnsureSuccessStatusCode();
                            if (RequestResponse.StatusCode == HttpStatusCode.OK || RequestResponse.StatusCode == HttpStatusCode.Created
                                 || RequestResponse.StatusCode == HttpStatusCode.Accepted)
                            {
                                Stream stream = await RequestResponse.Content.ReadAsStreamAsync();
                                byte[] data = null;
                                data = ReadFully(stream);
                                Providers.FileHelper.WriteAllBytes(path, data);
                            }
                            break;
                        case HttpMethod.FILE_UPLOAD:

                            string file = theRequest.FileFullPath;
                            theRequest.RequestBody = "";


                            MultipartFormDataContent multipartForm = new MultipartFormDataContent();
                            StreamContent strContent = new StreamContent(Providers.FileHelper.FileStreamOpen(file));

                            strContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                            {
                                Name = "file",
                                FileName = theRequest.FileName /// change file name on portal.
                            };
                            strContent.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("name", "contentFile"));
                            strContent.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("filename", "\"" + theRequest.FileName + "\""));

                            multipartForm.Add(strContent, "files");
                            RequestResponse = await client.PostAsync(resource, multipartForm);

                            break;
                    }

                    requestTime = DateTime.Now;

                    // This overload has no 408 case: a 408 or 500 reply becomes a new T with that
                    // HttpStatusCode and StatusCode 0. A 401 leaves PinDataModel.IsAuthorized
                    // untouched.
                    if (RequestResponse.StatusCode != HttpStatusCode.OK &&
                        RequestResponse.StatusCode != HttpStatusCode.Created &&
                        RequestResponse.StatusCode != HttpStatusCode.Accepted)
                    {
                        response = new T();
                        if (response is PinAuthentication.Model.ServiceModel.BaseResponse br)
                        {
                            br.HttpStatusCode = RequestResponse.StatusCode;
                            br.StatusCode = 0;
                        }
                        return response;
                    }

                    LastServiceCallTime = DateTime.Now;

                    if (theRequest.HttpMethod == HttpMethod.FILE_UPLOAD || theRequest.HttpMethod == HttpMethod.FILE_DOWNLOAD)
                    {
                        response = new T();
                        if (response is PinAuthentication.Model.ServiceModel.BaseResponse br)
                        {
                            br.HttpStatusCode = RequestResponse.StatusCode;
                            br.StatusCode = 1;
                        }
                        return response;
                    }



                    await RequestResponse.Content.ReadAsStringAsync();
                    await RequestResponse.Content.ReadAsStreamAsync();

                    var responseStream = await RequestResponse.Content.ReadAsStreamAsync();
                    response = JSONParser.CreateFromJsonStream<T>(responseStream);
                    if (response == null)
                    {
                        response = new T();
                        if (response is PinAuthentication.Model.ServiceModel.BaseResponse br)
                        {
                            br.HttpStatusCode = RequestResponse.StatusCode;
                            br.StatusCode = 1;
                        }
                    }
                    else
                    {
                        if (response is PinAuthentication.Model.ServiceModel.BaseResponse br)
                        {
                            br.HttpStatusCode = RequestResponse.StatusCode;
                            br.StatusCode = 1;
                        }
                    }


                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
                finally
                {
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
            }
            return response;
        }

        #endregion




        /// <summary>
        /// Copies a stream into a byte array through a 16 KiB buffer until Read returns 0. For
        /// example, a 40,000-byte body may arrive as reads of 16,384, 16,384 and 7,232 bytes. An
        /// empty stream gives an empty array.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    int read;

                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        ms.Write(buffer, 0, read);
                    }

                    return ms.ToArray();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // A read error goes on to the caller, so a partial download is never written.
                throw;
            }
        }


        /// <summary>
        /// Asks ShouldSaveCookie whether to keep a cookie. With no filter every cookie is kept, and
        /// a filter that throws counts as a no once the error is reported.
        /// </summary>
        bool ShouldSave(CookieJar cookie, string endpoint)
        {
            try
            {
                if (ShouldSaveCookie != null)
                {
                    return ShouldSaveCookie(cookie, endpoint);
                }
                else
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }
        }

        /// <summary>
        /// Parses each Set-Cookie header value into a CookieJar and stores the ones ShouldSave
        /// approves in Cookies. Only the first name=value pair is used and attributes such as Path
        /// or Domain are ignored. The path is fixed to "/" and the domain comes from the request's
        /// host.
        /// </summary>
        void SaveCookiesOld(HttpResponseMessage response, string endpoint)
        {

            try
            {
                foreach (var header in response.Headers)
                {
                    if (header.Key == "Set-Cookie")
                    {
                        foreach (var val in header.Value)
                        {
                            // For example, "sid=abc; Path=/x" gives Name "SID" and Value "abc".
                            // Splitting on every '=' keeps only the text before a second '=', so
                            // "t=a=b" stores "a". A first segment with no '=' throws, which ends
                            // the loop at the catch below.
                            var parts = val.Split(';').Select(s => s.Split('=')).ToArray();
                            var cookie = new CookieJar { Name = parts[0][0].ToUpper(), Value = parts[0][1], Path = "/", Domain = response.RequestMessage.RequestUri.Host };
                            if (ShouldSave(cookie, endpoint))
                            {
                                Cookies[cookie.Name] = cookie;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reported and swallowed: cookies already stored stay, and any remaining
                // Set-Cookie values are skipped.
                Crashes.TrackError(ex);
            }
        }


        /// <summary>
        /// Certificate callback installed by the constructor. It accepts a certificate when its
        /// public key, as the hex string from GetPublicKeyString, equals one of the four stored
        /// keys, and it records the outcome in IsCertificateTrusted. The chain and sslPolicyErrors
        /// arguments are not consulted, so the key match alone decides.
        /// </summary>
        private static bool PinPublicKey(
        Object sender,
        X509Certificate certificate,
        X509Chain chain,
        SslPolicyErrors sslPolicyErrors)
        {
            try
            {
                // A missing certificate is rejected before any key is compared.
                if (certificate == null) return false;

                // The key bytes come back as a hex string, the same form as the stored keys.
                var serverCertificateKey = certificate.GetPublicKeyString();

                // string.Equals is ordinal and case-sensitive, so only an exact character match
                // accepts.
                if (serverCertificateKey.Equals(PublicKey1))
                {
                    IsCertificateTrusted = true;
                    return true;
                }
                if (serverCertificateKey.Equals(PublicKeyWifi))
                {
                    IsCertificateTrusted = true;
                    return true;
                }
                if (serverCertificateKey.Equals(PublicKeyNew))
                {
                    IsCertificateTrusted = true;
                    return true;
                }
                if (serverCertificateKey.Equals(PublicKeyprod))
                {
                    IsCertificateTrusted = true;
                    return true;
                }

                // Any other key rejects the connection and clears the flag.
                IsCertificateTrusted = false;
                return false;
            }
            catch (Exception ex)
            {
                // An error while reading the key is reported and the certificate rejected;
                // IsCertificateTrusted keeps its earlier value.
                Crashes.TrackError(ex);
                return false;
            }
        }
    }
    #endregion
}
