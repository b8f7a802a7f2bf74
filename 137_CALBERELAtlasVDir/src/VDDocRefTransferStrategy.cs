/*
 * Holds the settings for a doc-ref transfer strategy together with the strategy itself. The
 * settings carry only a version number. It is persisted through binary serialization under the key
 * "v" and through a Version element in XML. The strategy copies the first string of the first
 * mapped source column into the destination value.
 */
namespace CALBEREL.Atlas.VDir
{
  using System;
  using System.Linq;
  using System.Xml.Linq;
  using System.Runtime.Serialization;
  using CALBEREL.Atlas.VDir.Mapping;

  [Serializable]
  public class VDDocRefTransferStrategySettings : IVDTransferStrategySettings, ISerializable, IVDConfigExporter
  {
    public const string StrategyType = "VDDocRefTransferStrategy";

    public VDDocRefTransferStrategySettings()
    {
    }

    #region IVDTransferStrategySettings Members

    /// <summary>
    /// Explicit interface member that returns the constant tag, which CreateConfigXml also writes
    /// as the type attribute.
    /// </summary>
    string IVDTransferStrategySettings.StrategyType
    {
      get { return StrategyType; }
    }

    #endregion

    #region ISerializable Members
    /// <summary>
    /// Serialization constructor that reads only the version written by GetObjectData; a missing
    /// "v" key throws.
    /// </summary>
    internal VDDocRefTransferStrategySettings(SerializationInfo info, StreamingContext context)
    {
      m_version = info.GetInt32("v");
    }
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("v", m_version);
    }

    #endregion

    #region IVDConfigExporter Members

    public XElement CreateConfigXml()
    {
      XElement xml = new XElement("TransferStrategySettings",
          new XAttribute("type", StrategyType));
      xml.Add(new XElement("Version", m_version));
      return xml;
    }

    public static IVDTransferStrategySettings CreateFromXml(XElement a_xmlConfig)
    {
      VDDocRefTransferStrategySettings settings = new VDDocRefTransferStrategySettings();
      // The explicit int conversion of XElement throws when the Version element is absent, unlike
      // the column readers, which skip absent elements.
      settings.m_version = (int)a_xmlConfig.Element("Version");
      return settings;
    }

    #endregion

    private int m_version;
  }

  public class VDDocRefTransferStrategy : IVDTransferStrategy
  {
    #region ITransferStrategy Members

    public bool Transfer(IVDRecord a_sourceVals,
                         VDMappingEntry a_mappingEntry,
                         int a_recordNo,
                         bool a_skipOnMissingSource,
                         object a_param,
                         IVDValue a_destVal,
                         ref bool a_moreValuesAvailable,
                         AddPostRecordProzessing a_addPostRecordProzessing)
    {
      // The destination column is set before the early return, so it holds even when nothing is
      // copied.
      a_destVal.Column = a_mappingEntry.Destination;
      // With no source columns, the method returns true and adds no value.
      if (a_mappingEntry.Source == null || a_mappingEntry.Source.Count() == 0)
      {
        return true;
      }
      IVDValue val = null;
      // Only the first source column is used; if the record lacks it, the destination stays empty
      // and the method still returns true.
      if (a_sourceVals.TryGetValue(a_mappingEntry.Source[0].ID, out val))
      {
        // Takes only the string at index 0 of the source value.
        a_destVal.AddValue(val.GetStringValue(0));
      }
      return true;
    }

    #endregion
  }
}
