/*
 * Finds which product is installed from a registry value and caches it in a static field that all
 * instances share. GetInstalledProduct holds a lock on the type and calls ReadFromRegistry only
 * while the cache still holds None. ReadFromRegistry first sets UC, replaces it when the
 * ControlMode string matches a known mode, and swallows any exception.
 */
using System;
using Microsoft.Win32;

namespace CALBEREL.Atlas
{
    /// <summary>
    ///  Klasse zur Ermittlung der aktuellen CALBEREL-Applikation
    /// </summary>
    public class ATProductInfoFromRegistry : IATProductInfoCALBEREL
    {
        static ATProductCALBEREL		m_product = ATProductCALBEREL.None;

        /// <summary>
        /// Gibt die in der Registry hinterlegte Applikation zurück.
        /// </summary>
        public ATProductCALBEREL GetInstalledProduct()
        {
            lock(typeof(ATProductInfoFromRegistry))
            {
                if(ATProductCALBEREL.None == m_product)
                {
                    ReadFromRegistry();
                }
                return m_product;
            }
        }

        private void ReadFromRegistry()
        {
            try
            {
                // Set before any registry access, so a missing key, a missing or non-string value,
                // an unknown mode or an exception all leave UC.
                m_product = ATProductCALBEREL.UC;		// Default-Wert

                using( RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CALBEREL\Autorun\XPhoneServer") )
                {
                    if(reg == null)
                        return;
                    string strMode = reg.GetValue("ControlMode") as string;

                    if(strMode == null)
                        return;
                    // Lowercasing lets the match ignore letter case, e.g. "Web" selects WEB.
                    string lower = strMode.ToLower();
                    if(lower == "vdir")
                        m_product = ATProductCALBEREL.ES;
                    else if(lower == "uc")
                        m_product = ATProductCALBEREL.UC;
                    else if(lower =="web")
                        m_product = ATProductCALBEREL.WEB;
                    else if(lower == "norrodor")
                        m_product = ATProductCALBEREL.NORRODOR;
                }
            }
            catch
            {
            }
        }
    }
}
