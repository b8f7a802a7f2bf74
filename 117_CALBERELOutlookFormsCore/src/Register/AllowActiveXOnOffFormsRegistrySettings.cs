/*
 * Reads and writes the integer AllowActiveXOneOffForms value under the current user's Outlook
 * Security key for a given Outlook version, converting it to and from
 * AllowActiveXOnOffForms_Values. Both methods open the key through one shared helper and report
 * success as a bool. Instead of throwing, they pass any exception to the caller's callback. They
 * close the key in a finally block.
 */
using System;
using System.Linq;
using Microsoft.Win32;

namespace CALBEREL.Outlook.Forms.Core.Register
{
    // HKEY_CURRENT_USER\Software\Microsoft\Office\{version}.0\Outlook\Security -> AllowActiveXOneOffForms
    internal static class AllowActiveXOnOffFormsRegistrySettings
    {
        private const string RegVal = "AllowActiveXOneOffForms";

        /// <summary>
        /// Returns false without calling either callback when the key or the value is missing. A
        /// stored value whose text is not an integer ends in out_Exception and false.
        /// </summary>
        public static bool Try_Read(string a_olVersion, Action<AllowActiveXOnOffForms_Values> out_val, Action<Exception> out_Exception)
        {
            bool result = false;
            RegistryKey k = null;
            try
            {
                k = Get_Opened_Key(a_olVersion, false);
                if (k == null)
                    return result;

                if (!k.GetValueNames().Contains(RegVal))
                    return result;

                // For example, a stored DWORD 2 becomes the text "2", then int 2, then the enum
                // member with value 2. The cast does not check that the number is a defined
                // member.
                out_val((AllowActiveXOnOffForms_Values)int.Parse(k.GetValue(RegVal).ToString()));

                return (result = true);
            }
            catch (Exception ex)
            {
                out_Exception(ex);
            }
            finally
            {
                if (k != null)
                    k.Close();
            }

            return result;
        }
        /// <summary>
        /// The key is opened writable, and the Security key is never created here. If it does not
        /// exist, the method returns false and nothing is written.
        /// </summary>
        public static bool Try_Write(string a_olVersion, AllowActiveXOnOffForms_Values a_val, Action<Exception> out_Exception)
        {
            bool result = false;
            RegistryKey k = null;
            try
            {
                k = Get_Opened_Key(a_olVersion, true);
                if (k == null)
                    return result;

                k.SetValue(RegVal, (int)a_val);
                result = true;
                return result;
            }
            catch (Exception ex)
            {
                out_Exception(ex);
            }
            finally
            {
                if (k != null)
                    k.Close();
            }

            return result;
        }

        private static RegistryKey Get_Opened_Key(string a_olVersion, bool a_writable)
        {
            // The version is placed before ".0", so "16" opens
            // Software\Microsoft\Office\16.0\Outlook\Security. OpenSubKey returns null when that
            // key is missing.
            return Registry.CurrentUser.OpenSubKey(string.Format(@"Software\Microsoft\Office\{0}.0\Outlook\Security", a_olVersion), a_writable);
        }
    }
}
