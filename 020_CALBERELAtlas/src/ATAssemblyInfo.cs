#pragma warning disable CS1591

using System;
using System.Reflection;
using System.Management;

namespace CALBEREL.Atlas
{
    /// <summary>Class with information about the current assembly, like the version.</summary>
    public static class ATAssemblyInfo
    {
        /// <summary>Dummy when the information about the version is not available.</summary>
        public const string Unknown = "<unknown>";

        /// <summary>Version string from the assembly info.</summary>
        public static string InformationalVersion
        {
            get
            {
                String result = GetVersionInfo();

                if (!String.IsNullOrEmpty(result))
                    return result;

                return Unknown;
            }
        }

        /// <summary>Version string from the assembly info.</summary>
        public static string AssemblyVersion
        {
            get
            {
                String result = GetAssemblyVersionInfo();

                if (!String.IsNullOrEmpty(result))
                    return result;

                return Unknown;
            }
        }

        /// <summary>Version string from the assembly info.</summary>
        public static string FileVersion
        {
            get
            {
                String result = GetFileVersionInfo();

                if (!String.IsNullOrEmpty(result))
                    return result;

                return Unknown;
            }
        }

        /// <summary>Extract the version from the assembly information.</summary>
        private static string GetVersionInfo()
        {
            try
            {
                Object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(
                    typeof(AssemblyInformationalVersionAttribute), false
                );

                if (attributes.Length == 0)
                    return String.Empty;

                return ((AssemblyInformationalVersionAttribute)attributes[0]).InformationalVersion;
            }
            catch (Exception) { }
            return String.Empty;
        }

        ///<summary>Extract the version from the assembly information.</summary>
        private static string GetFileVersionInfo()
        {
            try
            {
                Object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(
                    typeof(System.Reflection.AssemblyFileVersionAttribute), false
                );

                if (attributes.Length == 0)
                    return String.Empty;

                return ((System.Reflection.AssemblyFileVersionAttribute)attributes[0]).Version;
            }
            catch (Exception) { }
            return String.Empty;
        }

        /// <summary>Extract the version from the assembly information.</summary>
        private static string GetAssemblyVersionInfo()
        {
            try
            {
                Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

                if (version != null)
                    return version.ToString();
            }
            catch (Exception) { }
            return string.Empty;
        }
    }
}
