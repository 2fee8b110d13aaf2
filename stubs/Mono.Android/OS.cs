// Stand-in for Mono.Android's Android.OS and Android.Runtime (no Android SDK here): a current
// release build of Android, external storage in the device folder, and a process whose kill
// ends the app's run through the Process.Killed event (the host's to act on).
using System;
using System.IO;

namespace Android.OS
{
    public class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        Tiramisu = 33
    }

    public static class Build
    {
        /// <summary>A phone's release build is signed with release keys.</summary>
        public static string Tags => "release-keys";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public static class Process
    {
        /// <summary>
        /// Raised with the pid when the app's own process is killed: its run is over. The host
        /// ends the run; nothing here exits the program.
        /// </summary>
        public static event EventHandler<int> Killed;

        public static int MyPid()
        {
            return System.Diagnostics.Process.GetCurrentProcess().Id;
        }

        public static void KillProcess(int pid)
        {
            if (pid != MyPid())
            {
                return;
            }
            Console.WriteLine("[device] process killed: " + pid);
            Killed?.Invoke(null, pid);
        }
    }

    public static class Environment
    {
        /// <summary>The phone's shared storage: DEVICE/sdcard.</summary>
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                string path = Path.Combine(Android.App.Application.DeviceFolder, "sdcard");
                Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// On Android this rewrites library resource ids at start; here the ids in
        /// Resource.Designer.cs are final, so there is nothing to update.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
