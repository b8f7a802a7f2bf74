using System;
//---------------------------------------------------------------------------

using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.UserPresence {
  /// <summary>
  /// AUPAccessDeniedNoLicenseException is thrown when the client has no license for a guid.
  /// </summary>
  [Serializable()]
  public class AUPAccessDeniedNoLicenseException: AUPException {
    
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="a_guid">Unique identifier of the InstancEditor.</param>
    public AUPAccessDeniedNoLicenseException(string a_guid): 
      base(GetMessage(a_guid))
    {
      // Kept in its own field because the resource message does not carry the guid as a parameter.
      m_guid = a_guid;
    }
    //-----------------------------------------------------------------------

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="a_guid">Unique identifier of the InstancEditor.</param>
    /// <param name="a_innerException">Inner exception.</param>
    public AUPAccessDeniedNoLicenseException(string a_guid, Exception a_innerException): 
      base(GetMessage(a_guid), a_innerException)
    {
      // Same rule as the single-argument constructor: the guid is stored beside the message, not
      // inside it.
      m_guid = a_guid;
    }
    //-----------------------------------------------------------------------

    /// <summary>
    /// Constructor of serialized object.
    /// </summary>
    /// <param name="a_info">Serialized object data</param>
    /// <param name="a_context">Serialization context.</param>
    /// <remarks>Needed when the class is derived and serialized.</remarks>
    protected AUPAccessDeniedNoLicenseException(System.Runtime.Serialization.SerializationInfo a_info, System.Runtime.Serialization.StreamingContext a_context): 
      base(a_info, a_context)
    {
      // Reads back the value written under the same key in GetObjectData; renaming the key on one
      // side only breaks deserialization.
      m_guid = a_info.GetValue("m_guid", typeof(string)) as string;
    }

    /// <summary>
    /// Implements System.Runtime.Serialization.ISerializable.GetObjectData.
    /// </summary>
    /// <param name="a_info">Seriliazation Info.</param>
    /// <param name="a_context">Streaming Context.</param>
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo a_info, System.Runtime.Serialization.StreamingContext a_context)
    {
      // Base data is written first so the message and inner exception survive the round trip
      // alongside the guid.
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
      // The guid is not placed in the message text; callers get it through the Guid property
      // instead.
      return ResX.Ids_AUPAccessDeniedNoLicenseExceptionObj;
    }
    //-----------------------------------------------------------------------

    private string m_guid;
  }
}
