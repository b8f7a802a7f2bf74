/*
 * Data contract carrying a web help URL; ExtensionData keeps unknown members so they survive a
 * serialization round trip.
 */
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.VDir
{
    [DataContract]
    public class VDWebHelpInfo : IExtensibleDataObject
    {
        #region Data Members
        [DataMember]
        public string WebUrl { get; set; }
        #endregion

        #region IExtensibleDataObject Members
        public ExtensionDataObject ExtensionData { get; set; }
        #endregion
    }
}
