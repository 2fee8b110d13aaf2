/*
 * Static holders for the platform services. Each field is null until something assigns it, and
 * nothing here sets them.
 */
namespace PinAuthentication
{
    public static class Providers
    {
        public static IFileHelper FileHelper;
        public static IEncryptionService EncryptionService;
        public static IAppSharedPreferences AppSharedPreferences;
        public static INetworkConnection NetworkConnection;
        public static IPlatformServices PlatformServices;
    }
}
