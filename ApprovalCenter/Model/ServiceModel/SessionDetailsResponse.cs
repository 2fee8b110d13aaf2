/*
 * Shapes the session reply: an error id, a message and a token around TupleDetails. TupleDetails
 * carries the employee's name and email and a SessionDetails record. SessionDetails is also the
 * SQLite table that ApprovalCenterLocalDatabase creates and saves.
 */
using SQLiteNetExtensions.Attributes;
using System;

namespace ApprovalCenter.Model.ServiceModel
{
    public class SessionDetailsResponse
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

        public TupleDetails Tuple { get; set; }
    }

    public class TupleDetails
    {
        public string EmpName
        {
            get;
            set;
        }

        public SessionDetails sessionDetails { get; set; }

        public string EmpEmail
        {
            get;
            set;
        }
    }

    public class SessionDetails
    {
        /// <summary>
        /// Left at 0 on a new record, so SaveItemAsync inserts it and the auto-increment key is
        /// assigned; a nonzero id makes the save an update.
        /// </summary>
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int id { get; set; }
        public string sessionID { get; set; }
        public string acDate { get; set; }
        public string businessCard { get; set; }
        public string shiftAllowance { get; set; }
        public string timeCard { get; set; }
        public string myExpense { get; set; }
        public string lms { get; set; }
    }
}
