/*
 * Checks that the home page's slider menu, opened by its menu icon, shows the signed-in approver's
 * name and the app version, closes on Back and opens again.
 */
using Xunit;

namespace ApprovalCenter.Tests
{
    /// <summary>The slider menu on the home page.</summary>
    public class MenuTests
    {
        [Fact]
        public void SliderMenuShowsUserAndVersionClosesAndOpensAgain()
        {
            using var world = new World();
            world.Register(World.Asha, "1234");
            world.Login("1234");
            world.Phone.WaitFor("Time Card");
            world.Phone.Tap("ic_menu_white.png");
            Assert.Contains("Asha Rao", world.Phone.WaitFor("Ver: 1.0"));
            world.Phone.Back();
            world.Phone.WaitUntil(s => !s.Contains("Ver: 1.0"), "the menu close");
            world.Phone.Tap("ic_menu_white.png");
            world.Phone.WaitFor("Ver: 1.0");
        }
    }
}
