/*
 * Declares CloseApp as the only member, so implementations supply just that single call.
 */
namespace ApprovalCenter.DependencyServices
{
    public interface IAppClose
    {
        void CloseApp();
    }
}
