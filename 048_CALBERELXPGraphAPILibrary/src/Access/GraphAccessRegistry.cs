/*
 * Reads Graph access settings from the Windows registry: only a loopback redirect port is read,
 * and the command line is set to null. GetGraphAccessValues builds one instance per hive, trying
 * HKEY_LOCAL_MACHINE before HKEY_CURRENT_USER, through protected static readers. Each reader opens
 * the hive in a registry view, opens the subkey named by GraphAccessKey and reads one value.
 * Exceptions are logged as warnings and then swallowed. Readers that take no explicit view try the
 * 64-bit view first and the 32-bit view only when the first gives nothing usable. HasValue decides
 * whether a hive's result is used or the next hive is tried.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using Microsoft.Win32;
using System;
using System.Runtime.Remoting.Messaging;
using System.Security.Policy;


namespace CALBEREL.XPGraphAPILibrary.Access
{
    public class GraphAccessRegistry
    {
        public const String CommandLineName = "CommandLine";
        public const String RedirectUrlPortName = "RedirectUrlPort";
        /// <summary>
        /// Subkey path relative to the hive root; it is combined with each hive and with both
        /// registry views.
        /// </summary>
        public const String GraphAccessKey = @"SOFTWARE\CALBEREL\XPhone50\Graph\Access";

        /// <summary>
        /// Set only by the object initializer in GetGraphAccessValues(RegistryHive), and there to
        /// null, so HasValue depends on the port.
        /// </summary>
        protected string m_commandLineValue;

        /// <summary>
        /// The <c>RedirectUrlPort</c> is used to modify the localhost port for 
        /// Microsoft Graph's loopback callback.
        /// </summary>
        protected int _redirectUrlPort;

        /// <summary>
        /// Protected, so instances come from the static factories below or from subclasses.
        /// </summary>
        protected GraphAccessRegistry()
        {

        }

        public bool HasValue
        {
            get
            {
                if (!String.IsNullOrEmpty(m_commandLineValue))
                    return true;

                // Accepts ports 1 to 65534. A missing value reads as 0 and counts as no value;
                // 8400 counts as a value.
                if (_redirectUrlPort > 0 && _redirectUrlPort < 65535)
                    return true;

                return false;
            }
        }

        public String CommandLine
        {
            get => m_commandLineValue;
        }

        public int RedirectUrlPort
        {
            get => _redirectUrlPort;
        }

        /// <summary>
        /// Example: LocalMachine yields port 0 and CurrentUser yields 5000, so the CurrentUser
        /// instance is returned. The CurrentUser result is returned even when it has no value, so
        /// the caller never gets null from here.
        /// </summary>
        public static GraphAccessRegistry GetGraphAccessValues()
        {
            GraphAccessRegistry reg = GetGraphAccessValues(RegistryHive.LocalMachine);
            if (reg != null && reg.HasValue)
                return reg;
            return GetGraphAccessValues(RegistryHive.CurrentUser);
        }

        public static GraphAccessRegistry GetGraphAccessValues(RegistryHive a_registryHive)
        {
            // GetIntValue falls back from the 64-bit view to the 32-bit view, so a port set in
            // either view is found.
            int redirectPort = GetIntValue(a_registryHive, GraphAccessKey, RedirectUrlPortName);

            return new GraphAccessRegistry
            {
                m_commandLineValue = null, //Not supported
                _redirectUrlPort = redirectPort,
            };
        }

        /// <summary>
        /// Uses the 64-bit pair as soon as either of its strings is non-empty; only when both are
        /// empty is the 32-bit pair read. The two values are therefore never mixed across views.
        /// </summary>
        protected static (String, String) GetValues(RegistryHive a_registryHive, String a_registryKey, String a_value, String a_value2)
        {
            (String v64, String v64_2) = GetValues(a_registryHive, a_registryKey, RegistryView.Registry64, a_value, a_value2);
            if (!String.IsNullOrEmpty(v64))
                return (v64, v64_2);
            if (!String.IsNullOrEmpty(v64_2))
                return (v64, v64_2);

            return GetValues(a_registryHive, a_registryKey, RegistryView.Registry32, a_value, a_value2);
        }

        /// <summary>
        /// Returns (null, null) for a blank key path, when both value names are empty, when the
        /// subkey is missing, or when an exception is logged.
        /// </summary>
        protected static (String, String) GetValues(RegistryHive a_registryHive, String a_registryKey, RegistryView a_registryView, String a_value, String a_value2)
        {
            if (String.IsNullOrWhiteSpace(a_registryKey))
                return (null, null);

            if (String.IsNullOrEmpty(a_value) && String.IsNullOrEmpty(a_value2))
                return (null, null);

            try
            {
                using (RegistryKey hklm = RegistryKey.OpenBaseKey(a_registryHive, a_registryView))
                {

                    using (RegistryKey key = hklm.OpenSubKey(a_registryKey))
                    {
                        if (key == null)
                            return (null, null);

                        // Each value is read separately; a missing value or a non-string value
                        // gives null for that slot only.
                        String v = GetValue(key, a_value);
                        String v2 = GetValue(key, a_value2);
                        return (v, v2);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WARNING(e); ;
            }

            return (null, null);
        }

        /// <summary>
        /// A 64-bit result of 0 or less, including a missing value, falls through to the 32-bit
        /// view.
        /// </summary>
        protected static int GetIntValue(RegistryHive a_registryHive, String a_registryKey, String a_valueName)
        {
            int value = GetIntValue(a_registryHive, a_registryKey, a_valueName, RegistryView.Registry64);
            if (value > 0)
                return value;
            return GetIntValue(a_registryHive, a_registryKey, a_valueName, RegistryView.Registry32);
        }

        protected static int GetIntValue(RegistryHive a_registryHive, String a_registryKey, String a_valueName, RegistryView a_registryView)
        {
            if (String.IsNullOrWhiteSpace(a_registryKey))
                return 0;

            if (String.IsNullOrEmpty(a_valueName))
                return 0;

            try
            {
                using (RegistryKey hklm = RegistryKey.OpenBaseKey(a_registryHive, a_registryView))
                {

                    using (RegistryKey key = hklm.OpenSubKey(a_registryKey))
                    {
                        if (key == null)
                            return 0;

                        object value = key.GetValue(a_valueName);
                        if (value == null)
                            return 0;

                        // RegistryKey.GetValue returns int only for REG_DWORD data. A port stored
                        // as the string "8400" or as a QWORD therefore yields 0.
                        if (value is int intValue)
                            return intValue;
                        return 0;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WARNING(e); ;
            }

            return 0;
        }

        /// <summary>
        /// Single-view string reader; non-string data becomes null through the as cast.
        /// </summary>
        protected static String GetValue(RegistryHive a_registryHive, String a_registryKey, String a_valueName, RegistryView a_registryView)
        {
            if (String.IsNullOrWhiteSpace(a_registryKey))
                return null;

            if (String.IsNullOrEmpty(a_valueName))
                return null;

            try
            {
                using (RegistryKey hklm = RegistryKey.OpenBaseKey(a_registryHive, a_registryView))
                {

                    using (RegistryKey key = hklm.OpenSubKey(a_registryKey))
                    {
                        if (key == null)
                            return null;

                        object value = key.GetValue(a_valueName);
                        if (value == null)
                            return null;

                        return value as String;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WARNING(e); ;
            }

            return null;
        }

        protected static String GetValue(RegistryKey a_regKey, String a_valueName)
        {
            if (a_regKey == null)
                return null;

            // This overload rejects whitespace-only names, while the hive-based overloads reject
            // only null or empty names.
            if (String.IsNullOrWhiteSpace(a_valueName))
                return null;

            try
            {
                object value = a_regKey.GetValue(a_valueName);
                if (value == null)
                    return null;

                return value as String;
            }
            catch (Exception e)
            {
                Logger.WARNING(e); ;
            }

            return null;
        }

        /// <summary>
        /// Warnings from every reader go to the GraphAPI log.
        /// </summary>
        protected static IATLog Logger => CALBEREL.XPGraphAPILibrary.Log.GraphAPI;
    }
}
