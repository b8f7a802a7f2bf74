/*
 * Defines an exception type derived from ATTException; every constructor passes its arguments
 * straight to the matching base constructor and adds no state of its own.
 */
using System.Runtime.Serialization;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.Telephony
{
  [System.Serializable]
  public class ATTSrvException : ATTException
  {
    #region Constructors

    public ATTSrvException()
      : base()
    { }

    public ATTSrvException(System.Exception a_innerException)
      : base(a_innerException)
    { }

    public ATTSrvException(ATResourceString a_message)
      : base(a_message)
    { }

    public ATTSrvException(ATResourceString a_message, System.Exception a_innerException)
      : base(a_message, a_innerException)
    { }

    /// <summary>
    /// Deserialization constructor, which lets a serialized instance be rebuilt through the base
    /// class.
    /// </summary>
    protected ATTSrvException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
    {
    }
    #endregion
  }

}
