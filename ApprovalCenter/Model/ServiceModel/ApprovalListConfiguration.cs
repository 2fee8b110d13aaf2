/*
 * Describes the server's per-app settings for an approval list. A response with an error id,
 * message and token wraps one Tuple. The Tuple holds flags for which list controls to show, two
 * hours colour codes, and the segment and year lists. ActionButtons pairs a button name with its
 * display order.
 */
using ApprovalCenter.Business;
using System;
using System.Collections.Generic;

namespace ApprovalCenter.Model.ServiceModel
{
    public class ApprovalListConfiguration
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

        /// <summary>
        /// Inside this namespace Tuple names the class below, not System.Tuple, because types in
        /// the enclosing namespace take precedence over using directives.
        /// </summary>
        public Tuple Tuple
        {
            get;
            set;
        }
    }

    public class Tuple
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int id { get; set; }
        public string AppId
        {
            get;
            set;
        }

        public bool IsSelectAllRequired
        {
            get;
            set;
        }

        public bool IsGroupingRequired
        {
            get;
            set;
        }

        public bool IsFloatingButtonRequired
        {
            get;
            set;
        }

        public bool IsMoreDetailsRequired
        {
            get;
            set;
        }

        public string OldHrsColorCode
        {
            get;
            set;
        }
        public string AdjustedHrsColorCode
        {
            get;
            set;
        }

        public bool IsRejectButtonRequired
        {
            get;
            set;
        }
        public bool IsSegmentRequired { get; set; }

        /// <summary>
        /// The list is not a column. SQLite-Net Extensions stores it as text in SegmentBlobbed, and
        /// Year likewise in YearBlobbed, when rows are written or read with its WithChildren
        /// helpers.
        /// </summary>
        [SQLiteNetExtensions.Attributes.TextBlob("SegmentBlobbed")]
        public List<string> Segment { get; set; }
        public string SegmentBlobbed { get; set; }

        [SQLiteNetExtensions.Attributes.TextBlob("YearBlobbed")]
        public List<int> Year { get; set; }
        public string YearBlobbed { get; set; }
    }

    public class ActionButtons
    {
        public string ActionButtonName
        {
            get;
            set;
        }

        public int DisplayOrder
        {
            get;
            set;
        }
    }
}
