/*
 * Registered with DependencyService to serve IAuthDeviceService. GetIdentifier forwards to the
 * app's own IDeviceService and returns whatever identifier that service yields.
 */
using ApprovalCenter.Service.Provider;
using PinAuthentication.Service.Provider;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ApprovalCenter.DependencyImpl.AuthDeviceService))]
namespace ApprovalCenter.DependencyImpl
{
    public class AuthDeviceService : IAuthDeviceService
    {
        public AuthDeviceService()
        {
        }

        public async Task<string> GetIdentifier()
        {
            return await DependencyService.Get<IDeviceService>().GetIdentifier();
        }
    }
}
