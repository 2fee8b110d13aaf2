/*
 * Declares the shapes that JSON from the approval web service is read into or written from, plus
 * Attribute, a request row that is also bindable. The response classes share an ErrorID, Message
 * and Token envelope; callers in this program treat ErrorID 1 as success and 222 as a signal to
 * return to the PIN page. Request data nests from ApprovalObject or Rootobject through
 * per-employee entries to Attribute rows and then to field-level ApprovalItem entries.
 */
using Newtonsoft.Json;
using ApprovalCenter.Model.ServiceModel;
using System.Collections.Generic;
using ApprovalCenter.Miscellaneous;
using Xamarin.Forms;
using SQLiteNetExtensions.Attributes;
using System;
using ApprovalCenter.ViewModel;

namespace ApprovalCenter.Model.ServiceModel
{
    public class ApplicationDetailsResponse
    {
        public int ErrorID { get; set; }
        public string Message { get; set; }
        public string Token { get; set; }
        public List<Approvals> Tuple { get; set; }
    }
    public class ApplicationCountDetails
    {
        public int ErrorID { get; set; }
        public string Message { get; set; }
        public string Token { get; set; }
    }
    public class AppDetailsReqModel
    {
        public string AppName { get; set; }
        public string CurrentVersion { get; set; }
        public string Device_OS { get; set; }
    }
    public class ForceUpdateResult
    {
        /// <summary>
        /// JsonProperty marks each property for Newtonsoft explicitly, so it is included even under
        /// opt-in member serialization.
        /// </summary>
        [JsonProperty]
        public string ForceUpdateByAppNameResult { get; set; }
    }
    /// <summary>
    /// Describes a Table array, while ForceUpdateResult carries a property of the same name typed
    /// as a plain string.
    /// </summary>
    public class ForceUpdateByAppNameResult
    {
        [JsonProperty]
        public Table[] Table { get; set; }
    }
    public class Table
    {
        [JsonProperty]
        public int ForceUpdate { get; set; }
        [JsonProperty]
        public string AppURL { get; set; }
    }
    public class Rootobject
    {
        public int ErrorID { get; set; }
        public string Message { get; set; }
        public string Token { get; set; }
        public List<Tuple1> Tuple { get; set; }
    }
    public class Tuple1
    {
        public string EmpEmailID { get; set; }
        public Attribute[] Attributes { get; set; }

    }
    /// <summary>
    /// Only IsSelected is routed through SetProperty; the other members are plain auto-properties
    /// and raise nothing when set.
    /// </summary>
    public class Attribute : BaseViewModel
    {
        public string RequestID { get; set; }
        public string Month { get; set; }
        public int Year { get; set; }
        public string Segment { get; set; }
        public string RoleID { get; set; }
        public List<ApprovalItem> RequestData { get; set; }
        /// <summary>
        /// The field is public, so writing it directly bypasses SetProperty.
        /// </summary>
        public bool _isSelected = false;
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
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
    public class ApprovalItem
    {
        public string FieldName { get; set; }
        public string FieldValue { get; set; }
        public String FieldType { get; set; }
        public string FieldPath { get; set; }
        public string FieldExtension { get; set; }
        public Dictionary<string,bool> RadioList { get; set; }
        public List<ShiftItems> ShiftDetails { get; set; }
        public List<HoursWorkedItems> HourWorked { get; set; }
    }
    public class ApprovalObject : BaseViewModel
    {
        public int ErrorID { get; set; }
        public string Message { get; set; }
        public string Token { get; set; }
        public List<ResponseData> Data { get; set; }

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

    /// <summary>
    /// Same shape as Tuple1 but with a List instead of an array; DataModel uses it as the group key
    /// for Attribute rows.
    /// </summary>
    public class ResponseData
    {
        public string EmpEmailID { get; set; }
        public List<Attribute> Attributes { get; set; }
    }

    public class Requestdata
    {
        public string FieldName { get; set; }
        public string FieldValue { get; set; }
        public string FieldType { get; set; }
    }
}
