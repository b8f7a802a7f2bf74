using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Implementation of IXPCommandToolbar that is able to notify on changes.
    /// </summary>
    public abstract class XPCommandToolbar : ATPropertyChangedBase, IXPCommandToolbar, IATSmartDisposable
    {
        private readonly XPCommandToolbar m_parentToolbar;
        /// <summary>
        /// Static, so keys generated for observers are unique across all toolbars in the process.
        /// </summary>
        private static long m_toolbarObserverKey = 0;
        /// <summary>
        /// Keys are unique per observer. The AnyObserverDisabled key holds null and marks every
        /// observer as switched off.
        /// </summary>
        private ConcurrentDictionary<string, ATPropertyObserver> m_observer; // Every command string must be unique!
        private const string AnyObserverDisabled = "XXX-Disabled-XXX";

        private ATThreadSafeList<ATWeakFunc<XPCommandToolbarId, XPCommandToolbarId?, XPCommandToolbarId?>> m_overrideId;

        private bool m_disposed;

        protected abstract object GetContext();
        protected abstract void UpdateCommands();

        protected XPCommandToolbar(XPCommandToolbarId a_toolbarId, XPCommandToolbar a_parentToolbar,
            XPCommandManager a_commandManager,
            Func<XPCommandToolbar, XPCommand, Task<bool>> a_onNewContext,
            Action<XPCommandToolbar, XPCommand> a_onBeforeExecute,
            Action<XPCommandToolbar, XPCommand> a_onAfterExecute,
            Action<XPCommandToolbar> a_onDropDown,
            SynchronizationContext a_syncContext)
        {
            if(a_commandManager == null)                 throw new ArgumentNullException(nameof(a_commandManager));

            ToolbarId = a_toolbarId;
            m_parentToolbar = a_parentToolbar;
            CommandManager = a_commandManager;
            FuncOnNewContext = a_onNewContext;
            ActionOnBeforeExecute = a_onBeforeExecute;
            ActionOnAfterExecute = a_onAfterExecute;
            ActionOnDropDown = a_onDropDown;
            SyncContext = a_syncContext;
            Group = 0;
            InternalCollection = new ATThreadSafeList<XPCommand>();
            Collection = InternalCollection;
            DefaultCommand = null;
            IsDefaultCommandGet = false;
            // Toolbar data is chained to the parent's container, so nested drop-down toolbars can
            // read data set on their parent.
            ToolbarData = new ATCommandDataContainer(null, m_parentToolbar != null ? m_parentToolbar.ToolbarData : null);
        }



        #region Properties

        /// <summary>
        /// Provides the command list that was last created by GetCommands() method.
        /// It will be supplied with initially empty collection.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public IReadOnlyList<XPCommand> Collection
        {
            get { return AutoGet<IReadOnlyList<XPCommand>>(); }
            protected set { AutoSet(value); }
        }

        /// <summary>
        /// toolbar's default command.
        /// </summary>
        internal XPCommand DefaultCommand
        {
            get; set;
        }

        internal bool IsDefaultCommandGet
        {
            get; set;
        }

        internal ATThreadSafeList<XPCommand> InternalCollection
        {
            get; set;
        }
        internal XPCommandManager CommandManager
        {
            get; private set;
        }
        internal int Group
        {
            get; set;
        }
        internal SynchronizationContext SyncContext
        {
            get; private set;
        }
        internal Action<XPCommandToolbar> ActionOnDropDown
        {
            get; private set;
        }
        internal Func<XPCommandToolbar, XPCommand, System.Threading.Tasks.Task<bool>> FuncOnNewContext
        {
            get; private set;
        }
        internal Action<XPCommandToolbar, XPCommand> ActionOnBeforeExecute
        {
            get; private set;
        }
        internal Action<XPCommandToolbar, XPCommand> ActionOnAfterExecute
        {
            get; private set;
        }
        public static readonly ATPropertyInfo CollectionProperty = ATPropertyInfo.Create((XPCommandToolbar c) => c.Collection);




        /// <summary>
        /// Provides the toolbar id.
        /// </summary>
        public XPCommandToolbarId ToolbarId
        {
            get; private set;
        }

        /// <summary>
        /// Provides the command-data container for all commands in this toolbar.
        /// </summary>
        public ATCommandDataContainer ToolbarData
        {
            get; private set;
        }


        /// <summary>
        /// Gets the root toolbar of the current toolbar.
        /// </summary>
        internal static IXPCommandToolbar GetRootToolbar(IXPCommandToolbar a_toolbar)
        {
            if (a_toolbar == null) throw new ArgumentNullException(nameof(a_toolbar));
            if (a_toolbar.ParentToolbar == null)
                return a_toolbar;

            // Walks the parent chain recursively. A toolbar that was its own ancestor would
            // recurse without end.
            return GetRootToolbar(a_toolbar.ParentToolbar);
        }

        /// <summary>
        /// Provides the (optional) parent toolbar of this toolbar or null.
        /// </summary>
        public IXPCommandToolbar ParentToolbar => m_parentToolbar;

        /// <summary>
        /// Provides the root toolbar of this toolbar (can be itself).
        /// </summary>
        public IXPCommandToolbar RootToolbar => GetRootToolbar(this);


        #endregion //Properties



        #region User API

        /// <summary>
        /// Add command to current toolbar.
        /// </summary>
        /// <param name="a_cmd">Atlas-command to clone and extend/optimize for the UI</param>
        /// <param name="a_context">The "object" the command is refering to and/or executed with</param>
        /// <param name="a_cmdMode">Optional command mode to be passed to the created command</param>
        /// <param name="a_setCmdData">Action to set command-data of the new command</param>
        /// <param name="a_id">The unique command Id to be used for informing this command about attributes (null to use a_cmd.Id or just create one for it). Ids can only shared amongst commands of the same toolbar. Failure to do so will lead to inconsistencies in command attributes (and exceptions in Debug)!</param>
        /// <param name="a_strongReference">Value indication if the added command should hold a strong reference to a_cmd or to use a weak reference to protect against memory leaks.</param>
        /// <typeparam name="TContext">Context object the command is being adapted to</typeparam>
        /// <returns>The newly created XPCommand object or null if a_cmdMode does not allow adding the command</returns>
        public XPCommand AddCommand<TContext>(ATCommand a_cmd, TContext a_context, ATCommandMode? a_cmdMode = null,
            Action<TContext, ATCommandDataContainer> a_setCmdData = null, ATCommandId? a_id = null, bool a_strongReference = false) where TContext : class
        {
            // The toolbar's own reference is passed along, so the manager adds the command to this
            // toolbar. The result can be null if the command mode does not allow it.
            return CommandManager.AddCommand<TContext>(a_cmd, a_context, this, a_cmdMode, a_setCmdData, a_id, a_strongReference);
        }

        /// <summary>
        /// Add DropDownCommand to current toolbar.
        /// </summary>
        /// <param name="a_cmd">Atlas-command to clone and extend/optimize for the UI</param>
        /// <param name="a_setCmdData">Action to set command-data of the new command</param>
        /// <param name="a_newToolbarId">The toolbar Id of the new drop down command.</param>
        /// <param name="a_setToolbarData">Action to set command-data of the new toolbar</param>
        /// <param name="a_id">The unique command Id to be used for informing this command about attributes (null to use a_cmd.Id or just create one for it). Ids can only shared amongst commands of the same toolbar. Failure to do so will lead to inconsistencies in command attributes (and exceptions in Debug)!</param>
        /// <param name="a_strongReference">Value indication if the added command should hold a strong reference to a_cmd or to use a weak reference to protect against memory leaks.</param>
        /// <returns>The newly created XPCommand object</returns>
        public XPCommand AddDropDownCommand<TContext>(ATCommand a_cmd, XPCommandToolbarId a_newToolbarId, TContext a_context,
            Action<TContext, ATCommandDataContainer> a_setCmdData = null, Action<TContext, ATCommandDataContainer> a_setToolbarData = null,
            ATCommandId? a_id = null, bool a_strongReference = false) where TContext : class
        {
            return CommandManager.AddDropDownCommand(a_cmd, a_newToolbarId, a_context, this, a_setCmdData, a_setToolbarData, a_id, a_strongReference);
        }

        public IList<XPCommand> ForwardAddCommand<TContext>(ATCommandId a_id, TContext a_context) where TContext : class
        {
            return CommandManager.ForwardAddCommand(a_id, a_context, this);
        }

        /// <summary>
        /// Sets the Value indicating that we have AnyObserver, which switches of any observers (should be done when disposed).
        /// </summary>
        internal void DisableAnyObserver()
        {
            if (IsDisposed) return;

            if (m_observer == null)
                Interlocked.CompareExchange(ref m_observer, new ConcurrentDictionary<string, ATPropertyObserver>(), null);

            // The marker key has a null value. Only the first call, whose TryAdd succeeds,
            // disposes the observers already registered. SafeDispose is also handed the marker's
            // null.
            if (m_observer != null && m_observer.TryAdd(AnyObserverDisabled, null))
            {
                m_observer.ForEach(x => ATCSServices.SafeDispose(x.Value));
            }
        }

        public void AddAnyObserver(Action<ATPropertyObserver> a_initObserver, string a_uniqueKey = null)
        {
            if (IsDisposed) return;

            if (a_initObserver == null) throw new ArgumentNullException(nameof(a_initObserver));

            if (m_observer == null)
                Interlocked.CompareExchange(ref m_observer, new ConcurrentDictionary<string, ATPropertyObserver>(), null);

            if (m_observer == null)
                throw new InvalidOperationException();

            if (string.IsNullOrEmpty(a_uniqueKey))
                a_uniqueKey = "XPCommandToolbar_" + Interlocked.Increment(ref m_toolbarObserverKey).ToString();

            // When a key is already in use, the new observer is ignored instead of replacing the
            // old one. The disabled marker blocks every later registration.
            if (m_observer.ContainsKey(a_uniqueKey) || m_observer.ContainsKey(AnyObserverDisabled))
                return;

            var observer = ATPropertyObserver.CreateWeak(ATPropertyObserver.SourceReference.Weak, SyncContext);
            a_initObserver(observer);
            // Any observed change schedules a debounced UpdateCommands. It does not rebuild the
            // commands at once.
            observer.RegisterAnyChangeHandler(UpdateCommands);

            // When another thread registered the same key first, the observer that lost is
            // disposed so it does not fire updates.
            if (!m_observer.TryAdd(a_uniqueKey, observer))
            {
                ATCSServices.SafeDispose(observer);
            }
        }

        public void AddToolbarIdOverride(ATWeakFunc<XPCommandToolbarId, XPCommandToolbarId?, XPCommandToolbarId?> a_callback)
        {
            // A callback whose target has already been collected is rejected the same way as null.
            if (a_callback == null || a_callback.IsAlive == false) throw new ArgumentNullException(nameof(a_callback));
            if (m_overrideId == null)
                Interlocked.CompareExchange(ref m_overrideId, new ATThreadSafeList<ATWeakFunc<XPCommandToolbarId, XPCommandToolbarId?, XPCommandToolbarId?>>(), null);

            if (m_overrideId == null)
                throw new InvalidOperationException();

            // Duplicates depend on TryAdd. Callbacks are held weakly, so an override can stop
            // applying once its target is collected.
            m_overrideId.TryAdd(a_callback);
        }

        public void Clear()
        {
            ToolbarData.Clear();
            (InternalCollection as IEnumerable<XPCommand>).SafeDisposeAll();
            InternalCollection.Clear();
            DefaultCommand = null;
            IsDefaultCommandGet = false;
        }

        public override string ToString()
        {
            return $"XPCommandToolbar({ToolbarId}, {GetHashCode()}): {Collection.Count} commands";
        }




        #endregion //User API

        #region Internal API

        protected XPCommandToolbarId? GetToolbarIdOverride()
        {
            XPCommandToolbarId? id = null;
            if (m_overrideId == null)
                return null;
            // Callbacks run in the order they were added. Each one gets the toolbar id and the
            // result of the one before it, starting from null, and the last result wins. For
            // example, A returns X and then B, given X, returns null, so the result is null,
            // meaning no override.
            m_overrideId.ForEach(x => id = x.Execute(ToolbarId, id));
            return id;
        }

        protected bool IsDisposed
        {
            get { return m_disposed; }
        }
        public void SmartDispose()
        {
            try
            {
                // The flag is set before cleanup starts, so a second call does nothing. Exceptions
                // during cleanup are swallowed and never reach the caller.
                if (m_disposed) return;
                m_disposed = true;

                // Only the published Collection is disposed here. If it differs from
                // InternalCollection, those commands are not covered.
                Collection.SafeDisposeAll();
                if (m_observer != null)
                    m_observer.ForEach(observer => ATCSServices.SafeDispose(observer.Value));

                OnSmartDispose();
            }
            catch { }
        }


        protected virtual void OnSmartDispose()
        { }



        #endregion Internal API
    }

    /// <summary>
    /// Command Toolbar is a container of XPCommands that are used to display command/menu entries and process commands.
    /// To create and populate a Command Toolbar use the methods provided by XpCommandManager.
    /// </summary>
    /// <typeparam name="TContext">Type of the current toolbar context the commands are adapted to</typeparam>
    public class XPCommandToolbar<TContext> : XPCommandToolbar where TContext : class
    {
        #region Ctor

        internal XPCommandToolbar(XPCommandToolbarId a_toolbarId, XPCommandToolbar a_parentToolbar,
            XPCommandManager a_commandManager,
            Func<XPCommandToolbar, XPCommand, Task<bool>> a_onNewContext,
            Action<XPCommandToolbar, XPCommand> a_onBeforeExecute,
            Action<XPCommandToolbar, XPCommand> a_onAfterExecute,
            Action<XPCommandToolbar> a_onDropDown,
            SynchronizationContext a_syncContext) :
            base(a_toolbarId, a_parentToolbar, a_commandManager, a_onNewContext, a_onBeforeExecute, a_onAfterExecute, a_onDropDown, a_syncContext)
        {
            Context = default(TContext);
        }

        #endregion Ctor

        protected override void OnSmartDispose()
        {
            // Takes the pending token source and clears m_cancel in one step, so a delayed refresh
            // still waiting cannot pass the check in DoUpdateCommands.
            var pendingCancel = Interlocked.CompareExchange(ref m_cancel, null, m_cancel);
            if (pendingCancel != null)
            {
                pendingCancel.Cancel();
                ATCSServices.SafeDispose(pendingCancel);
            }
        }

        #region User API

        protected override object GetContext()
        {
            return Context;
        }

        /// <summary>
        /// Provides the last context used to get commands to that toolbar.
        /// </summary>
        public TContext Context
        {
            get; private set;
        }

        /// <summary>
        /// Update the commands of this toolbar.
        /// </summary>
        protected override void UpdateCommands()
        {
            // Do not update if disposed!
            if (IsDisposed) return;

            var pending = new CancellationTokenSource();

            // Swaps in the new token source and cancels the previous one, so a burst of change
            // notifications inside the 200 ms window ends in one refresh, the one from the last
            // notification.
            var cancel = Interlocked.CompareExchange(ref m_cancel, pending, m_cancel);
            if (cancel != null)
            {
                cancel.Cancel();
                ATCSServices.SafeDispose(cancel);
            }

            // Waits 200 ms before refreshing. When the token is cancelled during the wait, the
            // continuation is skipped. The check inside it also covers a cancellation that arrives
            // after the continuation has been scheduled.
            var task = Task.Delay(200).ContinueWith(t =>
            {
                if (pending.IsCancellationRequested) return;


                // The refresh is posted to SyncContext when one was given, so it runs on that
                // context's thread. Without one it runs on the thread-pool thread that finished
                // the delay.
                if (SyncContext != null)
                    SyncContext.Post(x => { DoUpdateCommands(pending); }, null);
                else
                    DoUpdateCommands(pending);
            }, pending.Token);
        }

        private void DoUpdateCommands(CancellationTokenSource a_pendingCancel)
        {
            if (a_pendingCancel == null) return;

            // Goes on only if this source is still the pending one, and clears m_cancel in the
            // same step. A newer UpdateCommands call has already replaced and cancelled this one,
            // so stale refreshes return here.
            if (a_pendingCancel != Interlocked.CompareExchange(ref m_cancel, null, a_pendingCancel))
                return;

            if (a_pendingCancel.IsCancellationRequested)
                return;

            // This source is out of m_cancel now and no other path reaches it, so it is disposed
            // here.
            ATCSServices.SafeDispose(a_pendingCancel);

            if (IsDisposed)
                return;

            // Passes false so the data set for the toolbar stays in place during a refresh driven
            // by observers. Only an explicit GetCommands call clears it by default.
            GetCommands(Context, false);

            XPLog.Command.TRACE("UpdateCommands called: {0}, {1}", new object[] { this, Context });
        }


        /// <summary>
        /// Populates the current toolbar with commands (adapted to the given context) that can be executed right now.
        /// </summary>
        /// <param name="a_context">The context in which we want to create our command toolbar.</param>
        /// <param name="a_bClearToolbarData">Value indicating if we should clear the toolbar data (by default) or keep existing data.</param>
        public void GetCommands(TContext a_context, bool a_bClearToolbarData = true)
        {
            if (IsDisposed) return;

            lock (m_lockGetCommands)
            {
                Context = a_context;

                if (a_bClearToolbarData)
                    ToolbarData.Clear();
                XPCommandToolbarId? lastId;
                XPCommandToolbarId? newId;
                // Repeats the build until the override result comes out the same before and after
                // CommandManager.GetCommands. The build can register or change overrides, and the
                // toolbar id used has to match the final override. Overrides that keep switching
                // each other would keep this loop running.
                do
                {
                    (InternalCollection as IEnumerable<XPCommand>).SafeDisposeAll();
                    // A new list instance is created on every pass. The published Collection stays
                    // on the old list until the loop ends, then switches once to the finished
                    // list.
                    InternalCollection = new ATThreadSafeList<XPCommand>();
                    DefaultCommand = null;
                    IsDefaultCommandGet = false;
                    lastId = GetToolbarIdOverride();
                    CommandManager.GetCommands(this, lastId);
                    newId = GetToolbarIdOverride();
                } while (lastId != newId);
            }
            // The assignment happens after the lock is released. A concurrent GetCommands can
            // therefore publish its own list in between, and the last writer wins.
            Collection = InternalCollection;
        }

        /// <summary>
        /// Gets the commands for a given toolbar Id and a given context and returns the toolbar which has set as default.
        /// </summary>
        /// <param name="a_context">The context in which we want to create our command toolbar.</param>
        /// <param name="a_bClearToolbarData">Value indicating if we should clear the toolbar data (by default) or keep existing data.</param>
        /// <returns>The default command for the given toolbar Id and context or null if no default command is set at all</returns>
        public XPCommand GetDefaultCommand(TContext a_context, bool a_bClearToolbarData = true)
        {
            if (IsDisposed) return null;

            lock (m_lockGetCommands)
            {
                Context = a_context;

                if (a_bClearToolbarData)
                    ToolbarData.Clear();
                XPCommandToolbarId? lastId;
                XPCommandToolbarId? newId;
                do
                {
                    // The default command is reset on every pass, so only a default found with the
                    // final override is returned. The commands themselves are not rebuilt.
                    DefaultCommand = null;
                    IsDefaultCommandGet = false;
                    lastId = GetToolbarIdOverride();
                    CommandManager.GetDefaultCommand(this, lastId);
                    newId = GetToolbarIdOverride();
                } while (lastId != newId);
            }
            // Read outside the lock. Another caller can change it in between.
            return DefaultCommand;
        }



        #endregion //User API


        #region Internal API

        private readonly object m_lockGetCommands = new object();
        CancellationTokenSource m_cancel;

        #endregion Internal API
    }


}
