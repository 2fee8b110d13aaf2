namespace PinAuthentication.Models
{
    /// <summary>
    /// What the sign-in screens share while the app runs: the device, its registration and the
    /// flags that route between the screens.
    /// </summary>
    public static class PinDataModel
    {
        public static string DeviceId { get; set; }
        /// <summary>
        /// The passphrase that Cryptography.OpenSSLEncrypt takes; the PIN service holds the same.
        /// </summary>
        public static string PublicKey { get; set; } = "ApprovalCenterPinPassphrase";
        public static string UniqueId { get; set; }
        /// <summary>
        /// True until a 401 reply sets it false; MainPinPage reads false as an untrusted device.
        /// </summary>
        public static bool IsAuthorized { get; set; } = true;
        public static bool IsTaskCanceled { get; set; }
        public static bool IsGenericLogin { get; set; }
        public static string EmailAddress { get; set; }
        public static string EmailText { get; set; }
        public static bool IsEmailFirstPage { get; set; }
        public static bool IsSessionExpired { get; set; }
        public static bool IsForgotRequest { get; set; }
        public static bool IsForgotPINEnabled { get; set; }
        public static double ScreenWidth { get; set; }
        public static double ScreenHeight { get; set; }
    }
}
