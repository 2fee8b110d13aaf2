// Stands in for the app's real web services (approval, PIN sign-in, update), which cannot be had
// here: starts the replacement server at the address given with --urls.
using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace ApprovalServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string url = new ConfigurationBuilder().AddCommandLine(args).Build()["urls"]
                ?? Environment.GetEnvironmentVariable("APPROVALCENTER_SERVER")
                ?? "http://127.0.0.1:5080";
            ApprovalServerHost.Start(url).WaitForShutdown();
        }
    }
}
