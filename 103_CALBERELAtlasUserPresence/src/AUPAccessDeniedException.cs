using System;
//---------------------------------------------------------------------------

using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.UserPresence {
  /// <summary>
  /// AUPAccessDeniedException is thrown on clients with No Right To Write presence.
  /// </summary>
  [Serializable()]
  public class AUPAccessDeniedException: AUPException {
    
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="a_guid">Unique identifier of the InstancEditor.</param>
    public AUPAccessDeniedException(string a_guid): base(GetMessage(a_guid))
    {}
    //-----------------------------------------------------------------------

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="a_message">Message</param>
    public AUPAccessDeniedException(ATResourceString a_message):
      base(a_message)
    {}
    //-----------------------------------------------------------------------

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="a_guid">Unique identifier of the InstancEditor.</param>
    /// <param name="a_innerException">Inner exception.</param>
    public AUPAccessDeniedException(string a_guid, System.Exception a_innerException): 
      base(GetMessage(a_guid), a_innerException)
    {}
    //-----------------------------------------------------------------------

    /// <summary>
    /// Constructor of serialized object.
    /// </summary>
    /// <param name="a_info">Serialized object data</param>
    /// <param name="a_context">Serialization context.</param>
    /// <remarks>Needed when the class is derived and serialized.</remarks>
    public AUPAccessDeniedException(System.Runtime.Serialization.SerializationInfo a_info, System.Runtime.Serialization.StreamingContext a_context): 
      base(a_info, a_context)
    {}
    //-----------------------------------------------------------------------

    /// <summary>
    /// Gets the name of the affected AUP Data Object guid.
    /// </summary>
    public string Guid
    {
      // The guid is read back from the first parameter of the resource string built in the
      // constructor, so this only works when the message came from GetMessage; a message passed
      // directly may carry no parameters.
      get{return m_rs.Params[0].ToString();}
    }
    //-----------------------------------------------------------------------

    /// <summary>
    /// Gets the message for the exception.
    /// </summary>
    /// <param name="a_guid">Unique identifier of the InstancEditor.</param>
    /// <returns>Message text.</returns>
    protected static ATResourceString GetMessage(string a_guid)
    {
      // The guid becomes a message parameter here, which is what lets the Guid property recover it
      // later without a separate field.
      return ResX.Ids_AUPAccessDeniedExceptionObj(a_guid);
    }
    //-----------------------------------------------------------------------
  }
}
