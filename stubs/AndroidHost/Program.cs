// AndroidHost stands in for the Android device and OS, which do not exist here: it plays the
// phone that runs the app. `dotnet run --project stubs/AndroidHost` starts it on the device
// folder APPROVALCENTER_DEVICE (default ./device), against APPROVALCENTER_SERVER.
namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return new Phone(System.Console.Out).Run(System.Console.In);
        }
    }
}
