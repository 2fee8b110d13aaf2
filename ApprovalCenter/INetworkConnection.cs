/*
 * Single synchronous check returning whether a network connection is available.
 */
namespace ApprovalCenter
{
    public interface INetworkConnection
    {
        bool CheckNetworkConnection();
    }
}
