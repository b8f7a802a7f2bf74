using System;

namespace CALBEREL.Atlas.User
{
    /// <summary>
    /// A user of the server's directory as the server host's user manager hands it out: its directory object
    /// (guid, name, parent, DN), its account and last name and the SID of its Windows account (null: none).
    /// </summary>
    [Serializable]
    public class ATUserSerial
    {
        public ATGuid ObjectGuid { get; set; }
        public string ObjectName { get; set; }
        public ATGuid ParentObjectGuid { get; set; }
        public string DN { get; set; }
        public string AccountName { get; set; }
        public string LastName { get; set; }
        public string WindowsSid { get; set; }
    }
}
