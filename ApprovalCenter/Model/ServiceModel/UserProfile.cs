/*
 * Plain record of a verification code, a passcode, an error id held as text, an application name
 * and an email id.
 */
namespace ApprovalCenter.Model.ServiceModel
{
    public class UserProfile
    {
        public string VerificationCode { get; set; }
        public string Passcode { get; set; }
        public string ErrorID { get; set; }
        public string ApplicationName { get; set; }
        public string EmailId { get; set; }
    }
}
