/*
 * Provides a helper that releases COM objects, and two serializable list wrappers, one of ATGuid
 * and one of string, that round-trip through a binary string. ToString encodes a wrapper with
 * ATSerialisationServices, and Parse decodes that text back. Parse never throws: on any failure it
 * records the exception in the machine registry through ATDbFieldListGuid.WriteToRegistry and
 * returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Serialisation;

namespace CALBEREL.Atlas
{
    #region General Helper Classes

    public static class ATMarshalHelper
    {
        /// <summary>
        /// Releases each argument that is a COM object. A non-COM argument that is enumerable has
        /// its items released instead, one level deep only, because items go to the single-object
        /// overload. An exception on one argument is swallowed so the rest are still processed.
        /// </summary>
        public static void ReleaseComObjectSafe(params object[] a_comObjects)
        {
            if (a_comObjects == null) return;

            foreach (object com in a_comObjects)
            {
                try
                {
                    if (com == null)
                        continue;

                    if (!System.Runtime.InteropServices.Marshal.IsComObject(com) && com is System.Collections.IEnumerable)
                    {
                        System.Collections.IEnumerator enu = ((System.Collections.IEnumerable)com).GetEnumerator();

                        while (enu.MoveNext())
                            ReleaseComObjectSafe(enu.Current);
                    }
                    else
                        ReleaseComObjectSafe(com);
                }
                catch (Exception ex)
                {
                }
            }
        }

        private static void ReleaseComObjectSafe(object a_comObj)
        {
            if (a_comObj == null) return;

            // Marshal.ReleaseComObject throws for objects that are not COM objects, so those are
            // skipped.
            if (!System.Runtime.InteropServices.Marshal.IsComObject(a_comObj)) return;

            try
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(a_comObj);
            }
            catch (Exception ex)
            {
            }
        }
    }

    #endregion General Helper Classes

    #region DB Field Classes (List<Guid>, List<String>)

    [Serializable]
    public class ATDbFieldListGuid
    {
        /// <summary>
        /// Debug key under the local machine hive, written in the 32-bit registry view, where parse
        /// failures are recorded.
        /// </summary>
        private const string BaseKey = @"SOFTWARE\CALBEREL\XPhoneServer\Debug";

        public List<ATGuid> List { get; private set; }

        public ATDbFieldListGuid()
        {
            this.List = new List<ATGuid>();
        }

        public static ATDbFieldListGuid Parse(string aValue)
        {
            // Null or empty input gives an empty list and logs nothing.
            if (string.IsNullOrEmpty(aValue)) return new ATDbFieldListGuid();

            try
            {
                object ret = ATSerialisationServices.FromBinaryString(aValue);

                ATDbFieldListGuid listGuid = ret as ATDbFieldListGuid;

                // A payload that decodes to a different type is turned into an exception so the
                // catch below logs it and returns an empty list like any other failure.
                if (listGuid == null) throw new ArgumentOutOfRangeException("aValue");

                return listGuid;
            }
            catch (Exception ex)
            {
                WriteToRegistry(@"ATDbFieldListGuid", ex);
                return new ATDbFieldListGuid();
            }
        }

        public override string ToString()
        {
            string encoded = ATSerialisationServices.ToBinaryString(this);

            return encoded;
        }

        /// <summary>
        /// Replaces the list with a copy of the sequence, so later changes to the caller's
        /// collection do not show here; null gives an empty list.
        /// </summary>
        public void Swap(IEnumerable<ATGuid> a_other)
        {
            this.List = a_other == null ? new List<ATGuid>() : new List<ATGuid>(a_other);
        }

        /// <summary>
        /// Stores the UTC time in "s" format plus the message as "&lt;key&gt;_Exception", and the
        /// stack trace as "&lt;key&gt;_Stack". A null or empty key or a null exception writes
        /// nothing, and any error while writing is swallowed.
        /// </summary>
        public static void WriteToRegistry(string a_key, Exception a_ex)
        {
            try
            {
                if (string.IsNullOrEmpty(a_key)) return;

                if (a_ex == null) return;

                ATRegistryHelper.WriteLocalMachine(ATDbFieldListGuid.BaseKey, a_key + @"_Exception", DateTime.UtcNow.ToString(@"s", CultureInfo.InvariantCulture) + @": " + a_ex.Message, Microsoft.Win32.RegistryView.Registry32);
                ATRegistryHelper.WriteLocalMachine(ATDbFieldListGuid.BaseKey, a_key + @"_Stack", a_ex.StackTrace, Microsoft.Win32.RegistryView.Registry32);

                if (a_ex.InnerException != null)
                {
                    // Each inner level adds "_Inner" to the key, so for key "X" the first inner
                    // exception's message goes to "X_Inner_Exception".
                    WriteToRegistry(a_key + @"_Inner", a_ex.InnerException);
                }
            }
            catch { }
        }
    }

    [Serializable]
    public class ATDbFieldListString
    {
        public List<string> List { get; private set; }

        public ATDbFieldListString()
        {
            this.List = new List<string>();
        }

        public ATDbFieldListString(List<string> a_list)
        {
            // Copies the given list, so the wrapper does not share it with the caller.
            this.List = a_list == null ? new List<string>() : new List<string>(a_list);
        }

        public static ATDbFieldListString Parse(string aValue)
        {
            if (string.IsNullOrEmpty(aValue)) return new ATDbFieldListString();

            try
            {
                object ret = ATSerialisationServices.FromBinaryString(aValue);

                ATDbFieldListString listGuid = ret as ATDbFieldListString;

                if (listGuid == null) throw new ArgumentOutOfRangeException("aValue");

                return listGuid;
            }
            catch (Exception ex)
            {
                // Uses the same registry log as the Guid list, under this class's own key name.
                ATDbFieldListGuid.WriteToRegistry(@"ATDbFieldListString", ex);
                return new ATDbFieldListString();
            }
        }

        public override string ToString()
        {
            // Yields the text that Parse turns back into an ATDbFieldListString.
            string encoded = ATSerialisationServices.ToBinaryString(this);

            return encoded;
        }
    }

    #endregion DB Field Classes (List<Guid>, List<String>)
}
