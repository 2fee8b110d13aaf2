/*
 * Holds one day of worked hours for display: a numeric value, the day label and its totals, and a
 * per-project breakdown in ProjectDetail. ProjectDetail keeps the hours and the red flag as
 * strings.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace ApprovalCenter.Model.ServiceModel
{
    public class HoursWorkedItems : BaseViewModel
    {
        private double _value;

        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Only Value goes through the inherited SetProperty. Day, TotalHoursForDay,
                // ProjectDetails and TotalHourSum are plain auto-properties whose setters raise
                // nothing.
                SetProperty(ref _value, value);
            }
        }

        public string Day
        {
            get;
            set;
        }

        public string TotalHoursForDay
        {
            get;
            set;
        }

        public List<ProjectDetail> ProjectDetails
        {
            get;
            set;
        }

        public double TotalHourSum { get; set; }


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

    public class ProjectDetail
    {
        public string Project_Task
        {
            get;
            set;
        }

        public string Hours
        {
            get;
            set;
        }

        public string RedFlag
        {
            get;
            set;
        }
    }

}
