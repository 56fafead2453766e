/*
 * Holds one transfer definition parsed from a definition element: its name, formats, fixed-width
 * columns, database connection, SQL statements and error policy. Load reads the name and passes
 * the import and export children on; LoadImport builds the column list and LoadExport fills
 * connection, statements and column mappings. Mappings attach only to columns already loaded, so
 * import must come before export in the XML. A missing required attribute surfaces as
 * NullReferenceException, and a bad number or boolean as FormatException.
 */
using System;
using System.Collections.Generic;

using System.Xml;

namespace TransferEng
{
    public enum FormatType { NotSpecified, FixedFile, DelimitedFile, SQLDatabase }


    public class XMLDescriptor
    {
        #region Members
        // these for export to database
        private string m_sDatabase;
        private string m_sConnectionString;
        private string m_sInsertSql;
        private string m_sUpdateSql;
        private string m_sSelectSql;
        private string m_sDeleteSql;
        private string m_sRunAtStartSql;

        // applys to all import & export processes
        private string m_sName;
        private bool m_bTerminate;

        /// <summary>
        /// LoadImport adds to this list, and the export mapping updates its entries in place.
        /// </summary>
        private List<XMLColumn> m_ImportColumns = new List<XMLColumn>();
        private FormatType m_ImportFormatType;
        private FormatType m_ExportFormatType;

        #endregion


        #region Properties
        public string Database
        {
            get { return m_sDatabase; }
            set { m_sDatabase = value; }
        }

        public string ConnectionString
        {
            get { return m_sConnectionString; }
            set { m_sConnectionString = value; }
        }

        public string InsertSql
        {
            get { return m_sInsertSql; }
            set { m_sInsertSql = value; }
        }

        public string UpdateSql
        {
            get { return m_sUpdateSql; }
            set { m_sUpdateSql = value; }
        }

        public string SelectSql
        {
            get { return m_sSelectSql; }
            set { m_sSelectSql = value; }
        }

        public string DeleteSql
        {
            get { return m_sDeleteSql; }
            set { m_sDeleteSql = value; }
        }

        public string RunAtStartSql
        {
            get { return m_sRunAtStartSql; }
            set { m_sRunAtStartSql = value; }
        }



        public string Name
        {
            get { return m_sName; }
            set { m_sName = value; }
        }

        public bool TerminateOnError
        {
            get { return m_bTerminate; }
            set { m_bTerminate = value; }
        }

        public FormatType ImportFormatType
        {
            get { return m_ImportFormatType; }
            set { m_ImportFormatType = value; }
        }

        public FormatType ExportFormatType
        {
            get { return m_ExportFormatType; }
            set { m_ExportFormatType = value; }
        }

        /// <summary>
        /// Returns the live list, not a copy, so Engine, the readers and the writers share the same
        /// column objects.
        /// </summary>
        public List<XMLColumn> GetXmlColumns()
        {
            return m_ImportColumns;
        }
        #endregion


        #region Public Methods

        /// <summary>
        /// Child element names are matched case-insensitively and unknown children are ignored.
        /// Calling Load again on the same object appends the columns a second time.
        /// </summary>
        public void Load(XmlNode node)
        {
            Name = node.Attributes["name"].Value;

            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    switch (childNode.Name.ToLower())
                    {
                        case "import":
                            LoadImport(childNode);
                            break;
                        case "export":
                            LoadExport(childNode);
                            break;
                    }
                }
            }
        }

        private void LoadExport(XmlNode node)
        {
            // Both attributes are required on the export element, whatever its format.
            ConnectionString = node.Attributes["connection_string"].Value;
            Database = node.Attributes["database"].Value;

            ExportFormatType = GetFormatType(node);

            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    if (childNode.Name.ToLower().Equals("mapping"))
                    {
                        foreach (XmlNode xn in childNode.ChildNodes)
                        {
                            // Any element inside mapping is treated as an entry, whatever its tag.
                            if (xn.NodeType == XmlNodeType.Element)
                            {
                                // Each entry is compared with every column on name_in,
                                // case-insensitively. An unmatched name_in is ignored, and
                                // duplicate column names all receive the mapping.
                                foreach (XMLColumn mycol in m_ImportColumns)
                                {
                                    if (mycol.Name.ToLower().Equals(xn.Attributes["name_in"].Value.ToLower()))
                                    {
                                        mycol.NameOut = xn.Attributes["name_out"].Value;
                                        mycol.Trim = bool.Parse(xn.Attributes["trim"].Value);
                                    }
                                }
                            }
                        }
                    }
                    else if (childNode.Name.ToLower().Equals("select_cmd"))
                    {
                        // A repeated command element overwrites the earlier text.
                        SelectSql = childNode.Attributes["text"].Value;
                    }
                    else if (childNode.Name.ToLower().Equals("update_cmd"))
                    {
                        UpdateSql = childNode.Attributes["text"].Value;
                    }
                    else if (childNode.Name.ToLower().Equals("insert_cmd"))
                    {
                        InsertSql = childNode.Attributes["text"].Value;
                    }
                    else if (childNode.Name.ToLower().Equals("delete_cmd"))
                    {
                        DeleteSql = childNode.Attributes["text"].Value;
                    }
                    else if (childNode.Name.ToLower().Equals("run_at_start_cmd"))
                    {
                        RunAtStartSql = childNode.Attributes["text"].Value;
                    }
                    else if (childNode.Name.ToLower().Equals("on_error"))
                    {
                        // Without on_error, TerminateOnError stays false and failing records are
                        // skipped.
                        TerminateOnError = bool.Parse(childNode.Attributes["terminate"].Value);
                    }
                }
            }
        }

        /// <summary>
        /// Each column element needs name, start and length, and start and length go through
        /// int.Parse.
        /// </summary>
        public void LoadImport(XmlNode node)
        {
            ImportFormatType = GetFormatType(node); 

            foreach (XmlNode xn in node.ChildNodes) 
            {
                if (xn.NodeType == XmlNodeType.Element)
                {
                    switch (xn.Name.ToLower())
                    {
                        case "column":
                            XMLColumn newCol = new XMLColumn();
                            newCol.Name = xn.Attributes["name"].Value;
                            newCol.StartPos = int.Parse(xn.Attributes["start"].Value);
                            newCol.Length = int.Parse(xn.Attributes["length"].Value);
                            m_ImportColumns.Add(newCol);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The ?. turns a missing attribute into null, and null goes to default along with any
        /// unknown value, so both throw FormatTypeAttributeNotFound. Matching ignores case, so SQL
        /// gives SQLDatabase.
        /// </summary>
        private FormatType GetFormatType( XmlNode childNode)
        {
            FormatType ret = FormatType.NotSpecified;
            switch (childNode.Attributes["format"]?.Value.ToLower())
            {
                case "fixed":
                    ret = FormatType.FixedFile;
                    break;
                case "delimited":
                    ret = FormatType.DelimitedFile;
                    break;
                case "sql":
                    ret = FormatType.SQLDatabase;
                    break;
                default:
                    throw new TransferException(TransferException.enumErrorCodes.FormatTypeAttributeNotFound,
                        "The format addribut is missing from the definition element");
            }
            return ret;
        }


        #endregion
    }
}
