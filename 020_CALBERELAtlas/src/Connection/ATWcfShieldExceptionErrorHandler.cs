/*
 * Service-side error handler that reports each error as handled and turns unhandled exceptions
 * into faults with an ATWcfFaultContract detail. ProvideFault leaves plain non-generic
 * FaultExceptions alone and replaces every other fault message. The replacement's action is the
 * fault contract's type name, which the client inspector compares against.
 */
using System;
using System.Resources;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace CALBEREL.Atlas.Connection
{
  internal class ATWcfShieldExceptionErrorHandler : IErrorHandler
  {
    public Boolean HandleError(Exception a_error)
    {
      return true;
    }

    // Called when an unhandled exception occurs during the processing of a WCF request
    public void ProvideFault(Exception a_error, MessageVersion a_version, ref Message a_fault)
    {
      // Generic FaultException<T> instances are replaced as well, so only the non-generic kind
      // keeps its own fault.
      if (a_error is FaultException && !a_error.GetType().IsGenericType)
      {
        return;
      }

      a_fault = Message.CreateMessage(a_version, CreateFaultException(a_error).CreateMessageFault(), typeof(ATWcfFaultContract).Name);
    }

    private static FaultException CreateFaultException(Exception a_exception)
    {
      FaultException result = null;
      try
      {
        ATWcfFaultContract atWcfFaultContract = new ATWcfFaultContract(a_exception);
        FaultReason faultReason;
        // The reason prefers the ATException's resource string and falls back to the exception's
        // Message.
        if (TryToGetFaultReason(a_exception, out faultReason))
        {
          result = new FaultException<ATWcfFaultContract>(atWcfFaultContract, faultReason);
        }
        else
        {
          result = new FaultException<ATWcfFaultContract>(atWcfFaultContract, a_exception.Message);
        }
      }
      catch (Exception ex)
      {
        AtlasCltLog.Connection.TRACE(ex);
      }
      // If building the contract or the reason throws, a plain fault without detail is sent
      // instead.
      return result ?? new FaultException("Unhandled Exception!");
    }

    private static Boolean TryToGetFaultReason(Exception a_exception, out FaultReason a_faultReason)
    {
      a_faultReason = null;
      try
      {
        ATException atException = a_exception as ATException;
        // Any error while reading the resource string counts as having no reason.
        if (atException != null && atException.OriginalResourceString != null)
        {
          a_faultReason = atException.OriginalResourceString.GetAsFaultReasons();
        }
      }
      catch (Exception)
      {
        a_faultReason = null;
      }

      return a_faultReason != null;
    }
  }
}
