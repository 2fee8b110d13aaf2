/*
 * Static registry of platform service implementations shared across the app. Each field starts as
 * null and must be assigned before first use, or calls through it throw NullReferenceException.
 * The fields are public and writable, so any code can replace an implementation at any time.
 */
namespace ApprovalCenter
{
    public static class Providers
    {
        public static IFileHelper FileHelper;
        public static IEncryptionService EncryptionService;
        public static IAppSharedPreferences AppSharedPreferences;
        public static INetworkConnection NetworkConnection;
        public static IPlatformServices PlatformServices;
        public static IImageService ImageService;
    }
}
