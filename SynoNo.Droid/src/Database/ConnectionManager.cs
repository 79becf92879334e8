/*
 * Gives the data layer SQLite connections to one database file in the app's personal folder. The
 * file is registered as the Xamarin.Forms dependency for IConnectionManager.
 */
using System;
using SynoNo.Data;
using SQLite;

[assembly: Xamarin.Forms.Dependency(typeof(SynoNo.Droid.Database.ConnectionManager))]

namespace SynoNo.Droid.Database
{
    public class ConnectionManager : IConnectionManager
    {
        private SQLiteConnection _existingConnection;
        public SQLiteConnection NewConnection()
        {
            var sqliteFilename = "synono190227.db";
            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string path = System.IO.Path.Combine(documentsPath, sqliteFilename);
            // A new connection is opened on every call, and the caller owns it. In sqlite-net, the
            // true argument stores DateTime values as ticks.
            return new SQLiteConnection(path, true);
        }

        public SQLiteConnection CurrentConnection()
        {
            // The first call opens a connection and keeps it; every later call returns that same
            // instance.
            if (_existingConnection == null)
            {
                _existingConnection = NewConnection();
            }

            return _existingConnection;
        }
    }
}
