/*
 * A reply with an error id, a message and a string token around an array of this namespace's own
 * Tuple configuration class.
 */
using System;

namespace ApprovalCenter.Model.ServiceModel
{
    public class TestApprovalList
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

        public string Token
        {
            get;
            set;
        }
        public Tuple[] Tuple
        {
            get;
            set;
        }
    }
}
