/*
 * Represents a failed access check in the VDir layer as a serializable VDException. Its
 * constructors either pass a resource message through or build one from a user and a right.
 */
namespace CALBEREL.Atlas.VDir
{
  using System;
  using System.Runtime.Serialization;
  using CALBEREL.Atlas.Resource;

  [Serializable]
  public class VDAccessDeniedException : VDException
  {
    #region Constructors
    public VDAccessDeniedException() : base() { }
    public VDAccessDeniedException(ATResourceString a_message) : base(a_message) { }
    public VDAccessDeniedException(string a_user, string a_right)
      : base(GetMessage(a_user, a_right)) { }
    public VDAccessDeniedException(ATResourceString a_message, Exception a_innerException)
      : base(a_message, a_innerException) { }
    protected VDAccessDeniedException(SerializationInfo a_info, StreamingContext a_context)
      : base(a_info, a_context) { }
    #endregion

    #region Private functions

    /// <summary>
    /// Builds the message from the Ids_AccessCheckFailedObj resource, with the user first and the
    /// right second.
    /// </summary>
    private static ATResourceString GetMessage(string a_user, string a_right)
    {
      return VDirCltResX.Ids_AccessCheckFailedObj(a_user, a_right);
    }
    #endregion
  }
}
