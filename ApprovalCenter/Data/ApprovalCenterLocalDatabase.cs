/*
 * Stores to-do items and session details in one SQLite file through a single lazily opened async
 * connection that every instance shares. Constructing an instance blocks until both tables are
 * ensured. After that, the query and save methods return the connection's tasks without awaiting
 * them, so callers await the result and see any SQLite error there. A static flag skips the table
 * check for instances created later.
 */
using ApprovalCenter.Business;
using ApprovalCenter.Miscellaneous;
using ApprovalCenter.Model;
using ApprovalCenter.Model.ServiceModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ApprovalCenter.Data
{
    public class ApprovalCenterLocalDatabase
    {
        /// <summary>
        /// The connection opens on the first use of Database, once per process; the Create flag
        /// makes the file at DataBaseConstants.DatabasePath if it is missing.
        /// </summary>
        static readonly Lazy<SQLite.SQLiteAsyncConnection> lazyInitializer = new Lazy<SQLite.SQLiteAsyncConnection>(() =>
        {
            return new SQLite.SQLiteAsyncConnection(DataBaseConstants.DatabasePath, SQLite.SQLiteOpenFlags.ReadWrite | SQLite.SQLiteOpenFlags.Create | SQLite.SQLiteOpenFlags.SharedCache);
        });

        static SQLite.SQLiteAsyncConnection Database
        {
            get
            {
                return lazyInitializer.Value;
            }
        }
        /// <summary>
        /// Set only after both tables are handled. If creation throws, the flag stays false and the
        /// next instance tries again.
        /// </summary>
        static bool initialized = false;

        public ApprovalCenterLocalDatabase()
        {
            // Table creation finishes before the constructor returns, so a query never runs before
            // the tables exist, and its errors reach the caller.
            InitializeAsync().GetAwaiter().GetResult();
        }


        async Task InitializeAsync()
        {
            if (!initialized)
            {
                // TableMappings lists the types this connection has already mapped, so a table is
                // created only when its type has not been mapped yet.
                if (!Database.TableMappings.Any(m => m.MappedType.Name == typeof(TodoItem).Name))
                {
                    await Database.CreateTablesAsync(SQLite.CreateFlags.None, typeof(TodoItem)).ConfigureAwait(false);
                }

                if (!Database.TableMappings.Any(m => m.MappedType.Name == typeof(SessionDetails).Name))
                {
                    await Database.CreateTablesAsync(SQLite.CreateFlags.None, typeof(SessionDetails)).ConfigureAwait(false);
                }

                initialized = true;
            }
        }

        public Task<List<TodoItem>> GetItemsAsync()
        {
            return Database.Table<TodoItem>().ToListAsync();
        }

        public Task<List<TodoItem>> GetItemsNotDoneAsync()
        {
            // Done is matched against 0 because SQLite stores booleans as integers.
            return Database.QueryAsync<TodoItem>("SELECT * FROM [TodoItem] WHERE [Done] = 0");
        }

        public Task<TodoItem> GetItemAsync(int id)
        {
            // Resolves to null when no row has this ID.
            return Database.Table<TodoItem>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }

        public Task<int> SaveItemAsync(TodoItem item)
        {
            // An ID of 0 marks an item that has never been stored, so it is inserted; any other ID
            // updates the row with that key.
            if (item.ID != 0)
            {
                return Database.UpdateAsync(item);
            }
            else
            {
                return Database.InsertAsync(item);
            }
        }

        public Task<int> SaveItemAsync(SessionDetails item)
        {
            if (item.id != 0)
            {
                return Database.UpdateAsync(item);
            }
            else
            {
                return Database.InsertAsync(item);
            }
        }

        public Task<List<SessionDetails>> GetTableData()
        {
            return Database.Table<SessionDetails>().ToListAsync();
        }

        public Task<int> DeleteItemAsync(TodoItem item)
        {
            return Database.DeleteAsync(item);
        }

    }

    public class AppDetailsTuplesDb
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int id { get; set; }
        public string AppID
        {
            get;
            set;
        }

        public string AppName
        {
            get;
            set;
        }

        public string AppIcon
        {
            get;
            set;
        }

        public string EmpName { get; set; }
    }

    /// <summary>
    /// Has the same columns as SessionDetails plus employee name and email; InitializeAsync does
    /// not create its table either.
    /// </summary>
    public class SessionModelDB
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int id { get; set; }
        public string sessionID { get; set; }
        public string acDate { get; set; }
        public string businessCard { get; set; }
        public string shiftAllowance { get; set; }
        public string timeCard { get; set; }
        public string myExpense { get; set; }
        public string lms { get; set; }

        public string empname { get; set; }

        public string empEmailId { get; set; }
    }
}
