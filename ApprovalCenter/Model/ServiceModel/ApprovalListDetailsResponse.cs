/*
 * Two reply shapes that share an error id and a message. ApprovalListDetailsResponse returns a
 * list of ResponseData with a string token. ApprovalDetailResponse returns a single ResponseData
 * and types its token as object.
 */
using ApprovalCenter.Model.ServiceModel;
using System;
using System.Collections.Generic;

namespace ApprovalCenter.Model.ServiceModel
{
    public class ApprovalListDetailsResponse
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

        public List<ResponseData> Tuple
        {
            get;
            set;
        }
    }

    public class ApprovalDetailResponse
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
        public ResponseData Tuple
        {
            get;
            set;
        }
    }

}
