/*
 * Platform hook that reports asynchronously whether local storage can be used.
 */
using System.Threading.Tasks;

namespace PinAuthentication.DependencyServices
{
    public interface ILocalStorage
    {
        Task<bool> IsStorageAvailable();
    }
}
