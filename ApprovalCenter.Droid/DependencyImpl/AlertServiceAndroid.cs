/*
 * Shows a modal Android alert dialog for the shared IAlert service and raises the Action event
 * when its single button is tapped.
 */
using System;

using Android.App;
using Android.Content;

using ApprovalCenter.DependencyServices;

[assembly: Xamarin.Forms.Dependency(typeof(ApprovalCenter.Droid.DependencyImpl.AlertServiceAndroid))]
namespace ApprovalCenter.Droid.DependencyImpl
{
	public class AlertServiceAndroid : IAlert
	{
		public event EventHandler Action;
		public void ShowAlert(string title, string message, string OKTest)
		{
			var alertDialog = new global::Android.App.AlertDialog.Builder(global::Xamarin.Forms.Forms.Context);
			alertDialog.SetTitle(title);
			alertDialog.SetMessage(message);
			// Not cancelable, so Back or an outside tap won't dismiss it; the positive button is
			// the only way to close it.
			alertDialog.SetCancelable(false);

			alertDialog.SetPositiveButton(OKTest, (sender, e) =>
			{
				Action(this, e);
			});

			alertDialog.Show();
		}
	}
}
