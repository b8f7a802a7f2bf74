using System;
//---------------------------------------------------------------------------

using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.UserPresence {
  /// <summary>
  /// AUPAccessDeniedNoLicenseRightException is thrown when the client has no editor
  ///license for a guid.
  /// </summary>
  [Serializable()]
  public class AUPAccessDeniedNoLicenseRightException: AUPException {
    
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="a_guid">Unique identifier of the InstancEditor.</param>
    public AUPAccessDeniedNoLicenseRightException(string a_guid): 
      base(GetMessage(a_guid))
    {
      // Stored separately because the message built by GetMessage does not include the guid.
      m_guid = a_guid;
    }
    //-----------------------------------------------------------------------

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="a_guid">Unique identifier of the InstancEditor.</param>
    /// <param name="a_innerException">Inner exception.</param>
    public AUPAccessDeniedNoLicenseRightException(string a_guid, Exception a_innerException): 
      base(GetMessage(a_guid),a_innerException)
    {
      // As in the other constructor, the guid lives in a field rather than in the message
      // parameters.
      m_guid = a_guid;
    }
    //-----------------------------------------------------------------------

    /// <summary>
    /// Constructor of serialized object.
    /// </summary>
    /// <param name="a_info">Serialized object data</param>
    /// <param name="a_context">Serialization context.</param>
    /// <remarks>Needed when the class is derived and serialized.</remarks>
    protected AUPAccessDeniedNoLicenseRightException(System.Runtime.Serialization.SerializationInfo a_info, System.Runtime.Serialization.StreamingContext a_context): 
      base(a_info, a_context)
    {
      // The key must match the one written in GetObjectData, otherwise the guid comes back null.
      m_guid = a_info.GetValue("m_guid", typeof(string)) as string;
    }

    /// <summary>
    /// Implements System.Runtime.Serialization.ISerializable.GetObjectData.
    /// </summary>
    /// <param name="a_info">Seriliazation Info.</param>
    /// <param name="a_context">Streaming Context.</param>
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo a_info, System.Runtime.Serialization.StreamingContext a_context)
    {
      // Writing base data first keeps the message and inner exception in the serialized form.
      base.GetObjectData(a_info, a_context);
      // The declared type is string, so a null guid can also be serialized.
      a_info.AddValue("m_guid", m_guid, typeof(string));
    }
    //-----------------------------------------------------------------------

    /// <summary>
    /// Gets the guid.
    /// </summary>
    public string Guid
    {
      get{return m_guid;}
    }
    //-----------------------------------------------------------------------

    /// <summary>
    /// GetMessage gets the message string for the AUP Object type.
    /// </summary>
    /// <param name="a_guid">Unique identifier of the InstancEditor.</param>
    /// <returns>Informational message string.</returns>
    protected static ATResourceString GetMessage(string a_guid)
    {
      // The message is the same for every guid; the guid itself is only available through the Guid
      // property.
      return ResX.Ids_AUPAccessDeniedNoLicenseRightExceptionObj;
    }
    //-----------------------------------------------------------------------

    private string m_guid;
  }
}
