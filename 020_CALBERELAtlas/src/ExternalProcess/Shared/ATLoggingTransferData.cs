/*
 * Carries two logging objects across a WCF data contract. Just before serialization each object is
 * turned into a byte array by the helper, and only these arrays are data members. After
 * deserialization the objects are rebuilt from the bytes. The two categories can be the same
 * object or different ones.
 */
using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.ExternalProcess.Shared
{
  [DataContract]
  public class ATLoggingTransferData : IExtensibleDataObject
  {
    /// <summary>
    /// The runtime objects themselves are not sent; only the byte arrays are.
    /// </summary>
    [NonSerialized]
    private IATLoggingEx m_logging;

    [NonSerialized]
    private IATLoggingEx m_loggingCategorySecond;

    [DataMember]
    private byte[] LoggingBytes { get; set; }

    [DataMember]
    private byte[] LoggingCategorySecondBytes { get; set; }

    public IATLoggingEx LoggingCategory
    {
      get { return m_logging; }
      set { m_logging = value; }
    }

    public IATLoggingEx LoggingCategorySecond
    {
      get { return m_loggingCategorySecond; }
      set { m_loggingCategorySecond = value; }
    }

    /// <summary>
    /// Uses the single category for both slots.
    /// </summary>
    public ATLoggingTransferData(IATLoggingEx a_loggingCategory)
    {
      m_logging = a_loggingCategory;
      m_loggingCategorySecond = a_loggingCategory;
    }

    public ATLoggingTransferData(IATLoggingEx a_loggingCategory, IATLoggingEx a_loggingCategorySecond)
    {
      m_logging = a_loggingCategory;
      m_loggingCategorySecond = a_loggingCategorySecond;
    }

    #region Serilization

    [OnSerializing]
    private void Serialize(StreamingContext a_context)
    {
      LoggingBytes = ATExternalProcessHelper.SerializeToByteArray(m_logging);
      LoggingCategorySecondBytes = ATExternalProcessHelper.SerializeToByteArray(m_loggingCategorySecond);
    }

    [OnDeserialized]
    private void Create(StreamingContext a_context)
    {
      m_logging = ATExternalProcessHelper.DeserializeFromByteArray<IATLoggingEx>(LoggingBytes);
      m_loggingCategorySecond = ATExternalProcessHelper.DeserializeFromByteArray<IATLoggingEx>(LoggingCategorySecondBytes);
    }

    /// <summary>
    /// Holds members the receiving contract does not know, so they survive a round trip.
    /// </summary>
    public ExtensionDataObject ExtensionData { get; set; }

    #endregion
  }
}
