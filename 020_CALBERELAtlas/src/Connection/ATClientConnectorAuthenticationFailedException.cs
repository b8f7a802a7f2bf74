/*
 * Exception for a client connector whose authentication failed, with
 * ConnectionAuthenticationFailed as its default error code. The constructors pass resource-string
 * or plain-string messages, inner exceptions and optional HRESULTs through to
 * ATConnectionException.
 */
using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.Connection
{
   [Serializable]
   public class ATClientConnectorAuthenticationFailedException : ATConnectionException
   {
      #region Exception generic implementation
      public ATClientConnectorAuthenticationFailedException() : base() { }

      public ATClientConnectorAuthenticationFailedException(ATResourceString a_message, int? a_hresult = null) : base(a_message, a_hresult) { }

      public ATClientConnectorAuthenticationFailedException(ATResourceString a_message, Exception a_innerException, int? a_hresult = null) : base(a_message, a_innerException, a_hresult) { }

      protected ATClientConnectorAuthenticationFailedException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
      {
         a_info.SetType(this.GetType());
      }
      #endregion Exception generic implementation

      public ATClientConnectorAuthenticationFailedException(string a_message, int? a_hresult = null) : base(ResX.Ids_EmptyObj(a_message), a_hresult) { }

      /// <summary>
      /// Supplies this type's default error code to the base class: the
      /// ConnectionAuthenticationFailed value of ATHResultCodeSystem.
      /// </summary>
      protected override int GetDefaultErrorCode()
      {
         return (int)ATHResultCodeSystem.ConnectionAuthenticationFailed;
      }

   }   
}
