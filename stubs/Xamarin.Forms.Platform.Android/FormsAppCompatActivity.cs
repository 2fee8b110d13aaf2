// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity (the Android platform is
// not served here): the activity that hosts a Forms Application. LoadApplication makes it the
// current application and tells the host (ApplicationLoaded); the first OnResume starts it; the
// back button goes to the Forms pages first, and finishes the activity when none handles it.
using System;
using AActivity = Android.App.Activity;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AActivity
    {
        Application _application;
        bool _started;

        /// <summary>Raised, with the activity as sender, when an activity loads its Forms application.</summary>
        public static event EventHandler ApplicationLoaded;

        public static int ToolbarResource { get; set; }

        public static int TabLayoutResource { get; set; }

        /// <summary>The Forms application this activity loaded, or null.</summary>
        public Application LoadedApplication => _application;

        protected void LoadApplication(Application application)
        {
            if (application == null)
            {
                throw new ArgumentNullException(nameof(application));
            }
            _application = application;
            Application.SetCurrentApplication(application);
            ApplicationLoaded?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_application != null && !_started)
            {
                _started = true;
                _application.SendStart();
            }
        }

        public override void OnBackPressed()
        {
            if (_application?.MainPage != null && _application.MainPage.SendBackButtonPressed())
            {
                return;
            }
            base.OnBackPressed();
        }
    }
}
