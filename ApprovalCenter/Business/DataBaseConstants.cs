using System;
using System.IO;
using SQLite;
namespace ApprovalCenter.Business
{
    /// <summary>
    /// Location and open mode for the local SQLite file.
    /// </summary>
    public class DataBaseConstants
    {
        /* Database is saved as tables, objects are instances of those classes and are saved in a table  */
        public const string DatabaseFilename = "TodoSQLite.db3";
        /// <summary>
        /// Create lets the first open succeed on a fresh install; dropping ReadWrite would leave
        /// the connection read-only.
        /// </summary>
        public const SQLiteOpenFlags Flags =
             // open the database in read/write mode
             SQLiteOpenFlags.ReadWrite |
             // create the database if it doesn't exist
             SQLiteOpenFlags.Create |
             // enable multi-threaded database access
             SQLiteOpenFlags.SharedCache;

        /// <summary>
        /// Recomputed on every read, and the file sits in per-app local data, so uninstalling the
        /// app removes it.
        /// </summary>
        public static string DatabasePath
        {
            get
            {
                var basePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                return Path.Combine(basePath, DatabaseFilename);
            }
        }

    }
}
