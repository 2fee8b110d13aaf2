/*
 * Common reply fields: an int status code, an HTTP status code and a Success string, with "TRUE"
 * and "FALSE" kept as named constants.
 */
using ApprovalCenter.Model.ServiceModel;
using System.Net;

namespace ApprovalCenter.Model.ServiceModel
{
    public class BaseResponse
    {
        public const string SuccessCode = "TRUE";
        public const string FailedCode = "FALSE";
        public int StatusCode { get; set; }
        public string Success { get; set; }
        public HttpStatusCode HttpStatusCode { get; set; }
    }
}
