/*
 * Represents one search key made of an ID, e-mail, call number and display name; each is optional
 * and null by default.
 */
namespace CALBEREL.Dashboard.Client
{
    using System;

    public struct DBSearchItem : IEquatable<DBSearchItem>
    {
        public DBSearchItem(string a_ID = null, string a_EMail = null, string a_CallNo = null, string a_DisplayName = null) : this()
        {
            ID = a_ID;
            EMail = a_EMail;
            CallNo = a_CallNo;
            DisplayName = a_DisplayName;
        }

        public string ID { get; private set; }
        public string CallNo { get; private set; }
        public string DisplayName { get; private set; }
        public string EMail { get; private set; }

        /// <summary>
        /// Static string.Equals compares ordinally and treats two nulls as equal. Items match only
        /// when all four fields match exactly, case included.
        /// </summary>
        public bool Equals(DBSearchItem other)
        {
            return string.Equals(ID, other.ID) && string.Equals(EMail, other.EMail) && string.Equals(CallNo, other.CallNo) && string.Equals(DisplayName, other.DisplayName);
        }
    }
}
