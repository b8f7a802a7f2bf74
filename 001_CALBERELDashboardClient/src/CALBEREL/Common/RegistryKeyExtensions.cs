using System;
using System.Linq;
using Microsoft.Win32;

namespace CALBEREL.Common
{
    public static class RegistryKeyExtensions
    {
        /// <summary>
        /// True when the key holds a value of that name.
        /// </summary>
        public static bool Exists(this RegistryKey a_key, string a_valueName)
        {
            return a_key.GetValueNames().Contains(a_valueName, StringComparer.OrdinalIgnoreCase);
        }
    }
}
