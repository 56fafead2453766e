/*
 * Base for export writers: it holds the definition and format, checks that a definition is set,
 * and leaves WriteRecord for subclasses to override.
 */
using System;

using System.Data;

namespace TransferEng
{
    public abstract class ExportBase : ImportExportBase
    {
        #region Members

        private XMLDescriptor m_XMLExportDescriptor;

        #endregion


        #region Properties

        public XMLDescriptor XMLExportDescriptor
        {
            get { return m_XMLExportDescriptor; }
            set { m_XMLExportDescriptor = value; }
        }


        private FormatType m_FormatType = FormatType.FixedFile;
        public FormatType TransferFormatType
        {
            get { return m_FormatType; }
            set { m_FormatType = value; }
        }

        #endregion


        #region Main Methods


        /// <summary>
        /// Adds one string column for each XMLColumn with a non-empty NameOut; a repeated NameOut
        /// makes Columns.Add throw DuplicateNameException.
        /// </summary>
        public virtual void Initialize()
        {
            if (m_XMLExportDescriptor == null)
            {
                throw new TransferException(
                    TransferException.enumErrorCodes.XMLFileNotSet,
                    "XML Descriptor file propert not set");
            }

            foreach (XMLColumn c in XMLExportDescriptor.GetXmlColumns())
            {
                if (c.NameOut != null && c.NameOut.Length > 0)
                {
                    DataColumn dc = new DataColumn(c.NameOut, System.Type.GetType("System.String"));
                    m_DataTable.Columns.Add(dc);
                }
            }
        }

        /// <summary>
        /// The base version refuses every row, so subclasses must override it.
        /// </summary>
        public virtual void WriteRecord(DataRow dr)
        {
            throw new NotSupportedException();
        }

        #endregion

        private DataTable m_DataTable = new DataTable();
    }
}
