/*
 * Holds one workflow event: its type, connection key, user identifier, a last-event flag and five
 * info strings for play, record, stop, save and cancel. It is marked for DataContract
 * serialization and also converts to and from XML through XmlSerializer, which uses the public
 * properties rather than the DataMember attributes.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Web.Script.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
  [DataContract]
  public class CFGUMSPAWorkflowEvent : IExtensibleDataObject
  {
    public CFGUMSPAWorkflowEvent()
    {
      ConnectionKey = null;
      LastEvent = false;
      InfoPlay = null;
      InfoRecord = null;
      InfoStop = null;
      InfoSave = null;
      InfoCancel = null;
      Type = null;
      UserGuid = ATGuid.EmptyGuid();
    }

    public CFGUMSPAWorkflowEvent(String type, String connectionKey, ATGuid userGuid, bool lastEvent,
                                 String infoPlay, String infoRecord, String infoStop, String infoSave, String infoCancel)
    {
      ConnectionKey = connectionKey;
      LastEvent = lastEvent;
      InfoPlay = infoPlay;
      InfoRecord = infoRecord;
      InfoStop = infoStop;
      InfoSave = infoSave;
      InfoCancel = infoCancel;
      Type = type;
      UserGuid = userGuid;
    }

    /// <summary>
    /// ScriptIgnore keeps ConnectionKey and UserGuid out of JavaScriptSerializer output, but both
    /// stay in DataContract and XmlSerializer output.
    /// </summary>
    [ScriptIgnore]
    [DataMember]
    public String ConnectionKey { get; set; }

    public ExtensionDataObject ExtensionData { get; set; }

    [DataMember]
    public String InfoCancel { get; set; }

    [DataMember]
    public String InfoPlay { get; set; }

    [DataMember]
    public String InfoRecord { get; set; }

    [DataMember]
    public String InfoSave { get; set; }

    [DataMember]
    public String InfoStop { get; set; }

    [DataMember]
    public bool LastEvent { get; set; }

    [DataMember]
    public String Type { get; set; }

    [ScriptIgnore]
    [DataMember]
    public ATGuid UserGuid { get; set; }

    public static CFGUMSPAWorkflowEvent FromXml(String xml)
    {
      XmlSerializer xmlSerializer = new XmlSerializer(typeof(CFGUMSPAWorkflowEvent));

      // The reader ignores DTDs and has no XmlResolver, so no external entity or resource is
      // fetched. The "as" cast returns null when the deserialized object is not this type.
      using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
      using (XmlReader xmlReader = XmlReader.Create(memoryStream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
      {
        return xmlSerializer.Deserialize(xmlReader) as CFGUMSPAWorkflowEvent;
      }
    }

    public String ToXml()
    {
      XmlSerializer xmlSerializer = new XmlSerializer(typeof(CFGUMSPAWorkflowEvent));

      using (MemoryStream memoryStream = new MemoryStream())
      {
        xmlSerializer.Serialize(memoryStream, this);

        // The bytes written by XmlSerializer are decoded as UTF-8 to form the returned string.
        return Encoding.UTF8.GetString(memoryStream.ToArray());
      }
    }
  }
}
