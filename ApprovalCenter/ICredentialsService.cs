/*
 * Exposes a stored user name and password read-only, with calls to check existence and delete
 * them.
 */
namespace ApprovalCenter
{
   public interface ICredentialsService
    {
        string UserName { get; }

        string Password { get; }

        void DeleteCredentials();

        bool DoCredentialsExist();
    }
}
