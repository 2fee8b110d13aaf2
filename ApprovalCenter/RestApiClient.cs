/*
 * Calls the approval back end through one HttpClient per instance. Each GetServiceResponse
 * overload sets the timeout and request headers on that client, sends the call chosen by the
 * request's HttpMethod value, and turns the reply into a typed object, a raw string or a file on
 * disk. Typed results that derive from BaseResponse carry the HTTP status, plus a StatusCode that
 * is mostly 1 for 200, 201 or 202 and 0 for other statuses. The request methods log their
 * exceptions through Crashes.TrackError and return a default value instead of throwing. The base
 * address, Basic credentials and pinned key are picked from App.AppEnvironment, and the
 * constructor installs PinPublicKey as the process-wide certificate check. Headers placed on
 * DefaultRequestHeaders stay on the client, and several static fields are shared by all instances,
 * so the order of calls on one instance decides what each request carries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using ApprovalCenter.Business.EnumRepository;
using ApprovalCenter.Model;
using ApprovalCenter.Model.ServiceModel;
using ModernHttpClient;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using PinAuthentication.Models;
using static ApprovalCenter.Providers;
using Microsoft.AppCenter.Crashes;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace ApprovalCenter
{
    /// <summary>
    /// Each instance owns one HttpClient and one RequestResponse, so two calls in flight on the
    /// same instance overwrite each other's headers and response. Static fields such as
    /// TempRecords, LastServiceCallTime and the pinned keys are shared by every instance.
    /// </summary>
    public class RestApiClient
    {
        /// <summary>
        /// PinPublicKey writes the outcome of its latest check here. Because the field is static,
        /// every connection of every instance writes the same flag.
        /// </summary>
        private static bool IsCertificateTrusted = false;

        //Dev Cert
        public static string publicKey = "3082010A0282010100C62BEBD08D3CCFBF30DBE60650AB643FE5F675850B284460819E48D9A4EEAD7FCAFC5BD5269845E36DAADD1ADD050FB6B985298B5975E61F908B6C59200DD932CA4FF409BB0AF4FA874F09FD88FED0D67E1C60CE5BEFE04D801247B653B3FE1A471E34D883FA955903789CF3BC8C507E027FFB09DA44445632F28598B888B9F74CCFB2AA1B59383073B725642FD453A636B953F79E05B6AB386680B1D888D3A9E3FAF138FAD81229575FDFE4A608CF4A919B2DC263BC2F05BAECB956E43E10440FB9E1C4207B7C507AE9536A5478D0CDC8197C1681D748E96DEEAD9FD8B3C2B7485E629A1BE4E0C61E5DC588B4804B8F657464549F28B3373C4CBDDA09F85C830203010001";
        /// <summary>
        /// PinPublicKey checks this key in every environment, in addition to the per-environment
        /// key the constructor places in publicKey.
        /// </summary>
        public static string publicKey1 = "3082010A0282010100D9A141BB669EF661AA708FCCF08D55650D183147C593E30B7496EBD3C460AD8DEEF587A6063DA0F9DDFC9E8B235E4B9684BDDB2AB7BF43EE1670D5B9EE2B7819DEFDBABBA0836103DF32736CADE560E582DC89BBE0AD5B02CF8118C0D4E14B2F500207855EDDFFBB9129548EF60240BE1DBED37F6E71EA96695052A55EB818836844217D8B1558CFF575C5154D7B3C7F7943DA1597560C71EEED10EE367F6826E3A40FED33FAE1389A97BCCA0E8E30C91298DEC688ABE268474E837BA62A77805A3E16CFB9AB61E326B927F58AFBF40B617AF80497DAC4B27DF4D896240863EC7119B4459FD4255B8B53B1E787813DEC238F195788B1301E3F89059161FA90510203010001";

        /// <summary>
        /// The constructor copies exactly one of the Development, UAT or Production keys into
        /// publicKey. Only that key, this one and the three other fixed keys are compared in
        /// PinPublicKey.
        /// </summary>
        private static string PublicKeyDevelopment = "3082010A0282010100C62BEBD08D3CCFBF30DBE60650AB643FE5F675850B284460819E48D9A4EEAD7FCAFC5BD5269845E36DAADD1ADD050FB6B985298B5975E61F908B6C59200DD932CA4FF409BB0AF4FA874F09FD88FED0D67E1C60CE5BEFE04D801247B653B3FE1A471E34D883FA955903789CF3BC8C507E027FFB09DA44445632F28598B888B9F74CCFB2AA1B59383073B725642FD453A636B953F79E05B6AB386680B1D888D3A9E3FAF138FAD81229575FDFE4A608CF4A919B2DC263BC2F05BAECB956E43E10440FB9E1C4207B7C507AE9536A5478D0CDC8197C1681D748E96DEEAD9FD8B3C2B7485E629A1BE4E0C61E5DC588B4804B8F657464549F28B3373C4CBDDA09F85C830203010001";

        //UAT Cert
        private static string PublicKeyUAT = "3082010A0282010100BFBA0E4E8387A787B6577A33C071657303EDF9138337247E661D8BD0227E251CAC64E814635C6E0B26720BBB791F6475BC7041A90DF9DE81C0251010A5735780B61D922CB196CB9045539D8DED2E700115E924F00EAF559039A7A69E1A9886A9537A302D18F94304578F14CB00412D4700F9570D1CD30D498013167099C86727F721440D385895D8ED837D41578B8BFD7889A8CEFBD32CE63C9CE55BCB014224D36FD7271C987C8F515EDB052D549F6F9B9EFD2E21FEC338A67F8006675449CB947A201240BFCBC9DAA2321B02E10D1738D2914BCE649D8A35C7AF7FB79464DC6F3436966FA5177CA0AEE4186A9E6809BDB63D61CEBA930A69B0EC5C2EA63D6F0203010001";

        //Prod Cert
        private static string PublicKeyProd = "3082010A0282010100C413ADCC1F92ECDC9A02367DF60EE3E0D44A78D188C4EF48811F42C14CE7F8EE035A01660F1462C40E2F89D9842A72C12A2706F0090996A7AE438C008B2BFBA6FB3B485442F029181393BB77DA3D6FCF5047C06026E5F05DE24F1C24BAE8CA814BC16A3CE9F9F6DB2AFA209FF98C074404BAB0692C4129C97EE4E900960BA93504A59F2EFB851B3015A96DCAD53698D90DCC556F5F575B4504251114D0DE316A66C25621DD24A18796BF5D3E95F0514568B634A8F347BFF7B42CE2940C759F5B94CDF3560B2D14EE00A697AB3EC198C46C2BCC4E925A7D6907ED43DF40B4092FB64F86AF1357A4298E8420642748D64509FCF4636B5A8B151C13614BAC317BB90203010001";

        //New SSL Web Server CERT
        private static string PublicKeyNewSSL = "3082010A0282010100B81C2115AD2E9DC2AC614DFE5C09A1EB9054168AA1AC3B8DD1E48DACD91DC988F4DC7B3D0295D53E5D23C7E1CF9ED1DB3138A5EF6CCACAACF8DDC718B66961BF13AF678A56664A68A9818F4C80F28472C0A71C349F22B9C0F7143684CEBC2786166B3FA1C11FC5B48D5B9A3954BF8668A71A99C27A146A45EA3F514085972B03E1C609CB232612CF7D71F8886C2D612E6991EB91B4FD737E1360B1817A246AE301B6653FF32366ACDB7FCFE02537F4FF0CCB1D376A762AFE133352417D0710B452770CDBF136B9D853AA9CF1D99F2499BF5CA8E27BC1B5FEB69E9E35FD0CA81178214F045BD9EDB56DE2714B9B798262628FBE2BF3D9583EB73E9825499F80C10203010001";

        //Azure Production API Management
        private static string PublicKeyProdAPIM = "3082010A0282010100E2E8B09E2910BC9F74E4D00F294689507797DB3F66F9D1901A05574D1A81DF47FCC782F9B917750ADD40A1535EA9B11D5AE97C767D446F4BB3295BF0545EEBA50EB3B1ABBE768A22DF470F52C5F3E7997C4249D3FE4A908760F98E8A3F8B07339F3012C5249ED997AF86A489838D0F802C6B6448E8FDA60A6B1F63971594FFAFB329AABAA06CD3FF9C740910BEF8F6C12E8042EBF9E2F96453AAC733D46A2B873DEE0E06E3A40DCE3B2E3430CC3AF524BA2907A5D9F834C9158717911FE96FC69E5135CFF7DAFF72AC2527756DC2739B47C73D2212DB24EAF07244C8E902FAF4876C1203538E80C208D2E79761F05B57E7A304742A41730062F0CDF55AED8D130203010001";

        /// <summary>
        /// Evaluated once, when the type is first used, so changing App.AppEnvironment afterwards
        /// does not move the base address. An environment outside the three gives an empty string,
        /// and the constructor's new Uri("") then throws UriFormatException, which its catch logs.
        /// </summary>
        private static string WebURLBase = App.AppEnvironment == AppEnvironment.Development ? ServiceConstants.WEBSERVER_BASE_URL_DEV : App.AppEnvironment == AppEnvironment.UAT ? ServiceConstants.WEBSERVER_BASE_URL_UAT : App.AppEnvironment == AppEnvironment.Production ? ServiceConstants.WEBSERVER_BASE_URL_PROD : "";

        /// <summary>
        /// Development and UAT share one set of credentials and Production has its own. The same
        /// three-way choice drives ServerPwd on the next line.
        /// </summary>
        private static string ServerUsername = (App.AppEnvironment == AppEnvironment.Development || App.AppEnvironment == AppEnvironment.UAT) ? ServiceConstants.ServerUsernameDev : App.AppEnvironment == AppEnvironment.Production ? ServiceConstants.ServerUsernameProd : "";
        private static string ServerPwd = (App.AppEnvironment == AppEnvironment.Development || App.AppEnvironment == AppEnvironment.UAT) ? ServiceConstants.ServerPasswordDev : App.AppEnvironment == AppEnvironment.Production ? ServiceConstants.ServerPasswordProd : "";
        /// <summary>
        /// Static initializers run in textual order, so this line must stay below ServerUsername
        /// and ServerPwd. If it moved above them, both would still be null here and the text would
        /// be just ":".
        /// </summary>
        private static string authData = $"{ServerUsername}:{ServerPwd}";
        /// <summary>
        /// A plain prefix for every endpoint. When it is left null, the concatenation yields the
        /// endpoint alone, and a relative endpoint is then resolved against client.BaseAddress.
        /// </summary>
        public string ApiUrlBase = null;
        /// <summary>
        /// Sent as the X-Authorization header only by the overload that takes a header dictionary.
        /// Being static, one value serves every instance.
        /// </summary>
        public static string AccessToken = "";
        public static string AuthorizationToken = "";
        /// <summary>
        /// Updated only after a call ends in an accepted status. In the UserProfile overload a 401
        /// also counts.
        /// </summary>
        public static DateTime LastServiceCallTime = DateTime.Now;
        /// <summary>
        /// Holds the body of a POST answered with the reason phrase "Bad Request", so a caller that
        /// receives a StatusCode 0 object can still read the server's message. Being static, the
        /// next call that resets it clears it for everyone.
        /// </summary>
        public static string TempRecords = "";
        /// <summary>
        /// Assigned only inside the constructor's try. If construction fails earlier, this stays
        /// null, and each request method's first use of it throws into its outer catch.
        /// </summary>
        private readonly HttpClient client;
        /// <summary>
        /// Basic credentials as Base64 of the UTF-8 "user:password" text. For example "a:b" becomes
        /// the bytes 61 3A 62, which encode to "YTpi".
        /// </summary>
        private string authHeaderValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(authData));
        /// <summary>
        /// Filled by SaveCookiesOld and keyed by the upper-cased cookie name, so a later cookie
        /// with the same name replaces the earlier one.
        /// </summary>
        public Dictionary<string, CookieJar> Cookies = new Dictionary<string, CookieJar>();
        /// <summary>
        /// An optional per-instance override. The JSON overload, the non-abstract overload, the
        /// dictionary overload and the force-update call apply it in place of their own default.
        /// </summary>
        public TimeSpan? Timeout;
        /// <summary>
        /// The last HTTP response received by this instance. Every request method overwrites it
        /// before reading the status, so it reflects only the latest call.
        /// </summary>
        public HttpResponseMessage RequestResponse;
        /// <summary>
        /// An optional filter consulted by ShouldSave. It receives the parsed cookie and the
        /// endpoint and returns whether to keep the cookie.
        /// </summary>
        public Func<CookieJar, string, bool> ShouldSaveCookie;

        /// <summary>
        /// Sets process-wide TLS and validation state, then builds this instance's HttpClient. Any
        /// failure is only logged, so callers always get an object back, even when its client is
        /// missing.
        /// </summary>
        public RestApiClient()
        {
            try
            {
                // Overwrites the static publicKey on every construction. The pin PinPublicKey
                // checks therefore follows the environment at the time the most recent instance
                // was built.
                publicKey = App.AppEnvironment == AppEnvironment.Development ? PublicKeyDevelopment : App.AppEnvironment == AppEnvironment.UAT ? PublicKeyUAT : App.AppEnvironment == AppEnvironment.Production ? PublicKeyProd : "";

                // ServicePointManager settings are global to the process, so building any instance
                // forces TLS 1.2 and replaces whatever validation callback was set before.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // An idle time of zero lets pooled connections be dropped as soon as they go idle,
                // so later requests tend to open new connections and go through certificate
                // validation again.
                ServicePointManager.MaxServicePointIdleTime = 0;
                ServicePointManager.ServerCertificateValidationCallback =
                   new RemoteCertificateValidationCallback(PinPublicKey);

                // The flag is read only here. An instance built while it is set keeps its
                // uncompressed handler for its whole life, even if the flag changes later.
                if (DataModel.Instance.IsGetAttachmentApiCalled)
                {
                    client = new HttpClient(new NativeMessageHandler()
                    {

                        AutomaticDecompression = DecompressionMethods.None
                    });
                }
                else
                {
                    // The non-attachment handler asks for custom certificate verification, accepts
                    // GZip-compressed replies and is given no cookie handler, so cookies reach the
                    // code only through the response headers.
                    client = new HttpClient(new NativeMessageHandler(throwOnCaptiveNetwork: false, customSSLVerification: true, cookieHandler: null)
                    {

                        AutomaticDecompression = DecompressionMethods.GZip
                    });
                }
                // Relative endpoints are resolved against this address. It cannot be changed after
                // the client has sent its first request.
                client.BaseAddress = new Uri(WebURLBase);

            }
            catch (Exception ec)
            {
                // Logs the failure and leaves construction complete. Depending on where it failed,
                // client may still be null.
                Crashes.TrackError(ec, null);
            }
        }
        /// <summary>
        /// Sends a JSON, file-download or file-upload request with the environment's subscription
        /// headers. It returns a T parsed from the body on 200, 201 or 202, a fresh T with
        /// StatusCode 0 on other statuses, and default(T) when a POST fails in transport or any
        /// exception is logged.
        /// </summary>
        public async Task<T> GetServiceResponse<T>(RequestInfo theRequest) where T : new()
        {
            // Cleared first so a Bad Request body left by an earlier call is not mistaken for this
            // call's.
            TempRecords = "";
            T response = default(T);
            var requestStartTime = DateTime.Now;
            var requestEndTime = DateTime.Now;
            try
            {
                // For example, ApiUrlBase "api/" and Endpoint "items/5" give "api/items/5", which
                // HttpClient then resolves against BaseAddress.
                string fullEndpointUrl = ApiUrlBase + theRequest.Endpoint;
                // This is a cap of 49,999,999 bytes, just under 50 MB, on any buffered response
                // body. HttpClient takes a setting only before its first request, so a later call
                // on this instance sets only a change.
                if (client.MaxResponseContentBufferSize != 49999999) client.MaxResponseContentBufferSize = 49999999;
                // A caller-set Timeout wins; otherwise this overload uses 60 seconds. The other
                // overloads use defaults of 15, 80 or 30 seconds, so the value on the client
                // depends on which one ran first.
                if (Timeout.HasValue)
                {
                    if (client.Timeout != Timeout.Value) client.Timeout = Timeout.Value;
                }
                else
                {
                    if (client.Timeout != TimeSpan.FromSeconds(60)) client.Timeout = TimeSpan.FromSeconds(60);
                }
                // Remove-then-Add replaces a header left by an earlier call instead of adding a
                // second value. Because these are default headers, they also stay on for later
                // calls on this instance until replaced.
                if (theRequest.AdditionalRequestHeaders != null)
                {
                    foreach (string key in theRequest.AdditionalRequestHeaders.Keys)
                    {
                        client.DefaultRequestHeaders.Remove(key);
                        client.DefaultRequestHeaders.Add(key, theRequest.AdditionalRequestHeaders[key]);
                    }
                }

                // Both gateway headers are removed before being re-added, so repeated calls do not
                // stack values. For an environment outside the three, the request goes out without
                // them.
                client.DefaultRequestHeaders.Remove("Ocp-Apim-Subscription-Key");
                client.DefaultRequestHeaders.Remove("Ocp-Apim-Trace");
                if (App.AppEnvironment == AppEnvironment.UAT)
                {
                    client.DefaultRequestHeaders.Add("Ocp-Apim-Subscription-Key", "YOUR_DEV_UAT_SUBSCRIPTION_KEY");
                    client.DefaultRequestHeaders.Add("Ocp-Apim-Trace", "true");
                }
                else if (App.AppEnvironment == AppEnvironment.Production)
                {
                    client.DefaultRequestHeaders.Add("Ocp-Apim-Subscription-Key", "YOUR_PROD_SUBSCRIPTION_KEY");
                    client.DefaultRequestHeaders.Add("Ocp-Apim-Trace", "true");
                }
                else if (App.AppEnvironment == AppEnvironment.Development)
                {
                    client.DefaultRequestHeaders.Add("Ocp-Apim-Subscription-Key", "YOUR_DEV_UAT_SUBSCRIPTION_KEY");
                    client.DefaultRequestHeaders.Add("Ocp-Apim-Trace", "true");
                }


                string mediaType = "application/json";
                StringContent content = null;
                try
                {
                    // A method value that matches no case sends nothing. The status check below
                    // then reads whatever RequestResponse already holds, and if that is null the
                    // resulting exception is caught and logged.
                    switch (theRequest.HttpMethod)
                    {
                        case HttpMethod.GET:
                            RequestResponse = await client.GetAsync(fullEndpointUrl);
                            break;

                        case HttpMethod.POST:
                            // The body is sent as UTF-8 text with media type application/json. A
                            // null RequestBody makes the StringContent constructor throw before
                            // anything is sent.
                            content = new StringContent(theRequest.RequestBody, Encoding.UTF8, mediaType);
                            try
                            {
                                RequestResponse = await client.PostAsync(fullEndpointUrl, content);
                            }
                            catch (TaskCanceledException t)
                            {
                                // A timeout or cancellation is recorded in
                                // PinDataModel.IsTaskCanceled for the caller. Either failure ends
                                // the call, so an earlier reply on this instance is not read as
                                // this one's.
                                PinDataModel.IsTaskCanceled = true;
                                return response;
                            }
                            catch (Exception ex)
                            {
                                //Going into this exception only if there is some server issue or some other network erros.In such cases TaskCanceled exception wont be thrown
                                return response;
                            }
                            // The test is on the reason phrase text, not on the numeric status.
                            // Only a reply whose phrase is exactly "Bad Request" has its body kept
                            // in TempRecords.
                            if (RequestResponse.ReasonPhrase == "Bad Request")
                            {
                                TempRecords = await RequestResponse.Content.ReadAsStringAsync();
                            }
                            else
                            {
                                TempRecords = string.Empty;
                            }
                            break;

                        case HttpMethod.PUT:
                            content = new StringContent(theRequest.RequestBody, Encoding.UTF8, mediaType);
                            RequestResponse = await client.PutAsync(fullEndpointUrl, content);
                            break;

                        case HttpMethod.DELETE:
                            RequestResponse = await client.DeleteAsync(fullEndpointUrl);
                            break;

                        // Downloads are requested with a POST carrying the JSON body.
                        // EnsureSuccessStatusCode throws for any status outside 200–299. For
                        // example, a 404 lands in the inner catch and the call returns default(T),
                        // while a 204 passes the throw but fails the next test, so no file is
                        // written and the shared status check yields StatusCode 0.
                        case HttpMethod.FILE_DOWNLOAD:
                            var path = theRequest.FileFullPath;
                            content = new StringContent(theRequest.RequestBody, Encoding.UTF8, mediaType);
                            RequestResponse = await client.PostAsync(fullEndpointUrl, content);
                            RequestResponse.EnsureSuccessStatusCode();
                            if (RequestResponse.StatusCode == System.Net.HttpStatusCode.OK || RequestResponse.StatusCode == System.Net.HttpStatusCode.Created || RequestResponse.StatusCode == System.Net.HttpStatusCode.Accepted)
                            {
                                var stream = await RequestResponse.Content.ReadAsStreamAsync();
                                byte[] binaryContent = null;
                                // The whole body is copied into memory before being written, so
                                // the file is written in one call and only after the full body has
                                // been read.
                                binaryContent = ReadFully(stream);
                                FileHelper.WriteAllBytes(path, binaryContent);
                            }
                            break;

                        // Uploads send the file at FileFullPath as a single multipart form-data
                        // part. The reply body is not parsed; only its status is reported.
                        case HttpMethod.FILE_UPLOAD:
                            var sourcePath = theRequest.FileFullPath;
                            // This clears RequestBody on the caller's RequestInfo object, and the
                            // change stays visible after the call returns.
                            theRequest.RequestBody = "";
                            var requestContent = new MultipartFormDataContent();
                            var fileContent = new StreamContent(FileHelper.FileStreamOpen(sourcePath));
                            ContentDispositionHeaderValue contentDispositionHeaderValue = new ContentDispositionHeaderValue("form-data")
                            {
                                Name = "file",
                                FileName = theRequest.FileName
                            };
                            fileContent.Headers.ContentDisposition = contentDispositionHeaderValue;
                            fileContent.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("name", "contentFile"));
                            fileContent.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("filename", "\"" + theRequest.FileName + "\""));
                            // MultipartFormDataContent.Add fills in a content disposition only
                            // when the part has none. Since one was set above, the disposition
                            // built there is the one the server receives.
                            requestContent.Add(fileContent, "files");
                            RequestResponse = await client.PostAsync(fullEndpointUrl, requestContent);

                            break;
                    }

                    requestEndTime = DateTime.Now;
                    // Only 200, 201 and 202 count as success here. For example, a 204 or a 400
                    // returns a new T whose HttpStatusCode carries that status and whose
                    // StatusCode is 0.
                    if (RequestResponse.StatusCode != System.Net.HttpStatusCode.OK && RequestResponse.StatusCode != System.Net.HttpStatusCode.Created && RequestResponse.StatusCode != System.Net.HttpStatusCode.Accepted)
                    {
                        // A 401 also clears PinDataModel.IsAuthorized, so code that reads that
                        // flag sees the session as no longer authorized.
                        if (RequestResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            PinAuthentication.Models.PinDataModel.IsAuthorized = false;
                        }
                        // The new() constraint allows an empty T to be returned. If T does not
                        // derive from BaseResponse, the cast below yields null and the empty T
                        // carries no status at all.
                        response = new T();
                        var responseData = response as BaseResponse;
                        if (responseData != null)
                        {
                            responseData.HttpStatusCode = RequestResponse.StatusCode;
                            responseData.StatusCode = 0;
                        }
                        return response;
                    }
                    else
                    {
                        // Reached only for 200, 201 or 202, so LastServiceCallTime marks the last
                        // accepted call, not the last attempt.
                        LastServiceCallTime = DateTime.Now;
                        // File transfers return an empty T marked with StatusCode 1 instead of
                        // parsing the body, which for a download has already been written to disk.
                        if (theRequest.HttpMethod == HttpMethod.FILE_UPLOAD || theRequest.HttpMethod == HttpMethod.FILE_DOWNLOAD)
                        {
                            response = new T();
                            var responseData = response as BaseResponse;
                            if (responseData != null)
                            {
                                responseData.HttpStatusCode = RequestResponse.StatusCode;
                                responseData.StatusCode = 1;
                            }
                            return response;
                        }

                        await RequestResponse.Content.ReadAsStringAsync();
                        await RequestResponse.Content.ReadAsStreamAsync();

                        Stream responseStream = await RequestResponse.Content.ReadAsStreamAsync();
                        // JSONParser builds T from the body. When it returns null, the branch
                        // below substitutes an empty T, so success never hands back null for a
                        // BaseResponse type.
                        response = JSONParser.CreateFromJsonStream<T>(responseStream);

                        if (response == null)
                        {
                            response = new T();
                            var responseData = response as BaseResponse;
                            if (responseData != null)
                            {
                                responseData.HttpStatusCode = RequestResponse.StatusCode;
                                responseData.StatusCode = 1; //Hard coded because StatusCode of 0 would break the code and will lead to App exception
                            }
                        }
                        else
                        {
                            var responseData = response as BaseResponse;
                            if (responseData != null)
                            {
                                responseData.HttpStatusCode = RequestResponse.StatusCode;
                                responseData.StatusCode = 1;
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Any exception from sending, reading, writing a downloaded file or parsing is
                    // logged here. The method then returns whatever response held, which is
                    // default(T) unless parsing had finished.
                    Crashes.TrackError(exc, null);
                }
            }
            catch (Exception ex1)
            {
                // Catches failures raised before the send, such as a missing client or a rejected
                // default header, and logs them. The method then returns default(T).
                Crashes.TrackError(ex1, null);
            }
            return response;
        }

        /// <summary>
        /// Sends the request with the user's verification code and e-mail in headers plus the Basic
        /// credentials. A 401 is parsed and returned like a success, which the next overloads do
        /// not do.
        /// </summary>
        public async Task<T> GetServiceResponse<T>(RequestInfo theRequest, UserProfile userProfile) where T : new()
        {
            TempRecords = "";
            T response = default(T);
            var requestStartTime = DateTime.Now;
            var requestEndTime = DateTime.Now;
            try
            {
                string fullEndpointUrl = ApiUrlBase + theRequest.Endpoint;
                if (client.MaxResponseContentBufferSize != 49999999) client.MaxResponseContentBufferSize = 49999999;
                // Both branches set 15 seconds, so the Timeout field does not change this
                // overload's wait.
                if (Timeout.HasValue)
                {
                    if (client.Timeout != TimeSpan.FromSeconds(15)) client.Timeout = TimeSpan.FromSeconds(15);
                }
                else
                {
                    if (client.Timeout != TimeSpan.FromSeconds(15)) client.Timeout = TimeSpan.FromSeconds(15);
                }
                if (theRequest.AdditionalRequestHeaders != null)
                {
                    foreach (string key in theRequest.AdditionalRequestHeaders.Keys)
                    {
                        client.DefaultRequestHeaders.Remove(key);
                        client.DefaultRequestHeaders.Add(key, theRequest.AdditionalRequestHeaders[key]);
                    }
                }
                // Both values come from userProfile, so a null userProfile throws here into the
                // outer catch and the call returns default(T).
                client.DefaultRequestHeaders.Remove("PARAM_1");
                client.DefaultRequestHeaders.Add("PARAM_1", userProfile.VerificationCode);
                client.DefaultRequestHeaders.Remove("PARAM_2");
                client.DefaultRequestHeaders.Add("PARAM_2", userProfile.EmailId);
                // The Authorization header stays on the client after this call, so later calls on
                // the same instance also send the Basic credentials. The gateway subscription
                // headers are not touched here and remain as an earlier call left them.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authHeaderValue);

                string mediaType = "application/json";
                StringContent content = null;
                try
                {
                    if (theRequest.HttpMethod == HttpMethod.GET)
                    {
                        RequestResponse = await client.GetAsync(fullEndpointUrl);
                    }
                    else if (theRequest.HttpMethod == HttpMethod.POST)
                    {
                        content = new StringContent(theRequest.RequestBody, Encoding.UTF8, mediaType);
                        // This POST has no separate handler for a timeout. A timeout reaches the
                        // inner catch, is logged, and returns default(T) without setting
                        // PinDataModel.IsTaskCanceled.
                        RequestResponse = await client.PostAsync(fullEndpointUrl, content);

                        if (RequestResponse.ReasonPhrase == "Bad Request")
                        {
                            TempRecords = await RequestResponse.Content.ReadAsStringAsync();
                        }
                        else
                        {
                            TempRecords = string.Empty;
                        }
                    }
                    else if (theRequest.HttpMethod == HttpMethod.PUT)
                    {
                        content = new StringContent(theRequest.RequestBody, Encoding.UTF8, mediaType);
                        RequestResponse = await client.PutAsync(fullEndpointUrl, content);
                    }
                    else if (theRequest.HttpMethod == HttpMethod.DELETE)
                    {
                        RequestResponse = await client.DeleteAsync(fullEndpointUrl);
                    }
                    else if (theRequest.HttpMethod == HttpMethod.FILE_DOWNLOAD)
                    {
                        var path = theRequest.FileFullPath;
                        content = new StringContent(theRequest.RequestBody, Encoding.UTF8, mediaType);
                        RequestResponse = await client.PostAsync(fullEndpointUrl, content);
                        RequestResponse.EnsureSuccessStatusCode();
                        if (RequestResponse.StatusCode == System.Net.HttpStatusCode.OK || RequestResponse.StatusCode == System.Net.HttpStatusCode.Created || RequestResponse.StatusCode == System.Net.HttpStatusCode.Accepted)
                        {
                            var stream = await RequestResponse.Content.ReadAsStreamAsync();
                            byte[] binaryContent = null;
                            binaryContent = ReadFully(stream);
                            FileHelper.WriteAllBytes(path, binaryContent);
                        }
                    }
                    else if (theRequest.HttpMethod == HttpMethod.FILE_UPLOAD)
                    {
                        var sourcePath = theRequest.FileFullPath;
                        theRequest.RequestBody = "";
                        var requestContent = new MultipartFormDataContent();
                        var stream = new StreamContent(FileHelper.FileStreamOpen(sourcePath));
                        ContentDispositionHeaderValue contentDispositionHeaderValue = new ContentDispositionHeaderValue("form-data")
                        {
                            Name = "file",
                            FileName = theRequest.FileName
                        };
                        stream.Headers.ContentDisposition = contentDispositionHeaderValue;
                        stream.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("name", "contentFile"));
                        stream.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("filename", "\"" + theRequest.FileName + "\""));
                        requestContent.Add(stream, "files");
                        RequestResponse = await client.PostAsync(fullEndpointUrl, requestContent);
                    }
                    // For example, a 404 returns a new T with StatusCode 0, but a 401 continues to
                    // the parse and comes back with StatusCode 1. Callers tell the two outcomes
                    // apart by HttpStatusCode.
                    if (RequestResponse.StatusCode != System.Net.HttpStatusCode.OK && RequestResponse.StatusCode != System.Net.HttpStatusCode.Created && RequestResponse.StatusCode != System.Net.HttpStatusCode.Accepted && RequestResponse.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                    {
                        response = new T();
                        var responseData = response as BaseResponse;
                        if (responseData != null)
                        {
                            responseData.HttpStatusCode = RequestResponse.StatusCode;
                            responseData.StatusCode = 0;
                        }
                        return response;
                    }

                    // In this overload, a 401 reaches this line as well as the success statuses.
                    LastServiceCallTime = DateTime.Now;
                    if (theRequest.HttpMethod == HttpMethod.FILE_UPLOAD || theRequest.HttpMethod == HttpMethod.FILE_DOWNLOAD)
                    {
                        response = new T();
                        var responseData = response as BaseResponse;
                        if (responseData != null)
                        {
                            responseData.HttpStatusCode = RequestResponse.StatusCode;
                            responseData.StatusCode = 1;
                        }
                        return response;
                    }

                    await RequestResponse.Content.ReadAsStringAsync();
                    await RequestResponse.Content.ReadAsStreamAsync();

                    Stream responseStream = await RequestResponse.Content.ReadAsStreamAsync();
                    response = JSONParser.CreateFromJsonStream<T>(responseStream);

                    if (response == null)
                    {
                        response = new T();
                        var responseData = response as BaseResponse;
                        if (responseData != null)
                        {
                            responseData.HttpStatusCode = RequestResponse.StatusCode;
                            responseData.StatusCode = 1; //Hard coded because StatusCode of 0 would break the code and will lead to App exception
                        }
                    }
                    else
                    {
                        var responseData = response as BaseResponse;
                        if (responseData != null)
                        {
                            responseData.HttpStatusCode = RequestResponse.StatusCode;
                            responseData.StatusCode = 1;
                        }
                    }
                }
                catch (Exception exc)
                {
                    Crashes.TrackError(exc, null);
                }
            }
            catch (Exception ex1)
            {
                Crashes.TrackError(ex1, null);
            }
            return response;
        }

        /// <summary>
        /// Sends the request with the Basic credentials and returns the raw response body as text.
        /// It returns an empty string on a failed status, on a file transfer, on a failed POST or
        /// on any logged exception.
        /// </summary>
        public async Task<string> GetServiceResponse(RequestInfo theRequest)
        {
            string response = "";
            var requestStartTime = DateTime.Now;
            var requestEndTime = DateTime.Now;
            try
            {
                string fullEndpointUrl = ApiUrlBase + theRequest.Endpoint;
                if (client.MaxResponseContentBufferSize != 49999999) client.MaxResponseContentBufferSize = 49999999;
                if (Timeout.HasValue)
                {
                    var time = TimeSpan.FromSeconds(60);
                }
                else
                {
                    // Without a caller Timeout, this overload asks for 80 seconds.
                    if (client.Timeout != TimeSpan.FromSeconds(80)) client.Timeout = TimeSpan.FromSeconds(80);
                }
                if (theRequest.AdditionalRequestHeaders != null)
                {
                    foreach (string key in theRequest.AdditionalRequestHeaders.Keys)
                    {
                        client.DefaultRequestHeaders.Remove(key);
                        client.DefaultRequestHeaders.Add(key, theRequest.AdditionalRequestHeaders[key]);
                    }
                }
                // The Basic credentials are placed on the client's default headers, so they also
                // go out on later calls from this instance.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authHeaderValue);
                string mediaType = "application/json";
                StringContent content = null;
                try
                {
                    if (theRequest.HttpMethod == HttpMethod.GET)
                    {
                        RequestResponse = await client.GetAsync(fullEndpointUrl);
                    }
                    else if (theRequest.HttpMethod == HttpMethod.POST)
                    {
                        content = new StringContent(theRequest.RequestBody, Encoding.UTF8, mediaType);
                        try
                        {
                            RequestResponse = await client.PostAsync(fullEndpointUrl, content);
                        }
                        catch (TaskCanceledException t)
                        {
                            PinDataModel.IsTaskCanceled = true;
                            return response;
                        }
                        catch (Exception ex)
                        {
                            //Going into this exception only if there is some server issue or some other network erros.In such cases TaskCanceled exception wont be thrown
                            return response;
                        }
                    }
                    else if (theRequest.HttpMethod == HttpMethod.PUT)
                    {
                        content = new StringContent(theRequest.RequestBody, Encoding.UTF8, mediaType);
                        RequestResponse = await client.PutAsync(fullEndpointUrl, content);
                    }
                    else if (theRequest.HttpMethod == HttpMethod.DELETE)
                    {
                        RequestResponse = await client.DeleteAsync(fullEndpointUrl);
                    }
                    else if (theRequest.HttpMethod == HttpMethod.FILE_DOWNLOAD)
                    {
                        var path = theRequest.FileFullPath;
                        content = new StringContent(theRequest.RequestBody, Encoding.UTF8, mediaType);
                        RequestResponse = await client.PostAsync(fullEndpointUrl, content);
                        RequestResponse.EnsureSuccessStatusCode();
                        if (RequestResponse.StatusCode == System.Net.HttpStatusCode.OK || RequestResponse.StatusCode == System.Net.HttpStatusCode.Created || RequestResponse.StatusCode == System.Net.HttpStatusCode.Accepted)
                        {
                            var stream = await RequestResponse.Content.ReadAsStreamAsync();
                            byte[] binaryContent = null;
                            binaryContent = ReadFully(stream);
                            FileHelper.WriteAllBytes(path, binaryContent);
                        }
                    }
                    else if (theRequest.HttpMethod == HttpMethod.FILE_UPLOAD)
                    {
                        var sourcePath = theRequest.FileFullPath;
                        theRequest.RequestBody = "";
                        var requestContent = new MultipartFormDataContent();
                        var stream = new StreamContent(FileHelper.FileStreamOpen(sourcePath));
                        ContentDispositionHeaderValue contentDispositionHeaderValue = new ContentDispositionHeaderValue("form-data")
                        {
                            Name = "file",
                            FileName = theRequest.FileName
                        };
                        stream.Headers.ContentDisposition = contentDispositionHeaderValue;
                        stream.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("name", "contentFile"));
                        stream.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("filename", "\"" + theRequest.FileName + "\""));
                        requestContent.Add(stream, "files");
                        RequestResponse = await client.PostAsync(fullEndpointUrl, requestContent);
                    }
                    // Any status other than 200, 201 or 202 returns "", the same value as an empty
                    // success body, so callers cannot tell the two apart from the string alone.
                    if (RequestResponse.StatusCode != System.Net.HttpStatusCode.OK && RequestResponse.StatusCode != System.Net.HttpStatusCode.Created && RequestResponse.StatusCode != System.Net.HttpStatusCode.Accepted)
                    {
                        return "";
                    }
                    else
                    {
                        LastServiceCallTime = DateTime.Now;
                        if (theRequest.HttpMethod == HttpMethod.FILE_UPLOAD || theRequest.HttpMethod == HttpMethod.FILE_DOWNLOAD)
                        {
                            return "";
                        }
                        else
                        {
                            // The body is returned unparsed. For example, a JSON reply comes back
                            // as its text for the caller to deserialize.
                            response = await RequestResponse.Content.ReadAsStringAsync();
                        }
                    }
                }
                catch (Exception exc)
                {
                    Crashes.TrackError(exc, null);
                }
            }
            catch (Exception ex1)
            {
                Crashes.TrackError(ex1, null);
            }
            return response;
        }

        /// <summary>
        /// Sends the request with the user's login, device id, platform and device token in headers
        /// and returns the raw body as text. Its result rules match the string overload that takes
        /// only RequestInfo.
        /// </summary>
        public async Task<string> GetServiceResponse(RequestInfo theRequest, UserDeviceModel userDeviceModel)
        {
            string response = "";
            var requestStartTime = DateTime.Now;
            var requestEndTime = DateTime.Now;
            try
            {
                string fullEndpointUrl = ApiUrlBase + theRequest.Endpoint;
                if (client.MaxResponseContentBufferSize != 49999999) client.MaxResponseContentBufferSize = 49999999;
                if (Timeout.HasValue)
                {
                    var time = TimeSpan.FromSeconds(60);
                }
                else
                {
                    if (client.Timeout != TimeSpan.FromSeconds(80)) client.Timeout = TimeSpan.FromSeconds(80);
                }
                if (theRequest.AdditionalRequestHeaders != null)
                {
                    foreach (string key in theRequest.AdditionalRequestHeaders.Keys)
                    {
                        client.DefaultRequestHeaders.Remove(key);
                        client.DefaultRequestHeaders.Add(key, theRequest.AdditionalRequestHeaders[key]);
                    }
                }
                // PARAM_1 carries the login id here, while the UserProfile overload puts the
                // verification code in the same header. Remove-then-Add ensures only the current
                // overload's value is sent.
                client.DefaultRequestHeaders.Remove("PARAM_1");
                client.DefaultRequestHeaders.Add("PARAM_1", userDeviceModel.NTLoginID);
                client.DefaultRequestHeaders.Remove("PARAM_4");
                client.DefaultRequestHeaders.Add("PARAM_4", userDeviceModel.DeviceId);
                client.DefaultRequestHeaders.Remove("PARAM_5");
                client.DefaultRequestHeaders.Add("PARAM_5", userDeviceModel.DevicePlatform);
                client.DefaultRequestHeaders.Remove("X-DRT");
                client.DefaultRequestHeaders.Add("X-DRT", userDeviceModel.DeviceToken);

                string mediaType = "application/json";
                StringContent content = null;
                try
                {
                    if (theRequest.HttpMethod == HttpMethod.GET)
                    {
                        RequestResponse = await client.GetAsync(fullEndpointUrl);
                    }
                    else if (theRequest.HttpMethod == HttpMethod.POST)
                    {
                        content = new StringContent(theRequest.RequestBody, Encoding.UTF8, mediaType);
                        try
                        {
                            RequestResponse = await client.PostAsync(fullEndpointUrl, content);
                        }
                        catch (TaskCanceledException t)
                        {
                            PinDataModel.IsTaskCanceled = true;
                            return response;
                        }
                        catch (Exception ex)
                        {
                            //Going into this exception only if there is some server issue or some other network erros.In such cases TaskCanceled exception wont be thrown
                            return response;
                        }
                    }
                    else if (theRequest.HttpMethod == HttpMethod.PUT)
                    {
                        content = new StringContent(theRequest.RequestBody, Encoding.UTF8, mediaType);
                        RequestResponse = await client.PutAsync(fullEndpointUrl, content);
                    }
                    else if (theRequest.HttpMethod == HttpMethod.DELETE)
                    {
                        RequestResponse = await client.DeleteAsync(fullEndpointUrl);
                    }
                    else if (theRequest.HttpMethod == HttpMethod.FILE_DOWNLOAD)
                    {
                        var path = theRequest.FileFullPath;
                        content = new StringContent(theRequest.RequestBody, Encoding.UTF8, mediaType);
                        RequestResponse = await client.PostAsync(fullEndpointUrl, content);
                        RequestResponse.EnsureSuccessStatusCode();
                        if (RequestResponse.StatusCode == System.Net.HttpStatusCode.OK || RequestResponse.StatusCode == System.Net.HttpStatusCode.Created || RequestResponse.StatusCode == System.Net.HttpStatusCode.Accepted)
                        {
                            var stream = await RequestResponse.Content.ReadAsStreamAsync();
                            byte[] binaryContent = null;
                            binaryContent = ReadFully(stream);
                            FileHelper.WriteAllBytes(path, binaryContent);
                        }
                    }
                    else if (theRequest.HttpMethod == HttpMethod.FILE_UPLOAD)
                    {
                        var sourcePath = theRequest.FileFullPath;
                        theRequest.RequestBody = "";
                        var requestContent = new MultipartFormDataContent();
                        var stream = new StreamContent(FileHelper.FileStreamOpen(sourcePath));
                        ContentDispositionHeaderValue contentDispositionHeaderValue = new ContentDispositionHeaderValue("form-data")
                        {
                            Name = "file",
                            FileName = theRequest.FileName
                        };
                        stream.Headers.ContentDisposition = contentDispositionHeaderValue;
                        stream.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("name", "contentFile"));
                        stream.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("filename", "\"" + theRequest.FileName + "\""));
                        requestContent.Add(stream, "files");
                        RequestResponse = await client.PostAsync(fullEndpointUrl, requestContent);
                    }
                    if (RequestResponse.StatusCode != System.Net.HttpStatusCode.OK && RequestResponse.StatusCode != System.Net.HttpStatusCode.Created && RequestResponse.StatusCode != System.Net.HttpStatusCode.Accepted)
                    {
                        return "";
                    }
                    else
                    {
                        LastServiceCallTime = DateTime.Now;
                        if (theRequest.HttpMethod == HttpMethod.FILE_UPLOAD || theRequest.HttpMethod == HttpMethod.FILE_DOWNLOAD)
                        {
                            return "";
                        }
                        else
                        {
                            response = await RequestResponse.Content.ReadAsStringAsync();
                        }
                    }
                }
                catch (Exception exc)
                {
                    Crashes.TrackError(exc, null);
                }
            }
            catch (Exception ex1)
            {
                Crashes.TrackError(ex1, null);
            }
            return response;
        }

        /// <summary>
        /// Handles T without a new() constraint, so no T is ever created here. A failed status or a
        /// file transfer returns default(T), which is null for reference types, and only a parsed
        /// body yields a real object.
        /// </summary>
        public async Task<T> GetServiceResponseNonAbstract<T>(RequestInfo theRequest)
        {
            T response = default(T);
            var requestStartTime = DateTime.Now;
            var requestEndTime = DateTime.Now;
            try
            {
                string fullEndpointUrl = ApiUrlBase + theRequest.Endpoint;
                if (client.MaxResponseContentBufferSize != 49999999) client.MaxResponseContentBufferSize = 49999999;
                if (Timeout.HasValue)
                {
                    if (client.Timeout != Timeout.Value) client.Timeout = Timeout.Value;
                }
                else
                {
                    // Without a caller Timeout, this overload asks for 30 seconds.
                    if (client.Timeout != TimeSpan.FromSeconds(30)) client.Timeout = TimeSpan.FromSeconds(30);
                }
                if (theRequest.AdditionalRequestHeaders != null)
                {
                    foreach (string key in theRequest.AdditionalRequestHeaders.Keys)
                    {
                        client.DefaultRequestHeaders.Remove(key);
                        client.DefaultRequestHeaders.Add(key, theRequest.AdditionalRequestHeaders[key]);
                    }
                }
                string mediaType = "application/json";
                StringContent content = null;
                try
                {
                    switch (theRequest.HttpMethod)
                    {
                        case HttpMethod.GET:
                            RequestResponse = await client.GetAsync(fullEndpointUrl);
                            break;

                        case HttpMethod.POST:
                            content = new StringContent(theRequest.RequestBody, Encoding.UTF8, mediaType);
                            try
                            {
                                RequestResponse = await client.PostAsync(fullEndpointUrl, content);
                            }
                            catch (TaskCanceledException t)
                            {
                                PinDataModel.IsTaskCanceled = true;
                                return response;
                            }
                            catch (Exception ex)
                            {
                                //Going into this exception only if there is some server issue or some other network erros.In such cases TaskCanceled exception wont be thrown
                                return response;
                            }
                            break;

                        case HttpMethod.PUT:
                            content = new StringContent(theRequest.RequestBody, Encoding.UTF8, mediaType);
                            RequestResponse = await client.PutAsync(fullEndpointUrl, content);
                            break;

                        case HttpMethod.DELETE:
                            RequestResponse = await client.DeleteAsync(fullEndpointUrl);
                            break;

                        case HttpMethod.FILE_DOWNLOAD:
                            var path = theRequest.FileFullPath;
                            content = new StringContent(theRequest.RequestBody, Encoding.UTF8, mediaType);
                            RequestResponse = await client.PostAsync(fullEndpointUrl, content);
                            RequestResponse.EnsureSuccessStatusCode();
                            if (RequestResponse.StatusCode == System.Net.HttpStatusCode.OK || RequestResponse.StatusCode == System.Net.HttpStatusCode.Created || RequestResponse.StatusCode == System.Net.HttpStatusCode.Accepted)
                            {
                                var stream = await RequestResponse.Content.ReadAsStreamAsync();
                                byte[] binaryContent = null;
                                binaryContent = ReadFully(stream);
                                FileHelper.WriteAllBytes(path, binaryContent);
                            }
                            break;

                        case HttpMethod.FILE_UPLOAD:
                            var sourcePath = theRequest.FileFullPath;
                            theRequest.RequestBody = "";
                            var requestContent = new MultipartFormDataContent();
                            var fileContent = new StreamContent(FileHelper.FileStreamOpen(sourcePath));
                            ContentDispositionHeaderValue contentDispositionHeaderValue = new ContentDispositionHeaderValue("form-data")
                            {
                                Name = "file",
                                FileName = theRequest.FileName
                            };
                            fileContent.Headers.ContentDisposition = contentDispositionHeaderValue;
                            fileContent.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("name", "contentFile"));
                            fileContent.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("filename", "\"" + theRequest.FileName + "\""));
                            requestContent.Add(fileContent, "files");
                            RequestResponse = await client.PostAsync(fullEndpointUrl, requestContent);

                            break;
                    }

                    requestEndTime = DateTime.Now;
                    // response is still default(T) at this point, so this branch returns it
                    // unchanged: null for reference types.
                    if (RequestResponse.StatusCode != System.Net.HttpStatusCode.OK && RequestResponse.StatusCode != System.Net.HttpStatusCode.Created && RequestResponse.StatusCode != System.Net.HttpStatusCode.Accepted)
                    {
                        var responseData = response as BaseResponse;
                        if (responseData != null)
                        {
                            responseData.HttpStatusCode = RequestResponse.StatusCode;
                            responseData.StatusCode = 0;
                        }
                        return response;
                    }
                    else
                    {
                        LastServiceCallTime = DateTime.Now;
                        if (theRequest.HttpMethod == HttpMethod.FILE_UPLOAD || theRequest.HttpMethod == HttpMethod.FILE_DOWNLOAD)
                        {
                            var responseData = response as BaseResponse;
                            if (responseData != null)
                            {
                                responseData.HttpStatusCode = RequestResponse.StatusCode;
                                responseData.StatusCode = 1;
                            }
                            return response;
                        }

                        await RequestResponse.Content.ReadAsStringAsync();
                        await RequestResponse.Content.ReadAsStreamAsync();

                        Stream responseStream = await RequestResponse.Content.ReadAsStreamAsync();
                        // Whatever the parser returns, null included, is what the caller receives
                        // from this overload.
                        response = JSONParser.CreateFromJsonStream<T>(responseStream);

                        if (response == null)
                        {

                            var responseData = response as BaseResponse;
                            if (responseData != null)
                            {
                                responseData.HttpStatusCode = RequestResponse.StatusCode;
                                responseData.StatusCode = 1; //Hard coded because StatusCode of 0 would break the code and will lead to App exception
                            }
                        }
                        else
                        {
                            var responseData = response as BaseResponse;
                            if (responseData != null)
                            {
                                responseData.HttpStatusCode = RequestResponse.StatusCode;
                                responseData.StatusCode = 1;
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    Crashes.TrackError(exc, null);
                }
            }
            catch (Exception ex1)
            {
                Crashes.TrackError(ex1, null);
            }
            return response;
        }

        /// <summary>
        /// Sends the request with AccessToken as X-Authorization and a form-encoded media type. The
        /// result rules match the first typed overload: a parsed T on accepted statuses and
        /// StatusCode 0 on other statuses.
        /// </summary>
        public async Task<T> GetServiceResponse<T>(RequestInfo theRequest, Dictionary<string, string> AdditionalRequestHeaders) where T : new()
        {
            T response = default(T);
            var requestStartTime = DateTime.Now;
            var requestEndTime = DateTime.Now;
            try
            {
                string fullEndpointUrl = ApiUrlBase + theRequest.Endpoint;
                if (client.MaxResponseContentBufferSize != 49999999) client.MaxResponseContentBufferSize = 49999999;
                if (Timeout.HasValue)
                {
                    if (client.Timeout != Timeout.Value) client.Timeout = Timeout.Value;
                }
                else
                {
                    if (client.Timeout != TimeSpan.FromSeconds(30)) client.Timeout = TimeSpan.FromSeconds(30);
                }
                // The loop reads theRequest.AdditionalRequestHeaders, not the
                // AdditionalRequestHeaders argument of this method.
                if (theRequest.AdditionalRequestHeaders != null)
                {
                    foreach (string key in theRequest.AdditionalRequestHeaders.Keys)
                    {
                        client.DefaultRequestHeaders.Remove(key);
                        client.DefaultRequestHeaders.Add(key, theRequest.AdditionalRequestHeaders[key]);
                    }
                }
                // AccessToken is static, so whichever value was stored last is sent, whichever
                // instance stored it.
                client.DefaultRequestHeaders.Remove("X-Authorization");
                client.DefaultRequestHeaders.Add("X-Authorization", AccessToken);
                // RequestBody goes out as-is under the form-encoded media type, so it must already
                // be in encoded form, for example "a=1&b=2".
                string mediaType = "application/x-www-form-urlencoded";
                StringContent content = null;
                try
                {
                    switch (theRequest.HttpMethod)
                    {
                        case HttpMethod.GET:
                            RequestResponse = await client.GetAsync(fullEndpointUrl);
                            break;

                        case HttpMethod.POST:
                            content = new StringContent(theRequest.RequestBody, Encoding.UTF8, mediaType);
                            FormUrlEncodedContent formContent = new FormUrlEncodedContent(AdditionalRequestHeaders);
                            try
                            {
                                RequestResponse = await client.PostAsync(fullEndpointUrl, content);
                            }
                            catch (TaskCanceledException t)
                            {
                                PinDataModel.IsTaskCanceled = true;
                                return response;
                            }
                            catch (Exception ex)
                            {
                                //Going into this exception only if there is some server issue or some other network erros.In such cases TaskCanceled exception wont be thrown
                                return response;
                            }
                            break;

                        case HttpMethod.PUT:
                            content = new StringContent(theRequest.RequestBody, Encoding.UTF8, mediaType);
                            RequestResponse = await client.PutAsync(fullEndpointUrl, content);
                            break;

                        case HttpMethod.DELETE:
                            RequestResponse = await client.DeleteAsync(fullEndpointUrl);
                            break;

                        case HttpMethod.FILE_DOWNLOAD:
                            var path = theRequest.FileFullPath;
                            // Even the download request body carries the form-encoded media type
                            // in this overload.
                            content = new StringContent(theRequest.RequestBody, Encoding.UTF8, mediaType);
                            RequestResponse = await client.PostAsync(fullEndpointUrl, content);
                            RequestResponse.EnsureSuccessStatusCode();
                            if (RequestResponse.StatusCode == System.Net.HttpStatusCode.OK || RequestResponse.StatusCode == System.Net.HttpStatusCode.Created || RequestResponse.StatusCode == System.Net.HttpStatusCode.Accepted)
                            {
                                var stream = await RequestResponse.Content.ReadAsStreamAsync();
                                byte[] binaryContent = null;
                                binaryContent = ReadFully(stream);
                                FileHelper.WriteAllBytes(path, binaryContent);
                            }
                            break;

                        case HttpMethod.FILE_UPLOAD:
                            var sourcePath = theRequest.FileFullPath;
                            theRequest.RequestBody = "";
                            var requestContent = new MultipartFormDataContent();
                            var fileContent = new StreamContent(FileHelper.FileStreamOpen(sourcePath));
                            ContentDispositionHeaderValue contentDispositionHeaderValue = new ContentDispositionHeaderValue("form-data")
                            {
                                Name = "file",
                                FileName = theRequest.FileName
                            };
                            fileContent.Headers.ContentDisposition = contentDispositionHeaderValue;
                            fileContent.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("name", "contentFile"));
                            fileContent.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("filename", "\"" + theRequest.FileName + "\""));
                            requestContent.Add(fileContent, "files");
                            RequestResponse = await client.PostAsync(fullEndpointUrl, requestContent);

                            break;
                    }

                    requestEndTime = DateTime.Now;
                    // As in the first typed overload, a status outside 200, 201 and 202 gives a
                    // new T with StatusCode 0. Here, though, a 401 does not touch
                    // PinDataModel.IsAuthorized.
                    if (RequestResponse.StatusCode != System.Net.HttpStatusCode.OK && RequestResponse.StatusCode != System.Net.HttpStatusCode.Created && RequestResponse.StatusCode != System.Net.HttpStatusCode.Accepted)
                    {
                        response = new T();
                        var responseData = response as BaseResponse;
                        if (responseData != null)
                        {
                            responseData.HttpStatusCode = RequestResponse.StatusCode;
                            responseData.StatusCode = 0;
                        }
                        return response;
                    }
                    else
                    {
                        LastServiceCallTime = DateTime.Now;
                        if (theRequest.HttpMethod == HttpMethod.FILE_UPLOAD || theRequest.HttpMethod == HttpMethod.FILE_DOWNLOAD)
                        {
                            response = new T();
                            var responseData = response as BaseResponse;
                            if (responseData != null)
                            {
                                responseData.HttpStatusCode = RequestResponse.StatusCode;
                                responseData.StatusCode = 1;
                            }
                            return response;
                        }

                        await RequestResponse.Content.ReadAsStringAsync();
                        await RequestResponse.Content.ReadAsStreamAsync();

                        Stream responseStream = await RequestResponse.Content.ReadAsStreamAsync();
                        response = JSONParser.CreateFromJsonStream<T>(responseStream);

                        if (response == null)
                        {
                            response = new T();
                            var responseData = response as BaseResponse;
                            if (responseData != null)
                            {
                                responseData.HttpStatusCode = RequestResponse.StatusCode;
                                responseData.StatusCode = 1; //Hard coded because StatusCode of 0 would break the code and will lead to App exception
                            }
                        }
                        else
                        {
                            var responseData = response as BaseResponse;
                            if (responseData != null)
                            {
                                responseData.HttpStatusCode = RequestResponse.StatusCode;
                                responseData.StatusCode = 1;
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    Crashes.TrackError(exc, null);
                }
            }
            catch (Exception ex1)
            {
                Crashes.TrackError(ex1, null);
            }
            return response;
        }

        /// <summary>
        /// Copies a stream into a byte array in 16 KB chunks. For example, a 40 KB stream takes
        /// reads of 16, 16 and 8 KB, and a fourth read returns 0 and ends the loop. If a read
        /// throws, the error goes to the caller, so a partly read body is never taken as the file.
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
                    // ToArray returns a new array of exactly the bytes written, so an empty stream
                    // yields an empty array, never null.
                    return ms.ToArray();
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows with the original stack, so the request method's catch
                // logs where the read actually failed.
                throw;
            }
        }

        /// <summary>
        /// With no filter set, every cookie is kept. If the filter throws, the exception is logged
        /// and the cookie is dropped.
        /// </summary>
        private bool ShouldSave(CookieJar cookie, string endpoint)
        {
            try
            {
                if (ShouldSaveCookie != null)
                    return ShouldSaveCookie(cookie, endpoint);
                return true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, null);
                return false;
            }
        }

        /// <summary>
        /// Turns each Set-Cookie header into a CookieJar in Cookies. Only the leading name=value
        /// pair is used; the path is fixed at "/" and the domain is taken from the request host.
        /// </summary>
        private void SaveCookiesOld(HttpResponseMessage response, string endpoint)
        {
            try
            {
                foreach (var header in response.Headers)
                    if (header.Key == "Set-Cookie")
                    {
                        foreach (var rawCookieText in header.Value)
                        {
                            // For example, "sid=abc; Path=/x; HttpOnly" splits into [sid,abc], [
                            // Path,/x] and [ HttpOnly]. Only the first pair is used, and a value
                            // such as "a=b" inside it keeps only "a".
                            var tokens = rawCookieText.Split(';').Select(s => s.Split('=')).ToArray();
                            // A cookie text without "=" has no second token, so this throws. The
                            // catch below then ends processing of all remaining cookies in the
                            // response.
                            var cookie = new CookieJar
                            {
                                Name = tokens[0][0].ToUpper(),
                                Value = tokens[0][1],
                                Path = "/",
                                Domain = response.RequestMessage.RequestUri.Host
                            };
                            // The name is upper-cased before use as the key, so "sid" and "SID"
                            // replace each other.
                            if (ShouldSave(cookie, endpoint))
                                Cookies[cookie.Name] = cookie;
                        }
                    }

            }
            catch (Exception ex)
            {
                // Logs the failure. Cookies stored before the failing one remain in the
                // dictionary.
                Crashes.TrackError(ex, null);
            }
        }

        /// <summary>
        /// Serves as the process-wide certificate callback. Acceptance is decided by comparing the
        /// server's public key text with four stored values: the new web server key, the current
        /// environment key in publicKey, publicKey1 and the production gateway key.
        /// </summary>
        private static bool PinPublicKey(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            try
            {
                // With no certificate there is no key to compare, so the connection is refused.
                if (certificate == null)
                        return false;

                // GetPublicKeyString returns the key as hexadecimal text. The comparisons below
                // are ordinal, so a stored value must match that text exactly, letter case
                // included.
                var serverCertificateKey = certificate.GetPublicKeyString();

                if (serverCertificateKey.Equals(RestApiClient.PublicKeyNewSSL))
                {
                    IsCertificateTrusted = true;
                    return true;
                }
                // publicKey is whatever the most recently constructed instance stored, so this
                // comparison follows the environment in effect at that construction.
                if (serverCertificateKey == publicKey)
                {
                    IsCertificateTrusted = true;
                    return true;
                }
                if (serverCertificateKey.Equals(publicKey1))
                {
                    IsCertificateTrusted = true;
                    return true;
                }

                if (serverCertificateKey.Equals(PublicKeyProdAPIM))
                {
                    IsCertificateTrusted = true;
                    return true;
                }

                // Any other key is refused, and the shared flag records the refusal.
                IsCertificateTrusted = false;
                return false;
            }
            catch (Exception ex)
            {
                // An exception during the check is logged and refuses the connection.
                Crashes.TrackError(ex, null);
                return false;
            }
        }

        /// <summary>
        /// Posts the request body to the environment's force-update base URL instead of ApiUrlBase,
        /// whatever HttpMethod the request names. It sends its own gateway subscription key for
        /// Production and always tags the result with StatusCode 1.
        /// </summary>
        public async Task<T> GetForceUdateResponse<T>(RequestInfo theRequest) where T : new()
        {
            TempRecords = "";
            var requestStartTime = DateTime.Now;
            var requestEndTime = DateTime.Now;
            T response = default(T);
            StringContent content = null;
            try
            {
                // An environment outside the three leaves this null, and the POST then targets the
                // client's BaseAddress alone.
                string fullEndpointUrl = null;
                if (App.AppEnvironment == AppEnvironment.UAT)
                {
                    fullEndpointUrl = ServiceConstants.EAS_BASE_URL_UAT + theRequest.Endpoint;
                }
                else if (App.AppEnvironment == AppEnvironment.Production)
                {
                    fullEndpointUrl = ServiceConstants.EAS_BASE_URL_Prod + theRequest.Endpoint;
                }
                else if (App.AppEnvironment == AppEnvironment.Development)
                {
                    fullEndpointUrl = ServiceConstants.EAS_BASE_URL_DEV + theRequest.Endpoint;
                }
                if (client.MaxResponseContentBufferSize != 49999999) client.MaxResponseContentBufferSize = 49999999;
                if (Timeout.HasValue)
                {
                    if (client.Timeout != Timeout.Value) client.Timeout = Timeout.Value;
                }
                else
                {
                    if (client.Timeout != TimeSpan.FromSeconds(30)) client.Timeout = TimeSpan.FromSeconds(30);
                }
                var authData = string.Format("{0}:{1}", ServiceConstants.ServerUsernameForceFullyUpdate, ServiceConstants.ServerPasswordForceFullyUpdate);
                var authHeaderValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(authData));
                // These subscription headers replace any earlier ones and stay on the client
                // afterwards. The next JSON call on the instance resets them to its own values.
                client.DefaultRequestHeaders.Remove("Ocp-Apim-Subscription-Key");
                client.DefaultRequestHeaders.Remove("Ocp-Apim-Trace");
                if (App.AppEnvironment == AppEnvironment.UAT)
                {
                    client.DefaultRequestHeaders.Add("Ocp-Apim-Subscription-Key", "YOUR_DEV_UAT_SUBSCRIPTION_KEY");
                    client.DefaultRequestHeaders.Add("Ocp-Apim-Trace", "true");
                }
                else if (App.AppEnvironment == AppEnvironment.Production)
                {
                    client.DefaultRequestHeaders.Add("Ocp-Apim-Subscription-Key", "YOUR_PROD_UPDATE_SUBSCRIPTION_KEY");
                    client.DefaultRequestHeaders.Add("Ocp-Apim-Trace", "true");
                }
                else if (App.AppEnvironment == AppEnvironment.Development)
                {
                    client.DefaultRequestHeaders.Add("Ocp-Apim-Subscription-Key", "YOUR_DEV_UAT_SUBSCRIPTION_KEY");
                    client.DefaultRequestHeaders.Add("Ocp-Apim-Trace", "true");
                }
                string mediaType = "application/json";
                content = new StringContent(theRequest.RequestBody, Encoding.UTF8, mediaType);
                // This POST has no handler of its own for a timeout. A timeout or network failure
                // reaches the catch below and returns default(T).
                RequestResponse = await client.PostAsync(fullEndpointUrl, content);

                // Only 200 is parsed. For example, a 201 or a 500 skips parsing and comes back as
                // an empty T.
                if (RequestResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    await RequestResponse.Content.ReadAsStringAsync();
                    Stream responseStream = await RequestResponse.Content.ReadAsStreamAsync();
                    response = JSONParser.CreateFromJsonStream<T>(responseStream);
                }
                // The empty T built here still gets StatusCode 1, so callers must read
                // HttpStatusCode to tell a 500 from a 200 with an empty body.
                if (response == null)
                {
                    response = new T();
                    var responseData = response as BaseResponse;
                    if (responseData != null)
                    {
                        responseData.HttpStatusCode = RequestResponse.StatusCode;
                        responseData.StatusCode = 1; //Hard coded because StatusCode of 0 would break the code and will lead to App exception
                    }
                }
                else
                {
                    var responseData = response as BaseResponse;
                    if (responseData != null)
                    {
                        responseData.HttpStatusCode = RequestResponse.StatusCode;
                        responseData.StatusCode = 1;//Hard coded because StatusCode of 0 would break the code and will lead to App exception
                    }
                }
            }
            catch (Exception exc)
            {
                // The failure is logged, and response is returned as it stood, which is default(T)
                // unless parsing had completed.
                Crashes.TrackError(exc, null);
                return response;
            }
            return response;
        }

    }
}
