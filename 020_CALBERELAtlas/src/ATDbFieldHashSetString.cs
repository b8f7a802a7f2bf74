/*
 * Keeps a set of strings that can be stored as one string value: ToString serialises the whole
 * object through ATSerialisationServices.ToBinaryString, and Parse turns such a string back into
 * an instance. For empty input, for data that fails to deserialise and for data that yields
 * another type, Parse hands back a new empty set, reporting the error to
 * ATDbFieldListGuid.WriteToRegistry first. The constructor and both Swap overloads copy the
 * incoming entries, so this object holds its own HashSet.
 */
#pragma warning disable CS1591

using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using CALBEREL.Atlas.Serialisation;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// A field in a data class that can store a list of strings.
    /// <para>This class is optimised for fast access. You can serialise it and store it in 1 field.</para>
    /// </summary>
    [Serializable]
    public class ATDbFieldHashSetString
    {
        /// <summary>
        /// Only this class can replace the set, but callers can still add and remove entries
        /// through the returned reference.
        /// </summary>
        public HashSet<string> Hashset
        {
            get;
            private set;
        }


        /// <summary>Create a list with no entries.</summary>
        public ATDbFieldHashSetString()
        {
            Hashset = new HashSet<string>();
        }


        /// <summary>
        /// A null argument gives an empty set; otherwise the entries are copied, so later changes
        /// to the caller's set do not reach this one, and the copy uses the default string comparer
        /// rather than the source's comparer.
        /// </summary>
        public ATDbFieldHashSetString(HashSet<string> a_hashset)
        {
            if (a_hashset == null)
                Hashset = new HashSet<string>();
            else
                Hashset = new HashSet<string>(a_hashset);
        }


        /// <summary>Create a list from its serialised form.</summary>
        public static ATDbFieldHashSetString Parse(string aValue)
        {
            if (string.IsNullOrEmpty(aValue))
            {
                ATDbFieldHashSetString result = new ATDbFieldHashSetString();
                return result;
            }

            try
            {
                object resultOgj = ATSerialisationServices.FromBinaryString(aValue, new StreamingContext());
                ATDbFieldHashSetString result2 = resultOgj as ATDbFieldHashSetString;

                // Thrown inside the try so a wrong-typed result takes the same logged, empty-set
                // fallback as a deserialisation failure.
                if (result2 == null)
                    throw new ArgumentOutOfRangeException("aValue");

                return result2;
            }
            catch (Exception ex)
            {
                ATDbFieldListGuid.WriteToRegistry(nameof(ATDbFieldHashSetString), ex);

                ATDbFieldHashSetString result = new ATDbFieldHashSetString();
                return result;
            }
        }


        public override string ToString()
        {
            string theResult = ATSerialisationServices.ToBinaryString(this, new StreamingContext());
            return theResult;
        }


        public void Swap(IEnumerable<string> a_other)
        {
            if (a_other == null)
                Hashset = new HashSet<string>();
            else
                Hashset = new HashSet<string>(a_other);
        }


        /// <summary>
        /// Same null and copy rule as the constructor; C# picks this overload for HashSet arguments
        /// and the IEnumerable one for other sequences.
        /// </summary>
        public void Swap(HashSet<string> a_other)
        {
            if (a_other == null)
                Hashset = new HashSet<string>();
            else
                Hashset = new HashSet<string>(a_other);
        }
    }
}
