/*
 * Checks that a fresh device opens registration, and that relaunching it after registering opens
 * the PIN login.
 */
using Xunit;

namespace ApprovalCenter.Tests
{
    /// <summary>The start: the launcher activity, through MainActivity, to the first page.</summary>
    public class StartTests
    {
        [Fact]
        public void NewPhoneOpensRegistrationAndPhoneWithPinOpensLogin()
        {
            using var world = new World();
            world.Register(World.Asha, "1234");

            // Launch reuses the same device folder, so the registration made above leads to login.
            world.Launch().WaitFor("Welcome");
            Assert.Contains("Forgot PIN", world.Phone.WaitFor("Enter PIN"));
            Assert.Contains("starting com.fentavio.globalapps.approvalcentre 1.0", world.Phone.Output);
        }
    }
}
