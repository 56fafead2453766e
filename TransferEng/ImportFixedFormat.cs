/*
 * Reads a fixed-width text file line by line and cuts each line into columns at the positions the
 * definition gives. Initialize opens the file after the base builds the table, ReadRecord returns
 * one row per line and null at end of input, and Close releases the reader.
 */
using System;

using System.Data;

using System.IO;

namespace TransferEng
{
    class ImportFixedFormat : ImportBase
    {
        private string m_sFileName;
        private StreamReader m_srImport;

        public string FileName
        {
            get { return m_sFileName; }
            set { m_sFileName = value; }
        }

        public ImportFixedFormat(XMLDescriptor def, string sFileName)
        {
            XMLImportDescriptor = def;
            FileName = sFileName;
        }


        #region Main Methods
        public override void Initialize()
        {
            base.Initialize();
            m_srImport = new StreamReader(FileName);
        }

        /// <summary>
        /// Each column takes Length characters from zero-based StartPos. For ACME 042XYZ with start
        /// 5 and length 3 the value is 042. A line too short for a column makes Substring throw,
        /// and Engine logs that error for the line.
        /// </summary>
        private DataRow ParseRecord(string sRecord)
        {
            DataRow dr = GetNewRow();

            foreach (XMLColumn c in XMLImportDescriptor.GetXmlColumns())
            {
                dr[c.Name] = sRecord.Substring(c.StartPos,c.Length);
                if (c.Trim)
                {         
                    dr[c.Name] = dr[c.Name].ToString().Trim();
                }
            }

            return dr;
        }

        public override DataRow ReadRecord()
        {
            string sRecord = m_srImport.ReadLine();
            if (sRecord == null)
            {
                return null;
            }

            return ParseRecord(sRecord);
        }

        public override void Close()
        {
            m_srImport.Close();
        }
        #endregion

    }
}
