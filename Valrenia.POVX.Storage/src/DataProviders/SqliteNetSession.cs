/*
 * Holds one process-wide SQLite connection to a database file in the documents folder, and can
 * open extra connections to the same file.
 */
using System;
using System.IO;
using SQLite;
using Xamarin.Essentials;

namespace Valrenia.POVX.Storage.DataProviders
{
    public class SqliteNetSession
    {
        private static SqliteNetSession _instance;
        private static object locker = new object();
        private readonly string _databaseFilePath;
        private readonly SQLiteConnection _connection;
        private SqliteNetSession()
        {
            _databaseFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "povx.driver.storage.sqlite3");
            // The second argument stores DateTime values as ticks. Connections from
            // BuildConnection use the same setting, so stored dates read back alike.
            _connection = new SQLiteConnection(_databaseFilePath, true);
        }

        public SQLiteConnection DbConnection { get { return _connection; } }
        public string DatabaseFilePath { get { return _databaseFilePath; } }
        
        public static SqliteNetSession Instance()
        {
            // Double-checked locking: the outer test skips the lock once the instance exists, and
            // the inner one stops two racing threads from both constructing it.
            if (_instance == null)
            {
                lock (locker)
                {
                    if (_instance == null)
                    {
                        _instance = new SqliteNetSession();
                    }
                }
            }
            return _instance;
        }

        public static SQLiteConnection BuildConnection()
        {
            return new SQLiteConnection(Instance().DatabaseFilePath, true);
        }


    }
}
