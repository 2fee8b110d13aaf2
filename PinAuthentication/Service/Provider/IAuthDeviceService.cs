/*
 * Service that returns a device identifier string asynchronously.
 */
using System.Threading.Tasks;

namespace PinAuthentication.Service.Provider
{
    public interface IAuthDeviceService
    {
        Task<string> GetIdentifier();
    }
}
