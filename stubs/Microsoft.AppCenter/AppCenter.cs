// Stand-in for the Microsoft.AppCenter packages (AppCenter, Analytics, Crashes), which are not
// served here. Start and SetUserId do nothing; Crashes.TrackError writes the
// exception to stderr so that failures show.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }

        public static void SetUserId(string userId)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Console.Error.WriteLine("[Crashes] " + exception);
        }
    }
}
