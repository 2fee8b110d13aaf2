// Stand-in for Mono.Android's Android.App (no Android SDK here): activities, the application
// context, the device's folder and manifest, and alert dialogs, which need an activity to show.
// Android's part of running an activity is done by a host program through the hooks below
// (Activity.StartActivityHook, Activity.Finished, AlertDialog.Changed, Android.OS.Process.Killed).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    /// <summary>
    /// The application's context, and where this device keeps its state: the device folder and
    /// the app's AndroidManifest.xml.
    /// </summary>
    public class Application : Context
    {
        static readonly Application s_context = new Application();
        static string s_deviceFolder;
        static string s_manifestPath;

        public static Context Context => s_context;

        public override Context ApplicationContext => s_context;

        /// <summary>
        /// The folder that holds everything the device keeps (advertising id, granted
        /// permissions, external storage). Set by the host; else APPROVALCENTER_DEVICE; else
        /// ./device. A fresh folder is a new phone.
        /// </summary>
        public static string DeviceFolder
        {
            get
            {
                var folder = s_deviceFolder;
                if (string.IsNullOrEmpty(folder))
                {
                    folder = System.Environment.GetEnvironmentVariable("APPROVALCENTER_DEVICE");
                }
                if (string.IsNullOrEmpty(folder))
                {
                    folder = "device";
                }
                folder = Path.GetFullPath(folder);
                Directory.CreateDirectory(folder);
                return folder;
            }
            set { s_deviceFolder = value; }
        }

        /// <summary>
        /// The app's AndroidManifest.xml. Set by the host; else APPROVALCENTER_MANIFEST; else
        /// found by walking up from the program's folder to the checkout that holds
        /// ApprovalCenter.Droid.
        /// </summary>
        public static string ManifestPath
        {
            get
            {
                if (!string.IsNullOrEmpty(s_manifestPath))
                {
                    return Path.GetFullPath(s_manifestPath);
                }
                var path = System.Environment.GetEnvironmentVariable("APPROVALCENTER_MANIFEST");
                if (!string.IsNullOrEmpty(path))
                {
                    return Path.GetFullPath(path);
                }
                for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                {
                    path = Path.Combine(dir.FullName, "ApprovalCenter.Droid", "AndroidManifest.xml");
                    if (File.Exists(path))
                    {
                        return path;
                    }
                }
                throw new FileNotFoundException("ApprovalCenter.Droid/AndroidManifest.xml");
            }
            set { s_manifestPath = value; }
        }
    }

    public class Activity : Context
    {
        static readonly List<Activity> s_stack = new List<Activity>();
        Window _window;

        /// <summary>
        /// What Context.StartActivity(Type) does. The default posts Launch(type) to the current
        /// SynchronizationContext (the UI loop), as Android starts the next activity after the
        /// current callback returns; with none it launches at once. A host may replace it.
        /// </summary>
        public static Action<Type> StartActivityHook { get; set; } = DefaultStartActivity;

        /// <summary>Raised when an activity finishes (back on the last page, NoHistory, Finish).</summary>
        public static event EventHandler Finished;

        /// <summary>The running activities, oldest first; the last one is on top.</summary>
        public static IReadOnlyList<Activity> Running
        {
            get
            {
                lock (s_stack)
                {
                    return s_stack.ToList();
                }
            }
        }

        public bool IsFinishing { get; private set; }

        public int ThemeResId { get; private set; }

        public Window Window => _window ?? (_window = new Window());

        /// <summary>
        /// Creates the activity of the given type and runs OnCreate(null) and OnResume() on the
        /// calling thread. A SingleTop activity already on top is reused; a NoHistory activity
        /// that was on top finishes.
        /// </summary>
        public static Activity Launch(Type type)
        {
            var attribute = (ActivityAttribute)Attribute.GetCustomAttribute(type, typeof(ActivityAttribute));
            Activity top = Running.LastOrDefault();
            if (top != null && top.GetType() == type && attribute != null && attribute.LaunchMode == LaunchMode.SingleTop)
            {
                return top;
            }
            var activity = (Activity)Activator.CreateInstance(type);
            lock (s_stack)
            {
                s_stack.Add(activity);
            }
            activity.OnCreate(null);
            activity.OnResume();
            if (top != null && !top.IsFinishing)
            {
                var topAttribute = (ActivityAttribute)Attribute.GetCustomAttribute(top.GetType(), typeof(ActivityAttribute));
                if (topAttribute != null && topAttribute.NoHistory)
                {
                    top.Finish();
                }
            }
            return activity;
        }

        static void DefaultStartActivity(Type type)
        {
            var context = SynchronizationContext.Current;
            if (context == null)
            {
                Launch(type);
            }
            else
            {
                context.Post(_ => Launch(type), null);
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        /// <summary>The back button: with nothing to go back to, the activity finishes.</summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public void SetTheme(int resid)
        {
            ThemeResId = resid;
        }

        public virtual void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            lock (s_stack)
            {
                s_stack.Remove(this);
            }
            Finished?.Invoke(this, EventArgs.Empty);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            StartActivity(intent);
        }
    }

    /// <summary>
    /// A dialog on top of the activity. Shown dialogs are kept (Current is the top one) and
    /// Changed is raised on show, dismiss and change, so a host can print them and click their
    /// button.
    /// </summary>
    public class AlertDialog
    {
        static readonly List<AlertDialog> s_showing = new List<AlertDialog>();
        EventHandler<DialogClickEventArgs> _positiveHandler;

        /// <summary>Raised, with the dialog as sender, when a dialog shows, changes or is dismissed.</summary>
        public static event EventHandler Changed;

        public static AlertDialog Current
        {
            get
            {
                lock (s_showing)
                {
                    return s_showing.LastOrDefault();
                }
            }
        }

        AlertDialog(Context context)
        {
            Context = context;
            Cancelable = true;
        }

        public Context Context { get; }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public bool Cancelable { get; private set; }

        public string PositiveButtonText { get; private set; }

        public bool IsShowing { get; private set; }

        public void SetTitle(string title)
        {
            Title = title;
            OnChanged();
        }

        public void SetMessage(string message)
        {
            Message = message;
            OnChanged();
        }

        public void SetCancelable(bool flag)
        {
            Cancelable = flag;
            OnChanged();
        }

        public void Show()
        {
            if (IsShowing)
            {
                return;
            }
            // As on Android, a dialog's window needs an activity's token; other contexts have none.
            if (!(Context is Activity))
            {
                throw new Android.Views.WindowManagerBadTokenException("Unable to add window -- token null is not valid; is your activity running?");
            }
            IsShowing = true;
            lock (s_showing)
            {
                s_showing.Add(this);
            }
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }
            IsShowing = false;
            lock (s_showing)
            {
                s_showing.Remove(this);
            }
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>A tap on the positive button: runs its handler and closes the dialog.</summary>
        public void ClickPositiveButton()
        {
            if (PositiveButtonText == null)
            {
                throw new InvalidOperationException("The dialog has no positive button.");
            }
            Dismiss();
            _positiveHandler?.Invoke(this, new DialogClickEventArgs(DialogClickEventArgs.ButtonPositive));
        }

        void OnChanged()
        {
            if (IsShowing)
            {
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public class Builder
        {
            readonly AlertDialog _dialog;

            public Builder(Context context)
            {
                _dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                _dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                _dialog.Message = message;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                _dialog.Cancelable = cancelable;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.PositiveButtonText = text;
                _dialog._positiveHandler = handler;
                return this;
            }

            public AlertDialog Create()
            {
                return _dialog;
            }

            public AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }
        }
    }
}
