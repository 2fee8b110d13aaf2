/*
 * Platform hook that opens the home page, given a token and a login flag.
 */
namespace PinAuthentication.DependencyServices
{
    public interface IAuthNavigation
    {
        void NavigateToHomePage(string token, bool IsGenericLogin);
    }
}
