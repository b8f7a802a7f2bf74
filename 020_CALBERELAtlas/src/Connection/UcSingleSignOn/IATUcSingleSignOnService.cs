/*
 * Routes single sign-on method calls in two directions: calls meant for all clients are passed to
 * the connection wrapper, and incoming calls are dispatched to handlers registered per method
 * identifier. The handler table is shared state guarded by one lock, so registration, removal and
 * lookup may run on different threads. A handler registered under the empty string acts as the
 * fallback for identifiers that have no handler of their own.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Connection.UcSingleSignOn
{
  #region class declaration
  /// <summary>
  /// Service which provides methods for UcSingleSignOn
  /// </summary>
  internal class ATUcSingleSignOnService : IATUcSingleSignOnService
  {
    /// <summary>
    /// Maps a method identifier to its handler; the empty-string key holds the fallback handler. It
    /// is only read or written under m_lock.
    /// </summary>
    private Dictionary<string, Func<ATUcSingleSignOnMethodParam, ATUcSingleSignOnMethodResult>> m_clientMethods; 
    #region private readonly fields

    private readonly ATUcSingleSignOnConnectionWrapper m_connectionWrapper;
    private readonly object m_lock = new object();
    #endregion

    #region public instance methods

    internal ATUcSingleSignOnService(ATUcSingleSignOnConnectionWrapper a_connectionWrapper)
    {
      m_connectionWrapper = a_connectionWrapper;
      m_clientMethods = new Dictionary<string, Func<ATUcSingleSignOnMethodParam, ATUcSingleSignOnMethodResult>>();

    }

    /// <summary>
    /// Execute a Method on all registered clients.
    /// </summary>
    public List<ATUcSingleSignOnMethodResult> ExecuteMethodOnAllClients(ATUcSingleSignOnMethodParam a_message)
    {
      return m_connectionWrapper.ExecuteMethodOnAllClients(a_message);
    }

    public void RegisterAndReplaceClientMethod(
      string a_methodId, 
      Func<ATUcSingleSignOnMethodParam, ATUcSingleSignOnMethodResult> a_clientMethod)
    {
      // A null identifier is stored under the empty string, so registering with null installs the
      // fallback handler. Registering an identifier again replaces its earlier handler.
      if (a_methodId == null)
        a_methodId = string.Empty;
      lock (m_lock)
      {
        m_clientMethods[a_methodId] = a_clientMethod;
      }
      
    }
    public void ClearRegisteredClientMethod(string a_methodId)
    {
      // Null is mapped to the empty string the same way, so passing null removes the fallback
      // handler; an unknown identifier is ignored.
      if (a_methodId == null)
        a_methodId = string.Empty;

      lock (m_lock)
      {
        if (m_clientMethods.ContainsKey(a_methodId))
          m_clientMethods.Remove(a_methodId);
      }
    }

    public void ShowConnectionSettings()
    {
      m_connectionWrapper.ShowConnectionSettings();
    }

    #endregion

    /// <summary>
    /// Handler exceptions do not escape: they are logged as a warning and turned into a failed
    /// result that carries the exception message. When there is neither a matching handler nor a
    /// fallback, the result is false with no error message.
    /// </summary>
    internal ATUcSingleSignOnMethodResult ExecuteClientMethod(ATUcSingleSignOnMethodParam a_message)
    {
      try
      {
        var method = FindMethod(a_message);
        if (method != null)
        {
          return method(a_message);
        }
      }
      catch (Exception ex)
      {
        AtlasCltLog.Connection.WARNING(ex);
        return new ATUcSingleSignOnMethodResult()
        {
          MethodId = a_message.MethodId,
          ErrorMessage = ex.Message,
          Result = false
        };
      }

      // Reached only when FindMethod returned null.
      return new ATUcSingleSignOnMethodResult()
      {
        MethodId = a_message.MethodId,
        Result = false
      };
    }

    internal Func<ATUcSingleSignOnMethodParam, ATUcSingleSignOnMethodResult> FindMethod(ATUcSingleSignOnMethodParam a_message)
    {
      Func<ATUcSingleSignOnMethodParam, ATUcSingleSignOnMethodResult> method = null;
      lock (m_lock)
      {
        // Example: with handlers for "FlushLog" and "", a message for "Other" gets the "" handler.
        // A null MethodId makes TryGetValue throw; inside ExecuteClientMethod that becomes a
        // failed result.
        if (!m_clientMethods.TryGetValue(a_message.MethodId, out method))
          m_clientMethods.TryGetValue(string.Empty, out method);
      }
      return method;
    }
  }
  #endregion
}
