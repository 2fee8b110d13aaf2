using System;
using System.IO;
using System.Linq;
using AndroidHost;
using ApprovalServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ApprovalCenter.Tests
{
    /// <summary>
    /// One test's world: the replacement server started in this process on a free port, and a
    /// phone (AndroidHost in its own process) on a fresh device folder against it. A person's
    /// steps that many jobs share (registering, signing in) are here.
    /// </summary>
    public sealed partial class World : IDisposable
    {
        public const string Asha = "asha.rao@example.com";

        public WebApplication Server { get; private set; }
        public string Address { get; private set; }
        public string Device { get; } = Path.Combine(Path.GetTempPath(), "approvalcenter-test-" + Guid.NewGuid().ToString("N"));
        public PhoneProcess Phone { get; private set; }

        public World()
        {
            StartServer("http://127.0.0.1:0");
        }

        public ApprovalServerState State => Server.Services.GetRequiredService<ApprovalServerState>();

        public void StartServer(string url)
        {
            Server = ApprovalServerHost.Start(url);
            Address = Server.Urls.First();
        }

        public void StopServer()
        {
            Server.StopAsync().Wait();
            Server.DisposeAsync().AsTask().Wait();
        }

        public PhoneProcess Launch()
        {
            Phone?.Dispose();
            Phone = PhoneProcess.Launch(Address, Device);
            return Phone;
        }

        /// <summary>The last OTP that the server mailed to the address.</summary>
        public string Otp(string email)
        {
            return State.Mails.Last(m => m.To == email).Text.Split(' ').Last();
        }

        public void TypeInto(string box, string text)
        {
            Phone.Tap(box);
            Phone.Type(text);
        }

        /// <summary>A new phone: e-mail, the mailed OTP and a PIN, up to the login page.</summary>
        public void Register(string email, string pin)
        {
            Launch().WaitFor("[E-mail ID: ]");
            TypeInto("E-mail ID", email);
            Phone.WaitFor("[E-mail ID: " + email + "]*");
            Phone.Tap("Submit");
            Phone.WaitFor("Enter OTP");
            TypeInto("_", Otp(email));
            Phone.WaitFor("[" + Otp(email).Last() + "]");
            Phone.Tap("Verify");
            Phone.WaitFor("Set PIN");
            TypeInto("_", pin);
            Phone.WaitUntil(s => s.Contains("[" + pin.Last() + "]") && s.Contains("[_]*"), "the confirmation's focus");
            Phone.Type(pin);
            Phone.WaitUntil(s => s.Split("[" + pin.Last() + "]").Length == 3, "the PIN twice");
            Phone.Tap("Set PIN");
            Phone.WaitFor("Forgot PIN");
        }

        public void Login(string pin)
        {
            TypeInto("_", pin);
            Phone.WaitFor("[" + pin.Last() + "]*");
            Phone.Tap("Login");
        }

        public void Dispose()
        {
            Phone?.Dispose();
            StopServer();
            try
            {
                Directory.Delete(Device, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
