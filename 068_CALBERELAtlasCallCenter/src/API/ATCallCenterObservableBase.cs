/*
 * Holds a call-center object's lifecycle state (Unknown, Idle, Offline, Online) as a
 * change-notifying property and gives subclasses guarded transitions. Close, SetOffline and
 * SetOnline all go through the ObjectState setter, which ignores writes once the object is
 * read-only. VerifyObject and IsObjectValid read the state under m_syncRoot to reject or flag an
 * Idle object.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.CallCenter.API
{
  public class ATCallCenterObservableBase : ATPropertyChangedBase
  {
    protected readonly IATLog Log;
    internal readonly bool IsReadonly;

    [ATSupportPropertyChangedAttribute(true)]
    public ATCallCenterObjectState ObjectState
    {
      get { return AutoGet(ATCallCenterObjectState.Unknown); }
      internal set
      {
        // A read-only object silently keeps its current state, and no exception is raised.
        if (IsReadonly)
          return;

        AutoSet(value);
      }
    }

    public bool IsClosed => ObjectState == ATCallCenterObjectState.Idle;

    public bool IsOffline => ObjectState == ATCallCenterObjectState.Offline;

    public bool IsOnline => ObjectState == ATCallCenterObjectState.Online;

    protected object m_syncRoot = new object();

    internal ATCallCenterObservableBase(ATCallCenterObjectState a_objectState = ATCallCenterObjectState.Unknown, IATLog a_log = null, bool a_readonly = false)
    {
      Log = ATLogVerifier.Verify(a_log);

      // This runs before IsReadonly is assigned, so the setter's guard still sees false and even a
      // read-only object receives its initial state.
      ObjectState = a_objectState;
      IsReadonly = a_readonly;
    }

    internal virtual void Close()
    {
      ObjectState = ATCallCenterObjectState.Idle;
    }

    internal virtual void SetOffline()
    {
      ObjectState = ATCallCenterObjectState.Offline;
    }

    internal virtual void SetOnline()
    {
      ObjectState = ATCallCenterObjectState.Online;
    }

    protected void VerifyObject()
    {
      lock (m_syncRoot) {
        // Only Idle counts as closed, so an Idle object throws here while Unknown, Offline and
        // Online objects pass.
        if (IsClosed)
          throw new InvalidOperationException(GetType().Name + " is idle!");
      }
    }

    protected virtual bool IsObjectValid()
    {
      bool value = false;
      lock (m_syncRoot) {
        value = !IsClosed; 
      }

      return value;
    }

    #region ATObjectState ObjectState attached ATProperty

    public static readonly ATPropertyInfo ObjectStateProperty = ATPropertyInfo.Create<ATCallCenterObservableBase>(cc => cc.ObjectState, true, false);
    #endregion
  }
}
