/*
 * Holds one static logger shared by every import and export class; Log does nothing until
 * Engine.Logger assigns it.
 */
namespace TransferEng
{
    public class ImportExportBase
    {
        private static Wasp.Utility.WaspLoggerDelegate m_Logger;

        public static Wasp.Utility.WaspLoggerDelegate Logger
        {
            get { return m_Logger; }
            set { m_Logger = value; }
        }

        public static void Log(Wasp.Utility.WtLogLevel level, string str)
        {
            if (m_Logger != null)
            {
                m_Logger(level, str);
            }
        }
    }

}
