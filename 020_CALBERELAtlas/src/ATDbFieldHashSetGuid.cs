#pragma warning disable CS1591

using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using CALBEREL.Atlas.Serialisation;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// A field in a data class that can store a list of guids.
    /// <para>This class is optimised for fast access. You can serialise it and store it in 1 field.</para>
    /// </summary>
    [Serializable]
    public class ATDbFieldHashSetGuid
    {
        /// <summary>
        /// The live set. Callers may change it in place, and ToString serialises whatever it holds
        /// at that moment.
        /// </summary>
        public HashSet<ATGuid> Hashset
        {
            get;
            private set;
        }


        /// <summary>Create a list with no entries.</summary>
        public ATDbFieldHashSetGuid()
        {
            Hashset = new HashSet<ATGuid>();
        }


        /// <summary>Create a list from its serialised form.</summary>
        public static ATDbFieldHashSetGuid Parse(string aValue)
        {
            // Null or empty text gives an empty set instead of an error.
            if (string.IsNullOrEmpty(aValue))
            {
                ATDbFieldHashSetGuid result = new ATDbFieldHashSetGuid();
                return result;
            }

            try
            {
                object resultOgj = ATSerialisationServices.FromBinaryString(aValue, new StreamingContext());
                ATDbFieldHashSetGuid result2 = resultOgj as ATDbFieldHashSetGuid;

                // This throw lands in the catch below, so a wrong type is handled like an
                // unreadable string.
                if (result2 == null)
                    throw new ArgumentOutOfRangeException("aValue");

                return result2;
            }
            catch (Exception ex)
            {
                // Any failure is logged through WriteToRegistry and yields an empty set, so Parse
                // does not throw for bad input.
                ATDbFieldListGuid.WriteToRegistry(nameof(ATDbFieldHashSetGuid), ex);

                ATDbFieldHashSetGuid result = new ATDbFieldHashSetGuid();
                return result;
            }
        }


        public override string ToString()
        {
            string theResult = ATSerialisationServices.ToBinaryString(this, new StreamingContext());
            return theResult;
        }


        /// <summary>
        /// Replaces the set with a copy. Later changes to a_other are not seen, and null gives an
        /// empty set.
        /// </summary>
        public void Swap(IEnumerable<ATGuid> a_other)
        {
            if (a_other == null)
                Hashset = new HashSet<ATGuid>();
            else
                Hashset = new HashSet<ATGuid>(a_other);
        }


        public void Swap(HashSet<ATGuid> a_other)
        {
            if (a_other == null)
                Hashset = new HashSet<ATGuid>();
            else
                Hashset = new HashSet<ATGuid>(a_other);
        }
    }
}
