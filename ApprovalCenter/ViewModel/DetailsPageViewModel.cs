/*
 * Holds the bindable state of the request details page: editability, a comment flag and reject
 * comment text, a total, the description, shift rows, the chosen radio option, role and BU values,
 * and the SubmitApprovalRequest being built. Each setter raises PropertyChanged only when the
 * value differs. The constructor and the overrides do nothing, so every value keeps its default
 * until it is assigned from outside.
 */
using Xamarin.Forms;
using ApprovalCenter.Model.ServiceModel;
using ApprovalCenter.Model;
using ApprovalCenter.Miscellaneous;
using System.Collections.ObjectModel;
using Plugin.Connectivity;

namespace ApprovalCenter.ViewModel
{
    /// <summary>
    /// DetailsPageViewModel Page View Model
    /// </summary>
    public class DetailsPageViewModel : BaseViewModel
    {
        /// <summary>
        /// All backing fields start at their type defaults: false, null or 0.
        /// </summary>
        private bool _isEditable;
        /// <summary>
        /// A bool kept apart from the RejectComment text; setting one never changes the other.
        /// </summary>
        private bool _comment;
        private string _rejectComment;
        private int _total;

        private ObservableCollection<ShiftItems> _ShiftTableList;
        public bool IsEditable
        {
            get => _isEditable;

            set
            {
                if (_isEditable != value)
                {
                    _isEditable = value;
                    OnPropertyChanged("IsEditable");
                }
            }
        }

        public bool Comment
        {
            get => _comment;

            set
            {
                if (_comment != value)
                {
                    _comment = value;
                    OnPropertyChanged("Comment");
                }
            }
        }
        /// <summary>
        /// Strings compare by content, so assigning equal text again raises no notification.
        /// </summary>
        public string RejectComment
        {
            get => _rejectComment;

            set
            {
                if (_rejectComment != value)
                {
                    _rejectComment = value;
                    OnPropertyChanged("RejectComment");
                }
            }
        }

        public int Total
        {
            get => _total;
            set
            {
                if (_total != value)
                {
                    _total = value;
                    OnPropertyChanged("Total");
                }
            }
        }
        private string _descriptionTxt;

        public string DescriptionTxt
        {
            get => _descriptionTxt;
            set
            {
                if (_descriptionTxt != value)
                {
                    _descriptionTxt = value;
                    OnPropertyChanged("DescriptionTxt");
                }
            }
        }

        /// <summary>
        /// Replacing the collection notifies through this setter, while adding or removing rows in
        /// the existing collection relies on the ObservableCollection's own change events.
        /// </summary>
        public ObservableCollection<ShiftItems> ShiftTableList
        {
            get => _ShiftTableList;
            set
            {
                if (_ShiftTableList != value)
                {
                    _ShiftTableList = value;
                    OnPropertyChanged("ShiftTableList");
                }
            }
        }
        SubmitApprovalRequest _submitApprovalRequest;

        /// <summary>
        /// Held by reference, so changes to the request's own properties raise nothing here; only
        /// assigning a different request object does.
        /// </summary>
        public SubmitApprovalRequest SubmitApprovalRequest
        {
            get => _submitApprovalRequest;

            set
            {
                if (_submitApprovalRequest != value)
                {
                    _submitApprovalRequest = value;
                    OnPropertyChanged("SubmitApprovalRequest");
                }
            }
        }
        private string _selectedRadio;

        /// <summary>
        /// Kept as a string, separate from any RadioList dictionary on the item fields; nothing
        /// here keeps the two in step.
        /// </summary>
        public string SelectedRadio
        {
            get => _selectedRadio;

            set
            {
                if (_selectedRadio != value)
                {
                    _selectedRadio = value;
                    OnPropertyChanged("SelectedRadio");
                }
            }
        }
     

        private string _roleID;

        public string RoleID
        {
            get => _roleID;

            set
            {
                if (_roleID != value)
                {
                    _roleID = value;
                    OnPropertyChanged("RoleID");
                }
            }
        }

        private string _BU;

        public string BU
        {
            get => _BU;

            set
            {
                if (_BU != value)
                {
                    _BU = value;
                    OnPropertyChanged("BU");
                }
            }
        }
        /// <summary>
        /// Creates no request object, so SubmitApprovalRequest is null until assigned.
        /// </summary>
        public DetailsPageViewModel()
        {
            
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
}
