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
        public const string Vikram = "vikram.shah@example.com";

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

        /// <summary>The last OTP that the server mailed to the address, once the phone shows
        /// the OTP page.</summary>
        public string Otp(string email)
        {
            Phone.WaitFor("Enter OTP");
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
            SubmitEmail(email);
            EnterOtp(Otp(email));
            SetPin(pin, pin);
            Phone.WaitFor("Forgot PIN");
        }

        public void SubmitEmail(string email)
        {
            TypeInto("E-mail ID", email);
            Phone.WaitFor("[E-mail ID: " + email + "]*");
            Phone.Tap("Submit");
        }

        public void EnterOtp(string otp)
        {
            Phone.WaitFor("Enter OTP");
            TypeInto("_", otp);
            Phone.WaitFor("[" + otp.Last() + "]*");
            Phone.Tap("Verify");
        }

        /// <summary>The set-PIN page: the PIN, then its confirmation once the focus has moved.</summary>
        public void SetPin(string pin, string confirmation)
        {
            Phone.WaitFor("Set PIN");
            TypeInto("_", pin);
            Phone.WaitUntil(s => s.Contains("[" + pin.Last() + "]") && s.Contains("[_]*"), "the confirmation's focus");
            Phone.Type(confirmation);
            Phone.WaitFor("[" + confirmation.Last() + "]*");
            Phone.Tap("Set PIN");
        }

        public void Login(string pin)
        {
            Phone.WaitFor("Forgot PIN");
            TypeInto("_", pin);
            Phone.WaitFor("[" + pin.Last() + "]*");
            Phone.Tap("Login");
        }

        /// <summary>Waits for the text to show, then for it to go (an alert closing).</summary>
        public void Sees(string text)
        {
            Phone.WaitFor(text);
            Phone.WaitUntil(s => !s.Contains(text), "\"" + text + "\" close");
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
