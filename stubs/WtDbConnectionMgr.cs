// Stand-in for the connection manager of the Wasp.DataAccess library, which can't be had:
// runs each statement on MariaDB through MySqlConnector in place of SQL Server.
using System;
using System.Data.Common;
using MySqlConnector;

namespace Wasp.DataAccess
{
    public static class WtDbConnectionMgr
    {
        #region Members

        private static string m_sConnectionString = string.Empty;
        private static string m_sDatabaseName = string.Empty;
        private static int m_nCommandTimeout = 30;

        #endregion

        #region Properties

        /// <summary>
        /// A SQL Server style connection string: data source, user id and pwd, or
        /// Integrated Security.
        /// </summary>
        public static string ConnectionString
        {
            get { return m_sConnectionString; }
            set { m_sConnectionString = value; }
        }

        public static string DatabaseName
        {
            get { return m_sDatabaseName; }
            set { m_sDatabaseName = value; }
        }

        public static int CommandTimeout
        {
            get { return m_nCommandTimeout; }
            set { m_nCommandTimeout = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Runs a statement on a connection of its own, so engines may call it from several
        /// threads, and counts the rows that it returns.
        /// </summary>
        public static WtSqlResults ExecuteSql(string sSql)
        {
            WtSqlResults results = new WtSqlResults();
            try
            {
                using (MySqlConnection conn = new MySqlConnection(GetMySqlConnectionString()))
                using (MySqlCommand cmd = new MySqlCommand(sSql, conn))
                {
                    conn.Open();
                    cmd.CommandTimeout = CommandTimeout;
                    using (MySqlDataReader dr = cmd.ExecuteReader())
                    {
                        do
                        {
                            while (dr.Read())
                            {
                                results.RowCount++;
                            }
                        }
                        while (dr.NextResult());
                    }
                }
            }
            catch (MySqlException ex)
            {
                throw new WtDbException(ex.Message, ex);
            }
            return results;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Takes the server and login out of the SQL Server style connection string. With
        /// Integrated Security the login is the OS user's, with no password.
        /// </summary>
        private static string GetMySqlConnectionString()
        {
            DbConnectionStringBuilder csIn = new DbConnectionStringBuilder();
            csIn.ConnectionString = ConnectionString;

            MySqlConnectionStringBuilder csOut = new MySqlConnectionStringBuilder();
            csOut.Server = csIn["data source"].ToString();
            csOut.Database = DatabaseName;
            if (csIn.ContainsKey("Integrated Security"))
            {
                csOut.UserID = Environment.UserName;
            }
            else
            {
                csOut.UserID = csIn["user id"].ToString();
                csOut.Password = csIn["pwd"].ToString();
            }
            return csOut.ConnectionString;
        }

        #endregion
    }

    /// <summary>
    /// The results of a statement.
    /// </summary>
    public class WtSqlResults
    {
        private int m_nRowCount;

        public int RowCount
        {
            get { return m_nRowCount; }
            set { m_nRowCount = value; }
        }
    }

    /// <summary>
    /// A database error.
    /// </summary>
    public class WtDbException : Exception
    {
        public WtDbException(string sMessage, Exception inner)
            : base(sMessage, inner)
        {
        }
    }
}
