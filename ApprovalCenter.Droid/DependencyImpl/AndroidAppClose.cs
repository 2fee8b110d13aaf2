/*
 * Ends the app on Android by killing its own process through its process ID, and is registered so
 * Xamarin.Forms DependencyService resolves it for IAppClose.
 */
using Android.App;
using ApprovalCenter.DependencyServices;
using System.Diagnostics;
using AndroidOs = Android.OS;

[assembly: Xamarin.Forms.Dependency(typeof(ApprovalCenter.Droid.DependencyImpl.AndroidAppClose))]
namespace ApprovalCenter.Droid.DependencyImpl
{
    public class AndroidAppClose : IAppClose
    {
        public AndroidAppClose()
        {

        }

        public void CloseApp()
        {
            AndroidOs.Process.KillProcess(AndroidOs.Process.MyPid());
        }
    }
}
