// Stand-in for the logger of the Wasp.Utility library, which can't be had: appends
// each line at or below LogLevel to LogFileName and starts the file anew past LogFileSize.
using System;
using System.IO;

namespace Wasp.Utility
{
    /// <summary>
    /// Log levels, most severe first.
    /// </summary>
    public enum WtLogLevel { Error, Debug }

    /// <summary>
    /// A method that takes a log line.
    /// </summary>
    public delegate void WaspLoggerDelegate(WtLogLevel level, string sText);

    public static class WaspLogger
    {
        #region Members

        private static readonly object m_Lock = new object();
        private static string m_sLogFileName = "Wasp.log";
        private static long m_nLogFileSize;
        private static bool m_bLogMachineInfo;
        private static int m_nLogLevel;

        #endregion

        #region Properties

        public static string LogFileName
        {
            get { return m_sLogFileName; }
            set { m_sLogFileName = value; }
        }

        public static long LogFileSize
        {
            get { return m_nLogFileSize; }
            set { m_nLogFileSize = value; }
        }

        public static bool LogMachineInfo
        {
            get { return m_bLogMachineInfo; }
            set { m_bLogMachineInfo = value; }
        }

        public static int LogLevel
        {
            get { return m_nLogLevel; }
            set { m_nLogLevel = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Appends a line to the log file when its level is logged. Engines call this from
        /// several threads at once.
        /// </summary>
        public static void Log(WtLogLevel level, string sText)
        {
            if ((int)level > LogLevel)
            {
                return;
            }

            lock (m_Lock)
            {
                FileInfo fi = new FileInfo(LogFileName);
                bool bAppend = !(fi.Exists && fi.Length > LogFileSize);
                using (StreamWriter sw = new StreamWriter(LogFileName, bAppend))
                {
                    string sMachine = LogMachineInfo ? Environment.MachineName + " " : string.Empty;
                    sw.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + sMachine + level + " " + sText);
                }
            }
        }

        #endregion
    }
}
