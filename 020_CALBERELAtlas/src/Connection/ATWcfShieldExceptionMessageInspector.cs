/*
 * Client-side message inspector that turns each fault reply into a thrown exception and leaves
 * requests and normal replies alone. A fault whose action equals the ATWcfFaultContract type name
 * has its detail deserialized, and that detail creates the exception. Other faults become a
 * FaultException with the received reason and code. Failures while reading become an ATException
 * marked as WCF generated.
 */
using System;
using System.Diagnostics;
using System.Resources;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.Xml;

namespace CALBEREL.Atlas.Connection
{
  internal class ATWcfShieldExceptionMessageInspector : IClientMessageInspector
  {
    public Object BeforeSendRequest(ref Message a_request, IClientChannel a_channel)
    {
      return null;
    }

    [DebuggerNonUserCode]
    public void AfterReceiveReply(ref Message a_reply, Object a_correlationState)
    {
      if (!a_reply.IsFault)
      {
        return;
      }

      Exception exception = null;
      try
      {
        // Int32.MaxValue lets a fault of any size be buffered. Reading consumes the reply, and
        // every path from here ends in a throw, so the reply is not passed on.
        MessageFault messageFault = MessageFault.CreateFault(a_reply, Int32.MaxValue);
        if (messageFault.HasDetail)
        {
          exception = CreateException(ref a_reply, messageFault) ?? new FaultException(messageFault.Reason, messageFault.Code);
        }
        else
        {
          exception = new FaultException(messageFault.Reason, messageFault.Code);
        }
      }
      catch (Exception ex)
      {
        AtlasCltLog.Connection.TRACE(ex);

        exception = new ATException(ResX.Ids_ConnectionUnknownTransmittedExceptionObj(ex.Message), ex) {IsWcfGenerated = true};
      }

      throw exception;
    }

    [DebuggerNonUserCode]
    private Exception CreateException(ref Message a_reply, MessageFault a_messageFault)
    {
      Exception result = null;

      String action = a_reply.Headers.Action;
      // Matches the action the service-side error handler sets. Faults with other actions, or with
      // a detail of another type, give null, and the caller then uses a plain FaultException.
      if (action == typeof(ATWcfFaultContract).Name)
      {
        Object data = ReadFaultDetail(a_messageFault, typeof(ATWcfFaultContract));
        if (data is ATWcfFaultContract)
        {
          ATWcfFaultContract atWcfFaultContract = data as ATWcfFaultContract;
          result = atWcfFaultContract.CreateException();
        }
      }

      return result;
    }

    private static Object ReadFaultDetail(MessageFault a_reply, Type a_faultType)
    {
      // The reader is disposed after the single ReadObject call.
      using (XmlDictionaryReader readerAtDetailContents = a_reply.GetReaderAtDetailContents())
      {
        DataContractSerializer dataContractSerializer = new DataContractSerializer(a_faultType);
        return dataContractSerializer.ReadObject(readerAtDetailContents);
      }
    }
  }
}
