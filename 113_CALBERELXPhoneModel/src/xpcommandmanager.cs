namespace CALBEREL.XPhone.Model
{
    using System;
    using System.Collections.Generic;

    using CALBEREL.Atlas.Model;
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.Log;
    using CALBEREL;

    /// <summary>
    /// Supplies commands for a context type and adds them to a toolbar on request.
    /// </summary>
    public interface IXPCommandProvider<in TContext> where TContext : class
    {
        IReadOnlyList<ATCommandId> GetSupportedCommands(Type a_contextType);
        void AddCommand(ATCommandId a_commandId, TContext a_context, IXPCommandToolbar a_toolbar);
    }

    /// <summary>
    /// A toolbar or drop-down that commands are added to; nested drop-downs point to their parent
    /// and to the root toolbar.
    /// </summary>
    public interface IXPCommandToolbar
    {
        XPCommandToolbarId ToolbarId { get; }

        ATCommandDataContainer ToolbarData { get; }
        IXPCommandToolbar ParentToolbar { get; }
        IXPCommandToolbar RootToolbar { get; }

        /// <summary>
        /// A weak reference to the context is the default; a_strongReference keeps the context
        /// alive for the life of the command.
        /// </summary>
        XPCommand AddCommand<TContext>(ATCommand a_cmd, TContext a_context,
            ATCommandMode? a_cmdMode = null, Action<TContext, ATCommandDataContainer> a_setCmdData = null,
            ATCommandId? a_id = null, bool a_strongReference = false)
            where TContext : class;

        IList<XPCommand> ForwardAddCommand<TContext>(ATCommandId a_id, TContext a_context)
            where TContext : class;
        /// <summary>
        /// Adds a command that opens a new nested toolbar with the given id.
        /// </summary>
        XPCommand AddDropDownCommand<TContext>(ATCommand a_cmd, XPCommandToolbarId a_newToolbarId, TContext a_context,
            Action<TContext, ATCommandDataContainer> a_setCmdData = null,
            Action<TContext, ATCommandDataContainer> a_setToolbarData = null,
            ATCommandId? a_id = null, bool a_strongReference = false)
            where TContext : class;

        /// <summary>
        /// a_uniqueKey can identify an observer so the same one is not added twice.
        /// </summary>
        void AddAnyObserver(Action<ATPropertyObserver> a_initObserver, string a_uniqueKey = null);

        /// <summary>
        /// Callbacks that may replace the toolbar id; a null result leaves it as is.
        /// </summary>
        void AddToolbarIdOverride(ATWeakFunc<XPCommandToolbarId, XPCommandToolbarId?, XPCommandToolbarId?> a_callback);
    }
}
