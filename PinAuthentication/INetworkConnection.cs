/*
 * Platform check that returns whether a network connection is currently available.
 */
namespace PinAuthentication
{
    public interface INetworkConnection
    {
        bool CheckNetworkConnection();
    }
}
