// Stand-in for the registry helper of the Wasp.Utility library, which can't be had: reads
// values under HKEY_CURRENT_USER\BaseProductKey\section (Mono keeps them in ~/.mono/registry).
using Microsoft.Win32;

namespace Wasp.Utility
{
    public static class WaspRegistry
    {
        #region Members

        private static string m_sBaseProductKey = string.Empty;
        private static string m_sBaseKey = string.Empty;

        #endregion

        #region Properties

        public static string BaseProductKey
        {
            get { return m_sBaseProductKey; }
            set { m_sBaseProductKey = value; }
        }

        public static string BaseKey
        {
            get { return m_sBaseKey; }
            set { m_sBaseKey = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the value of the product's section, or sDefault when it is absent.
        /// </summary>
        public static string GetRegistryValueAsString(string sSection, string sName, string sDefault)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(BaseProductKey + sSection))
            {
                object oValue = key == null ? null : key.GetValue(sName);
                return oValue == null ? sDefault : oValue.ToString();
            }
        }

        #endregion
    }
}
