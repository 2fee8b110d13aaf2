/*
 * Holds app-wide state as public static members used across the models and view models, such as
 * the session token, the selected app and the outcome of the last approval submission. The lazily
 * created singleton matters only for the one instance property, IsGetAttachmentApiCalled.
 */
using ApprovalCenter.Model.ServiceModel;
using ApprovalCenter.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ApprovalCenter.Model
{
    public class DataModel
    {
        private DataModel() { }
        public static double hoursTotal = 0.0;
        public static string SubmitUnsuccess{ get; set; }
        public static string Header { get; set; }
        public static string RequestCount { get; set; }
        /// <summary>
        /// ServiceModel.Attribute is spelled out because, with both System and the ServiceModel
        /// namespace imported, a bare Attribute would be ambiguous.
        /// </summary>
        public static ObservableCollection<Grouping<ResponseData, ServiceModel.Attribute>> GroupListModel { get; set; }
        public bool IsGetAttachmentApiCalled { get; set; } = false;
        public static string TotalHours;

        public static int directcount = 0;
        public static int indirectcount = 0;
        public static List<ResponseData> StoredTuple { get; set; }
        public static List<string> StoredRequestIDs { get; set; }
        public static bool IsGenericLogin = false;

        public static string Token = "";
        public static string SessionId = "";
        public static string SelectedAppID = "";
        public static bool IsApprovalActionDone = false;
        static DataModel instance = null;
        static readonly object padlock = new object();

        public static DataModel Instance
        {
            get
            {
                // The lock makes the null check and the creation one step, so concurrent first
                // calls still produce a single instance; every later read also takes the lock.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new DataModel();
                    }
                    return instance;
                }
            }
        }
        public static string DeviceId = "";
        public static SliderMenu SliderMenuDM = null;
        public static string FullName = "";
        public static bool IsBusy = false;
        public static string EmailID = string.Empty;
        public static bool isApplicationDetailsCalled = true;

        public static ApprovalListConfiguration UIConfigDataModel = null;
    }
}
