/*
 * Links a login id to one device: its id, platform and token.
 */
namespace ApprovalCenter.Model.ServiceModel
{
    public class UserDeviceModel
    {
        public string NTLoginID { get; set; }

        public string DeviceId { get; set; }

        public string DevicePlatform { get; set; }

        public string DeviceToken { get; set; }
    }
}
