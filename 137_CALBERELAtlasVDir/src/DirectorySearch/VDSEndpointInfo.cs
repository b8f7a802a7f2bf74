/*
 * Serializable record of an endpoint's name and id together with its VDir name and id. The values
 * are set once through the constructor, because the setters are private. They travel as data
 * contract members.
 */
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.VDir.DirectorySearch
{
  [DataContract()]
  public class VDSEndpointInfo : IExtensibleDataObject
  {
    [DataMember()]
    public string Name { get; private set; }
    [DataMember()]
    public ATGuid Id { get; private set; }
    [DataMember()]
    public string VDirName { get; private set; }
    [DataMember()]
    public ATGuid VDirId { get; private set; }

    public VDSEndpointInfo(string name, ATGuid id, string vdirName, ATGuid vdirId)
    {
      Name = name;
      Id = id;

      VDirName = vdirName;
      VDirId = vdirId;
    }

    #region ToString

    /// <summary>
    ///   Get a string representation for this instance.
    /// </summary>
    public override string ToString()
    {
      return $"Name: '{Name}' Id: '{Id}' VDirName: '{VDirName}' VDirId: '{VDirId}'";
    }

    #endregion ToString

    #region interface IExtensibleDataObject

        /// <summary>
        /// Holds unknown members received during deserialization, so they are written back out
        /// again.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

    #endregion
  }
}
