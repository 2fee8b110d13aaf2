/*
 * Opens the app's SQLite database, ApprovalCenterDatabase.db3, in the Personal folder through
 * sqlite-net, and is registered so DependencyService resolves it as ISQLite.
 */
using ApprovalCenter.DependencyServices;
using SQLite;
using System;
using System.IO;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ApprovalCenter.Droid.DependencyImpl.SqliteAndriod))]
namespace ApprovalCenter.Droid.DependencyImpl
{
    class SqliteAndriod : ISQLite
    {
        public SqliteAndriod()
        {
        }

        public SQLiteAsyncConnection GetConnection()
        {
            try
            {
                var sqliteFilename = "ApprovalCenterDatabase.db3";
                string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                string path = Path.Combine(documentsPath, sqliteFilename);
                // Each call returns a new async connection; the true argument stores DateTime
                // values as ticks.
                return new SQLiteAsyncConnection(path, true);
            }
            catch(Exception ex)
            {
                // The exception is rethrown unchanged, keeping its stack trace.
                throw;
            }
        }
    }
}
