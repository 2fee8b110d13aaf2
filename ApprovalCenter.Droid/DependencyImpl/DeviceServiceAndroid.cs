using ApprovalCenter.Service.Provider;
using System;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(ApprovalCenter.Droid.DependencyImpl.DeviceServiceAndroid))]
namespace ApprovalCenter.Droid.DependencyImpl
{
    public class DeviceServiceAndroid : IDeviceService
    {
        /// <summary>
        /// Awaits the lookup first so that AdvertisingId is set before it is read.
        /// </summary>
        public async Task<string> GetIdentifier()
        {
            await MainActivity.AdvertisingIdLookup;
            return MainActivity.AdvertisingId;
        }
    }
}
