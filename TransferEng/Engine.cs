/*
 * Runs one transfer by loading the definition file and choosing the import reader and export
 * writer that the named definition calls for. It then pulls records from the reader and hands each
 * one to the writer until the reader returns null. Callers either store the paths with
 * SetParmsForTransfer and call DoTransfer(), or pass the paths straight to the four-argument
 * overload. Event handlers can supply connection details before export starts, and they see each
 * row before and after it is written.
 */
using System;
using System.Data;


namespace TransferEng
{
    public class Engine
    {
        private static Wasp.Utility.WaspLoggerDelegate m_Logger;
        /// <summary>
        /// Setting the logger also sets ImportExportBase.Logger, so the import and export classes
        /// write to the same delegate as the engine.
        /// </summary>
        public static Wasp.Utility.WaspLoggerDelegate Logger
        {
            get { return m_Logger; }
            set 
            {
                m_Logger = value;
                ImportExportBase.Logger = m_Logger; 
            }
        }
        public static void Log(Wasp.Utility.WtLogLevel level, string str)
        {
            if (m_Logger != null)
            {
                m_Logger(level, str);
            }
        }


        #region Members

        private string m_sXmlFileName = "";
        private string m_sDefinitionName = "";
        private string m_sInputFileName = "";
        private string m_sOutputFileName = "";

        private ImportBase m_Import;
        private ExportBase m_Export;

        #endregion

        #region Properties

        /// <summary>
        /// The name of the definition that the engine was set up with.
        /// </summary>
        public string TransferID
        {
            get { return m_sDefinitionName; }
        }

        #endregion

        #region Special Events

        public event TransferCallback PreTranslateEvent;
        public event TransferCallback PostTranslateEvent;
        public event GetConnectionString RequestDBConectInfo;

        #endregion


        #region Public Methods
        /// <summary>
        /// Only stores the values; nothing is read until the parameterless DoTransfer runs.
        /// </summary>
        public void SetParmsForTransfer(string sXmlFile, string sDefinitionName, string sInputFile, string sOutputFile)
        {
            m_sXmlFileName = sXmlFile;
            m_sDefinitionName = sDefinitionName;
            m_sInputFileName = sInputFile;
            m_sOutputFileName = sOutputFile;
        }


        public void DoTransfer(string sXmlFile, string sDefinitionName, string sInputFile, string sOutputFile)
        {
            m_sXmlFileName = sXmlFile;
            m_sDefinitionName = sDefinitionName;
            m_sInputFileName = sInputFile;
            m_sOutputFileName = sOutputFile;

            DoTransfer();
        }

        /// <summary>
        /// The definition file is parsed again on every call, and GetDefinition throws
        /// KeyNotFoundException for a name the file does not contain.
        /// </summary>
        public void DoTransfer()
        {
            XMLDescriptorMgr xdm = new XMLDescriptorMgr();
            xdm.LoadXMLDescriptors(m_sXmlFileName);

            XMLDescriptor xd = xdm.GetDefinition(m_sDefinitionName);
            m_Import = null;
            m_Export = null;


            // Only fixed-width import and SQL export are built here. For any other format the
            // field stays null, so the read loop below never runs.
            switch (xd.ImportFormatType)
            {
                case FormatType.FixedFile:
                    m_Import = new ImportFixedFormat(xd, m_sInputFileName);
                    break;
            }


            switch (xd.ExportFormatType)
            {
                case FormatType.SQLDatabase:
                    TranslationArgs TargsDbInfo = new TranslationArgs();
                    // The handler fills a fresh TranslationArgs whose ConnectionString starts
                    // empty. With no handler or an empty answer, the connection and database from
                    // the XML are kept. When a connection string is given, DatabaseName is copied
                    // too, even if it is empty.
                    if ( RequestDBConectInfo != null )
                    {
                        RequestDBConectInfo(TargsDbInfo);
                    }

                    if (TargsDbInfo.ConnectionString != null && TargsDbInfo.ConnectionString.Length > 0)
                    {
                        xd.ConnectionString = TargsDbInfo.ConnectionString;
                        xd.Database = TargsDbInfo.DatabaseName;
                    }

                    m_Export = new ExportSql(xd);
                    break;
            }

            // Import is opened outside the try, so a failure here closes nothing. Once it
            // succeeds, the finally closes it even if export setup throws.
            if (m_Import != null)
            {
                m_Import.Initialize();
            }

            try
            {
                if (m_Export != null)
                {
                    m_Export.Initialize();
                }

  
                // nLineCount rises before each read, so it is the 1-based number of the current
                // line; on the third line RecordCount becomes 3.
                bool bContinue = true;
                int nLineCount = 0;
                TranslationArgs args = new TranslationArgs();
                args.Definition = xd.Name;
                while (bContinue && m_Import != null && m_Export != null)
                {
                    nLineCount++;
                    try
                    {
                        DataRow dr = Translate();
                        if (dr != null)
                        {
                            args.RecordCount = nLineCount;
                            m_Export.WriteRecord(dr);

                            if (PostTranslateEvent != null)
                            {
                                PostTranslateEvent(dr, args);
                            }

                        }
                        else
                        {
                            bContinue = false;
                        }
                    }
                
                
                    catch (Wasp.DataAccess.WtDbException wdbe)
                    {
                        // A rethrow from this catch is not caught by the sibling catch below, so
                        // it leaves the loop and only the finally runs.
                        Log(Wasp.Utility.WtLogLevel.Error, 
                            "Line Number: " + nLineCount +
                            " in definition: " + xd.Name + "\n  " + wdbe.Message);
                        if (wdbe.InnerException != null)
                        {
                            Log(Wasp.Utility.WtLogLevel.Error, wdbe.InnerException.Message);
                        }

                        if (xd.TerminateOnError)
                        {
                            bContinue = false;
                            throw wdbe;
                        }
                    }
                    catch (Exception e)
                    {
                        // Without TerminateOnError the loop goes on to the next line, so this
                        // record is skipped. With it, a TransferException replaces the error, and
                        // the original message survives only in the log.
                        Log(Wasp.Utility.WtLogLevel.Error,
                            "Line Number: " + nLineCount +
                            " in definition: " + xd.Name + "\n  " + e.Message);

                        if (xd.TerminateOnError)
                        {
                            bContinue = false;
                            throw new TransferException(
                                TransferException.enumErrorCodes.TerminateOnError, 
                                "Error Processing Record. Terminating Transfer");
                        }
                
                    }
                }
            }
            finally
            {
                if (m_Import != null)
                {
                    m_Import.Close();
                }
            }
        }



        #region Delegates
        public delegate bool TransferCallback(DataRow dr, TranslationArgs arg);

        public delegate void GetConnectionString(TranslationArgs arg);

        /// <summary>
        /// Handlers get the same row object that is returned, so changes they make to its fields
        /// reach WriteRecord. Returns null at end of input, and needs m_Import to be built and
        /// initialized first.
        /// </summary>
        public DataRow Translate()
        {
            DataRow irow = m_Import.ReadRecord();
            if (irow == null)
            {
                return irow;
            }

            // Each record gets a new args object, so this event never carries RecordCount.
            TranslationArgs args = new TranslationArgs();

            args.Definition = m_Import.XMLImportDescriptor.Name;

            if (PreTranslateEvent != null)
            {
                PreTranslateEvent(irow, args);
            }

            return irow;
        }

        #endregion


        #endregion

    }
}
