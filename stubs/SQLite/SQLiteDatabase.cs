// Stand-in for the SQLite plugin's database class: a small wrapper that hands on to
// Microsoft.Data.Sqlite. It opens a database file and returns the first column of a query's rows.
using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace SQLite
{
    /// <summary>An open SQLite database file.</summary>
    public sealed class SQLiteDatabase : IDisposable
    {
        private readonly SqliteConnection connection;

        /// <summary>Opens the database at the path; with writable false it is opened read-only.</summary>
        public SQLiteDatabase(string path, bool writable)
        {
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder
            {
                DataSource = path,
                Mode = writable ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadOnly,
                Pooling = false
            };
            connection = new SqliteConnection(builder.ToString());
            connection.Open();
        }

        /// <summary>Runs the query and returns the first column of every row, converted to T.</summary>
        public T[] QueryMultiple<T>(string sql)
        {
            List<T> values = new List<T>();
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        values.Add(reader.IsDBNull(0) ? default(T) : (T)Convert.ChangeType(reader.GetValue(0), typeof(T)));
                    }
                }
            }
            return values.ToArray();
        }

        public void Dispose()
        {
            connection.Dispose();
        }
    }
}
