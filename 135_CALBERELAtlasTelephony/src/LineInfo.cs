/*
 * Describes phone lines by guid, name, address and provider text, together with a list type that
 * builds lines from parallel arrays, searches them by address or call number, compares lists
 * regardless of order and clones them. ATTLineInfo cannot change after construction: its fields
 * are readonly, its string getters return empty strings instead of null, and it serializes with a
 * version byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;

namespace CALBEREL.Atlas.Telephony
    {
    /// <summary>
    /// Information about a phone line used in TelephonyClient.
    /// </summary>
    [Serializable]
    public class ATTLineInfo : ICloneable, ISerializable, IATTLineInfo, IEquatable<ATTLineInfo>
        {
        readonly ATGuid m_guid;
        readonly string m_name;
        readonly string m_address;
        readonly string m_provider;
        private const byte m_streamVersion = 1;

        internal ATTLineInfo(ATGuid a_guid, string a_name, string a_address, string a_provider)
            {
            m_guid = a_guid;
            m_name = a_name;
            m_address = a_address;
            m_provider = a_provider;
            }

        #region ISerializable
        /// <summary>
        /// Reads all four fields whatever the version byte says.
        /// </summary>
        protected ATTLineInfo(SerializationInfo info, StreamingContext context)
            {
            byte ver = info.GetByte("ver");
            m_guid = (ATGuid)info.GetValue("guid", typeof(ATGuid));
            m_name = info.GetString("name");
            m_address = info.GetString("address");
            m_provider = info.GetString("provider");
            }

        [SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
            {
            info.AddValue("ver", m_streamVersion);
            info.AddValue("guid", m_guid, m_guid.GetType());
            info.AddValue("name", m_name);
            info.AddValue("address", m_address);
            info.AddValue("provider", m_provider);
            }
        #endregion

        /// <summary>
        /// Guid of line.
        /// </summary>
        public ATGuid Guid
            {
            get { return m_guid; }
            }
        /// <summary>
        /// Name of line.
        /// </summary>
        public string Name
            {
            // Name, Address and ProviderInfo never return null, although the fields behind them
            // may be null.
            get { if (m_name == null) return string.Empty; else return m_name; }
            }
        /// <summary>
        /// Address of line.
        /// </summary>
        public string Address
            {
            get { if (m_address == null) return string.Empty; else return m_address; }
            }
        /// <summary>
        /// Provider info of line.
        /// </summary>
        public string ProviderInfo
            {
            get { if (m_provider == null) return string.Empty; else return m_provider; }
            }

        /// <summary>
        /// Get single element of <see cref="ProviderInfo"/>, elements being separated by ';'.
        /// </summary>
        /// <param name="a_item">Item number</param>
        /// <returns>Item value if it exists, empty string otherwise.</returns>
        public string GetProviderInfoItem(int a_item)
            {
            // Splits on every call; for example, provider "a;b;c" with item 1 gives "b", and item
            // 3 gives "".
            string[] aItems = ProviderInfo.Split(';');
            if (aItems != null && aItems.Length > a_item)
                return aItems[a_item];
            else
                return "";
            }

        #region IEquatable<ATTLineInfo> Members
        /// <summary>
        /// Equality comparison by value.
        /// </summary>
        /// <param name="a_other">Instance to be compared.</param>
        public bool Equals(ATTLineInfo a_other)
            {
            if (ReferenceEquals(a_other, this))
                return true;
            if (a_other == null)
                return false;

            // Compares the raw fields, so a null name differs from an empty one even though Name
            // returns empty for both.
            return m_guid == a_other.m_guid &&
                   string.Equals(m_name, a_other.m_name) &&
                   string.Equals(m_address, a_other.m_address) &&
                   string.Equals(m_provider, a_other.m_provider);
            }
        #endregion

        #region Object Members
        public override bool Equals(object a_other)
            {
            return Equals(a_other as ATTLineInfo);
            }

        public override int GetHashCode()
            {
            // Hashes only the guid, which is the first field that Equals compares.
            return m_guid.GetHashCode();
            }
        #endregion

        #region ICloneable Members
        object ICloneable.Clone()
            {
            // Shallow copy: the clone refers to the same guid and string values, and its fields
            // are readonly.
            return MemberwiseClone();
            }

        public ATTLineInfo Clone()
            {
            return (this as ICloneable).Clone() as ATTLineInfo;
            }
        #endregion
        }

    /// <summary>
    /// List of <see cref="ATTLineInfo"/> entities.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.CollectionDataContract]
    [KnownType(typeof(ATTLineInfo))]
    public class ATTLineInfoList : List<ATTLineInfo>, ICloneable
        {
        internal ATTLineInfoList()
            {
            }

        /// <summary>
        /// Builds one line per guid; the name, address and provider arrays must be at least as long
        /// as the guid array, and a null guid array gives an empty list.
        /// </summary>
        internal ATTLineInfoList(ATGuid[] a_arrGuid, string[] a_arrName, string[] a_arrAddress, string[] a_arrProvider)
            {
            if (a_arrGuid != null)
                for (int i = 0; i < a_arrGuid.Length; i++)
                    Add(new ATTLineInfo(a_arrGuid[i], a_arrName[i], a_arrAddress[i], a_arrProvider[i]));
            }

        /// <summary>
        /// Same as the constructor above, except that each guid string is parsed with new ATGuid.
        /// </summary>
        internal ATTLineInfoList(string[] a_arrGuid, string[] a_arrName, string[] a_arrAddress, string[] a_arrProvider)
            {
            if (a_arrGuid != null)
                for (int i = 0; i < a_arrGuid.Length; i++)
                    Add(new ATTLineInfo(new ATGuid(a_arrGuid[i]), a_arrName[i], a_arrAddress[i], a_arrProvider[i]));
            }

        /// <summary>
        /// Returns the index of the first line at or after a_idxStart whose Address equals the
        /// string exactly, or -1. A negative start counts as 0, and a null address matches no line
        /// because Address is never null.
        /// </summary>
        public int FindAddress(string a_sAddress, int a_idxStart)
            {
            if (a_idxStart < 0)
                a_idxStart = 0;

            for (int i = a_idxStart; i < this.Count; i++)
                {
                if (a_sAddress == (this[i]).Address)
                    return i;
                }
            return -1;
            }

        public int FindNumber(ATTCallNumber a_number, bool a_bCompareEnd, int a_idxStart)
            {
            if (a_idxStart < 0)
                a_idxStart = 0;

            // One ATTCallNumber is reused for every line and reset from each line's Address with
            // SetCallNumber.
            ATTCallNumber lv_lineEntry = new ATTCallNumber();

            for (int i = a_idxStart; i < this.Count; i++)
                {
                lv_lineEntry.SetCallNumber((this[i]).Address);
                // Compare decides whether a line matches, with a_bCompareEnd passed through
                // unchanged; the first matching index at or after the start wins.
                if (lv_lineEntry.Compare(a_number, a_bCompareEnd, null))
                    return i;
                }

            return -1;
            }

        #region Equality Members
        public bool Equals(ATTLineInfoList other)
            {
            if (ReferenceEquals(this, other))
                return true;
            if (other == null)
                return false;

            if (Count != other.Count)
                return false;

            // Works on a copy and removes each matched line, so duplicates must appear equally
            // often in both lists.
            List<ATTLineInfo> lv_lOther = other.ToList();

            foreach (ATTLineInfo it in this)
                {
                ATTLineInfo lv_target = lv_lOther.FirstOrDefault(x => x.Equals(it));
                if (lv_target == null)
                    return false;
                lv_lOther.Remove(lv_target);
                }

            return true;
            }
        #endregion

        #region ICloneable Members
        object System.ICloneable.Clone()
            {
            return Clone();
            }

        /// <summary>
        /// Create a cloned list with cloned entities.
        /// </summary>
        public ATTLineInfoList Clone()
            {
            // The new list is filled with a clone of each line.
            ATTLineInfoList ret = new ATTLineInfoList();

            ForEach(x => { ret.Add(x.Clone()); });

            return ret;
            }
        #endregion
        }
    }
