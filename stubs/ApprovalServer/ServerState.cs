// Stands in for the app's real web services (approval, PIN sign-in, update), which cannot be had
// here: the data loaded from data.json, the state kept in memory (devices, PINs, OTPs, tokens,
// sessions, decisions) and the answers, in the JSON shapes of the app's own models.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ApprovalServer
{
    public class ServerData
    {
        public string PinPassphrase { get; set; }
        public AppVersionData AppVersion { get; set; }
        public List<Approver> Approvers { get; set; }
        public List<Application> Applications { get; set; }
        public List<PendingRequest> Requests { get; set; }
    }

    public class AppVersionData
    {
        public string AppName { get; set; }
        public string LatestVersion { get; set; }
        public string MinimumVersion { get; set; }
        public string File { get; set; }
    }

    public class Approver
    {
        public string EmailID { get; set; }
        public string Name { get; set; }
        public bool IsGenericLogin { get; set; }
        public List<string> AppIDs { get; set; }
    }

    public class Application
    {
        public string AppID { get; set; }
        public string AppName { get; set; }
        public string AppIcon { get; set; }
        /// <summary>The sessionDetails flag (lms, myExpense, shiftAllowance, timeCard, acDate, businessCard) this application sets.</summary>
        public string SessionFlag { get; set; }
        public JsonObject UIConfiguration { get; set; }
    }

    public class PendingRequest
    {
        public string AppID { get; set; }
        public string Approver { get; set; }
        public string EmpEmailID { get; set; }
        public string RequestID { get; set; }
        public string RoleID { get; set; }
        public string Segment { get; set; }
        public int Year { get; set; }
        public string Month { get; set; }
        public List<JsonObject> RequestData { get; set; }
    }

    public class Mail
    {
        public string To { get; set; }
        public string Text { get; set; }
    }

    public class Decision
    {
        public string Approver { get; set; }
        public string AppName { get; set; }
        public string RequestID { get; set; }
        public bool Approved { get; set; }
        public string Comments { get; set; }
        public SubmitAppDetailBaseInfoShifts Shift { get; set; }
    }

    /// <summary>The fields of every 003 response (PinServiceResponse and the three that add to it).</summary>
    public class PinAnswer
    {
        public string ExceptionType { get; set; }
        public string Message { get; set; }
        public string PageNumber { get; set; }
        public PinAnswerData Data { get; set; }
        public string UniqueID { get; set; }
        public bool? IsValidPin { get; set; }
        public string Token { get; set; }
    }

    public class PinAnswerData
    {
        public bool IsGenericLogin { get; set; }
        public string EmailID { get; set; }
        public bool IsForgotRequest { get; set; }
    }

    public class ApprovalServerState
    {
        class Device
        {
            public string UniqueID;
            public string DeviceID;
            public string Platform;
            public string Email;          // verified by an OTP
            public string PendingEmail;   // the address the current OTP went to
            public string Otp;
            public bool ForgotRequest;
            public bool MaySetPin;
            public string Pin;
        }

        // One sign-in: every token and session made from it ends with it.
        class Login
        {
            public Approver Approver;
            public bool Ended;
        }

        static readonly string[] SessionFlags = { "acDate", "businessCard", "shiftAllowance", "timeCard", "myExpense", "lms" };
        static readonly string[] ListFieldTypes = { "Label", "Flag", "Hidden" };
        const string SessionExpired = "Your session has expired. Please login again.";

        readonly object gate = new object();
        readonly List<Device> devices = new List<Device>();
        readonly Dictionary<string, Login> tokens = new Dictionary<string, Login>();
        readonly Dictionary<string, Login> sessions = new Dictionary<string, Login>();
        readonly List<Mail> mails = new List<Mail>();
        readonly List<Decision> decisions = new List<Decision>();

        public ServerData Data { get; }
        public string DataFolder { get; }

        public ApprovalServerState(string dataPath)
        {
            Data = JsonSerializer.Deserialize<ServerData>(File.ReadAllText(dataPath), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            DataFolder = Path.GetDirectoryName(dataPath);
        }

        /// <summary>Every mail "sent" so far (each is also printed on the console).</summary>
        public IReadOnlyList<Mail> Mails
        {
            get { lock (gate) { return mails.ToArray(); } }
        }

        public IReadOnlyList<Decision> Decisions
        {
            get { lock (gate) { return decisions.ToArray(); } }
        }

        /// <summary>How many sign-ins of the approver have not been ended by a sign-out.</summary>
        public int OpenLogins(string email)
        {
            lock (gate)
            {
                return tokens.Values.Distinct().Count(l => !l.Ended && string.Equals(l.Approver?.EmailID, email, StringComparison.OrdinalIgnoreCase));
            }
        }

        #region PIN service

        public PinAnswer VerifyDevice(DeviceVerificationReq r)
        {
            lock (gate)
            {
                string deviceId = Decrypt(r.DeviceID);
                string platform = Decrypt(r.DevicePlatform);
                if (string.IsNullOrEmpty(deviceId) || platform == null)
                {
                    return Refuse("InvalidRequest", "The device details could not be read.");
                }
                Device device = devices.FirstOrDefault(d => d.DeviceID == deviceId);
                if (device == null)
                {
                    device = new Device { UniqueID = NewId(), DeviceID = deviceId, Platform = platform };
                    devices.Add(device);
                }
                string page = device.Email == null ? "1" : device.Pin == null ? "3" : "4";
                return new PinAnswer { PageNumber = page, UniqueID = device.UniqueID, Message = "Success", Data = DataOf(device) };
            }
        }

        public PinAnswer VerifyEmail(EmailVerificationReq r)
        {
            lock (gate)
            {
                Device device = FindDevice(r.UniqueID);
                if (device == null)
                {
                    return UnknownDevice();
                }
                Approver approver = FindApprover(r.EmailID);
                if (approver == null)
                {
                    return new PinAnswer { PageNumber = "", Message = "This e-mail ID is not registered as an approver." };
                }
                device.PendingEmail = approver.EmailID;
                device.ForgotRequest = false;
                SendOtp(device);
                return new PinAnswer { PageNumber = "2", Message = "An OTP has been sent to " + approver.EmailID, Data = DataOf(device) };
            }
        }

        public PinAnswer VerifyOtp(OTPVerificationReq r)
        {
            lock (gate)
            {
                Device device = FindDevice(r.UniqueID);
                if (device == null)
                {
                    return UnknownDevice();
                }
                if (device.Otp == null)
                {
                    return Refuse("InvalidRequest", "No OTP is pending for this device. Please resend the OTP.");
                }
                if ((r.OTP ?? "").Trim() != device.Otp)
                {
                    return Refuse("InvalidOTP", "Invalid OTP. Please enter the OTP sent to your e-mail.");
                }
                device.Otp = null;
                if (!device.ForgotRequest)
                {
                    // A newly verified address replaces the device's registration and its PIN.
                    device.Email = device.PendingEmail;
                    device.Pin = null;
                }
                device.MaySetPin = true;
                return new PinAnswer { PageNumber = "3", Message = "OTP verified.", Data = DataOf(device) };
            }
        }

        public PinAnswer ResendOtp(ResendPinReq r)
        {
            lock (gate)
            {
                Device device = FindDevice(r.UniqueID);
                if (device == null)
                {
                    return UnknownDevice();
                }
                if (device.PendingEmail == null)
                {
                    return Refuse("InvalidRequest", "Please enter your e-mail ID first.");
                }
                SendOtp(device);
                return new PinAnswer { PageNumber = "2", Message = "A new OTP has been sent to " + device.PendingEmail, Data = DataOf(device) };
            }
        }

        public PinAnswer ReEnterEmail(ReEnterEmailReq r)
        {
            lock (gate)
            {
                Device device = FindDevice(r.UniqueID);
                if (device == null)
                {
                    return UnknownDevice();
                }
                device.Otp = null;
                device.ForgotRequest = false;
                return new PinAnswer { PageNumber = "1", Message = "Please enter your e-mail ID.", Data = DataOf(device) };
            }
        }

        public PinAnswer SetPin(SetPinReq r)
        {
            lock (gate)
            {
                Device device = FindDevice(r.UniqueID);
                if (device == null)
                {
                    return UnknownDevice();
                }
                if (!device.MaySetPin || device.Email == null)
                {
                    return Refuse("InvalidRequest", "Please verify the OTP sent to your e-mail first.");
                }
                string pin = Decrypt(r.Pin);
                if (!IsPin(pin))
                {
                    return Refuse("InvalidPin", "The PIN must be 4 digits.");
                }
                device.Pin = pin;
                device.MaySetPin = false;
                device.ForgotRequest = false;
                return new PinAnswer { PageNumber = "4", Message = "Your PIN has been set. Please login with your PIN.", Data = DataOf(device) };
            }
        }

        public PinAnswer SignIn(LoginReq r)
        {
            lock (gate)
            {
                Device device = FindDevice(r.UniqueID);
                if (device == null)
                {
                    return UnknownDevice();
                }
                if (device.Email == null || device.Pin == null)
                {
                    return Refuse("InvalidRequest", "Please set your PIN first.");
                }
                string pin = Decrypt(r.Pin);
                if (pin == null)
                {
                    return Refuse("InvalidRequest", "The PIN could not be read.");
                }
                if (pin != device.Pin)
                {
                    return new PinAnswer { IsValidPin = false, Message = "Invalid PIN. Please try again." };
                }
                string token = NewId();
                tokens[token] = new Login { Approver = FindApprover(device.Email) };
                return new PinAnswer { IsValidPin = true, Token = token, Message = "Login successful.", Data = DataOf(device) };
            }
        }

        public PinAnswer ForgotPin(ForgotPinReq r)
        {
            lock (gate)
            {
                Device device = FindDevice(r.UniqueID);
                if (device == null)
                {
                    return UnknownDevice();
                }
                if (Decrypt(r.DeviceID) != device.DeviceID)
                {
                    return Refuse("InvalidDevice", "This request does not come from the registered device.");
                }
                if (device.Email == null)
                {
                    return Refuse("InvalidRequest", "No e-mail ID is registered on this device.");
                }
                device.PendingEmail = device.Email;
                device.ForgotRequest = true;
                SendOtp(device);
                return new PinAnswer { PageNumber = "2", Message = "An OTP has been sent to " + device.Email, Data = DataOf(device) };
            }
        }

        public PinAnswer ChangePin(ChangePinReq r)
        {
            lock (gate)
            {
                Device device = FindDevice(r.UniqueID);
                if (device == null)
                {
                    return UnknownDevice();
                }
                if (device.Pin == null)
                {
                    return Refuse("InvalidRequest", "Please set your PIN first.");
                }
                string oldPin = Decrypt(r.OldPin);
                string pin = Decrypt(r.Pin);
                if (oldPin != device.Pin)
                {
                    return Refuse("InvalidPin", "The current PIN is incorrect.");
                }
                if (!IsPin(pin))
                {
                    return Refuse("InvalidPin", "The PIN must be 4 digits.");
                }
                if (pin == oldPin)
                {
                    return Refuse("InvalidPin", "The new PIN must differ from the current PIN.");
                }
                device.Pin = pin;
                return new PinAnswer { PageNumber = "4", Message = "Your PIN has been changed. Please login with your new PIN." };
            }
        }

        /// <summary>The body is the token's ASCII bytes in Base64, as 003's Logout sends it.</summary>
        public PinAnswer SignOut(string body)
        {
            lock (gate)
            {
                string token;
                try
                {
                    token = Encoding.ASCII.GetString(Convert.FromBase64String(body ?? ""));
                }
                catch (FormatException)
                {
                    return Refuse("InvalidRequest", "The token could not be read.");
                }
                if (!tokens.TryGetValue(token, out Login login))
                {
                    return Refuse("InvalidToken", "No session was found for this token.");
                }
                login.Ended = true;
                return new PinAnswer { Message = "You have been logged out." };
            }
        }

        PinAnswerData DataOf(Device device)
        {
            string email = device.Email ?? device.PendingEmail;
            return new PinAnswerData { IsGenericLogin = FindApprover(email)?.IsGenericLogin ?? false, EmailID = email, IsForgotRequest = device.ForgotRequest };
        }

        Device FindDevice(string uniqueId)
        {
            return devices.FirstOrDefault(d => d.UniqueID == uniqueId);
        }

        void SendOtp(Device device)
        {
            device.Otp = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            SendMail(device.PendingEmail, "your Approval Center OTP is " + device.Otp);
        }

        void SendMail(string to, string text)
        {
            mails.Add(new Mail { To = to, Text = text });
            Console.WriteLine("MAIL to " + to + ": " + text);
        }

        static bool IsPin(string pin)
        {
            return pin != null && Regex.IsMatch(pin, "^[0-9]{4}$");
        }

        static PinAnswer Refuse(string exceptionType, string message)
        {
            return new PinAnswer { ExceptionType = exceptionType, Message = message };
        }

        static PinAnswer UnknownDevice()
        {
            return Refuse("InvalidDevice", "This device is not registered. Please restart the app.");
        }

        /// <summary>Reads OpenSSLEncrypt's output with the passphrase from data.json; null if it cannot.</summary>
        string Decrypt(string cipherText)
        {
            try
            {
                return OpenSSLDecrypt(cipherText, Data.PinPassphrase);
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// OpenSSL `enc -aes-256-cbc -md md5` format: Base64 of "Salted__" + 8-byte salt + cipher;
        /// key (32 bytes) and IV (16) from MD5(previous + passphrase + salt) blocks, one round.
        /// </summary>
        public static string OpenSSLDecrypt(string cipherText, string passphrase)
        {
            byte[] all = Convert.FromBase64String(cipherText ?? "");
            if (all.Length < 32 || Encoding.ASCII.GetString(all, 0, 8) != "Salted__")
            {
                throw new CryptographicException("Not OpenSSL salted data.");
            }
            byte[] salt = all[8..16];
            byte[] pass = Encoding.UTF8.GetBytes(passphrase);
            byte[] keyAndIv = new byte[48];
            byte[] block = new byte[0];
            for (int filled = 0; filled < keyAndIv.Length; filled += block.Length)
            {
                block = MD5.HashData(block.Concat(pass).Concat(salt).ToArray());
                Array.Copy(block, 0, keyAndIv, filled, Math.Min(block.Length, keyAndIv.Length - filled));
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = keyAndIv[..32];
                return Encoding.UTF8.GetString(aes.DecryptCbc(all[16..], keyAndIv[32..], PaddingMode.PKCS7));
            }
        }

        #endregion

        #region Approval service

        public object GenerateSession(string token)
        {
            lock (gate)
            {
                if (token == null || !tokens.TryGetValue(token, out Login login) || login.Ended || login.Approver == null)
                {
                    return new { ErrorID = 222, Message = SessionExpired };
                }
                string sessionId = NewId();
                string newToken = NewId();
                sessions[sessionId] = login;
                tokens[newToken] = login;
                Approver approver = login.Approver;
                var flags = SessionFlags.ToDictionary(f => f, f => ApproverApps(approver).Any(a => a.SessionFlag == f) ? "1" : "0");
                return new
                {
                    ErrorID = 1,
                    Message = "Successful",
                    Token = newToken,
                    Tuple = new
                    {
                        EmpName = approver.Name,
                        EmpEmail = approver.EmailID,
                        sessionDetails = new
                        {
                            sessionID = sessionId,
                            acDate = flags["acDate"],
                            businessCard = flags["businessCard"],
                            shiftAllowance = flags["shiftAllowance"],
                            timeCard = flags["timeCard"],
                            myExpense = flags["myExpense"],
                            lms = flags["lms"],
                        },
                    },
                };
            }
        }

        public object ApplicationDetails(ApprovalListConfigurationRequest r, string baseUrl)
        {
            lock (gate)
            {
                Approver approver = SessionApprover(r);
                if (approver == null)
                {
                    return Expired();
                }
                var apps = ApproverApps(approver).Select(a => new { a.AppID, a.AppName, AppIcon = baseUrl + "/Files/" + a.AppIcon, EmpName = approver.Name });
                return new { ErrorID = 1, Message = "Successful", r.Token, Tuple = apps.ToList() };
            }
        }

        public object ApplicationCount(ApprovalListConfigurationRequest r, string baseUrl)
        {
            lock (gate)
            {
                Approver approver = SessionApprover(r);
                if (approver == null)
                {
                    return Expired();
                }
                var tuple = new List<object>();
                Application app = ApproverApp(approver, r.AppID);
                if (app != null)
                {
                    List<PendingRequest> pending = Pending(approver, app).ToList();
                    List<string> segments = Segments(app);
                    tuple.Add(new
                    {
                        app.AppID,
                        app.AppName,
                        AppIcon = baseUrl + "/Files/" + app.AppIcon,
                        RequestCount = pending.Count.ToString(),
                        Count = new
                        {
                            DirectCount = segments == null ? pending.Count : pending.Count(p => Same(p.Segment, segments[0])),
                            InDirectCount = segments == null ? 0 : pending.Count(p => Same(p.Segment, segments[1])),
                        },
                    });
                }
                return new { ErrorID = 1, Message = "Successful", r.Token, Tuple = tuple };
            }
        }

        public object UIConfiguration(ApprovalListConfigurationRequest r)
        {
            lock (gate)
            {
                Approver approver = SessionApprover(r);
                if (approver == null)
                {
                    return Expired();
                }
                Application app = ApproverApp(approver, r.AppID);
                if (app == null)
                {
                    return NotApprover(r);
                }
                var config = (JsonObject)app.UIConfiguration.DeepClone();
                config["AppId"] = app.AppID;
                return new { ErrorID = 1, Message = "Successful", r.Token, Tuple = config };
            }
        }

        /// <summary>Pending requests, list fields only; a Directflag keeps that segment's.</summary>
        public object ApprovalRequests(ApprovalListConfigurationRequest r)
        {
            lock (gate)
            {
                Approver approver = SessionApprover(r);
                if (approver == null)
                {
                    return Expired();
                }
                Application app = ApproverApp(approver, r.AppID);
                if (app == null)
                {
                    return NotApprover(r);
                }
                var list = Pending(approver, app)
                    .Where(p => string.IsNullOrEmpty(r.Directflag) || Same(p.Segment, r.Directflag))
                    .Select(p => Answer(p, true))
                    .ToList();
                return new { ErrorID = 1, Message = "Successful", r.Token, Tuple = list };
            }
        }

        public object ApprovalRequestDetails(ApprovalListConfigurationRequest r)
        {
            lock (gate)
            {
                Approver approver = SessionApprover(r);
                if (approver == null)
                {
                    return Expired();
                }
                Application app = ApproverApp(approver, r.AppID);
                PendingRequest request = app == null ? null : Pending(approver, app).FirstOrDefault(p => p.RequestID == r.RequestID);
                if (request == null)
                {
                    return new { ErrorID = 0, Message = "This request is no longer pending.", r.Token };
                }
                return new { ErrorID = 1, Message = "Successful", r.Token, Tuple = Answer(request, false) };
            }
        }

        /// <summary>Decides each pending RequestID (Decision 1 approve, 0 reject); it leaves the pending list.</summary>
        public object Submit(SubmitApprovalRequest r)
        {
            lock (gate)
            {
                Approver approver = SessionApprover(r.SessionID, r.Token);
                if (approver == null)
                {
                    return Expired();
                }
                Application app = ApproverApp(approver, r.AppID);
                if (app == null || (r.Decision != 0 && r.Decision != 1))
                {
                    return new { ErrorID = 0, Message = "The decision could not be recorded.", r.Token };
                }
                var results = new List<object>();
                bool all = r.RequestIDs != null && r.RequestIDs.Length > 0;
                foreach (string id in r.RequestIDs ?? new string[0])
                {
                    PendingRequest request = Pending(approver, app).FirstOrDefault(p => p.RequestID == id);
                    if (request == null)
                    {
                        all = false;
                        results.Add(new { Result = 0, RequestID = id });
                        continue;
                    }
                    Data.Requests.Remove(request);
                    var shift = r.SubmitAppDetailBaseInfoShifts?.FirstOrDefault(s => s.RequestID == id);
                    var decision = new Decision
                    {
                        Approver = approver.EmailID,
                        AppName = app.AppName,
                        RequestID = id,
                        Approved = r.Decision == 1,
                        Comments = Unescape(string.IsNullOrEmpty(r.Comments) ? shift?.Comment : r.Comments) ?? "",
                        Shift = shift,
                    };
                    decisions.Add(decision);
                    Console.WriteLine("DECISION by " + approver.EmailID + ": " + (decision.Approved ? "approved " : "rejected ") + app.AppName + " request " + id
                        + (decision.Comments == "" ? "" : ", comments: " + decision.Comments)
                        + (shift?.Billability == null ? "" : ", " + shift.Billability + ", total " + shift.TotalAmount));
                    results.Add(new { Result = 1, RequestID = id });
                }
                return new { ErrorID = 1, Message = "Successful", r.Token, Tuple = new { ResultData = results, Result = all ? 1 : 0 } };
            }
        }

        object Answer(PendingRequest p, bool listFieldsOnly)
        {
            var fields = listFieldsOnly ? p.RequestData.Where(f => ListFieldTypes.Contains((string)f["FieldType"])).ToList() : p.RequestData;
            return new
            {
                p.EmpEmailID,
                Attributes = new[] { new { p.RequestID, p.Month, p.Year, p.Segment, p.RoleID, RequestData = fields } },
            };
        }

        Approver SessionApprover(ApprovalListConfigurationRequest r)
        {
            return SessionApprover(r.SessionID, r.Token);
        }

        /// <summary>The approver when the session and the token are both live and theirs; else null.</summary>
        Approver SessionApprover(string sessionId, string token)
        {
            if (sessionId == null || token == null
                || !sessions.TryGetValue(sessionId, out Login session) || !tokens.TryGetValue(token, out Login login)
                || session.Ended || login.Ended || session.Approver != login.Approver)
            {
                return null;
            }
            return session.Approver;
        }

        IEnumerable<Application> ApproverApps(Approver approver)
        {
            return Data.Applications.Where(a => approver.AppIDs.Contains(a.AppID));
        }

        Application ApproverApp(Approver approver, string appId)
        {
            return ApproverApps(approver).FirstOrDefault(a => a.AppID == appId);
        }

        IEnumerable<PendingRequest> Pending(Approver approver, Application app)
        {
            return Data.Requests.Where(p => p.AppID == app.AppID && Same(p.Approver, approver.EmailID));
        }

        static List<string> Segments(Application app)
        {
            var segments = (app.UIConfiguration["IsSegmentRequired"]?.GetValue<bool>() ?? false) ? app.UIConfiguration["Segment"] as JsonArray : null;
            return segments != null && segments.Count >= 2 ? segments.Select(s => (string)s).ToList() : null;
        }

        static object Expired()
        {
            return new { ErrorID = 222, Message = SessionExpired };
        }

        static object NotApprover(ApprovalListConfigurationRequest r)
        {
            return new { ErrorID = 0, Message = "You are not an approver for this application.", r.Token };
        }

        /// <summary>
        /// 001 sends Time Card comments as the JSON string literal with every character written
        /// \uXXXX; this reads them back. Other comments pass unchanged.
        /// </summary>
        static string Unescape(string comment)
        {
            if (comment == null || !Regex.IsMatch(comment, @"^(\\u[0-9a-fA-F]{4})+$"))
            {
                return comment;
            }
            string text = Regex.Unescape(comment);
            return text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? JsonSerializer.Deserialize<string>(text) : text;
        }

        #endregion

        #region Update service

        /// <summary>ForceUpdate 1 below the minimum version, 2 below the latest, else 0.</summary>
        public object ForceUpdate(AppDetailsReqModel r, string baseUrl)
        {
            lock (gate)
            {
                AppVersionData v = Data.AppVersion;
                Version current = ParseVersion(r.CurrentVersion);
                if (!Same(r.AppName, v.AppName) || current == null)
                {
                    return new { ForceUpdateByAppNameResult = "error" };
                }
                int force = current < ParseVersion(v.MinimumVersion) ? 1 : current < ParseVersion(v.LatestVersion) ? 2 : 0;
                string table = JsonSerializer.Serialize(new { Table = new[] { new { ForceUpdate = force, AppURL = baseUrl + "/Files/" + v.File } } });
                return new { ForceUpdateByAppNameResult = table };
            }
        }

        /// <summary>
        /// The full path of a file the data names (the download file, an icon), found beside the
        /// data file or else beside this assembly; null for any other name.
        /// </summary>
        public string ServedFile(string name)
        {
            string file = Data.Applications.Select(a => a.AppIcon).Append(Data.AppVersion.File).FirstOrDefault(f => Same(f, name));
            if (file == null)
            {
                return null;
            }
            return new[] { DataFolder, Path.GetDirectoryName(typeof(ApprovalServerState).Assembly.Location) }
                .Select(folder => Path.Combine(folder, file))
                .FirstOrDefault(File.Exists);
        }

        /// <summary>"1.2" reads as 1.2.0.0, so versions of different lengths compare by value.</summary>
        static Version ParseVersion(string text)
        {
            string[] parts = (text ?? "").Trim().Split('.');
            if (parts.Length > 4 || parts.Any(p => !Regex.IsMatch(p, "^[0-9]+$")))
            {
                return null;
            }
            int[] n = parts.Select(int.Parse).Concat(new[] { 0, 0, 0 }).ToArray();
            return new Version(n[0], n[1], n[2], n[3]);
        }

        #endregion

        Approver FindApprover(string email)
        {
            return email == null ? null : Data.Approvers.FirstOrDefault(a => Same(a.EmailID, email.Trim()));
        }

        static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
