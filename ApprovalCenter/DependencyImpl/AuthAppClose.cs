/*
 * Registered with DependencyService as IAuthAppClose. CloseApp passes straight through to the
 * app's own IAppClose service.
 */
using ApprovalCenter.DependencyServices;
using PinAuthentication.DependencyServices;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ApprovalCenter.DependencyImpl.AuthAppClose))]
namespace ApprovalCenter.DependencyImpl
{
    public class AuthAppClose : IAuthAppClose
    {
        public AuthAppClose()
        {
        }

        public void CloseApp()
        {
            DependencyService.Get<IAppClose>().CloseApp();
        }
    }
}
