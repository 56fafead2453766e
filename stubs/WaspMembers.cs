// Stand-in for the shared settings of the Wasp.Utility library, which can't be had.
namespace Wasp.Utility
{
    public static class WaspMembers
    {
        #region Members

        private static string m_sServerName;
        private static string m_sDatabaseName;
        private static string m_sDatabaseLogin;
        private static string m_sDatabasePassword;
        private static string m_sIntegrated;

        #endregion

        #region Properties

        public static string ServerName
        {
            get { return m_sServerName; }
            set { m_sServerName = value; }
        }

        public static string DatabaseName
        {
            get { return m_sDatabaseName; }
            set { m_sDatabaseName = value; }
        }

        public static string DatabaseLogin
        {
            get { return m_sDatabaseLogin; }
            set { m_sDatabaseLogin = value; }
        }

        public static string DatabasePassword
        {
            get { return m_sDatabasePassword; }
            set { m_sDatabasePassword = value; }
        }

        public static string Integrated
        {
            get { return m_sIntegrated; }
            set { m_sIntegrated = value; }
        }

        #endregion
    }
}
