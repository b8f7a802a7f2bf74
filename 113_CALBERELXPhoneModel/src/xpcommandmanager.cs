/*
 * Builds command toolbars from declared command ids and from providers registered per context
 * type. GetCommands fills a toolbar by walking the ids declared for its id. Each id goes through
 * ForwardAddCommand to every fitting provider that supports it, and that provider adds its
 * commands to the toolbar. The internal AddCommand and AddDropDownCommand build command objects
 * with the toolbar's current group and synchronization context and append them to its collection.
 * State is shared through the provider list and each toolbar's collection, group counter and
 * default command. A provider registered later only reaches toolbars filled afterwards.
 */
namespace CALBEREL.XPhone.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using CALBEREL.Atlas.Model;
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.Log;
    using CALBEREL;

    /// <summary>
    /// A provider states which command ids it can add for a context type, and adds the commands for
    /// one id to a given toolbar.
    /// </summary>
    public interface IXPCommandProvider<in TContext> where TContext : class
    {
        IReadOnlyList<ATCommandId> GetSupportedCommands(Type a_contextType);
        void AddCommand(ATCommandId a_commandId, TContext a_context, IXPCommandToolbar a_toolbar);
    }

    public interface IXPCommandToolbar
    {
        XPCommandToolbarId ToolbarId { get; }

        ATCommandDataContainer ToolbarData { get; }
        IXPCommandToolbar ParentToolbar { get; }
        IXPCommandToolbar RootToolbar { get; }

        XPCommand AddCommand<TContext>(ATCommand a_cmd, TContext a_context,
            ATCommandMode? a_cmdMode = null, Action<TContext, ATCommandDataContainer> a_setCmdData = null,
            ATCommandId? a_id = null, bool a_strongReference = false)
            where TContext : class;

        IList<XPCommand> ForwardAddCommand<TContext>(ATCommandId a_id, TContext a_context)
            where TContext : class;
        XPCommand AddDropDownCommand<TContext>(ATCommand a_cmd, XPCommandToolbarId a_newToolbarId, TContext a_context,
            Action<TContext, ATCommandDataContainer> a_setCmdData = null,
            Action<TContext, ATCommandDataContainer> a_setToolbarData = null,
            ATCommandId? a_id = null, bool a_strongReference = false)
            where TContext : class;

        void AddAnyObserver(Action<ATPropertyObserver> a_initObserver, string a_uniqueKey = null);

        void AddToolbarIdOverride(ATWeakFunc<XPCommandToolbarId, XPCommandToolbarId?, XPCommandToolbarId?> a_callback);
    }
    /// <summary>
    /// Registry of the command providers of all components and factory of the command toolbars.
    /// A toolbar gets its commands in the order of the toolbar declaration; every command id is
    /// handed to the providers registered for the context type, which add their commands.
    /// </summary>
    public class XPCommandManager : ATPropertyChangedBase
    {
        public static readonly ATPropertyInfo CommandLongRunningProperty = ATPropertyInfo.Create<XPCommandManager>(c => c.CommandLongRunning);
        public static readonly ATPropertyInfo CommandExecuteExceptionProperty = ATPropertyInfo.Create<XPCommandManager>(c => c.CommandExecuteException);

        private readonly XPhoneClient m_root;
        private readonly XPToolbarDeclaration m_declaration;
        /// <summary>
        /// Each entry holds the registered context type and the provider itself, which is used only
        /// to recognize it on duplicate registration and unregistration. It also holds a delegate
        /// for the supported ids and a delegate that adds a command. The delegates hide the
        /// provider's generic type, so providers of all context types share one list.
        /// </summary>
        private readonly ATThreadSafeList<Tuple<Type, object, Func<Type, IReadOnlyList<ATCommandId>>, Action<ATCommandId, object, IXPCommandToolbar>>> m_providers =
            new ATThreadSafeList<Tuple<Type, object, Func<Type, IReadOnlyList<ATCommandId>>, Action<ATCommandId, object, IXPCommandToolbar>>>();

        internal XPCommandManager(XPhoneClient a_root)
        {
            m_root = a_root ?? throw new ArgumentNullException(nameof(a_root));
            m_declaration = new XPToolbarDeclaration(a_root);
        }

        /// <summary>True while a long running command executes.</summary>
        [ATSupportPropertyChanged(true)]
        public bool CommandLongRunning { get => AutoGet(false); set => AutoSet(value); }

        /// <summary>The last failure of a command execution with its command data.</summary>
        [ATSupportPropertyChanged(true)]
        public Tuple<Exception, IATCommandData> CommandExecuteException { get => AutoGet<Tuple<Exception, IATCommandData>>(); set => AutoSet(value); }

        /// <summary>Commands of this manager await their execution and continue on the thread pool.</summary>
        public bool CommandExecuteWithAwaitAndContinueWithThreadPool { get; set; }

        /// <summary>
        /// Registers a provider for a context type. A provider registered twice for the same type is
        /// kept once.
        /// </summary>
        public void RegisterCommandProvider<TContext>(IXPCommandProvider<TContext> a_provider) where TContext : class
        {
            if (a_provider == null)
                throw new ArgumentNullException(nameof(a_provider));
            // Identity is the pair of context type and provider reference: the same provider
            // registered for two context types gets two entries.
            if (m_providers.Any(x => x.Item1 == typeof(TContext) && ReferenceEquals(x.Item2, a_provider)))
                return;
            // The context is cast with as, so a context not of the provider's type reaches it as
            // null.
            m_providers.Add(Tuple.Create<Type, object, Func<Type, IReadOnlyList<ATCommandId>>, Action<ATCommandId, object, IXPCommandToolbar>>(
                typeof(TContext), a_provider, t => a_provider.GetSupportedCommands(t), (id, c, tb) => a_provider.AddCommand(id, c as TContext, tb)));
        }

        public void UnregisterCommandProvider<TContext>(IXPCommandProvider<TContext> a_provider) where TContext : class
        {
            // Removes only the entry for this context type; entries of the same provider for other
            // types stay. Unknown providers are ignored.
            m_providers.RemoveAll(x => x.Item1 == typeof(TContext) && ReferenceEquals(x.Item2, a_provider));
        }

        public XPCommandToolbar<TContext> CreateCommandToolbar<TContext>(XPCommandToolbarId a_toolbarId,
            Func<XPCommandToolbar, XPCommand, System.Threading.Tasks.Task<bool>> onNewContext = null,
            Action<XPCommandToolbar, XPCommand> beforeExecute = null,
            Action<XPCommandToolbar, XPCommand> afterExecute = null,
            Action<XPCommandToolbar> onDropDown = null,
            System.Threading.SynchronizationContext synchronizationContext = null) where TContext : class
        {
            return new XPCommandToolbar<TContext>(a_toolbarId, null, this, onNewContext, beforeExecute, afterExecute, onDropDown, synchronizationContext);
        }

        internal XPCommandToolbar<TContext> CreateDropDownCommandToolbar<TContext>(XPCommandToolbarId a_toolbarId, XPCommandToolbar a_parent, System.Threading.SynchronizationContext a_syncContext) where TContext : class
        {
            // A drop-down toolbar inherits the parent's callbacks; with a null parent it has none.
            return new XPCommandToolbar<TContext>(a_toolbarId, a_parent, this, a_parent?.FuncOnNewContext, a_parent?.ActionOnBeforeExecute, a_parent?.ActionOnAfterExecute, a_parent?.ActionOnDropDown, a_syncContext);
        }

        /// <summary>
        /// Creates a single command outside a view: the providers add the command a_id for the
        /// context to a toolbar a_toolbarId; with a_ids the first command of one of these ids is
        /// returned, otherwise the first command. Null when no provider adds one.
        /// </summary>
        public XPCommand CreateCommand<TContext>(ATCommandId a_id, TContext a_context = null, XPCommandToolbarId a_toolbarId = XPCommandToolbarId.DummyToolbar,
            Action<TContext, ATCommandDataContainer> a_setToolbarData = null, IEnumerable<ATCommandId> a_ids = null) where TContext : class
        {
            // A throwaway toolbar collects the commands, and its data is set before the providers
            // run so they can read it. Example: providers add A, B and C and a_ids holds C: C is
            // returned and A and B are disposed. If a_ids holds none of their ids, A is returned.
            // No commands give null.
            var toolbar = CreateCommandToolbar<TContext>(a_toolbarId);
            a_setToolbarData?.Invoke(a_context, toolbar.ToolbarData);
            var commands = ForwardAddCommand(a_id, a_context, toolbar);
            var ids = a_ids?.ToList();
            var cmd = ids != null ? commands.FirstOrDefault(c => ids.Contains(c.CommandId)) ?? commands.FirstOrDefault() : commands.FirstOrDefault();
            foreach (var other in commands.Where(c => c != cmd))
                other.SmartDispose();
            return cmd;
        }

        internal XPCommand AddCommand<TContext>(ATCommand a_cmd, TContext a_context, XPCommandToolbar a_toolbar, ATCommandMode? a_cmdMode,
            Action<TContext, ATCommandDataContainer> a_setCmdData, ATCommandId? a_id, bool a_strongReference) where TContext : class
        {
            if (a_cmd == null || a_toolbar == null)
                return null;
            // The command takes the toolbar's group counter as it is at this moment; GetCommands
            // raises that counter at each group entry.
            var cmd = new XPCommand<TContext>(a_cmd, a_id, a_strongReference, a_toolbar.Group, a_cmdMode, a_toolbar, a_context, a_setCmdData, a_toolbar.SyncContext);
            a_toolbar.InternalCollection.Add(cmd);
            return cmd;
        }

        internal XPCommand AddDropDownCommand<TContext>(ATCommand a_cmd, XPCommandToolbarId a_newToolbarId, TContext a_context, XPCommandToolbar a_toolbar,
            Action<TContext, ATCommandDataContainer> a_setCmdData, Action<TContext, ATCommandDataContainer> a_setToolbarData, ATCommandId? a_id, bool a_strongReference) where TContext : class
        {
            if (a_cmd == null || a_toolbar == null)
                return null;
            var cmd = new XPCommandDropDown<TContext>(a_cmd, a_id, a_strongReference, a_toolbar.Group, a_toolbar, a_context, a_newToolbarId, a_setCmdData, a_setToolbarData, a_toolbar.SyncContext);
            a_toolbar.InternalCollection.Add(cmd);
            return cmd;
        }

        /// <summary>
        /// Hands the command id to every provider of the context type that supports it and returns
        /// the commands they added to the toolbar.
        /// </summary>
        internal IList<XPCommand> ForwardAddCommand<TContext>(ATCommandId a_id, TContext a_context, XPCommandToolbar a_toolbar) where TContext : class
        {
            var added = new List<XPCommand>();
            if (a_toolbar == null)
                return added;
            // Providers are matched against the context's runtime type, or against TContext when
            // the context is null. A provider of a base class or interface therefore also serves
            // derived contexts.
            var contextType = a_context?.GetType() ?? typeof(TContext);
            // A copy of the provider list is iterated, so registering or unregistering during a
            // provider call does not disturb the loop.
            foreach (var provider in m_providers.ToList())
            {
                if (!provider.Item1.IsAssignableFrom(contextType) && provider.Item1 != typeof(TContext))
                    continue;
                IReadOnlyList<ATCommandId> supported;
                try
                {
                    // The supported ids are asked for with the provider's registered type, not the
                    // runtime type of the context. A provider that throws here is logged and
                    // skipped, and the remaining providers still run.
                    supported = provider.Item3(provider.Item1);
                }
                catch (Exception e)
                {
                    XPLog.Command.WARNING(e);
                    continue;
                }
                if (supported == null || !supported.Contains(a_id))
                    continue;

                // The added commands are found by comparing the collection before and after the
                // call. Commands added through any path therefore count, including those added
                // before the provider threw.
                var before = a_toolbar.InternalCollection.ToList();
                try
                {
                    provider.Item4(a_id, a_context, a_toolbar);
                }
                catch (Exception e)
                {
                    XPLog.Command.WARNING(e);
                }
                added.AddRange(a_toolbar.InternalCollection.Where(c => !before.Contains(c)));
            }
            return added;
        }

        /// <summary>
        /// Fills the toolbar with the commands declared for its id (or for the override id). A group
        /// entry starts a new group, separators and breaks are added as plain entries.
        /// </summary>
        internal void GetCommands<TContext>(XPCommandToolbar<TContext> a_toolbar, XPCommandToolbarId? a_overrideId) where TContext : class
        {
            // The override id replaces the toolbar's own id only for looking up the declaration;
            // an id without declaration leaves the toolbar untouched.
            var id = a_overrideId ?? a_toolbar.ToolbarId;
            if (!m_declaration.Toolbars.TryGetValue(id, out var declaration))
                return;

            // Commands before the first group entry are in group 0, and each group entry raises
            // the counter. Example: A, Grp, B, Separator, C puts A in group 0 and B and C in group
            // 1, with a separator entry between them.
            a_toolbar.Group = 0;
            foreach (var commandId in declaration.Item2)
            {
                switch (commandId)
                {
                    case ATCommandId.Grp:
                        a_toolbar.Group++;
                        break;
                    case ATCommandId.Separator:
                    case ATCommandId.ToolbarBreak:
                        a_toolbar.InternalCollection.Add(new XPCommand<TContext>(commandId, null, a_toolbar.Context));
                        break;
                    default:
                        var commands = ForwardAddCommand(commandId, a_toolbar.Context, a_toolbar);
                        // The default command is the first command added for the declared default
                        // id, unless the toolbar already has one.
                        if (commandId == declaration.Item1 && a_toolbar.DefaultCommand == null)
                            a_toolbar.DefaultCommand = commands.FirstOrDefault();
                        break;
                }
            }
            // Also true when the default command was set before this call.
            a_toolbar.IsDefaultCommandGet = a_toolbar.DefaultCommand != null;
        }

        /// <summary>Finds the default command declared for the toolbar without changing its commands.</summary>
        internal void GetDefaultCommand<TContext>(XPCommandToolbar<TContext> a_toolbar, XPCommandToolbarId? a_overrideId) where TContext : class
        {
            var id = a_overrideId ?? a_toolbar.ToolbarId;
            if (!m_declaration.Toolbars.TryGetValue(id, out var declaration) || declaration.Item1 == ATCommandId.None)
                return;

            // The providers add to the toolbar itself, so their commands are removed again at
            // once. The toolbar's list stays as it was and only DefaultCommand receives the first
            // of them. Example: the providers add X and Y, X becomes the default and neither stays
            // in the list.
            var commands = ForwardAddCommand(declaration.Item1, a_toolbar.Context, a_toolbar);
            foreach (var cmd in commands)
                a_toolbar.InternalCollection.Remove(cmd);
            a_toolbar.DefaultCommand = commands.FirstOrDefault();
            a_toolbar.IsDefaultCommandGet = a_toolbar.DefaultCommand != null;
        }
    }
}
