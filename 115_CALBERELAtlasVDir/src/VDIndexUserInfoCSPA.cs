using System;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// A user known to the private-address-book index (cyclic scan per user): the user's index id, whether
    /// the user's contacts are indexed yet and until when the entry is kept.
    /// </summary>
    [Serializable]
    public class VDIndexUserInfoCSPA
    {
        public VDIndexUserInfoCSPA()
        {
        }

        public VDIndexUserInfoCSPA(string a_userId)
        {
            UserId = a_userId;
        }

        public string UserId { get; set; }
        public int IndexId { get; set; }
        public bool HasIndex { get; set; }
        public DateTime ExpireDate { get; set; }
    }
}
