/*
 * Supplies an sqlite-net asynchronous connection, so database access goes through whatever
 * connection an implementation returns.
 */
using SQLite;

namespace ApprovalCenter.DependencyServices
{
    public interface ISQLite
    {
        SQLiteAsyncConnection GetConnection();
    }
}
