/*
 * Converts between ATException and WCF FaultException, using the fault code as the carrier. The
 * code name is the exception's full type name, a sub-code in the HResult namespace holds the
 * numeric HResult, and the reason comes from the exception's resource string. The reverse
 * direction resolves the type name by reflection and builds the exception through its
 * resource-string or parameterless constructor. It then restores the HResult from the sub-code
 * chain, or else from the FaultException itself.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Reflection;

namespace CALBEREL.Atlas.Connection
{
  /// <summary>Provides methods to create a <see href="http://msdn.microsoft.com/en-us/library/system.servicemodel.faultexception.aspx">FaultException</see> from <see cref="ATException"/> and vice versa.</summary>
  public static class ATWcfFaultExceptionHelper
  {
    public static FaultException CreateFaultExceptionFromATException(ATException a_atException)
    {
      // Full name without the assembly, as Type.GetType later receives it. For example, an
      // exception with HResult -2146233088 becomes code <full type name> with sub-code
      // "-2146233088" in namespace "HResult".
      String faultCodeName = a_atException.GetType().FullName;

      // HINT: WCF will create an instance of FaultExcetpion<Exception> with following FaultReason text:
      // The creator of this fault did not specify a Reason
      FaultCode faultCode = new FaultCode(faultCodeName, CreateHResultSubCode(a_atException));

      return new FaultException(a_atException.OriginalResourceString.GetAsFaultReasons(), faultCode);
    }

    public static Boolean TryCreateATExceptionFromFaultException(FaultException a_faultException, out ATException a_atException)
    {
      if (a_faultException == null)
      {
        a_atException = null;
        return false;
      }

      // For a type that has neither of the two handled constructors, or that is not an
      // ATException, this yields null, and false is returned.
      a_atException = CreateATExceptionFromFaultException(a_faultException.Code, a_faultException.Reason);
      if (a_atException == null)
      {
        return false;
      }

      // Set after construction, since neither constructor used takes an HResult.
      Int32 hResult = GetHResult(a_faultException);
      a_atException.HResult = new ATHResult(hResult);
      return true;
    }

    // HINT: a_faultReason could be null!
    private static ATException CreateATExceptionFromFaultException(FaultCode a_faultCode, FaultReason a_faultReason)
    {
      ATException ex = null;
      try
      {
        String faultCodeName = a_faultCode.Name;
        // Type.GetType with a name that is not assembly-qualified searches only the calling
        // assembly and the core library. Types outside those give null and take the
        // connection-exception branch.
        Type exType = Type.GetType(faultCodeName);
        if (exType != null)
        {
          ConstructorInfo[] constructorInfos = exType.GetConstructors();
          Boolean hasDefaultConstructor = false;
          Boolean hasResStrConstructor = false;
          foreach (ConstructorInfo constructorInfo in constructorInfos)
          {
            ParameterInfo[] pis = constructorInfo.GetParameters();
            if (!pis.Any())
            {
              hasDefaultConstructor = true;
            }
            else if (pis.Count() == 1 && pis[0].ParameterType == typeof(CALBEREL.Atlas.Resource.ATResourceString))
            {
              hasResStrConstructor = true;
            }
          }

          // A constructor taking only an ATResourceString wins over a parameterless one, so the
          // fault reason text is kept when possible. A type whose instance is not an ATException
          // gives null through the as cast.
          if (hasResStrConstructor)
          {
            // A null a_faultReason throws here, and the catch below turns that into the generic
            // ATException.
            ex = Activator.CreateInstance(exType, ResX.Ids_EmptyObj(a_faultReason.GetMatchingTranslation().Text)) as ATException;
          }
          else if (hasDefaultConstructor)
          {
            ex = Activator.CreateInstance(exType) as ATException;
          }
        }
        else
        {
          // The unresolved type name stays visible in the message through the full fault code
          // text.
          ex = new ATConnectionException(ResX.Ids_ConnectionUnknownErrorObj(CALBEREL.Atlas.Log.ATLogHelper.CreateFullFaultCodeText(a_faultCode)));
        }
      }
      catch (Exception exc)
      {
        AtlasCltLog.Connection.TRACE(exc);
        ex = new ATException(ResX.Ids_ConnectionUnknownErrorObj(""), exc);
      }

      return ex;
    }

    private static FaultCode CreateHResultSubCode(Exception a_exception)
    {
      return new FaultCode(a_exception.HResult.ToString(), @"HResult");
    }

    public static FaultCode CreateHResultSubCode(Int32 a_hresult)
    {
      return new FaultCode(a_hresult.ToString(), @"HResult");
    }

    private static Int32 GetHResult(FaultException a_faultException)
    {
      Int32 result;
      if (!TryGetHResultFromFaultCode(a_faultException.Code, out result))
      {
        result = a_faultException.HResult;
      }

      return result;
    }

    private static Boolean TryGetHResultFromFaultCode(FaultCode a_faultCode, out Int32 a_hresult)
    {
      a_hresult = -1;

      if (a_faultCode == null)
      {
        return false;
      }

      // Walks down the sub-code chain and stops at the first code in the HResult namespace whose
      // name parses as an Int32. For example, code X with sub-code "-5" in namespace HResult
      // yields -5. When false is returned, GetHResult ignores the value.
      if (a_faultCode.Namespace == "HResult" && Int32.TryParse(a_faultCode.Name, out a_hresult))
      {
        return true;
      }

      return a_faultCode.SubCode != null && TryGetHResultFromFaultCode(a_faultCode.SubCode, out a_hresult);
    }
  }
}
