/*
 * Exception types for user presence errors whose messages are resource strings. The GUID variant
 * builds its message from the GUID it is given.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.UserPresence
{
  [Serializable]
  public class AUPException : ATException
  {
    public AUPException()
    {
    }

    public AUPException (Resource.ATResourceString a_message) : base(a_message)
    {
    }

    public AUPException (Resource.ATResourceString a_message, Exception a_innerException) : base(a_message, a_innerException)
    {
    }

    /// <summary>
    /// This constructor is needed to deserialize the exception.
    /// </summary>
    protected AUPException (SerializationInfo a_info, StreamingContext a_context) : base (a_info, a_context)
    {
    }
  }


  [Serializable]
  public class AUPNoObjectForThisGuidException : AUPException
  {
    public AUPNoObjectForThisGuidException (String a_guid) : base (GetMessage (a_guid))
    {
    }

    public AUPNoObjectForThisGuidException (String a_guid, Exception a_innerException) : base (GetMessage(a_guid), a_innerException)
    {
    }

    protected AUPNoObjectForThisGuidException (SerializationInfo a_info, StreamingContext a_context) : base (a_info, a_context)
    {
    }

    public string Guid
    {
      // Returns the first parameter of the message resource held in m_rs.
      get { return m_rs.Params[0].ToString(); }
    }

    /// <summary>
    /// It is static so the constructors can call it in their base initializers.
    /// </summary>
    protected static Resource.ATResourceString GetMessage (string a_guid)
    {
      return ResX.Ids_AUPNoStatusObjectForThisGuidExceptionObj (a_guid);
    }
  }
}
