using System;
using System.IO;

namespace AssistanceApp.Services
{
    /// <summary>
    /// The database the app ships with: Data/appdb.sql, run once to make a new database file.
    /// </summary>
    public static class AppDatabase
    {
        /// <summary>
        /// Opens the database file at path, first creating it from the shipped script when it does not exist.
        /// </summary>
        public static SQLite.Net.SQLiteConnection Open(string path)
        {
            if (!File.Exists(path))
            {
                string script;
                using (var reader = new StreamReader(typeof(AppDatabase).Assembly.GetManifestResourceStream("AssistanceApp.Data.appdb.sql")))
                    script = reader.ReadToEnd();

                using (var db = new SQLite.Net.SQLiteConnection(path))
                {
                    if (SQLitePCL.raw.sqlite3_exec(db.Handle, script) != SQLitePCL.raw.SQLITE_OK)
                        throw new InvalidOperationException("appdb.sql: " + SQLitePCL.raw.sqlite3_errmsg(db.Handle).utf8_to_string());
                }
            }
            return new SQLite.Net.SQLiteConnection(path);
        }
    }
}
