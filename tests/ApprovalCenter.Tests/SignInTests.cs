/*
 * Drives the phone through registration, OTP, PIN setting, login, forgotten and changed PINs and
 * logout. The tests check each page's refusals and messages, and where it matters what the server
 * recorded: mails sent and open logins. Each test starts a World with a fresh device folder and
 * uses the shared World steps to reach the page under test. Sees waits for an alert to show and
 * then to close before the next step types or taps.
 */
using System.Linq;
using Xunit;

namespace ApprovalCenter.Tests
{
    /// <summary>The sign-in jobs of 003, from the app's start, as a person uses them.</summary>
    public class SignInTests
    {
        [Fact]
        public void DeviceCheckWithTheServerDownOffersRetryThatTriesAgain()
        {
            using var world = new World();
            string address = world.Address;
            // The server is down at launch, so the device check fails. Restarted on the same
            // address, it answers the Retry.
            world.StopServer();
            world.Launch().WaitFor("Unable to connect to server.Please try again later");
            world.StartServer(address);
            world.Phone.Tap("Retry");
            world.Phone.WaitFor("[E-mail ID: ]");
        }

        [Fact]
        public void RegistrationRefusesMalformedAndUnknownEmails()
        {
            using var world = new World();
            world.Launch().WaitFor("[E-mail ID: ]");
            world.SubmitEmail("asha.rao");
            world.Sees("Enter Valid E-mail ID");
            world.Phone.Type("@example.org");
            world.Phone.Tap("Submit");
            world.Sees("Enter Valid E-mail ID");
            // Neither refused address caused a mail.
            Assert.Empty(world.State.Mails);
            Assert.Contains("[E-mail ID: asha.rao@example.org]", world.Phone.Screen);
        }

        [Fact]
        public void OtpChangeEmailWrongOtpAndResend()
        {
            using var world = new World();
            world.Launch().WaitFor("[E-mail ID: ]");
            world.SubmitEmail(World.Asha);
            world.Phone.WaitFor("Enter OTP");
            // Change E-mail ID returns to the e-mail page with the old address filled in. Tapping
            // it and deleting its length empties the box.
            world.Phone.Tap("Change E-mail ID");
            world.Phone.WaitFor("[E-mail ID: " + World.Asha + "]");
            world.Phone.Tap(World.Asha);
            world.Phone.Delete(World.Asha.Length);
            world.SubmitEmail(World.Vikram);
            string first = world.Otp(World.Vikram);
            // The wrong OTP is whichever of the two strings differs from the mailed one, so it is
            // wrong whatever the mailed OTP is.
            world.EnterOtp(first == "000000" ? "111111" : "000000");
            world.Sees("Invalid OTP. Please enter the OTP sent to your e-mail.");
            world.Phone.Tap("Resend OTP");
            // Three mails: Asha's, Vikram's first and the resent one.
            world.Phone.WaitUntil(s => world.State.Mails.Count == 3 && s.Contains("[_]"), "a new OTP page");
            string otp = world.Otp(World.Vikram);
            Assert.NotEqual(first, otp);
            Assert.Equal(World.Vikram, world.State.Mails.Last().To);
            // A wrong last digit taken back: the box empties and the focus goes back a box.
            world.TypeInto("_", otp.Substring(0, 5) + (otp[5] == '0' ? "1" : "0"));
            world.Phone.Delete(1);
            world.Phone.WaitFor("[" + otp[4] + "]*  [_]");
            world.Phone.Type(otp.Substring(4));
            world.Phone.WaitFor("[" + otp[5] + "]*");
            world.Phone.Tap("Verify");
            world.Phone.WaitFor("New PIN");
        }

        [Fact]
        public void SetPinRefusesShortAndMismatchedPins()
        {
            using var world = new World();
            world.Launch().WaitFor("[E-mail ID: ]");
            world.SubmitEmail(World.Asha);
            world.EnterOtp(world.Otp(World.Asha));
            world.Phone.WaitFor("New PIN");
            // Two digits are refused as a PIN. Typing 34 then completes 1234 in the same row and
            // moves the focus to the confirmation, where 4321 does not match.
            world.TypeInto("_", "12");
            world.Phone.Tap("Set PIN");
            world.Sees("Enter a Valid PIN");
            world.Phone.Type("34");
            world.Phone.WaitUntil(s => s.Contains("[3]  [4]") && s.Contains("[_]*"), "the confirmation's focus");
            world.Phone.Type("4321");
            world.Phone.Tap("Set PIN");
            world.Sees("PIN Not Matched");
            world.SetPin("1234", "1234");
            world.Phone.WaitFor("Forgot PIN");
        }

        [Fact]
        public void LoginRefusesShortAndWrongPinsThenOpensHome()
        {
            using var world = new World();
            world.Register(World.Asha, "1234");
            // On the login page, 12 is refused as short. Typing 99 after it makes 1299, which the
            // server refuses, and the boxes are then cleared with the focus on the first.
            world.TypeInto("_", "12");
            world.Phone.Tap("Login");
            world.Sees("Enter a Valid PIN");
            world.Phone.Type("99");
            world.Phone.Tap("Login");
            world.Sees("Invalid PIN. Please try again.");
            world.Phone.WaitFor("[_]*  [_]  [_]  [_]");
            world.Login("1234");
            string home = world.Phone.WaitFor("Time Card");
            // The loading popup must close after home shows its tiles.
            Assert.DoesNotContain("popup", world.Phone.WaitUntil(s => !s.Contains("popup"), "the loading popup close"));
            Assert.Contains("LMS", home);
        }

        [Fact]
        public void ForgotPinSetsANewPinThatReplacesTheOld()
        {
            using var world = new World();
            world.Register(World.Asha, "1234");
            world.Phone.Tap("Forgot PIN");
            // Two mails: the registration OTP and the forgot-PIN one.
            world.Phone.WaitUntil(s => s.Contains("Enter OTP") && world.State.Mails.Count == 2, "the forgot-PIN OTP");
            world.EnterOtp(world.Otp(World.Asha));
            world.SetPin("5678", "5678");
            // The old PIN is refused once the new one is set.
            world.Login("1234");
            world.Sees("Invalid PIN. Please try again.");
            world.Login("5678");
            world.Phone.WaitFor("Time Card");
        }

        [Fact]
        public void ChangePinFromTheMenuRefusesBadPinsThenLogsInWithTheNewOne()
        {
            using var world = new World();
            world.Register(World.Asha, "1234");
            world.Login("1234");
            world.Phone.WaitFor("Time Card");
            OpenMenu(world).Tap("Change PIN");
            // Three refusals, each with its own message: a mismatched confirmation, a new PIN
            // equal to the current one, and a wrong current PIN.
            ChangePin(world, "1234", "5678", "8765");
            world.Sees("PIN Not Matched");
            ChangePin(world, "1234", "1234", "1234");
            world.Sees("Please Enter a New PIN different than Current PIN");
            ChangePin(world, "4321", "5678", "5678");
            world.Sees("The current PIN is incorrect.");
            world.Phone.Back();
            world.Phone.WaitFor("Time Card");
            OpenMenu(world).Tap("Change PIN");
            ChangePin(world, "1234", "5678", "5678");
            world.Phone.WaitFor("Your PIN has been changed.");
            // After the change, Login leads back to the login page, where only the new PIN is
            // used.
            world.Phone.Tap("Login");
            world.Login("5678");
            world.Phone.WaitFor("Time Card");
        }

        /// <summary>
        /// Opens the menu and waits for its version line before returning the phone for the next
        /// tap.
        /// </summary>
        static AndroidHost.PhoneProcess OpenMenu(World world)
        {
            world.Phone.Tap("ic_menu_white.png");
            world.Phone.WaitFor("Ver: 1.0");
            return world.Phone;
        }

        static void ChangePin(World world, string current, string pin, string confirmation)
        {
            world.Phone.WaitUntil(s => s.Contains("Current PIN") && !s.Contains("popup"), "the change-PIN page");
            // All twelve digits are typed in one go, and the focus moves on through the current,
            // new and confirmation rows. The wait looks for the confirmation's fourth digit in a
            // focused box.
            world.TypeInto("_", current + pin + confirmation);
            world.Phone.WaitFor("[" + confirmation.Substring(3) + "]*");
            world.Phone.Tap("Change PIN");
        }

        [Fact]
        public void LogoutReturnsToLoginAndEndsTheSession()
        {
            using var world = new World();
            world.Register(World.Asha, "1234");
            world.Login("1234");
            world.Phone.WaitFor("Time Card");
            // The server counts one open login for Asha, and after Logout the test waits for that
            // count to drop to 0.
            Assert.Equal(1, world.State.OpenLogins(World.Asha));
            OpenMenu(world).Tap("Logout");
            world.Phone.WaitFor("Forgot PIN");
            world.Phone.WaitUntil(s => world.State.OpenLogins(World.Asha) == 0, "the server end the session");
        }
    }
}
