/*
 * Bindable view model over one ATCommand. It evaluates the command's features with a context from
 * an optional getter, caches them as change-notifying properties and re-evaluates them when the
 * command raises FeatureChanged. The first evaluation runs in the constructor. Later ones run
 * inline when there is no synchronization context or it is the current one, and are posted to it
 * otherwise. ICommand calls read the cached IsEnabled, and SmartDispose unsubscribes and stops
 * later updates.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CALBEREL.Atlas.Model
{
    /// <summary>
    /// View model of an <see cref="ATCommand"/>: holds the evaluated features of the command for a
    /// context as bindable properties and refreshes them when the command raises FeatureChanged.
    /// Updates are posted to the given synchronization context (or run directly without one).
    /// </summary>
    public class ATCommandVM : ATPropertyChangedBase, ICommand, IATSmartDisposable
    {
        /// <summary>The features a view model evaluates.</summary>
        [Flags]
        public enum Function
        {
            Empty = 0,
            IsEnabled = 0x01,
            IsVisible = 0x02,
            IsChecked = 0x04,
            CommandText = 0x08,
            ToolTipText = 0x10,
            /// <summary>
            /// Selects which cached properties Update ever refreshes; features outside m_functions
            /// keep their default.
            /// </summary>
            All = IsEnabled | IsVisible | IsChecked | CommandText | ToolTipText,
        }

        /// <summary>
        /// Passed to AutoSet in Update, whose result decides whether CanExecuteChanged fires.
        /// </summary>
        public static readonly ATPropertyInfo IsEnabledProperty = ATPropertyInfo.Create<ATCommandVM>(c => c.IsEnabled);
        public static readonly ATPropertyInfo IsVisibleProperty = ATPropertyInfo.Create<ATCommandVM>(c => c.IsVisible);
        public static readonly ATPropertyInfo IsCheckedProperty = ATPropertyInfo.Create<ATCommandVM>(c => c.IsChecked);
        public static readonly ATPropertyInfo CommandTextProperty = ATPropertyInfo.Create<ATCommandVM>(c => c.CommandText);
        public static readonly ATPropertyInfo ToolTipTextProperty = ATPropertyInfo.Create<ATCommandVM>(c => c.ToolTipText);

        private readonly Func<object> m_getContext;
        private readonly SynchronizationContext m_syncContext;
        private readonly Function m_functions;
        /// <summary>
        /// Checked by Update so that updates posted before SmartDispose do nothing when they run.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Without a context getter Context is null, so the command is evaluated with a null
        /// parameter.
        /// </summary>
        public ATCommandVM(ATCommand a_command, SynchronizationContext a_syncContext = null)
            : this(a_command, null, a_syncContext, Function.All)
        {
        }

        /// <param name="a_getContext">Returns the parameter (context) the command is evaluated and executed with.</param>
        public ATCommandVM(ATCommand a_command, Func<object> a_getContext, SynchronizationContext a_syncContext, Function a_functions = Function.All)
        {
            Command = a_command ?? throw new ArgumentNullException(nameof(a_command));
            m_getContext = a_getContext;
            m_syncContext = a_syncContext;
            m_functions = a_functions;
            // The handler is attached before the first Update, and that first evaluation runs
            // inline on the constructing thread.
            Command.FeatureChanged += Command_FeatureChanged;
            Update(ATCommand.Feature.All);
        }

        public ATCommand Command { get; }

        /// <summary>
        /// Evaluated on every read; null when no getter was given.
        /// </summary>
        public object Context => m_getContext?.Invoke();

        [ATSupportPropertyChanged(true)]
        public bool IsEnabled { get => AutoGet(false); private set => AutoSet(value); }

        [ATSupportPropertyChanged(true)]
        public bool IsVisible { get => AutoGet(false); private set => AutoSet(value); }

        [ATSupportPropertyChanged(true)]
        public bool IsChecked { get => AutoGet(false); private set => AutoSet(value); }

        [ATSupportPropertyChanged(true)]
        public object CommandText { get => AutoGet<object>(); private set => AutoSet(value); }

        [ATSupportPropertyChanged(true)]
        public object ToolTipText { get => AutoGet<object>(); private set => AutoSet(value); }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Ignores the parameter and returns the value cached by the last Update.
        /// </summary>
        public bool CanExecute(object a_parameter) => IsEnabled;

        public void Execute(object a_parameter) => ExecuteAsync(a_parameter).Forget();

        public Task ExecuteAsync(object a_parameter = null)
        {
            // A null parameter falls back to the current Context.
            return Command.Execute(a_parameter ?? Context, null);
        }

        private void Command_FeatureChanged(object a_sender, ATEventArg<ATCommand.Feature> a_args)
        {
            var features = a_args.Data;
            // The feature flags are captured locally so the posted delegate uses this event's
            // value.
            if (m_syncContext == null || m_syncContext == SynchronizationContext.Current)
                Update(features);
            else
                m_syncContext.Post(_ => Update(features), null);
        }

        private void Update(ATCommand.Feature a_features)
        {
            if (m_disposed) return;
            // Read once so that all features of one update see the same context.
            var context = Context;
            // A change of either CanExecute or IsVisible re-evaluates IsEnabled; for example,
            // features = IsVisible refreshes both IsEnabled and IsVisible.
            if ((m_functions & Function.IsEnabled) != 0 && (a_features & (ATCommand.Feature.CanExecute | ATCommand.Feature.IsVisible)) != 0)
            {
                // CanExecuteChanged fires only when AutoSet reports true, so ICommand consumers
                // re-query CanExecute just then.
                if (AutoSet(Command.CanExecute(context, null), IsEnabledProperty))
                    ATCSServices.SaveInvoke(CanExecuteChanged, this, EventArgs.Empty);
            }
            if ((m_functions & Function.IsVisible) != 0 && (a_features & ATCommand.Feature.IsVisible) != 0)
                IsVisible = Command.IsVisible(context, null);
            if ((m_functions & Function.IsChecked) != 0 && (a_features & ATCommand.Feature.IsChecked) != 0)
                IsChecked = Command.IsChecked(context, null);
            if ((m_functions & Function.CommandText) != 0 && (a_features & ATCommand.Feature.CommandText) != 0)
                CommandText = Command.GetCommandText(context, null);
            if ((m_functions & Function.ToolTipText) != 0 && (a_features & ATCommand.Feature.ToolTipText) != 0)
                ToolTipText = Command.GetToolTipText(context, null);
        }

        /// <summary>
        /// Can be called more than once; only the first call detaches the handler, so the command's
        /// event no longer reaches this view model.
        /// </summary>
        public void SmartDispose()
        {
            if (m_disposed) return;
            m_disposed = true;
            Command.FeatureChanged -= Command_FeatureChanged;
        }
    }
}
