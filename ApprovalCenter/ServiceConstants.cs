using System;

namespace ApprovalCenter
{
    /// <summary>
    /// Every environment's services live at the one server address, APPROVALCENTER_SERVER: the
    /// approval service at the address itself, the update service at /EAS under it.
    /// </summary>
    public static class ServiceConstants
    {
        static readonly string Server = (Environment.GetEnvironmentVariable("APPROVALCENTER_SERVER") ?? "http://127.0.0.1:5080").TrimEnd('/');

        public static readonly string WEBSERVER_BASE_URL_DEV = Server;
        public static readonly string WEBSERVER_BASE_URL_UAT = Server;
        public static readonly string WEBSERVER_BASE_URL_PROD = Server;
        public static readonly string EAS_BASE_URL_DEV = Server + "/EAS";
        public static readonly string EAS_BASE_URL_UAT = Server + "/EAS";
        public static readonly string EAS_BASE_URL_Prod = Server + "/EAS";
        public static readonly string ServerUsernameDev = "approvalcenter";
        public static readonly string ServerUsernameProd = "approvalcenter";
        public static readonly string ServerPasswordDev = "approvalcenter";
        public static readonly string ServerPasswordProd = "approvalcenter";
        public static readonly string ServerUsernameForceFullyUpdate = "approvalcenter";
        public static readonly string ServerPasswordForceFullyUpdate = "approvalcenter";
    }
}
