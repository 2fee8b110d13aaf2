/*
 * Represents one approval app in a list: its name, id, icon and employee, the request counts, and
 * flags that show the count and an animation. The four properties with backing fields raise change
 * notification only when the value really changes; the rest are plain auto-properties whose
 * setters raise nothing. The class also maps to a SQLite table, with Count held as text.
 */
using ApprovalCenter.Business;
using SQLiteNetExtensions.Attributes;
using Xamarin.Forms;

namespace ApprovalCenter.Model.ServiceModel
{
    public class Approvals : BaseViewModel
    {
        private string _RequestCount;
        private bool _IsRequestCountVisible ;
        private bool _IsAnimationVisible;
        private string _ReqCount;

        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int id { get; set; }

        public string AppName
        {
            get;
            set;
        }

        public string AppID
        {
            get;
            set;
        }

        public string AppIcon
        {
            get;
            set;
        }

        /// <summary>
        /// Assigning the same string again raises no PropertyChanged, so bindings refresh only on a
        /// real change. RequestCount and ReqCount are separate values with separate notifications.
        /// </summary>
        public string RequestCount
        {
            get
            {
                return _RequestCount;
            }
            set
            {
                if (_RequestCount != value)
                {
                    _RequestCount = value;
                    OnPropertyChanged("RequestCount");
                }
            }
        }

        public bool IsRequestCountVisible
        {
            get
            {
                return _IsRequestCountVisible;
            }
            set
            {
                if(_IsRequestCountVisible != value)
                {
                    _IsRequestCountVisible = value;
                    OnPropertyChanged("IsRequestCountVisible");
                }
            }
        }

        public bool IsAnimationVisible
        {
            get
            {
                return _IsAnimationVisible;
            }
            set
            {
                if(_IsAnimationVisible != value)
                {
                    _IsAnimationVisible = value;
                    OnPropertyChanged("IsAnimationVisible");
                }
            }
        }

        public string ReqCount
        {
            get
            {
                return _ReqCount;
            }
            set
            {
                if(_ReqCount != value)
                {
                    _ReqCount = value;
                    OnPropertyChanged("ReqCount");
                }
            }
        }

        public string EmpName { get; set; }

        /// <summary>
        /// The Count object is not a column. SQLite-Net Extensions writes it as text into
        /// CountBlobbed and reads it back through its WithChildren helpers.
        /// </summary>
        [SQLiteNetExtensions.Attributes.TextBlob("CountBlobbed")]
        public Count Count { get; set; }
        public string CountBlobbed { get; set; }

        /// <summary>
        /// The BaseViewModel overrides do nothing in this class.
        /// </summary>
        public override void InitialiseVM(ContentPage _cp)
        {
        }

        public override void PopulateFromModel()
        {
        }

        public override void SyncToModel()
        {
        }
    }

    public class Count
    {
        public int DirectCount
        {
            get;
            set;
        }

        public int InDirectCount
        {
            get;
            set;
        }
    }

}
