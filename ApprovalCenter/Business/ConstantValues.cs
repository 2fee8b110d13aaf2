/*
 * Holds the app's shared compile-time constants: checkbox image file names, submit-button colors,
 * a feedback hour value, and the user-facing strings for alerts, confirmations, headers and
 * validation. Every member is a public const, so C# copies the value into each compiled call site,
 * and callers in other assemblies keep the old value until they are rebuilt. Several entries
 * differ only in case, spacing or wording, so code comparing strings must use the exact member it
 * expects.
 */
namespace ApprovalCenter.Business
{
    public class ConstantValues
    {        
        public const string CheckBoxCheckedImg = "checkbox_selected.png";
        public const string CheckBoxUnCheckedImg = "checkbox.png";
        /// <summary>
        /// Typed as double, so the value can be used directly in fractional hour arithmetic such as
        /// TimeSpan.FromHours without a cast.
        /// </summary>
        public const double SESSIONFEEDBACKHOURS = 4;
        /// <summary>
        /// The disabled pair uses a light background with dark text, and the enabled pair swaps to
        /// that same dark value as background with white text; changing the dark value in one pair
        /// leaves the other unchanged.
        /// </summary>
        public const string SUBMIT_DISABLE_BACKGROUNDCOLOR = "#ececec";
        public const string SUBMIT_DISABLE_TEXTCOLOR = "#2b0a3d";
        public const string SUBMIT_ENABLE_BACKGROUNDCOLOR = "#2b0a3d";
        public const string SUBMIT_ENABLE_TEXTCOLOR = "#ffffff";
        public const string SOMETHING_WENT_WRONG_MESSAGE = "Something went wrong.Please contact administrator.";
        public const string FETCHING_DETAILS_WAIT = "Fetching details...Please Wait";
        public const string PLEASE_WAIT = "Please Wait...";
        public const string INTERNAL_SERVER_ERROR = "Internal Server Error. Please Contact Administrator";
        public const string CHECK_INTERNET = "Please check your internet connection";
        public const string Loading = "Loading";
        /// <summary>
        /// Ends with a space, so text appended directly reads as a separate word, e.g. appending
        /// HEADER_LMS gives "There is no pending request for LMS".
        /// </summary>
        public const string REQUEST_COUNT = "There is no pending request for ";
        public const string HEADER_TIME_CARD = "Time Card";
        public const string HEADER_LMS = "LMS";
        public const string HEADER_SHIFT_AllOWANCE = "Shift Allowance";
        /// <summary>
        /// The lowercase values here and the title-case SELECT_ALL and UNSELECT_ALL below are
        /// distinct strings, so an exact comparison against one will not match the other.
        /// </summary>
        public const string UNSELECT_ALL_TEXT = "unselect all";
        public const string SELECT_ALL_TEXT = "select all";
        public const string APPROVAL_CENTER_TEXT = "Approval Center";
        public const string UNABLE_TO_PROCESS_MSG = "We are unable to process your request at this moment. Please try again later.";
        public const string GO_BACK_TEXT = "GO BACK";
        public const string MESSAGE = "Message";
        public const string SOME_ITEMS_ARE_SELECTED = "Some items are selected, Please take action";
        public const string OK = "Ok";
        public const string DO_YOU_WANT_TO_REJECT_ALL = "Do you want to reject all the selected requests?";
        public const string DO_YOU_WANT_TO_REJECT_SELECTED = "Do you want to reject the selected request?";
        public const string ALERT = "Alert";
        public const string ERROR_TEXT = "ERROR!";
        public const string DO_YOU_WANT_TO_APPROVE_ALL = "Do you want to approve all the selected requests?";
        public const string DO_YOU_WANT_TO_APPROVE_SELECTED_REQUESTS = "Do you want to approve the selected requests?";
        public const string DO_YOU_WANT_TO_APPROVE_SELECTED_REQUEST = "Do you want to approve the selected request?";
        public const string CANCEL_TEXT = "Cancel";
        public const string NO_TEXT = "no";
        public const string TOTAL_HOURS = "Total Hours";
        /// <summary>
        /// Has no space, unlike TOTAL_HOURS above, so the two cannot stand in for each other where
        /// the exact text matters.
        /// </summary>
        public const string TOTALHOURS = "TotalHours";
        /// <summary>
        /// Starts with two spaces that are part of the value and show wherever it is displayed.
        /// </summary>
        public const string COMMENTS_MANDATORY_REJECTION = "  Comments are mandatory for rejection";
        public const string COMMENTS_IS_MANDATORY ="Comments is mandatory"; 
        public const string COMMENT_MANDATORY_REJECTION = "Comment are mandatory for rejection";
        public const string COMMENT_IS_MANDATORY = "Comment is mandatory";
        public const string MAX_200_CHARACTERS = "Max 200 characters";
        public const string COMMENTS_TEXT = "Comments";
        public const string DO_YOU_WANT_APPROVE_THIS_REQUEST = "Do you want to approve this request?";
        public const string DO_YOU_WANT_REJECT_THIS_REQUEST = "Do you want to reject this request?";
        public const string ARE_YOU_SURE_WANT_TO_EXIT = "Are you sure you want to exit?";
        public const string YES = "Yes";
        public const string NO = "No";
        public const string SUBMITTED = "Submitted";
        public const string EMP_ADJSUBMITTED = "Emp AdjSubmitted";
        public const string SELECT_ALL = "Select All";
        public const string UNSELECT_ALL = "Unselect All";



    }
}
