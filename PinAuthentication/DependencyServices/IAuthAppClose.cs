/*
 * Platform hook with a single operation that closes the running app.
 */
namespace PinAuthentication.DependencyServices
{
    public interface IAuthAppClose
    {
        void CloseApp();
    }
}
