/*
 * Base class for the components of an XPhone client that track a lifecycle state and let callers
 * await it. The owning client drives the transitions through the internal virtuals OnStarting,
 * StartAsync, OnStopping and StopAsync, and reports failures through SetErrorStateFromStart and
 * SetErrorStateFromStop. SetState is the only code here that writes State and Error, and it keeps
 * the two consistent. A State change that AutoSet reports is logged, and WaitRunning and
 * WaitFinished watch it through StateProperty. A property observer is set up in the constructor
 * and, once all components exist, attached to the server component so that subclasses hear about
 * connection-state changes.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.Model
{
  public abstract class XPComponent : ATPropertyChangedBase, IDisposable
  {
    #region Public properties and statics

    public XPComponentType Type
    {
      get;
      private set;
    }

    public string TypeDescription => Type.ToString();

    /// <summary>
    /// Descriptor of State that the awaiters in WaitRunning and WaitFinished subscribe to.
    /// </summary>
    public static readonly ATPropertyInfo StateProperty = ATPropertyInfo.Create<XPComponent>(c => c.State);

    [ATSupportPropertyChanged]
    public XPComponentState State
    {
      get { return AutoGet(XPComponentState.Unknown); }
      private set
      {
        // The old value is read before AutoSet so the log can show the transition. Nothing is
        // logged when AutoSet reports no change, so setting the same state twice writes one line
        // only.
        var current = State;
        if (AutoSet(value))
        {
          var phoneKey = Root.Key;
          var compType = Type;
          XPLog.Main.INFO("XPComponent({0},{1}) state changed: {2}->{3}", new object[] { phoneKey, compType, current, value });
        }
      }
    }

    /// <summary>
    /// Exception in case State==Error; otherwise null
    /// </summary>
    public XPException Error
    {
      get;
      private set;
    }

    /// <summary>
    /// Waits async until the component is started (or throws in case of error or shutdown).
    /// </summary>
    /// <returns>task to wait for</returns>
    public Task WaitRunning()
    {
      // The predicate is evaluated against this component's State. Running completes the task,
      // Stopping or Finished cancel it, and Error faults it with the stored exception or a generic
      // one. Unknown and Starting keep it waiting. The client's shutdown token also cancels the
      // wait.
      return ATPropertyAwaiter<XPComponent>.Create
      (
        a_x =>
        {
          switch (a_x.State)
          {
            case XPComponentState.Running:
              return true;
            case XPComponentState.Stopping:
            case XPComponentState.Finished:
              throw new TaskCanceledException();
            case XPComponentState.Error:
              if (a_x.Error != null)
                throw a_x.Error;
              else
                throw new XPException("WaitRunning aborted");
            default:
              return false;
          }
        }, StateProperty
      )
      .AddSource(this)
      .Task
      .WithCancellation(Root.ShutdownToken);
    }

    /// <summary>
    /// Waits async until the component is finished (or error)
    /// </summary>
    /// <returns>task to wait for</returns>
    public Task WaitFinished()
    {
      // This wait never throws from its predicate and has no shutdown cancellation. Error and
      // Finished both simply complete the task, so callers must inspect State or Error afterwards.
      return ATPropertyAwaiter<XPComponent>.Create
      (
        a_x =>
        {
          var state = a_x.State;
          return state == XPComponentState.Error || state == XPComponentState.Finished;
        }, StateProperty
      )
      .AddSource(this)
      .Task;
    }

    public override string ToString()
    {
      return string.Format("XPComponent({0},{1}): {2}", new object[] { Root.Key, TypeDescription, State });
    }

    #endregion Public properties and statics


    #region Internal properties and statics

    internal readonly XPhoneClient Root;

    #endregion Internal properties and statics

    #region Privates/internals

    #region Overrideables by subclass

    /// <summary>
    /// A component already in Error stays there. Otherwise Running is applied only if the state is
    /// still Starting. The Main type never gets Starting from OnStarting, so it is not moved to
    /// Running here.
    /// </summary>
    internal virtual Task StartAsync()
    {
      if (State == XPComponentState.Error)
      {
        return Task.FromResult(false);
      }
      SetState(XPComponentState.Running, a_compareState: XPComponentState.Starting);
      return Task.FromResult(true);
    }

    internal virtual Task StopAsync()
    {
      // Finished is set with no precondition, which also clears any stored Error.
      SetState(XPComponentState.Finished);
      return Task.FromResult(true);
    }

    /// <summary>
    /// This runs after all components exist so that GetComponent can find the server. The server
    /// component is not subscribed to itself.
    /// </summary>
    internal virtual void OnComponentsCreated()
    {
      // observe server connection state
      if (Type != XPComponentType.Server)
        m_observer.AddSource(Root.GetComponent<XPComponentServer>());
    }

    // from this method a subclass can start any background tasks that are needed only
    // when connection to the server was possible (see OnConnectionStateChanged)
    internal virtual void OnStartBackgroundTasks(bool a_firstBackgroundTask)
    {
    }

    /// <summary>
    /// The Main component skips the Starting and Stopping states.
    /// </summary>
    internal virtual void OnStarting()
    {
      if (Type != XPComponentType.Main)
        SetState(XPComponentState.Starting);
    }

    internal virtual void OnStopping()
    {
      if (Type != XPComponentType.Main)
        SetState(XPComponentState.Stopping);
    }

    protected virtual void OnConnectionStateChanged(XPComponentServer a_source, System.ComponentModel.PropertyChangedEventArgs a_change)
    {
      // subclasses may override this method to be notified when the server connection changes
    }

    #endregion Overrideables by subclass

    /// <summary>
    /// The error is recorded only while the state is still Starting. A start failure that arrives
    /// after another transition is dropped.
    /// </summary>
    internal void SetErrorStateFromStart(Exception a_error)
    {
      SetState(XPComponentState.Error, a_error, XPComponentState.Starting);
    }

    internal void SetErrorStateFromStop(Exception a_error)
    {
      SetState(XPComponentState.Error, a_error, XPComponentState.Stopping);
    }

    /// <summary>
    /// a_compareState of Unknown means no precondition. For example, SetState(Running,
    /// a_compareState: Starting) while the state is Error returns with nothing changed.
    /// </summary>
    internal void SetState(XPComponentState a_newState, Exception a_error = null, XPComponentState a_compareState = XPComponentState.Unknown)
    {
      if (a_compareState != XPComponentState.Unknown && State != a_compareState)
      {
        // old state when error happened does not match current state
        // could be that xphone server changed from EnControl to Legacy and
        // then conference service had an old error when starting
        // so ignore that error now in Legacy mode
        return;
      }
      if (a_newState == XPComponentState.Error)
      {
        // Error always holds an XPException. A null error becomes a generic "Unknown error", and
        // any other exception type is wrapped, keeping its message.
        if (a_error == null)
          a_error = new XPException("Unknown error");
        else if (a_error as XPException == null)
          a_error = new XPException(a_error);

        // Error is assigned before State so that handlers reacting to the Error state, such as
        // WaitRunning's predicate, already see the exception.
        Error = (XPException)a_error;
        State = a_newState;
        XPLog.Main.ERROR("XPComponent({0},{1}) state error: {2}", new object[] { Root.Key, Type, a_error });
      }
      else
      {
        // Every non-error transition clears Error, so Error is non-null only while State is Error.
        Error = null;
        State = a_newState;
      }
    }

    /// <summary>
    /// The caller-info parameters are filled in at the call site, so the warning names the caller
    /// rather than this method. It throws whenever State differs from a_state, which is Running by
    /// default.
    /// </summary>
    internal void ThrowState(XPComponentState a_state = XPComponentState.Running,
      [CallerMemberName] string a_memberName = "",
      [CallerFilePath] string a_filePath = "",
      [CallerLineNumber] int a_lineNumber = 0)
    {
      if (State != a_state)
      {
        if (a_state == XPComponentState.Running)
        {
          XPLog.Main.WARNING("Component {0} not running", new object[] { TypeDescription }, a_memberName: a_memberName, a_filePath: a_filePath, a_lineNumber: a_lineNumber);
          throw new XPException(string.Format("Component {0} not running", TypeDescription));
        }
        else
        {
          XPLog.Main.WARNING("Component {0} not in state {1}", new object[] { TypeDescription, a_state }, a_memberName: a_memberName, a_filePath: a_filePath, a_lineNumber: a_lineNumber);
          throw new XPException(string.Format("Component {0} not in state {1}", TypeDescription, a_state));
        }
      }
    }

    internal XPComponent(XPComponentType a_type, XPhoneClient a_root)
    {
      Type = a_type;
      Root = a_root;
      // Handlers are registered here, but sources are added only later in OnComponentsCreated.
      InitObserver();
    }

    protected bool EnableBackgroundTasks
    {
      get { return Root.EnableBackgroundTasks; }
    }

    #endregion Privates/internals

    #region *** PropertyObserver ***

    private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak);

    private void InitObserver()
    {
      // Registration is completed here, before OnComponentsCreated adds any source.
      m_observer.RegisterHandler<XPComponentServer>(XPComponentServer.ConnectionStateProperty, OnConnectionStateChanged);
      m_observer.CompleteRegistration();
    }

    #endregion *** PropertyObserver ***

    #region IDisposable Members
    ~XPComponent()
    {
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);  // this object is no longer finalizable
    }

    private bool m_disposed;

    /// <summary>
    /// The m_disposed guard turns repeated Dispose calls, and a finalizer run after Dispose, into
    /// no-ops.
    /// </summary>
    protected virtual void Dispose(bool a_disposing)
    {
      if (m_disposed == false)
      {
        m_disposed = true;
        ATCSServices.SafeDispose(m_observer, a_disposing);
      }
    }
    #endregion
  }
}  // namespace
