/*
 * Carries data between Engine and its event handlers: the definition name, a record count, and
 * connection details a handler can fill in.
 */
using System;

namespace TransferEng
{
    public class TranslationArgs : EventArgs
    {
        private string m_sDefinition = "";
        /// <summary>
        /// These start empty rather than null, so Engine's length check keeps the XML settings
        /// unless a handler sets them.
        /// </summary>
        private string m_sConnectionString = string.Empty;
        private string m_sDatabaseName = string.Empty;
        private bool m_bHandled;
        private int m_nRecordCount ;

        public string DatabaseName
        {
            get { return m_sDatabaseName; }
            set { m_sDatabaseName = value; }
        }

        public string ConnectionString
        {
            get { return m_sConnectionString; }
            set { m_sConnectionString = value; }
        }

        public int RecordCount
        {
            get { return m_nRecordCount; }
            set { m_nRecordCount = value; }
        }

        public string Definition
        {
            get { return m_sDefinition; }
            set { m_sDefinition = value; }
        }

        public bool Handled
        {
            get { return m_bHandled; }
            set { m_bHandled = value; }
        }
    }
}
