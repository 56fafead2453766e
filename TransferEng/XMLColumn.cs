/*
 * Describes one field of a fixed-width record, meaning where it starts and how long it is, plus
 * the output name and trim flag set by the export mapping.
 */
namespace TransferEng
{
    public class XMLColumn
    {
        private string m_sName;
        private int m_nStart;
        private int m_nLength;
        private string m_sNameOut;
        /// <summary>
        /// Defaults to true, so columns with no mapping are still trimmed on import.
        /// </summary>
        private bool m_bTrim = true;

        public string Name
        {
            get { return m_sName; }
            set { m_sName = value; }
        }

        public int StartPos
        {
            get { return m_nStart; }
            set { m_nStart = value; }
        }

        public int Length
        {
            get { return m_nLength; }
            set { m_nLength = value; }
        }

        public string NameOut
        {
            get { return m_sNameOut; }
            set { m_sNameOut = value; }
        }

        public bool Trim
        {
            get { return m_bTrim; }
            set { m_bTrim = value; }
        }

    }

}
