/*
 * Holds the bindable state for the approval list page: the loaded rows, the selection count, the
 * select-all and button visibility flags, the list configuration and the last details response.
 * Every setter stores the value and raises PropertyChanged only when it differs. The three
 * BaseViewModel overrides are empty, so these properties must be filled from outside. Grouping
 * pairs a key with a collection of items for grouped list display.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using ApprovalCenter.Model;
using ApprovalCenter.Model.ServiceModel;
using ApprovalCenter.Miscellaneous;
using Plugin.Connectivity;
using Microsoft.AppCenter.Crashes;
using ApprovalCenter.ViewModel;

namespace ApprovalCenter.ViewModel
{
    /// <summary>
    /// ApprovalDataListPageViewModel Page View Model
    /// </summary>

    public class ApprovalDataListPageViewModel : BaseViewModel
    {
     
        /// <summary>
        /// List and object properties compare by reference, so adding to or editing the current
        /// list raises no notification; a new list instance must be assigned for the page to
        /// refresh.
        /// </summary>
        private List<ResponseData> _approvalList;
        /// <summary>
        /// Starts true, and stays true until something assigns false.
        /// </summary>
        private bool _isRejectRequired = true;
        public bool IsRejectRequired
        {
            get => _isRejectRequired;
            set
            {
                if (_isRejectRequired != value)
                {
                    _isRejectRequired = value;
                    OnPropertyChanged("IsRejectRequired");
                }
            }
        }
        public List<ResponseData> ApprovalList
        {
            get => _approvalList;
            set
            {
                if (_approvalList != value)
                {
                    _approvalList = value;
                    OnPropertyChanged("ApprovalList");
                }
            }
        }
        /// <summary>
        /// Holds the number of selected rows, but nothing here derives it from the rows' IsSelected
        /// flags; it changes only when assigned.
        /// </summary>
        private int _selectedItemCount = 0;

        public int SelectedItemCount
        {
            get => _selectedItemCount;
            set
            {
                if (_selectedItemCount != value)
                {
                    _selectedItemCount = value;
                    OnPropertyChanged("SelectedItemCount");
                }
            }
        }

        private bool _isApproveRejectButtonsVisible = false;
        public bool IsApproveRejectButtonsVisible
        {
            get => _isApproveRejectButtonsVisible;
            set
            {
                if (_isApproveRejectButtonsVisible != value)
                {
                    _isApproveRejectButtonsVisible = value;
                    OnPropertyChanged("IsApproveRejectButtonsVisible");
                }
            }
        }
        /// <summary>
        /// Stored separately from the rows; setting it does not change any Attribute.IsSelected.
        /// </summary>
        private bool _isSelectAll = false;

        public bool IsSelectAll
        {
            get => _isSelectAll;
            set
            {
                if (_isSelectAll != value)
                {
                    _isSelectAll = value;
                    OnPropertyChanged("IsSelectAll");
                }
            }
        }
        private ApprovalListConfiguration _UIConfig;

        public ApprovalListConfiguration UIConfig
        {
            get => _UIConfig;

            set
            {
                if (_UIConfig != value)
                {
                    _UIConfig = value;
                    OnPropertyChanged("UIConfig");
                }
            }
        }

        ApprovalListDetailsResponse _approvalDetailsResponse;

        public ApprovalListDetailsResponse ApprovalDetailsResponse
        {
            get => _approvalDetailsResponse;

            set
            {
                if (_approvalDetailsResponse != value)
                {
                    _approvalDetailsResponse = value;
                    OnPropertyChanged("ApprovalDetailsResponse");
                }
            }
        }

        ApprovalListConfigurationRequest _approvalListConfigurationRequest;

        public ApprovalListConfigurationRequest ApprovalListConfigurationRequest
        {
            get => _approvalListConfigurationRequest;

            set
            {
                if (_approvalListConfigurationRequest != value)
                {
                    _approvalListConfigurationRequest = value;
                    OnPropertyChanged("ApprovalListConfigurationRequest");
                }
            }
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
    /// <summary>
    /// Key can be set only in the constructor; DataModel.GroupListModel uses this type with a
    /// ResponseData key and Attribute items.
    /// </summary>
    public class Grouping<K, T> : ObservableCollection<T>
{
    public K Key { get; private set; }
    public Grouping(K key, IEnumerable<T> items)
    {
        Key = key;
        // Adding through the protected Items list fills the collection without raising
        // CollectionChanged for each item; a null items argument throws when it is enumerated.
        foreach (T item in items)
            Items.Add(item);
    }
}
}
