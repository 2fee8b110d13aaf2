/*
 * A launcher activity shown with the splash theme that immediately starts MainActivity.
 */
using Android.App;
using Android.OS;

namespace ApprovalCenter.Droid
{
	/// <summary>
	/// NoHistory keeps the splash off the back stack, so Back from MainActivity does not return
	/// here.
	/// </summary>
	[Activity(Label = "Approval Center", Name = "com.fentavio.globalapps.approvalcentre.SplashActivity", Icon = "@drawable/logo", Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true)]
	public class SplashActivity : Activity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			StartActivity(typeof(MainActivity));
		}
	}
}
