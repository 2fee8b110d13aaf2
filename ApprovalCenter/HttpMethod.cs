/*
 * Request kinds, including file download and upload; this is a separate type from
 * System.Net.Http.HttpMethod, so importing both namespaces makes the name ambiguous.
 */
namespace ApprovalCenter
{
    public enum HttpMethod
    {
        GET = 0,
        POST = 1,
        PUT = 2,
        FILE_DOWNLOAD = 3,
        FILE_UPLOAD = 4,
        DELETE = 5
    }
}
