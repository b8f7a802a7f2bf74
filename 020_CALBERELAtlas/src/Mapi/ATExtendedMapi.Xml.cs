/*
 * Shared helpers for reading the mapi section of an XML configuration. ATExtendedMapiXmlDefs holds
 * the XPath strings and node and attribute names. The support class turns XPathNavigator node
 * values and attributes into strings, integers, booleans and profile DWORD values; each reader
 * returns a success flag and sets its out value to a default before trying. It also resolves a
 * configuration file name against the executable's directory and maps connect-type text to an
 * enum. It sends debug and error text to an optional logger under the category EXTMAPI, or under a
 * caller-given source.
 */
using System;

using System.IO;
using System.Reflection;

using CALBEREL.Atlas.Log;
using System.Xml.XPath;

namespace CALBEREL.Atlas.Mapi
{
    public class ATExtendedMapiXmlDefs
    {
        public const string ConfigNode = "//configuration/Exchange/mapi";
        /// <summary>
        /// A format string: {0} is replaced by a child node name such as ServerVersion to address
        /// one setting.
        /// </summary>
        public const string FormatConfigNode = "//configuration/Exchange/mapi/{0}";

        public const string AccessTypeNode = "ConnectType";
        public const string ServerVersionNode = "ServerVersion";
        public const string AutodiscoverNode = "Autodiscover";
        public const string ConfigXmlNode = "XmlConfiguration";
        public const string RoHFlagsUseRoHNode = "RoHFlagsUseRoH";

        public const string MajorVersionAttribute = "Major";
        public const string EnabledAttribute = "Enabled";
    }

    public class ATExtendedMapiXmlSupport : ATExtendedMapiXmlDefs
    {
        protected const string LogCategory = "EXTMAPI";

        /// <summary>
        /// An empty node value counts as failure, but sValue is still set to that empty string.
        /// </summary>
        protected static bool getValue(XPathNavigator xNode, out string sValue)
        {
            sValue = null;
            if (null == xNode)
            {
                return false;
            }
            bool result = false;
            try
            {
                sValue = xNode.Value;
                if (!string.IsNullOrEmpty(sValue))
                {
                    result = true;
                }
            }
            catch (System.Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Accepts decimal, or hex with a 0x prefix, through convert.
        /// </summary>
        protected static bool getValue(XPathNavigator xNode, out int nValue)
        {
            nValue = 0;
            bool success;
            string sValue = null;
            success = getValue(xNode, out sValue);
            if (false == success)
            {
                return false;
            }
            success = convert(sValue, out nValue);
            return success;
        }

        /// <summary>
        /// Unlike the int overload, this parses decimal only, so "0x10" fails and profileValue
        /// stays null. On success a new DWORD object is created and marked valid.
        /// </summary>
        protected static bool getValue(XPathNavigator xNode, out ATExtendedMapiProfileDWord profileValue)
        {
            profileValue = null;
            bool success;
            int nValue;
            string sValue = null;
            success = getValue(xNode, out sValue);
            if (false == success)
            {
                return false;
            }
            try
            {
                nValue = Convert.ToInt32(sValue);
                profileValue = new ATExtendedMapiProfileDWord();
                profileValue.Value = nValue;
                profileValue.Valid = true;
                success = true;
            }
            catch
            {
                nValue = 0;
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Only a lowercase "0x" followed by at least one more character picks base 16. For example
        /// "0x1F" gives 31, "31" gives 31, and "0X1F" is tried as decimal and fails. Overflow or
        /// bad digits give 0 and false.
        /// </summary>
        protected static bool convert(string sValue, out int nValue)
        {
            bool status = false;
            nValue = 0;
            if (string.IsNullOrEmpty(sValue))
            {
                return false;
            }
            int nBase = 10;
            if ((sValue.Length > 2) && sValue.StartsWith("0x"))
            {
                nBase = 16;
            }
            try
            {
                nValue = Convert.ToInt32(sValue, nBase);
                status = true;
            }
            catch
            {
                nValue = 0;
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Returns true for any non-empty text. The value is true only for "true" or "yes" in any
        /// case, so "no" or "1" succeed with false.
        /// </summary>
        protected static bool convert(string sValue, out bool bValue)
        {
            bValue = false;
            if (string.IsNullOrEmpty(sValue))
            {
                return false;
            }
            if (0 == string.Compare(sValue, "true", true))
            {
                bValue = true;
            }
            else if (0 == string.Compare(sValue, "yes", true))
            {
                bValue = true;
            }
            return true;
        }

        protected static bool getAttribute(XPathNavigator xNode, string s_attr, out bool bValue)
        {
            return getAttribute(xNode, s_attr, false, out bValue);
        }

        /// <summary>
        /// Because convert accepts any non-empty text, the default here is kept only when the
        /// attribute is absent or empty.
        /// </summary>
        protected static bool getAttribute(XPathNavigator xNode, string s_attr, bool bDefault, out bool bValue)
        {
            bValue = bDefault;
            bool success;
            string sValue = null;
            success = getAttribute(xNode, s_attr, out sValue);
            if (false == success)
            {
                return false;
            }
            success = convert(sValue, out bValue);
            if (false == success)
            {
                bValue = bDefault;
            }
            return success;
        }

        protected static bool getAttribute(XPathNavigator xNode, string s_attr, out int nValue)
        {
            return getAttribute(xNode, s_attr, 0, out nValue);
        }

        /// <summary>
        /// An attribute that is present but unparsable gives the default and false, for example
        /// "abc" with default 5.
        /// </summary>
        protected static bool getAttribute(XPathNavigator xNode, string s_attr, int nDefault, out int nValue)
        {
            nValue = nDefault;
            bool success;
            string sValue = null;
            success = getAttribute(xNode, s_attr, out sValue);
            if (false == success)
            {
                return false;
            }
            success = convert(sValue, out nValue);
            if (false == success)
            {
                nValue = nDefault;
            }
            return success;
        }

        protected static bool getAttribute(XPathNavigator xNode, string a_attr, out string sValue)
        {
            return getAttribute(xNode, a_attr, null, out sValue);
        }

        /// <summary>
        /// XPathNavigator.GetAttribute returns an empty string for a missing attribute, so sValue
        /// then holds "" instead of sDefault. The default survives only for a null node, a null
        /// name or an exception.
        /// </summary>
        protected static bool getAttribute(XPathNavigator xNode, string a_attr, string sDefault, out string sValue)
        {
            sValue = sDefault;
            if (null == xNode)
            {
                return false;
            }
            if (null == a_attr)
            {
                return false;
            }
            bool result = false;
            try
            {
                sValue = xNode.GetAttribute(a_attr, "");
                if (!string.IsNullOrEmpty(sValue))
                {
                    result = true;
                }
            }
            catch (System.Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Prefers the entry assembly, which can be null, for example when called from an unmanaged
        /// host, and then falls back to this assembly. Returns the directory, not the file path.
        /// </summary>
        protected static string getExecutablePath()
        {
            string sExecPath;
            Assembly assem = System.Reflection.Assembly.GetEntryAssembly();
            if (null == assem)
            {
                assem = System.Reflection.Assembly.GetExecutingAssembly();
                if (null == assem)
                {
                    return null;
                }
            }
            sExecPath = assem.Location; // can include a file name..
            if (sExecPath == null)
            {
                return null;
            }
            return System.IO.Path.GetDirectoryName(sExecPath);
        }

        /// <summary>
        /// A name with a directory part is returned unchanged. A bare name such as mapi.xml is
        /// joined to the executable's directory, and null is returned when that directory cannot be
        /// found.
        /// </summary>
        protected static string getConfigfilePath(string a_file)
        {
            if (a_file == null)
            {
                return null;
            }
            string sValue, sDir;
            try
            {
                sDir = Path.GetDirectoryName(a_file);
            }
            catch
            {
                sDir = null;
            }
            if (false == string.IsNullOrEmpty(sDir))
            {
                // has dir.. ok
                return a_file;
            }
            // work on exec path
            string sExecPath = getExecutablePath();
            if (null == sExecPath)
            {
                return null;
            }
            try
            {
                sValue = System.IO.Path.Combine(sExecPath, a_file);
            }
            catch
            {
                sValue = null;
            }
            return sValue;
        }

        protected static string getConfigfileDirectory(string sXmlFile)
        {
            string sValue;
            string sPath = getConfigfilePath(sXmlFile);
            if (null == sPath)
            {
                return null;
            }
            try
            {
                sValue = System.IO.Path.GetDirectoryName(sPath);
            }
            catch (System.Exception)
            {
                sValue = null;
            }
            return sValue;
        }

        /// <summary>
        /// Path.Combine throws on a null or invalid part; this turns that into a null result.
        /// </summary>
        protected static string combinePath(string sDir, string sFile)
        {
            string result;
            try
            {
                result = System.IO.Path.Combine(sDir, sFile);
            }
            catch
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// "roh" and "rpcoverhttp" in any case mean RoH, and any other non-empty text means
        /// Default. Only null or empty text fails and leaves the type as Unknown.
        /// </summary>
        protected static bool getConnectType(string sValue, out ATExchangeConnectType a_type)
        {
            a_type = ATExchangeConnectType.Unknown;
            if (null == sValue)
            {
                return false;
            }
            if (0 == string.Compare(sValue, "roh", true))
            {
                a_type = ATExchangeConnectType.RoH; ;
                return true;
            };
            if (0 == string.Compare(sValue, "rpcoverhttp", true))
            {
                a_type = ATExchangeConnectType.RoH; ;
                return true;
            };
            if (sValue.Length > 0)
            {
                a_type = ATExchangeConnectType.Default; ;
                return true;
            };
            return false;
        }
        protected static void writeLog( IATLoggingEx a_logger, string a_source, string a_msg)
        {
            if (a_logger == null)
            {
                return;
            }
            if (a_msg == null)
            {
                return;
            }
            string a_logsrc = a_source == null ? LogCategory : a_source;
            a_logger.LOG_DEBUG(ATLogEventType.Information, a_logsrc, a_msg);
        }

        protected static void writeLog( IATLoggingEx a_logger, string a_msg)
        {
            writeLog(a_logger, null, a_msg);
        }

        /// <summary>
        /// Logs the full buffered text as one entry through LOG_DEBUG, tagged with the Error event
        /// type.
        /// </summary>
        protected static void writeLog( IATLoggingEx a_logger, string a_source, TextWriter tw)
        {
            if (a_logger == null)
            {
                return;
            }
            if (tw == null)
            {
                return;
            }
            string a_logsrc = a_source == null ? LogCategory : a_source;
            a_logger.LOG_DEBUG(ATLogEventType.Error, a_logsrc, tw.ToString());
        }

        protected static void writeLog( IATLoggingEx a_logger, TextWriter tw)
        {
            writeLog(a_logger, null, tw);
        }

        /// <summary>
        /// Only the exception message is logged; the stack trace and inner exceptions are not.
        /// </summary>
        protected static void logError( IATLoggingEx a_logger, string a_source, System.Exception ex)
        {
            if (a_logger == null)
            {
                return;
            }
            if (ex == null)
            {
                return;
            }
            string a_logsrc = a_source == null ? LogCategory : a_source;
            a_logger.LOG_ERROR(ATLogEventType.Error, a_logsrc, ex.Message);
        }

        protected static void logError( IATLoggingEx a_logger, System.Exception ex)
        {
            logError(a_logger, null, ex);
        }
    }
}
