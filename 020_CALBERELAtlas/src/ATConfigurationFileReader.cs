using System;
using System.Xml;
using System.Xml.XPath;
using System.Globalization;

namespace CALBEREL.Atlas
{
    /// <summary>Liest Konfigurationsparameter aus dem Credential File
    /// </summary>
    public class ATConfigurationFileReader
    {
        /// <summary>Dateipfad der Konfigurationsdatei
        /// </summary>
        public string ConfigFilePath { get; private set; }

        /// <summary>Initialisiert ein neues Configuration-Objekt und legt den Konfigurationsdateipfad fest.
        /// </summary>
        /// <param name="a_filepath">Dateipfad der Konfigurationsdatei</param>
        public ATConfigurationFileReader(string a_filepath)
        {
            // The path is not checked here; the file is opened and parsed again on every read.
            ConfigFilePath = a_filepath;
        }

        /// <summary>Liest die ausgewaehlte Option als string aus der Konfigurationsdatei; liefert andernfalls den angegebenen Standardwert.
        /// </summary>
        /// <param name="a_xpath">XPath-Ausdruck des auszulesenden Parameters</param>
        /// <param name="a_defaultValue">Standardwert, wenn der Parameter
        /// nicht oder ungültig in der Datei enthalten ist.</param>
        /// <returns>Wert der ausgewählten Option als String oder Standardwert.
        /// </returns>
        public String ReadDataString(String a_xpath, String a_defaultValue)
        {
            // Any I/O, XML or XPath error returns the default, the same as a missing node.
            try
            {
                string value = ReadConfigValue(a_xpath);
                return value != null ? value : a_defaultValue;
            }
            catch (Exception)
            {
                return a_defaultValue;
            }
        }

        /// <summary>Liest die ausgewaehlte Option als integer aus der Konfigurationsdatei; liefert andernfalls den angegebenen Standardwert.
        /// </summary>
        /// <param name="a_xpath">XPath-Ausdruck des auszulesenden Parameters</param>
        /// <param name="a_defaultValue">Standardwert, wenn der Parameter
        /// nicht oder ungültig in der Datei enthalten ist.</param>
        /// <returns>Wert der ausgewählten Option als Integer oder Standardwert.
        /// </returns>
        public int ReadDataInt(String a_xpath, int a_defaultValue)
        {
            int value;
            try
            {
                // A missing node gives null, which TryParse rejects, so the default is used.
                // Parsing follows the current culture.
                if (!Int32.TryParse(ReadConfigValue(a_xpath), out value))
                    value= a_defaultValue;
            }
            catch (Exception)
            {
                value=a_defaultValue;
            }
            return value;
        }

        /// <summary>Liest die ausgewaehlte Option als double aus der Konfigurationsdatei; liefert andernfalls den angegebenen Standardwert.
        /// </summary>
        /// <param name="a_xpath">XPath-Ausdruck des auszulesenden Parameters</param>
        /// <param name="a_defaultValue">Standardwert, wenn der Parameter
        /// nicht oder ungültig in der Datei enthalten ist.</param>
        /// <returns>Wert der ausgewählten Option als Double oder Standardwert.
        /// </returns>
        public double ReadDataDouble(String a_xpath, double a_defaultValue)
        {
            double value;
            try
            {
                // Invariant parsing comes first, so "1.5" reads the same everywhere. The
                // current-culture fallback accepts "1,5" where the comma is the decimal separator.
                // The file is read a second time for the fallback.
                if (
                    !Double.TryParse(ReadConfigValue(a_xpath), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out value)
                    &&
                    !Double.TryParse(ReadConfigValue(a_xpath), NumberStyles.Float, NumberFormatInfo.CurrentInfo, out value)
                )
                    value = a_defaultValue;
            }
            catch (Exception)
            {
                value = a_defaultValue;
            }
            return value;
        }

        /// <summary>Liest die ausgewaehlte Option als bool aus der Konfigurationsdatei; liefert andernfalls den angegebenen Standardwert.
        /// </summary>
        /// <param name="a_xpath">XPath-Ausdruck des auszulesenden Parameters</param>
        /// <param name="a_defaultValue">Standardwert, wenn der Parameter
        /// nicht oder ungültig in der Datei enthalten ist.</param>
        /// <returns>Wert der ausgewählten Option als Boolean oder Standardwert.
        /// </returns>
        public bool ReadDataBool(String a_xpath, bool a_defaultValue)
        {
            bool value;
            try
            {
                // Accepts "true" or "false" in any case; values such as "1" or "yes" give the
                // default.
                if (!bool.TryParse(ReadConfigValue(a_xpath), out value))
                    value = a_defaultValue;
            }
            catch (Exception)
            {
                value = a_defaultValue;
            }
            return value;
        }

        /// <summary>
        /// DTDs are ignored and the resolver is null, so no external resources are loaded. Value is
        /// the concatenated text of the first matching node.
        /// </summary>
        private String ReadConfigValue(String a_xpath)
        {
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(ConfigFilePath, settings))
            {
                XPathDocument doc = new XPathDocument(reader);
                XPathNavigator nav = doc.CreateNavigator();
                XPathNavigator node = nav.SelectSingleNode(a_xpath);

                if (node != null)
                    return node.Value;
                else
                    return null;
            }
        }
    }
}
