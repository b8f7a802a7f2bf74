/*
 * Runs a caller's action or function on a line or call, setting a per-thread softphone context
 * through ATTCltRoot around it only when the line's connection reports IsCltConnection as exactly
 * false and a softphone is given. The softphone is given either as a phone object or as a guid.
 * The context is set just before the action and cleared to null in a finally block, so callers
 * need no set and clear pairing of their own. In every other case the action runs directly with no
 * context set.
 */
using System;
using CALBEREL.Atlas;


namespace CALBEREL.Atlas.Telephony.Softphone
{
  /// <summary>
  /// Extension methods that run line and call control actions in the thread context of a softphone.
  /// </summary>
  public static class ATTExtensionMethods
  {
    /// <summary>
    /// a_line extension
    /// </summary>
    public static void SoftphoneCallControl( this IATTLine a_line, IATTPhone a_softphone, System.Action<IATTLine> a_action)
    {
      // A null action does nothing; the generic overloads return default(T) instead.
      if (a_action == null) { return; }
      // The cast yields null when the phone is not an IATTSoftphone, which sends the action down
      // the direct path below.
      IATTSoftphone l_softphone = a_softphone as IATTSoftphone;
      // Because null != false is true, this branch is taken when the line, its virtual line or its
      // connection is null, as well as when IsCltConnection is true. For example, a null a_line
      // reaches the action as null with no context set.
      if ( a_line?.VirtualLine?.Connection?.IsCltConnection != false || l_softphone == null)
      {
        a_action(a_line);
        return;
      }
      try
      {
        // Set immediately before the action so that the action's line operations run under this
        // softphone.
        ATTCltRoot.SetSoftphoneThreadContext(l_softphone);
        a_action(a_line);
      }
      finally
      {
        // Runs even when the action throws, clearing the context so it does not carry over to
        // later work on this thread.
        ATTCltRoot.SetSoftphoneThreadContext(a_context: null);
      }
    }
    /// <summary>
    /// a_line extension
    /// </summary>
    public static T SoftphoneCallControl<T>( this IATTLine a_line, IATTPhone a_softphone, System.Func<IATTLine, T> a_action)
    {
      if (a_action == null) { return default(T); }
      // Assigned inside the try and returned only after the finally, so the context is already
      // cleared when the value reaches the caller.
      T l_out;
      IATTSoftphone l_softphone = a_softphone as IATTSoftphone;
      if (a_line?.VirtualLine?.Connection?.IsCltConnection != false || l_softphone == null)
      {
        return a_action(a_line);
      }
      try
      {
        ATTCltRoot.SetSoftphoneThreadContext(l_softphone);
        l_out = a_action(a_line);
      }
      finally
      {
        ATTCltRoot.SetSoftphoneThreadContext(a_context: null);
      }
      return l_out;
    }
    /// <summary>
    /// a_call extension
    /// </summary>
    public static void SoftphoneCallControl( this IATTCall a_call, IATTPhone a_softphone, System.Action<IATTCall> a_action)
    {
      if (a_action == null) { return; }
      IATTSoftphone l_softphone = a_softphone as IATTSoftphone;
      // Same null-chain rule as for lines, starting one step earlier at the call's Line.
      if (a_call?.Line?.VirtualLine?.Connection?.IsCltConnection != false || l_softphone == null)
      {
        a_action(a_call);
        return;
      }
      try
      {
        ATTCltRoot.SetSoftphoneThreadContext(l_softphone);
        a_action(a_call);
      }
      finally
      {
        ATTCltRoot.SetSoftphoneThreadContext(a_context: null);
      }
    }
    /// <summary>
    /// a_call extension
    /// </summary>
    public static T SoftphoneCallControl<T>( this IATTCall a_call, IATTPhone a_softphone, System.Func<IATTCall, T> a_action )
    {
      if (a_action == null) { return default(T); }
      T l_out;
      IATTSoftphone l_softphone = a_softphone as IATTSoftphone;
      if ( a_call?.Line?.VirtualLine?.Connection?.IsCltConnection != false || l_softphone == null)
      {
        return a_action(a_call);
      }
      try
      {
        ATTCltRoot.SetSoftphoneThreadContext(l_softphone);
        l_out = a_action(a_call);
      }
      finally
      {
        ATTCltRoot.SetSoftphoneThreadContext(a_context: null);
      }
      return l_out;
    }

    /// <summary>
    /// a_line extension
    /// </summary>
    public static void SoftphoneCallControl(this IATTLine a_line, ATGuid a_softphoneGuid, System.Action<IATTLine> a_action)
    {
      if (a_action == null) { return; }
      // An empty guid takes the place of a missing softphone here and sends the action down the
      // direct path.
      if (a_line?.VirtualLine?.Connection?.IsCltConnection != false || a_softphoneGuid.IsEmptyGuid)
      {
        a_action(a_line);
        return;
      }
      try
      {
        // Here the context is chosen from the line together with the guid rather than from a
        // softphone object.
        ATTCltRoot.SetSoftphoneThreadContext(a_line, a_softphoneGuid);
        a_action(a_line);
      }
      finally
      {
        ATTCltRoot.SetSoftphoneThreadContext(a_context: null);
      }
    }
    /// <summary>
    /// a_line extension
    /// </summary>
    public static T SoftphoneCallControl<T>( this IATTLine a_line, ATGuid a_softphoneGuid, System.Func<IATTLine, T> a_action)
    {
      if (a_action == null) { return default(T); }
      T l_out;
      if (a_line?.VirtualLine?.Connection?.IsCltConnection != false || a_softphoneGuid.IsEmptyGuid)
      {
        return a_action(a_line);
      }
      try
      {
        ATTCltRoot.SetSoftphoneThreadContext(a_line, a_softphoneGuid);
        l_out = a_action(a_line);
      }
      finally
      {
        ATTCltRoot.SetSoftphoneThreadContext(a_context: null);
      }
      return l_out;
    }
    /// <summary>
    /// a_call extension
    /// </summary>
    public static void SoftphoneCallControl(this IATTCall a_call, ATGuid a_softphoneGuid, System.Action<IATTCall> a_action)
    {
      if (a_action == null) { return; }
      if (a_call?.Line?.VirtualLine?.Connection?.IsCltConnection != false || a_softphoneGuid.IsEmptyGuid)
      {
        a_action(a_call);
        return;
      }
      try
      {
        // a_call.Line cannot be null here, because the check above returned early on any null in
        // the chain.
        ATTCltRoot.SetSoftphoneThreadContext(a_call.Line, a_softphoneGuid);
        a_action(a_call);
      }
      finally
      {
        ATTCltRoot.SetSoftphoneThreadContext(a_context: null);
      }
    }
    /// <summary>
    /// a_call extension
    /// </summary>
    public static T SoftphoneCallControl<T>( this IATTCall a_call, ATGuid a_softphoneGuid, System.Func<IATTCall, T> a_action )
    {
      // For a reference-type T this is null, so the caller cannot tell a null action from an
      // action that returned null.
      if (a_action == null) { return default(T); }
      T l_out;
      if (a_call?.Line?.VirtualLine?.Connection?.IsCltConnection != false || a_softphoneGuid.IsEmptyGuid)
      {
        return a_action(a_call);
      }
      try
      {
        ATTCltRoot.SetSoftphoneThreadContext(a_call.Line, a_softphoneGuid);
        l_out = a_action(a_call);
      }
      finally
      {
        ATTCltRoot.SetSoftphoneThreadContext(a_context: null);
      }
      return l_out;
    }
  }
}
