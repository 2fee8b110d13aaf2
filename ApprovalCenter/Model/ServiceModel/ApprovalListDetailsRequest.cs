/*
 * Request bodies for the approval services, each carrying the caller's token and session id.
 * ApplicationDetailsRequest has only those two fields. ApprovalListConfigurationRequest adds an
 * app id, a request id, a status and Directflag.
 */
namespace ApprovalCenter.Model.ServiceModel
{
    public class ApprovalListConfigurationRequest
    {
        public string AppID
        {
            get;
            set;
        }

        public string Token
        {
            get;
            set;
        }

        public string SessionID
        {
            get;
            set;
        }

        public string RequestID
        {
            get;
            set;
        }

        public string Status
        {
            get;
            set;
        }

        public string Directflag
        {
            get;
            set;
        }
    }

    public class ApplicationDetailsRequest
    {
        public string Token
        {
            get;
            set;
        }

        public string SessionID
        {
            get;
            set;
        }
    }
    /// <summary>
    /// Matches ApplicationDetailsRequest apart from the added AppID.
    /// </summary>
    public class ApplicationCountRequest
    {
        public string Token
        {
            get;
            set;
        }

        public string SessionID
        {
            get;
            set;
        }
        public string AppID
        {
            get;
            set;
        }
    }
}
