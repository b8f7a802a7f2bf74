/*
 * Defines the exception type for directory search failures, with resource-string messages, an
 * optional inner exception and serialization support.
 */
using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.VDir.DirectorySearch
{
  [Serializable]
  public class VDSSearchException : ATException
  {
    public VDSSearchException()
    {
    }

    public VDSSearchException(ATResourceString a_message) : base(a_message)
    {
    }

    public VDSSearchException(ATResourceString a_message, Exception a_innerException) : base(a_message, a_innerException)
    {
    }

    protected VDSSearchException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
    {
    }
  }
}
