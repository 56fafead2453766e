using System;
using System.Collections.Generic;
using System.IO;
using MySqlConnector;
using Wasp.Utility;
using Xunit;

// The tests share the database, the registry and the loader's working folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NDDFLoader.Tests
{
    /// <summary>
    /// What the tests share: new folders, and reads of the test database with the settings
    /// that SetDatabaseInformation last loaded.
    /// </summary>
    internal static class TestDb
    {
        /// <summary>
        /// A new empty folder under the temp path.
        /// </summary>
        public static string NewFolder()
        {
            string sDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(sDir);
            return sDir;
        }

        /// <summary>
        /// Runs a statement and returns its rows, each row's values joined by '|'.
        /// </summary>
        public static List<string> Query(string sSql)
        {
            MySqlConnectionStringBuilder cs = new MySqlConnectionStringBuilder();
            cs.Server = WaspMembers.ServerName;
            cs.Database = WaspMembers.DatabaseName;
            cs.UserID = WaspMembers.DatabaseLogin;
            cs.Password = WaspMembers.DatabasePassword;

            List<string> rows = new List<string>();
            using (MySqlConnection conn = new MySqlConnection(cs.ConnectionString))
            using (MySqlCommand cmd = new MySqlCommand(sSql, conn))
            {
                conn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        string[] values = new string[dr.FieldCount];
                        for (int i = 0; i < dr.FieldCount; i++)
                        {
                            values[i] = dr[i].ToString();
                        }
                        rows.Add(string.Join("|", values));
                    }
                }
            }
            return rows;
        }
    }
}
