/*
 * Asynchronously supplies a device identifier as a string.
 */
using System.Threading.Tasks;

namespace ApprovalCenter.Service.Provider
{
    public interface IDeviceService
    {
        Task<string> GetIdentifier();
    }
}
