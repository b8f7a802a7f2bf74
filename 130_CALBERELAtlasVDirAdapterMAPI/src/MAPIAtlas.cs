/*
 * Reads typed settings from XPath nodes and argument strings, and finds a configuration file next
 * to the assembly, through the loader services or from an install directory in the registry. It
 * parses "-name:value" style arguments into a lookup keyed by lowercase name, and builds a
 * file-backed trace source from a configured switch. It also tests the registry for an Exchange
 * MAPI client key. MAPICommandLineParser.Parse and Match pass each string to
 * MAPICommandLineArg.Parse or Match and then replace the stored dictionary with the new results.
 * MAPITrace keeps one static tracer for the whole process, so its constructor must have run before
 * Write or Flush, and every instance writes through the same source.
 */
using System;
using System.Text;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Loader;
using System.Xml.XPath;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.IO;
using Microsoft.Win32;
using System.Linq;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Security;
using CALBEREL.Atlas.Mapi;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// Its only constructor is protected, so the static helpers below are meant for derived
    /// classes.
    /// </summary>
    public class MAPIAtlasConfigFunctions
    {

        /// <summary>
        /// Format for an XPath that selects a named child of any "request" element, e.g. with
        /// TypeNode it gives "//request/type".
        /// </summary>
        internal const string FormatRequestNode = "//request/{0}";
        internal const string TypeNode = "type";

        protected MAPIAtlasConfigFunctions()
        {
        }

        /// <summary>
        /// Writes "&lt;node&gt;value&lt;/node&gt;" plus a line terminator. A null builder or node
        /// name writes nothing, and a null value gives the empty element
        /// "&lt;node&gt;&lt;/node&gt;". The value is appended verbatim.
        /// </summary>
        protected static void appendNode(StringBuilder sb, string sNode, string sValue)
        {
            if (null == sb)
            {
                return;
            }

            if (null == sNode)
            {
                return;
            }

            string str = string.Format("<{0}>", sNode);
            sb.Append(str);

            if (null != sValue)
            {
                sb.Append(sValue);
            }

            str = string.Format("</{0}>", sNode);
            sb.AppendLine(str);
        }

        protected static bool getAttribute(XPathNavigator xNode, string s_attr, out bool bValue)
        {
            return getAttribute(xNode, s_attr, false, out bValue);
        }

        /// <summary>
        /// Any non-empty attribute counts as a success, because the bool convert only fails on
        /// empty text, so "1" yields false with a true result. A false result means the attribute
        /// was missing or empty, and bValue then holds bDefault.
        /// </summary>
        protected static bool getAttribute(XPathNavigator xNode, string s_attr, bool bDefault, out bool bValue)
        {
            bValue = bDefault;

            string sValue = null;
            if (!getAttribute(xNode, s_attr, out sValue))
            {
                return false;
            }

            bool bResult = convert(sValue, out bValue);
            if (!bResult)
            {
                bValue = bDefault;
            }

            return bResult;
        }

        /// <summary>
        /// Returns false with 0 for a null node; otherwise the default of 0 is passed on to the
        /// four-argument overload.
        /// </summary>
        protected static bool getAttribute(XPathNavigator xNode, string s_attr, out int nValue)
        {
            nValue = 0;

            if (null == xNode)
            {
                return false;
            }

            return getAttribute(xNode, s_attr, 0, out nValue);
        }

        /// <summary>
        /// Decimal or lowercase "0x" hex text is accepted: "0x1F" gives 31. Unparsable text such as
        /// "abc" resets nValue to nDefault and returns false.
        /// </summary>
        protected static bool getAttribute(XPathNavigator xNode, string s_attr, int nDefault, out int nValue)
        {
            nValue = nDefault;

            string sValue = null;
            if (!getAttribute(xNode, s_attr, out sValue))
            {
                return false;
            }

            bool bResult = convert(sValue, out nValue);
            if (!bResult)
            {
                nValue = nDefault;
            }

            return bResult;
        }

        protected static bool getAttribute(XPathNavigator xNode, string a_attr, out string sValue)
        {
            return getAttribute(xNode, a_attr, null, out sValue);
        }

        /// <summary>
        /// XPathNavigator.GetAttribute returns an empty string for an absent attribute, so sDefault
        /// survives only for a null node, a null name or an exception. A missing attribute leaves
        /// sValue empty and the result false. The empty namespace URI matches attributes that have
        /// no namespace.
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

            bool bResult = false;
            try
            {
                // Assigning here replaces the default even when the attribute is absent.
                sValue = xNode.GetAttribute(a_attr, "");
                if (!string.IsNullOrEmpty(sValue))
                {
                    bResult = true;
                }
            }
            catch (Exception)
            {
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Value is the node's string value, so for an element it is the concatenated text of all
        /// descendants. Empty text counts as failure, even though sValue is then empty rather than
        /// null.
        /// </summary>
        protected static bool getValue(XPathNavigator xNode, out string sValue)
        {
            sValue = null;

            if (null == xNode)
            {
                return false;
            }

            bool bResult = false;
            try
            {
                sValue = xNode.Value;
              
                if (!string.IsNullOrEmpty(sValue))
                {
                    bResult = true;
                }
            }
            catch (Exception)
            {
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Shares the number rules of convert(string, out int), so "0x10" yields 16 and "16" yields
        /// 16.
        /// </summary>
        protected static bool getValue(XPathNavigator xNode, out int nValue)
        {
            nValue = 0;

            string sValue = null;
            if (!getValue(xNode, out sValue))
            {
                return false;
            }

            return convert(sValue, out nValue);
        }

        protected static bool getValue(XPathNavigator xNode, out bool bValue)
        {
            bValue = false;

            string sValue = null;
            if (!getValue(xNode, out sValue))
            {
                return false;
            }

            return convert(sValue, out bValue);
        }

        /// <summary>
        /// sValue keeps the raw node text even when the number conversion fails, so callers can
        /// still report or use the text.
        /// </summary>
        protected static bool getValue(XPathNavigator xNode, out string sValue, out int nValue)
        {
            nValue = 0;
            sValue = null;

            if (!getValue(xNode, out sValue))
            {
                return false;
            }

            return convert(sValue, out nValue);
        }

        /// <summary>
        /// Selects base 16 only for a lowercase "0x" prefix followed by at least one character.
        /// "0X1F" and a bare "0x" go to base 10 and fail. Any exception, including overflow such as
        /// "99999999999", gives 0 and false.
        /// </summary>
        protected static bool convert(string sValue, out int nValue)
        {
            bool bResult = false;
            nValue = 0;

            if (string.IsNullOrEmpty(sValue))
            {
                return false;
            }

            int nBase = 10;
            if (sValue.Length > 2 && sValue.StartsWith("0x"))
            {
                nBase = 16;
            }

            try
            {
                // With base 16, Convert.ToInt32 accepts the "0x" prefix and reads eight hex digits
                // as a 32-bit pattern, so "0xFFFFFFFF" yields -1.
                nValue = Convert.ToInt32(sValue, nBase);
                bResult = true;
            }
            catch
            {
                nValue = 0;
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// The culture-aware, case-insensitive compare treats "true" and "yes" as true. Every other
        /// non-empty string also returns true, with bValue false, so only null or empty input
        /// reports failure.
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
                return true;
            }

            if (0 == string.Compare(sValue, "yes", true))
            {
                bValue = true;
            }


            return true;
        }

        /// <summary>
        /// Unlike convert, this accepts the prefix in either case ("0X1f" gives 31). If the hex
        /// parse fails, the decimal parse runs on the text after the prefix, so "0x-5" yields -5
        /// and returns true. Null input returns false with nNumber left at nDefault.
        /// </summary>
        protected static bool toNumber(string sparse, int nDefault, out int nNumber)
        {
            nNumber = nDefault;
            if (null == sparse)
            {
                return false;
            }

            int nn = 0;


            string sgparse = sparse;
            if ((sparse.Length > 2) && sparse.StartsWith("0x", StringComparison.CurrentCultureIgnoreCase))
            {
                //is a hexa value
                sgparse = sparse.Substring(2);
                if (int.TryParse(sgparse, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out nn))
                {
                    //is hexa prefix
                    nNumber = Convert.ToInt32(sgparse, 16);
                    return true;
                }
            }


            if (int.TryParse(sgparse, out nn))
            {
                nNumber = nn;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Negative numbers are rejected first. Enum.TryParse accepts numeric strings even when no
        /// member carries that value, so a non-negative number can succeed without matching a named
        /// profile type.
        /// </summary>
        protected static bool tryConvertProfileType(int nProfileType, out ATMAPIProfileType profileType)
        {
            profileType = ATMAPIProfileType.Undefined;

            if (nProfileType < 0)
            {
                return false;
            }

            string sProfileType = nProfileType.ToString();

            if (Enum.TryParse(sProfileType, out profileType))
            {
                return true;
            }

            profileType = ATMAPIProfileType.Undefined;
            return false;
        }

        //parse arguments

        protected static string GetArg(string a_arg, string[] a_args)
        {
            // Returns the first entry that begins with a_arg, using a case-sensitive,
            // culture-aware comparison: for "-p:" and { "-x", "-p:abc" } it gives "-p:abc". Null
            // or empty entries are skipped, and null or empty inputs give null.
            if (string.IsNullOrEmpty(a_arg))
            {
                return null;
            }

            int length = a_arg.Length;

            string[] args = a_args;
            if (null == args)
            {
                return null;
            }

            if (args.Count() < 1)
            {
                return null;
            }

            try
            {
                foreach (string sCommand in args)
                {
                    if (string.IsNullOrEmpty(sCommand))
                    {
                        continue;
                    }


                    if (sCommand.Length < length)
                    {
                        continue;
                    }

                    if (sCommand.StartsWith(a_arg))
                    {
                        return sCommand;
                    }
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Returns the text after the prefix: "-p:" with "-p:abc" gives "abc". The current argument
        /// must be strictly longer than the prefix, so "-p:" alone yields null rather than an empty
        /// string.
        /// </summary>
        protected static string GetArgValue(string a_arg, string a_currentArg)
        {
            if (string.IsNullOrEmpty(a_arg))
            {
                return null;
            }


            if (string.IsNullOrEmpty(a_currentArg))
            {
                return null;
            }

            int requestedArgLength = a_arg.Length;

            int currentArgLength = a_currentArg.Length;

            //no arg value in string
            if (currentArgLength <= requestedArgLength)
            {
                return null;
            }

            try
            {
                bool bStartsWith = a_currentArg.StartsWith(a_arg);
                if (!bStartsWith)
                {
                    return null;
                }

                string sValue = a_currentArg.Substring(requestedArgLength);
                return sValue;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Combines the two lookups: it finds the first entry with the prefix and then strips the
        /// prefix from it.
        /// </summary>
        protected static string GetArgValue(string a_arg, string[] a_args)
        {
            if (null == a_args)
            {
                return null;
            }

            string sRequestedArg = GetArg(a_arg, a_args);
            if (string.IsNullOrEmpty(sRequestedArg))
            {
                return null;
            }

            return GetArgValue(a_arg, sRequestedArg);
        }

        /// <summary>
        /// Looks for "&lt;displayName&gt;.config.xml" in the directory of the executing assembly:
        /// "Foo" with the assembly in C:\bin checks C:\bin\Foo.config.xml. It returns the path only
        /// if the file exists; otherwise, or on any exception, it returns null.
        /// </summary>
        protected static string GetAtlasConfigByLocalConfigFile(string a_adapterDisplayName)
        {

            if (string.IsNullOrEmpty(a_adapterDisplayName))
            {
                return null;
            }

            try
            {
                Assembly exec_asmlocator = Assembly.GetExecutingAssembly();

                // CodeBase is a URI; its local path gives the directory on every platform.
                string sAssemblyPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                if (string.IsNullOrEmpty(sAssemblyPath))
                {
                    return null;
                }
                // trim the "file:\" scheme Start
                sAssemblyPath = sAssemblyPath.Replace("file:\\", "");
                string sAssemblyConfigFile = Path.Combine(sAssemblyPath, a_adapterDisplayName + ".config.xml");
                if (string.IsNullOrEmpty(sAssemblyConfigFile))
                {
                    return null;
                }

                if (File.Exists(sAssemblyConfigFile))
                {
                    return sAssemblyConfigFile;
                }
            }
            catch { }


            return null;
        }

        /// <summary>
        /// Returns whatever path the loader services report. If reading it throws, the result is
        /// null and the exception message goes to sError.
        /// </summary>
        protected static string getAtlasConfigFileByLoaderServices(out string sError)
        {
            sError = null;

            string sFilePath = null;

            try
            {
                sFilePath = ATLoaderServices.ConfigFilePath;
            }
            catch (Exception ex)
            {
                sFilePath = null;
                sError = ex.Message;
            }

            return sFilePath;
        }

        // retrieve Atlas config File Path 

        protected static string getAtlasConfigFileByRegistry(out string sError)
        {
            // Builds "<InstallDir>\Atlas.xml" and adds a backslash only when the directory does
            // not already end in a slash or backslash: "C:\X" and "C:\X\" both give
            // "C:\X\Atlas.xml". File existence is not checked, and install paths shorter than
            // three characters are refused with an error key.
            string sInstallDirPath = getInstallDirRegistryValue(out sError);
            if (string.IsNullOrEmpty(sInstallDirPath))
            {
                return null;
            }

            if (sInstallDirPath.Length < 3)
            {
                sError = "getAtlasConfigFile.InvalidConfigFile";
                return null;
            }

            int nIndex = sInstallDirPath.Length - 1;
            StringBuilder sb = new StringBuilder();
            sb.Append(sInstallDirPath);
            if ('\\' != sInstallDirPath[nIndex] && '/' != sInstallDirPath[nIndex]) sb.Append('\\');
            sb.Append("Atlas.xml");

            sError = null;

            return sb.ToString();
        }

        // retrieve InstallDir registry value

        protected static string getInstallDirRegistryValue(out string sError)
        {

            // The 64-bit view is tried first and the 32-bit view only if that gives nothing.
            // sError therefore comes from the last view that was read.
            string sValue = getInstallDirRegistryValue(RegistryView.Registry64, out sError);
            if (!string.IsNullOrEmpty(sValue))
            {
                return sValue;
            }


            sValue = getInstallDirRegistryValue(RegistryView.Registry32, out sError);

            return sValue;
        }

        /// <summary>
        /// A missing key makes OpenSubKey return null, so GetValue throws and the catch returns
        /// null with the full exception text in sError. A missing value returns the "" default with
        /// sError null, which callers treat as not found. A value that is not a string fails the
        /// cast and is handled the same way as a missing key.
        /// </summary>
        protected static string getInstallDirRegistryValue(RegistryView rview, out string sError)
        {
            sError = "getInstallDirRegistryValue.InvalidParam";
            string sDirValue = null;

            try
            {
                sDirValue = (string)RegistryKey
                    .OpenBaseKey(RegistryHive.LocalMachine, rview)
                    .OpenSubKey(@"SOFTWARE\CALBEREL\XPhoneServer")
                    .GetValue("InstallDir", "");

                sError = null;
            }
            catch (Exception ex)
            {
                sDirValue = null;
                sError = ex.ToString();
            }

            return sDirValue;
        }
    }

    /// <summary>
    /// Holds one parsed argument: the name as typed (Argument), its lowercase form used as the
    /// dictionary key (Key) and an optional value. Key is always derived from Argument through the
    /// setter or the constructor.
    /// </summary>
    public class MAPICommandLineArg
    {

        /// <summary>
        /// An argument that starts with either of these characters is a switch whose name follows
        /// the prefix.
        /// </summary>
        internal const string FirstChars = "-/";
        internal const char CharSeparator = ':';

        private string m_key;
        private string m_argument;
        private string m_value;

        public string Key { get { return m_key; } }
        public string Argument {
            get { return m_argument; }
            // Empty input clears both name and key together. Value is left untouched.
            set { if (string.IsNullOrEmpty(value))
                {
                    m_argument = null;
                    m_key = null;
                    return;
                }
                m_argument = value;
                // ToLower follows the current culture, and lookups lowercase the same way, so the
                // two agree.
                m_key = m_argument.ToLower();
            }
        }
        public string Value { get { return m_value; } set { m_value = value; } }

        /// <summary>
        /// Either ':' or '=' ends the name, so "dir:x" and "dir=x" parse the same way.
        /// </summary>
        internal char[] DefaultSeparators = new char[] { CharSeparator, '=' };//foldername=value and foldername:value
 
        /// <summary>
        /// An empty name leaves every field null, including the value, so IsValid reports false.
        /// </summary>
        public MAPICommandLineArg(string arg, string val)
        {
            if (string.IsNullOrEmpty(arg))
            {
                return;
            }

            m_key = arg.ToLower();
            m_argument = arg;
            m_value = val;
        }

        public MAPICommandLineArg()
        {
        }

        public void Clear()
        {
           m_key = null;
           m_argument = null;
           m_value = null;
        }

        /// <summary>
        /// Validity depends only on having a key; a missing value is allowed.
        /// </summary>
        public bool IsValid()
        {
            if(string.IsNullOrEmpty(m_key))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes into this instance and does not clear an earlier Value. Cases: "x" becomes
        /// Argument "x". A lone "-" or "/" is refused. An unprefixed string such as "a:b" is kept
        /// whole as the argument, without splitting. "-name" becomes "name", and "/dir:C:\x" splits
        /// as described below.
        /// </summary>
        public bool TryParse(string sArg)
        {
            if(string.IsNullOrEmpty(sArg))
            {
                return false;
            }

            char[] cFirstChars = FirstChars.ToCharArray();
            char cMatch;

            int length = sArg.Length;

            if (1 == sArg.Length)
            {
                //only char match
                cMatch = sArg[0];
               
                if (cFirstChars.Contains(cMatch))
                {
                    return false;
                }

                Argument = sArg;

                return true;
            }

            cMatch = sArg[0];

            // Only prefixed arguments are split into name and value; anything else is taken
            // verbatim as the name.
            if (!cFirstChars.Contains(cMatch))
            {
                Argument = sArg;
                return true;
            }

            string sParse = sArg.Substring(1);          
           
            //no value, key string only    
            int firstSepIndex = sParse.IndexOfAny(DefaultSeparators);

            if (firstSepIndex < 0)
            {
                Argument = sParse;
                return true;
            }

            char[] sep = DefaultSeparators;
            // Split cuts at the first separator only, so the value keeps the rest: "-dir:C:\x"
            // gives the value "C:\x". "-k=" gives an empty value, and "-:v" is
            // refused because the name is empty.
            string[] aParts = sParse.Split(sep, 2);
            if (null == aParts)
            {
                return false;
            }

            length = aParts.Length;
            if (length < 1)
            {
                return false;
            }

            if (string.IsNullOrEmpty(aParts[0]))
            {
                return false;
            }

            Argument = aParts[0];

            if (length < 2)
            {
                return true;
            }

            Value = aParts[1];

            return true;
        }

       
        /// <summary>
        /// Returns a new instance on success and null for empty input, a lone prefix character or
        /// an empty name.
        /// </summary>
        public static MAPICommandLineArg Parse(string sArg)
        {
            MAPICommandLineArg arg = new MAPICommandLineArg();
            if(arg.TryParse(sArg))
            {
                return arg;
            }

            return null;
        }

        /// <summary>
        /// Differs from TryParse in three ways: input must have at least two characters, the
        /// name/value split happens even without a prefix, and the lowercase name must be in
        /// predefinedArgs. With the set { "user" }, "/User=bob" gives Argument "User", Key "user"
        /// and Value "bob", while "-other" returns false. Fields change only on success.
        /// </summary>
        public bool TryMatch(HashSet<string> predefinedArgs, string sArg)
        {
            if (string.IsNullOrEmpty(sArg))
            {
                return false;
            }

            if(null == predefinedArgs)
            {
                return false;
            }

            int length = sArg.Length;
            if (length < 2)
            {
                return false;
            }

            char[] cFirstChars = FirstChars.ToCharArray();
            char cMatch;

            string sParse;
            string sParseLC;
            string sValue = null;

            cMatch = sArg[0];

            if (!cFirstChars.Contains(cMatch))
            {
                sParse = sArg;
            }
            else
            {
                sParse = sArg.Substring(1);
            }


            //no value
            int firstSepIndex = sParse.IndexOfAny(DefaultSeparators);

            if (firstSepIndex < 0)
            {
                sParseLC = sParse.ToLower();
            }
            else
            {
                // The same split applies as in TryParse: the value is everything after the first ':' or '='.
                string[] aParts = sParse.Split(DefaultSeparators, 2);
                if (null == aParts)
                {
                    return false;
                }

                length = aParts.Length;
                if (length < 1)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(aParts[0]))
                {
                    return false;
                }

                sParse = aParts[0];
                sParseLC = sParse.ToLower();

                if (length > 1)
                {
                    sValue = aParts[1];

                }

            }

            // The set is queried with the lowercase name, so the set's entries must be lowercase
            // too, as CreateKeys produces them.
            if(!predefinedArgs.Contains(sParseLC))
            {
                return false;
            }

            Argument = sParse;
            Value = sValue;

            return true;
        }

        /// <summary>
        /// Returns a new instance only when the argument names one of the predefined keys, and null
        /// otherwise.
        /// </summary>
        public static MAPICommandLineArg Match(HashSet<string> predefinedKeys, string sArg)
        {
            MAPICommandLineArg arg = new MAPICommandLineArg();
            if (arg.TryMatch(predefinedKeys, sArg))
            {
                return arg;
            }

            return null;
        }
    }

    /// <summary>
    /// Stores parsed arguments by lowercase name without the prefix. The stored dictionary is
    /// replaced as a whole by each non-empty Parse or Match call.
    /// </summary>
    public class MAPICommandLineParser
    {
        private Dictionary<string, MAPICommandLineArg> m_commandLineArgs = new Dictionary<string, MAPICommandLineArg>();
        private HashSet<string> m_predefinedKeys;

        public MAPICommandLineParser()
        {
        }

        /// <summary>
        /// A null name leaves the predefined set null, so Match then accepts nothing because
        /// TryMatch rejects a null set.
        /// </summary>
        public MAPICommandLineParser(string predefinedArg)
        {
            if (null != predefinedArg)
            {
                string[] keys = { predefinedArg };
                m_predefinedKeys = CreateKeys(keys);
            }
        }

        /// <summary>
        /// CreateKeys turns a null array into an empty set.
        /// </summary>
        public MAPICommandLineParser(string[] predefinedArgs)
        {
            //lowercase keys
            m_predefinedKeys = CreateKeys(predefinedArgs);
        }

        /// <summary>
        /// Returns null when no argument with that name was stored.
        /// </summary>
        public MAPICommandLineArg this[string sArg]
        {
            get 
            { 
                MAPICommandLineArg matchedArg;
                if(TryGetArgument(sArg,out matchedArg))
                {
                    return matchedArg;
                }

                return null; 
            }
        }

        /// <summary>
        /// Case-insensitive lookup by bare name, without the prefix: after parsing "-User:x", both
        /// "user" and "USER" find it.
        /// </summary>
        public bool TryGetArgument(string sArg, out MAPICommandLineArg parsedArg)
        {
            parsedArg = null;

            if (string.IsNullOrEmpty(sArg))
            {
                return false;
            }

            if (null == m_commandLineArgs)
            {
                return false;
            }

            string key = sArg.ToLower();

            if (m_commandLineArgs.TryGetValue(key, out parsedArg))
            {
                return true;
            }

            return false;
        }


        public HashSet<string> PredefinedKeys { get { return m_predefinedKeys; } set { m_predefinedKeys = value; } }

        /// <summary>
        /// Lowercases each non-empty name. Duplicates collapse because HashSet.Add ignores an
        /// existing entry, and null input gives an empty set rather than null.
        /// </summary>
        public static HashSet<string> CreateKeys(string[] predefinedArgs)
        {
            HashSet<string> predefinedKeys = new HashSet<string>();

            if (null == predefinedArgs)
            {
                return predefinedKeys;
            }

            if (predefinedArgs.Count() < 1)
            {
                return predefinedKeys;
            }

            foreach (string keyarg in predefinedArgs)
            {
                if (string.IsNullOrEmpty(keyarg))
                {
                    continue;
                }

                try
                {
                    predefinedKeys.Add(keyarg.ToLower());
                }
                catch { }
            }

            return predefinedKeys;
        }

        /// <summary>
        /// Accepts any argument form; call Match instead to accept only predefined names.
        /// </summary>
        public void Parse(string[] args)
        {
            parseCommandLineArgs(args);
        }

        public void Match(string[] args)
        {
            matchCommandLineArgs(args);
        }

        /// <summary>
        /// A null or empty array returns before the assignment at the end, so earlier results
        /// remain.
        /// </summary>
        private void parseCommandLineArgs(string[] args)
        {
            Dictionary<string, MAPICommandLineArg> collection = new Dictionary<string, MAPICommandLineArg>();

            if (null == args)
            {
                return;
            }

            if (args.Length < 1)
            {
                return;
            }


            foreach (string sArg in args)
            {
                if (string.IsNullOrEmpty(sArg))
                {
                    continue;
                }

                MAPICommandLineArg matchedArg = parseArg(sArg);
                if (null == matchedArg)
                {
                    continue;
                }

                // Names must be unique ignoring case: "-a" and "-A" share the key "a", so
                // Dictionary.Add throws, the exception leaves Parse and the earlier dictionary
                // stays in place.
                collection.Add(matchedArg.Key, matchedArg);
            }

            m_commandLineArgs = collection;

        }

        /// <summary>
        /// Uses the predefined keys as they are when this runs, so changing PredefinedKeys affects
        /// later calls. Empty input and duplicate names behave as in parseCommandLineArgs.
        /// </summary>
        private void matchCommandLineArgs(string[] args)
        {
            Dictionary<string, MAPICommandLineArg> collection = new Dictionary<string, MAPICommandLineArg>();

            if (null == args)
            {
                return;
            }

            if (args.Length < 1)
            {
                return;
            }


            foreach (string sArg in args)
            {
                if (string.IsNullOrEmpty(sArg))
                {
                    continue;
                }

                MAPICommandLineArg matchedArg = matchArg(sArg);
                if (null == matchedArg)
                {
                    continue;
                }

                collection.Add(matchedArg.Key, matchedArg);
            }

            m_commandLineArgs = collection;

        }


        private MAPICommandLineArg parseArg(string sArg)
        {
            return MAPICommandLineArg.Parse(sArg);
        }

        private MAPICommandLineArg matchArg(string sArg)
        {
            return MAPICommandLineArg.Match(m_predefinedKeys, sArg);
        }

    }

    /// <summary>
    /// Builds a TraceSource with a single file listener. Create calls initTraceSource; initByConfig
    /// reads the level and directory, startupSource builds the source, and startupListener picks
    /// the file.
    /// </summary>
    internal static class MAPITraceSourceStarter
    {
        /// <summary>
        /// Carries level, directory and file name from initByConfig to startupSource.
        /// </summary>
        private class TraceArgs
        {
            public TraceLevel m_level;
            public string m_dir;
            public string m_fileName;
            public string m_fullPath;
        }

        /// <summary>
        /// Any exception while building yields null, which MAPITrace treats as the signal to use
        /// its listener-less default source.
        /// </summary>
        public static TraceSource Create(TraceSource a_configSource, TraceSwitch a_configSwitch, string a_filename)
        {
            TraceSource newSource = null;



            try
            {
                newSource = initTraceSource(a_configSource, a_configSwitch, a_filename);
            }
            catch (Exception ex)
            {
                string sError = ex.Message;
                newSource = null;
            }

            return newSource;
        }

        /// <summary>
        /// Returns null when the switch is off, no usable directory exists or no listener file can
        /// be opened.
        /// </summary>
        private static TraceSource initTraceSource(TraceSource a_configSource, TraceSwitch a_configSwitch, string a_filename)
        {
            int nRes = -1;

            TraceArgs eArgs = null;

            eArgs = initByConfig(a_configSource, a_configSwitch);
            if (null == eArgs)
            {
                return null;
            }

            //add filename to application trace config
            eArgs.m_fileName = a_filename;

            TraceSource eSource = null;

            try
            {
               nRes = startupSource(eArgs, out eSource);
            }
            catch  
            {
                nRes = -1;
            }

            if (0 != nRes)
            {
                return null;
            }

            return eSource;
        }

      

        /// <summary>
        /// Returns 0 on success, -1 for missing arguments and -8 when no listener file could be
        /// opened; only 0 hands out a source.
        /// </summary>
        private static int startupSource(TraceArgs a_args, out TraceSource a_source)
        {
            a_source = null;

            if (null == a_args)
            {
                return -1;
            }

            TextWriterTraceListener listen = startupListener(a_args.m_dir, a_args.m_fileName);
            if (null == listen)
            {
                return -8;
            }

            a_source = new TraceSource("MapiCommonTraceSource");

            a_source.Switch = new SourceSwitch("MapiCommonTraceSourceSwitch");
            // The new source gets the switch's level, translated by initSourceLevel.
            a_source.Switch.Level = initSourceLevel(a_args.m_level);
            

            //clear listeners before
            a_source.Listeners.Clear();
            a_source.Listeners.Add(listen);


            
            return 0;
        }

        /// <summary>
        /// Maps switch levels to source levels. SourceLevels values include the more severe ones,
        /// so Warning also passes Error and Critical events. Off or any unknown value gives Off.
        /// </summary>
        private static SourceLevels initSourceLevel(TraceLevel a_level)
        {
            SourceLevels eApp;

            switch (a_level)
            {
                case TraceLevel.Error:
                    {
                        eApp = SourceLevels.Error;
                        break;
                    }
                case TraceLevel.Warning:
                    {
                        eApp = SourceLevels.Warning;
                        break;
                    }
                case TraceLevel.Info:
                    {
                        eApp = SourceLevels.Information;
                        break;
                    }
                case TraceLevel.Verbose:
                    {
                        eApp = SourceLevels.Verbose;
                        break;
                    }
                default:
                    {
                        eApp = SourceLevels.Off;
                        break;
                    }
            }

            return eApp;
        }

        // create file name with path
        private static string createFilename(string a_dir)
        {
            // Tries "dir/MapiCommonTrace" followed by the year, month, day, minute and second,
            // unpadded, then ".n.txt", with n counting down from 10 to 2. That is nine tries, and
            // the clock is read again on each one. The first name that does not exist wins; if all
            // nine exist, the result is null.
            string eFile = null;

            if (null == a_dir)
            {
                return null;
            }

            int nMax = 10;

            while (nMax > 1)
            {
                DateTime eTime = DateTime.Now;

                eFile = string.Format("{0}/MapiCommonTrace{1}{2}{3}{4}{5}.{6}.txt",
                    a_dir, eTime.Year, eTime.Month, eTime.Day, eTime.Minute, eTime.Second, nMax);

                if (!existFile(eFile))
                {
                    break;
                }

                eFile = null;
                nMax--;
            }

            return eFile;
        }
        // create path for file name
        private static string setPath(string a_dir, string a_fileName)
        {
            // Joins with '/' and returns the path only if isFileValid can open it. That check
            // creates the file when it is missing.
            if (null == a_dir)
            {
                return null;
            }

            if (null == a_fileName)
            {
                return null;
            }

            string sPath = string.Format("{0}/{1}", a_dir, a_fileName);

            if (!isFileValid(sPath))
            {
                return null;
            }

            return sPath;
        }

        /// <summary>
        /// Always generates a time-stamped name in the directory.
        /// </summary>
        private static string createPath(string a_dir)
        {
            if (null == a_dir)
            {
                return null;
            }

            return createFilename(a_dir);
        }


        /// <summary>
        /// The requested name is tried first. If it is null or cannot be opened, for instance while
        /// another process holds it, a generated name is used instead.
        /// </summary>
        private static TextWriterTraceListener startupListener(string a_dir, string a_filename)
        {
            if (null == a_dir)
            {
                return null;
            }

            string sPath = null;

            if (null != a_filename)
            {
                sPath = setPath(a_dir, a_filename);
            }

            if (null == sPath)
            {
                sPath = createPath(a_dir);
            }

            if (null == sPath)
            {
                return null;
            }

            try
            {
                return new TextWriterTraceListener(sPath);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// TraceLevel.Off is the only level below Error, so a switch that is off, or a switch that
        /// cannot be read, stops tracing here. When the source's name equals its switch's display
        /// name, the file goes next to the assembly. Otherwise the switch name, read as a dotted
        /// path, must name an existing directory.
        /// </summary>
        private static TraceArgs initByConfig(TraceSource a_source, TraceSwitch a_switch)
        {
            TraceArgs eArgs = new TraceArgs();

            string sDir;

            TraceLevel eLevel = getLevel(a_switch);
            if ((int)eLevel < (int)TraceLevel.Error)
            {
                return null;
            }

            if (isCurrentDirectory(a_source))
            {
                sDir = getCurrentDirectory();
            }
            else
            {
                sDir = getDirectory(a_source);
            }

            if (null == sDir)
            {
                return null;
            }

            eArgs.m_dir = sDir;
            eArgs.m_level = eLevel;

            return eArgs;
        }

        /// <summary>
        /// A null switch throws on the property access, and the catch turns that into Off.
        /// </summary>
        private static TraceLevel getLevel(TraceSwitch a_switch)
        {
            TraceLevel eLevel = TraceLevel.Off;
            try
            {
                eLevel = a_switch.Level;
            }
            catch
            {
                eLevel = TraceLevel.Off;
            }

            return eLevel;
        }

        /// <summary>
        /// Returns the directory only if it already exists; it is never created here.
        /// </summary>
        private static string getDirectory(TraceSource a_source)
        {

            string sDir = null;

            try
            {
                sDir = getDirectoryName(a_source);
            }
            catch
            {
                sDir = null;
            }

            if (null == sDir)
            {
                return null;
            }

            if (!existsDirectory(sDir))
            {
                return null;
            }

            return sDir;
        }

        /// <summary>
        /// Dots become slashes, so a switch named "logs.mapi" gives "logs/mapi". A relative result
        /// is resolved against the process's current directory.
        /// </summary>
        private static string getDirectoryName(TraceSource a_configSource)
        {
            if (null == a_configSource)
            {
                return null;
            }

            string sConfg = a_configSource.Switch.DisplayName;
            if (null == sConfg)
            {
                return null;
            }

            return sConfg.Replace(".", "/");
        }

        /// <summary>
        /// True only when the source name and its switch's display name are identical under a
        /// culture-aware CompareTo.
        /// </summary>
        private static bool isCurrentDirectory(TraceSource a_configSource)
        {
            if (null == a_configSource)
            {
                return false;
            }

            string sName = a_configSource.Name;

            if (null == a_configSource.Switch)
            {
                return false;
            }

            string sDisp = a_configSource.Switch.DisplayName;
            if (null == sDisp)
            {
                return false;
            }

            if (0 == sName.CompareTo(sDisp))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Prefers the directory of the executing assembly's file. The process working directory is
        /// the fallback when that directory cannot be worked out.
        /// </summary>
        private static string getCurrentDirectory()
        {
	        Assembly asss = Assembly.GetExecutingAssembly();

	        string sDir = null;

	        try
	        {
		        sDir = Path.GetDirectoryName(asss.Location);
	        }
	        catch
	        {
		        sDir = null;
	        }

	        if(null== sDir)
	        {
		        try
		        {
			        sDir = System.IO.Directory.GetCurrentDirectory();
		        }
		        catch
		        {
			        sDir = null;
		        }

	        }
	        return sDir;
        }

        private static bool existsDirectory(string a_Directory)
        {
            if (null == a_Directory)
            {
                return false;
            }

            bool bData = false;
            try
            {
                bData = System.IO.Directory.Exists(a_Directory);
            }
            catch
            {
                bData = false;
            }

            return bData;
        }

        private static bool existFile(string a_file)
        {
            if (null == a_file)
            {
                return false;
            }

            bool bData = false;

            try
            {
                bData = File.Exists(a_file);
            }
            catch
            {
                bData = false;
            }

            return bData;
        }

        /// <summary>
        /// Opens with OpenOrCreate and closes again right away, so a successful check leaves an
        /// empty file behind if none existed. Failure to open for read/write yields false.
        /// </summary>
        private static bool isFileValid(string a_file)
        {
            if (null == a_file)
            {
                return false;
            }

            bool bData = false;

            FileStream eStream = null;

            try
            {
                eStream = System.IO.File.Open(a_file, FileMode.OpenOrCreate);
                bData = true;
            }
            catch
            {
                bData = false;
            }

            try
            {
                if (null != eStream)
                {
                    eStream.Close();
                }
            }
            catch
            {
            }

            return bData;
        }
    }

    /// <summary>
    /// All instances share the static tracer. The switch and source named below take their settings
    /// from the application's trace configuration, looked up by those names.
    /// </summary>
    public class MAPITrace
    {

        private static object s_lock = new object();
        private static TraceSource s_tracer = null;
        internal static TraceSwitch s_configSwitch = new TraceSwitch("MapiCommonSwitchOne", "");
        internal static TraceSource s_configSource = new TraceSource("MapiCommonSourceOne");
        internal static TraceSource s_defaultSource = new TraceSource("MAPICommonSourceDefault"); // without any Listener == TraceLevel.Off


        /// <summary>
        /// Only the first constructor call builds the tracer; later ones see it already set and
        /// return at once.
        /// </summary>
        public MAPITrace()
        {
            TraceSource tracer = s_tracer;

            if(null!= tracer)
            {
                return;
            }

            lock (s_lock)
            {
                 // "MAPICommonTrace.txt" in the configured directory is tried first, with a
                 // time-stamped name as the fallback.
                 tracer = MAPITraceSourceStarter.Create(s_configSource, s_configSwitch, "MAPICommonTrace.txt");
                if (null != tracer)
                {
                    //has Listener
                    s_tracer = tracer;

                    return;
                }

                //has no Listener
                s_tracer = s_defaultSource;
            }
        }

        /// <summary>
        /// Null data is ignored and every event uses id 0. The source's switch filters events, so a
        /// Verbose event is dropped unless the level is Verbose.
        /// </summary>
        public void Write(TraceEventType a_type, string a_data)
        {
            if (null == a_data)
            {
                return;
            }

           s_tracer.TraceData(a_type, 0, a_data);
        }

        public void Write(string a_data)
        {
            if(null == a_data)
            {
                return;
            }
          
            // Messages without a type are sent as Verbose, so they appear only when the switch is
            // set to Verbose.
            s_tracer.TraceData(TraceEventType.Verbose, 0, a_data);
        }
 
        public void Flush()
        {
            // Asks every listener of the shared source to write out its buffered output.
            s_tracer.Flush();
        }
    }

	/// <summary>
	/// Reports Exchange MAPI support when the HKLM key below exists in either registry view. The
	/// key's values are not read.
	/// </summary>
	public class MAPIExchangeCDODetector
	{
		public static bool IsExchangeCDOInstalled(out ATMapiSupportType mapiSupport)
		{
			mapiSupport = ATMapiSupportType.Undefined;

			//Exchange 32 bit client dependencies
			//HKEY_LOCAL_MACHINE\SOFTWARE\Clients\Mail\ExchangeMAPI = Exchange

			if(	existRegistryKey(@"SOFTWARE\Clients\Mail\ExchangeMAPI\")) //path by Microsoft
			{
				mapiSupport = ATMapiSupportType.Exchange;
				return true;
			}

			return false;
		}
		/// <summary>
		/// The default view is checked first. On a 64-bit OS the other view is also checked: a
		/// 64-bit process then looks in the 32-bit view and a 32-bit process in the 64-bit view. A
		/// 32-bit OS has only one view.
		/// </summary>
		private static bool existRegistryKey(string regPath)
		{

			if(existRegistryKey(RegistryView.Default, regPath))
			{
				return true;
			}

			if (!Environment.Is64BitOperatingSystem)
			{
				return false;
			}


            RegistryView regView = RegistryView.Default;

			if (Environment.Is64BitProcess)
			{
				regView = RegistryView.Registry32;
			}
			else
			{
				regView = RegistryView.Registry64;
			}

            return existRegistryKey(regView, regPath);
		}

		/// <summary>
		/// True only when the key can be opened. A denied permission demand, an access error or any
		/// other exception yields false. Both keys are released by the using blocks.
		/// </summary>
		private static bool existRegistryKey(RegistryView regView, string regPath)
		{
			if(string.IsNullOrEmpty(regPath))
			{
				return false;
			}

			try
			{
				RegistryPermission permission = new RegistryPermission(RegistryPermissionAccess.Read, @"HKEY_LOCAL_MACHINE\" + regPath);
				permission.Demand();

				using(RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView))
				{
                    if (null != rk)
                    {
                        using (RegistryKey rk2 = rk.OpenSubKey(regPath))
                        {
                            if (null != rk2)
                            {
                                return true;
                            }
                        }
                    }
				}
			}
			catch(Exception)
			{
			}

			return false;
		}
	}

  
}
