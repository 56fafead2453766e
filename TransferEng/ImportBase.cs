/*
 * Base for import readers: it holds the definition, builds a string-typed DataTable from its
 * columns, and hands out empty rows for subclasses to fill in ReadRecord.
 */
using System;

using System.Data;

namespace TransferEng
{
    public abstract class ImportBase : ImportExportBase
    {
        #region Members

        private XMLDescriptor m_XMLImportDescriptor;

        #endregion


        #region Properties

        public XMLDescriptor XMLImportDescriptor
        {
            get { return m_XMLImportDescriptor; }
            set { m_XMLImportDescriptor = value; }
        }

        #endregion

        private FormatType m_FormatType = FormatType.FixedFile;
        public FormatType TransferFormatType
        {
            get { return m_FormatType; }
            set { m_FormatType = value; }
        }

        #region Main Methods
        /// <summary>
        /// Overrides return the next record, or null at end of input.
        /// </summary>
        public virtual DataRow ReadRecord()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Must run before GetNewRow, because the columns are added here. Calling it twice, or two
        /// columns with the same Name, makes Columns.Add throw DuplicateNameException.
        /// </summary>
        public virtual void Initialize()
        {
            if (m_XMLImportDescriptor == null)
            {
                throw new TransferException(
                    TransferException.enumErrorCodes.XMLFileNotSet,
                    "XML Descriptor file propert not set");
            }

            foreach (XMLColumn c in XMLImportDescriptor.GetXmlColumns())
            {
                DataColumn dc = new DataColumn(c.Name, System.Type.GetType("System.String"));
                m_DataTable.Columns.Add(dc);
            }
        }

        /// <summary>
        /// Releases what Initialize opened.
        /// </summary>
        public virtual void Close()
        {
        }
        #endregion

        private DataTable m_DataTable = new DataTable();
        /// <summary>
        /// The row only takes the table's column layout; it is not added to the table.
        /// </summary>
        public DataRow GetNewRow()
        {
            return m_DataTable.NewRow();
        }


    }
}
