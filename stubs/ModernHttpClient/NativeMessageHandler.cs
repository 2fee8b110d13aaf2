// Stand-in for the ModernHttpClient package, which is not served here: NativeMessageHandler is
// an HttpClientHandler. With custom SSL verification on, it hands certificate checks to
// ServicePointManager.ServerCertificateValidationCallback, as the native handler does.
using System.Net;
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
        public NativeMessageHandler()
        {
        }

        public NativeMessageHandler(bool throwOnCaptiveNetwork, bool customSSLVerification, object cookieHandler = null)
        {
            if (customSSLVerification)
            {
                ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) =>
                    ServicePointManager.ServerCertificateValidationCallback?.Invoke(request, certificate, chain, errors) ?? errors == System.Net.Security.SslPolicyErrors.None;
            }
        }
    }
}
