/*
 * Holds the serializable description of one directory adapter: its id, category, display name,
 * icon, provider and the distinguished name used to address it. The first constructor builds
 * entries for the VDir provider from a plain description and diagnostic text. The second builds
 * entries for any provider and adds adapter type, priority and the extra create and application
 * fields. All properties except Priority are fixed once constructed.
 */
using System.Runtime.Serialization;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.Atlas.VDir.DirectorySearch
{
  [DataContract]
  public class VDSAdapterInfo : IVDCAdapter, IExtensibleDataObject
  {
    public static class PropertyNames
    {
      public const string Provider = "Provider";
      public const string Id = "Id";
      public const string Category = "Category";
      public const string Name = "Name";
      public const string IconIndex = "IconIndex";
      public const string AdapterId = "AdapterId";
      public const string Description = "Description";
      public const string Diagnostic = "Diagnostic";
    }

    /// <summary>
    /// a_adapter must not be null, because Contains is called on it.
    /// </summary>
    public VDSAdapterInfo(ATGuid a_id, VDCCategory a_category, string a_name, int a_iconIndex, string a_adapter, string a_description, string a_diagnostic)
    {
       Id = a_id;
       Category = a_category;
       Name = a_name;
       IconIndex = a_iconIndex;
       // A value that already contains '=' is taken as a complete distinguished name and stored
       // unchanged.
       if (a_adapter.Contains("="))
       {
         AdapterDN = a_adapter;
       }
       else
       {
         // Otherwise the name is composed, so a_name "Phonebook" with a_adapter "Main" gives
         // "adapter=Phonebook,vdir=Main".
         AdapterDN = $"adapter={a_name},vdir={a_adapter}";
       }
       Description = a_description;
       Diagnostic = a_diagnostic;
       Provider = VDCProvider.VDir;
    }

    /// <summary>
    /// Here Name gets the display name, while the internal a_name goes only into AdapterDN, which
    /// is always composed. Description and Diagnostic become empty strings, not null.
    /// </summary>
    public VDSAdapterInfo(ATGuid a_id, VDCCategory a_category, string a_displayName, string a_name, int a_iconIndex, string a_adapterType, VDCProvider a_provider, string a_vdirName, int a_priority, string a_createNewData, string a_dbApplicationId)
    {
      Id = a_id;
      Category = a_category;
      Name = a_displayName;
      IconIndex = a_iconIndex;
      AdapterDN = $"adapter={a_name},vdir={a_vdirName}";
      Description = string.Empty;
      Diagnostic = string.Empty;
      Provider = a_provider;
      AdapterType = a_adapterType;
      Priority = a_priority;
      CreateNewData = a_createNewData;
      DbApplicationId = a_dbApplicationId;
    }
    public override string ToString()
    {
      return $"Name: '{Name}' - Provider: '{Provider}' - IconIndex: '{IconIndex}' - AdapterDN: '{AdapterDN}' - Id: '{Id}'";
    }

    /// <summary>
    /// Keeps data members the contract does not know, so they survive a serialization round trip.
    /// </summary>
    public ExtensionDataObject ExtensionData { get; set; }

    [DataMember]
    public VDCProvider Provider { get; private set; }
    [DataMember]
    public ATGuid Id { get; private set; }
    [DataMember]
    public VDCCategory Category { get; private set; }
    [DataMember]
    public string Name { get; private set; }
    [DataMember]
    public int IconIndex { get; private set; }
    [DataMember]
    public string AdapterDN { get; private set; }
    [DataMember]
    public string Description { get; private set; }
    [DataMember]
    public string Diagnostic { get; private set; }
    [DataMember]
    public string AdapterType { get; private set; }
    /// <summary>
    /// Priority is the only property with a public setter, so it can be changed after construction.
    /// </summary>
    [DataMember]
    public int Priority { get; set; }
    [DataMember]
    public string CreateNewData { get; private set; }
    [DataMember]
    public string DbApplicationId { get; private set; }
  }
}
