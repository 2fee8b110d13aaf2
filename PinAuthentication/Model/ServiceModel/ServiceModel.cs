/*
 * Request and reply shapes for the PIN service's calls. Every ...Resp type extends
 * PinServiceResponse, which lets the view models read a refusal and the next screen from any reply
 * in the same way. Several add nothing of their own.
 */
using System.Net;

namespace PinAuthentication.Model.ServiceModel
{
    /// <summary>
    /// RestApiClient fills these two: the HTTP status, and StatusCode 1 for success or 0 for
    /// failure.
    /// </summary>
    public class BaseResponse
    {
        public int StatusCode { get; set; }
        public HttpStatusCode HttpStatusCode { get; set; }
    }

    /// <summary>
    /// A refusal carries ExceptionType and Message; PageNumber names the next screen
    /// (AuthPageEnum) as a string.
    /// </summary>
    public class PinServiceResponse : BaseResponse
    {
        public string ExceptionType { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// The view models turn this into a number with Convert.ToInt32. Null gives 0, so no screen
        /// opens; a non-numeric string throws, which their catch blocks only report.
        /// </summary>
        public string PageNumber { get; set; }
        public ResponseData Data { get; set; }
    }

    public class ResponseData
    {
        public bool IsGenericLogin { get; set; }
        public string EmailID { get; set; }
        public bool IsForgotRequest { get; set; }
    }

    public class DeviceVerificationReq
    {
        public string DeviceID { get; set; }
        public string DevicePlatform { get; set; }
    }

    public class DeviceVerificationResp : PinServiceResponse
    {
        public string UniqueID { get; set; }
    }

    public class EmailVerificationReq
    {
        public string UniqueID { get; set; }
        public string EmailID { get; set; }
        /// <summary>
        /// The view models shown always send the fixed string "Approval Center" as ApplicationName.
        /// </summary>
        public string ApplicationName { get; set; }
    }

    /// <summary>
    /// Adds nothing to PinServiceResponse; OTPViewModel still passes it as the type argument of
    /// CallServerAsync.
    /// </summary>
    public class EmailVerificationResp : PinServiceResponse
    {
    }

    public class OTPVerificationReq
    {
        public string UniqueID { get; set; }
        public string EmailID { get; set; }
        public string OTP { get; set; }
        public string ApplicationName { get; set; }
        /// <summary>
        /// OTPViewModel fills this from PinDataModel.IsForgotRequest.
        /// </summary>
        public bool IsForgotRequest { get; set; }
    }

    public class OTPVerificationResp : PinServiceResponse
    {
    }

    public class ResendPinReq
    {
        public string UniqueID { get; set; }
        public string EmailID { get; set; }
        public string ApplicationName { get; set; }
    }

    public class ResendPinResp : PinServiceResponse
    {
    }

    public class ReEnterEmailReq
    {
        public string UniqueID { get; set; }
        public string ApplicationName { get; set; }
    }

    public class ReEnterEmailResp : PinServiceResponse
    {
    }

    public class SetPinReq
    {
        public string UniqueID { get; set; }
        /// <summary>
        /// SetPinViewModel sends the Base64 output of Cryptography.OpenSSLEncrypt here, not the
        /// typed digits.
        /// </summary>
        public string Pin { get; set; }
    }

    public class SetPinResp : PinServiceResponse
    {
    }

    public class LoginReq
    {
        public string UniqueID { get; set; }
        public string Pin { get; set; }
        public string ApplicationName { get; set; }
    }

    public class LoginResp : PinServiceResponse
    {
        public bool IsValidPin { get; set; }
        public string Token { get; set; }
    }

    public class ChangePinReq
    {
        public string UniqueID { get; set; }
        public string OldPin { get; set; }
        public string Pin { get; set; }
    }

    public class ChangePinResp : PinServiceResponse
    {
    }

    public class ForgotPinReq
    {
        public string UniqueID { get; set; }
        public string ApplicationName { get; set; }
        public string DeviceID { get; set; }
    }

    public class ForgotPinResp : PinServiceResponse
    {
    }

    public class LogoutResp : PinServiceResponse
    {
    }

    public class UserDevice
    {
    }

    public class RegisterDevice : BaseResponse
    {
    }
}
