/*
 * Builds the PIN service's base URLs from one server address read from the environment, with a
 * built-in fallback when the variable is unset.
 */
using System;

namespace PinAuthentication
{
    /// <summary>
    /// The PIN service lives at /PinAuth under the one server address, APPROVALCENTER_SERVER.
    /// </summary>
    public static class ServiceConstants
    {
        /// <summary>
        /// Read once, when the class is first used. Trimming '/' keeps a value ending in a slash
        /// from giving '//PinAuth'.
        /// </summary>
        static readonly string Server = (Environment.GetEnvironmentVariable("APPROVALCENTER_SERVER") ?? "http://127.0.0.1:5080").TrimEnd('/');

        public static readonly string PIN_AUTH_BASE_URL_DEV = Server + "/PinAuth";
        public static readonly string PIN_AUTH_BASE_URL_PROD = Server + "/PinAuth";
        public static readonly string ServiceUsername = "approvalcenter";
        public static readonly string ServicePassword = "approvalcenter";
        public static readonly string ServerUsernameForceFullyUpdate = "approvalcenter";
        public static readonly string ServerPasswordForceFullyUpdate = "approvalcenter";
    }
}
