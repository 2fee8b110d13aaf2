/*
 * Request kinds numbered 0 to 5, so GET is the default value.
 */
namespace PinAuthentication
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
