/*
 * Carries an approval decision for one or more requests to the server, along with the reply. The
 * request names the app, session, token and request ids, with optional per-request shift details
 * and comments. The reply wraps ApprovalActionResponse, which holds an overall result and a result
 * for each request id.
 */
using System;
using System.Collections.Generic;

namespace ApprovalCenter.Model.ServiceModel
{
    public class SubmitApprovalRequest
    {
        public string AppID
        {
            get;
            set;
        }

        public string SessionID
        {
            get;
            set;
        }

        public string Token
        {
            get;
            set;
        }

        public string[] RequestIDs
        {
            get;
            set;
        }

        public int Decision
        {
            get;
            set;
        }

        public int IsMultiple
        {
            get;
            set;
        }

        public IList<SubmitAppDetailBaseInfoShifts> SubmitAppDetailBaseInfoShifts
        {
            get;
            set;
        }
        
        public string Comments { get; set; }
    }

    public class SubmitAppDetailBaseInfoShifts
    {
        public string RequestID
        {
            get;
            set;
        }

        public string RoleID
        {
            get;
            set;
        }

        public string Billability { get; set; }

        public int TotalAmount { get; set; }

        /// <summary>
        /// Starts as an empty string, so Comment is non-null unless a caller sets it to null.
        /// </summary>
        public string Comment { get; set; } = "";

        /// <summary>
        /// Each ShiftItems entry computes its Value as Count times Rate when Rate is set.
        /// </summary>
        public IList<ShiftItems> ShiftDetails { get; set; }


    }

    public class ResultData
    {
        public int Result { get; set; }
        public string RequestID { get; set; }
    }

    public class ApprovalActionResponse
    {
        /// <summary>
        /// Holds one entry per request id, each with its own Result, beside the overall Result.
        /// </summary>
        public List<ResultData> ResultData { get; set; }
        public string GGID { get; set; }
        public int Result { get; set; }
    }

    public class SubmitApprovalResponse
    {
        public int ErrorID
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }

        public Object Token
        {
            get;
            set;
        }
        public ApprovalActionResponse Tuple
        {
            get;
            set;
        }
    }
}
