using System;
using System.Collections.Generic;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Model.Converter;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Base class for any XPhone commands, may be used anywhere where <see cref="ICommand"/> can be used
	/// </summary>
	public abstract class XPCommand : ATPropertyChangedBase, ICommand, IATCommandData, IATSmartDisposable, IDisposable
	{
		public enum DropDownTypeEnum
		{
			/// <summary>
			/// For dropdown-button of executable command, the first subcommand that can be executed becomes first executable subcommand.
			/// </summary>
			Default,
			/// <summary>
			/// For dropdown-button of executable command, execution of first subcommand is enough. Otherwise execution of all subcommands needed.
			/// </summary>
			ExecuteFirstOnly,
			/// <summary>
			/// For dropdown-button of executable command, all subcommands are executed. Even if ExecuteFirstOnly would serve, all are executed.
			/// </summary>
			ExecuteAll
		}

		/// <summary>
		/// Only these command ids write trace output when their state changes; see TraceCommand.
		/// </summary>
		private static readonly IReadOnlyList<ATCommandId> m_traceCommands = new List<ATCommandId>() {
			ATCommandId.PresenceSetStatus,
			ATCommandId.CallContact,
			ATCommandId.Call,
			ATCommandId.CallConference,
			ATCommandId.WdsSharerStartPresentation,
			ATCommandId.xpCmd_ConferenceRoomEnd
		}.AsReadOnly();

		public static readonly ATPropertyInfo CommandTextProperty = ATPropertyInfo.Create<XPCommand>(c => c.CommandText, true, false);
		public static readonly ATPropertyInfo TooltipTextProperty = ATPropertyInfo.Create<XPCommand>(c => c.ToolTipText, true, false);
		public static readonly ATPropertyInfo OrderProperty = ATPropertyInfo.Create<XPCommand>(c => c.Order, true, false);
		public static readonly ATPropertyInfo IsCheckedProperty = ATPropertyInfo.Create<XPCommand>(c => c.IsChecked, true, false);
		public static readonly ATPropertyInfo IsEnabledProperty = ATPropertyInfo.Create<XPCommand>(c => c.IsEnabled, true, false);
		public static readonly ATPropertyInfo IsVisibleProperty = ATPropertyInfo.Create<XPCommand>(c => c.IsVisible, true, false);
		public static readonly ATPropertyInfo ExecuteExceptionProperty = ATPropertyInfo.Create<XPCommand>(c => c.ExecuteException, true, false);
		public static readonly ATPropertyInfo IsLongRunningProperty = ATPropertyInfo.Create<XPCommand>(c => c.IsLongRunning, true, false);

		public const string DataForNewContextOnExecute = "DataForNewContextOnExecute";

		/// <summary>
		/// XPCommand command data: Key for showing if the command should open in new context
		/// </summary>
		public const string DataTestNewContextOnExecute = "DataTestNewContextOnExecute";

		/// <summary>
		/// <see cref="XPCommand.ChangeCommandText"/>
		/// </summary>
		public const string DataOverrideCommandText = "DataOverrideCommandText";

		/// <summary>
		/// <see cref="XPCommand.ChangeToolTipText"/>
		/// </summary>
		public const string DataOverrideToolTipText = "DataOverrideToolTipText";

		public const string DataToolbarReference = "DataToolbarReference";

		public const string ActionOnBeforeExecute = "ActionOnBeforeExecute";

		/// <summary>
		/// Gets the ID of the parent tool- or menubar. May be Unknown, which means no parent toolbar. All default commands have a parent toolbar
		/// </summary>
		public XPCommandToolbarId ParentToolbarId => ParentToolbar == null ? XPCommandToolbarId.Unknown : ParentToolbar.ToolbarId;

		/// <summary>
		/// Command with which this instance was created, can be null
		/// </summary>
		private readonly WeakReference<ATCommand> m_cmdWeak;
		/// <summary>
		/// Command with which this instance was created, can be null
		/// </summary>
		private readonly ATCommand m_cmd;

		private int m_protectReentrace;

		protected readonly ATCommandData m_cmdData;

		protected readonly SynchronizationContext m_syncContext;

		protected readonly XPCommandToolbar m_toolbar;

		private readonly ATWeakEventManagerServices.ManagerType m_eventManager;

		protected ATThreadSafeList<ATPropertyObserver> m_observer;

		/// <summary>
		/// ID of command to execute / check features for in this instance.
		/// Is changeable later for multiple use cases, e.g. command acts as form for DZSearchCmd and RunAppointmentSearchCmd
		/// by switching Id from DZSearchCmd to RunAppointmentSearchCmd when appointment search enabled to centrally handle both cases.
		/// </summary>
		public ATCommandId CommandId { get; private set; }

		/// <summary>
		/// ID of icon to show for command. Connected to XPhone.Resources.Icons.XPIcons.
		/// </summary>
		[ATSupportPropertyChanged]
		public ATCommandId IconId
		{
			get => AutoGet(ATCommandId.None);
			protected set => AutoSet(value);
		}
		/// <summary>
		/// Command is checked, e.g. for toggle buttons
		/// </summary>
		[ATSupportPropertyChanged]
		public bool IsChecked
		{
			get => AutoGet(false);
			protected set => AutoSet(value);
		}
		/// <summary>
		/// Command is executable
		/// </summary>
		[ATSupportPropertyChanged]
		public bool IsEnabled
		{
			get
			{
				// While an execution guarded by m_protectReentrace is running, the command reports
				// itself disabled whatever value is stored. The stored value is kept, so it shows
				// again once the flag is cleared.
				if (m_protectReentrace != 0)
				{
					return false;
				}
				return AutoGet(false);
			}
			protected set => AutoSet(value);
		}
		/// <summary>
		/// Command is visible to user
		/// </summary>
		[ATSupportPropertyChanged]
		public bool IsVisible
		{
			get => AutoGet(true);
			protected set => AutoSet(value);
		}

		/// <summary>
		/// Text for command, may also be an object with custom rendering e.g. XPFlagTextControl
		/// </summary>
		[ATSupportPropertyChanged]
		public object CommandText
		{
			get => AutoGet<object>(default(object));
			protected set => AutoSet(value);
		}
		/// <summary>
		/// Tooltip for command, may also be an object with custom rendering e.g. XPFlagTextControl
		/// </summary>
		[ATSupportPropertyChanged]
		public object ToolTipText
		{
			get => AutoGet<object>(default(object));
			// A null tooltip is stored as an empty string, so the getter returns null only before
			// the first set.
			protected set => AutoSet(value != null ? value : string.Empty);
		}

		/// <summary>
		/// Group which command is in. Commands that should be visually separated from others get different groups.
		/// </summary>
		public int Group { get; private set; }
		/// <summary>
		/// Order of commands within a group in order to have custom logic.
		/// </summary>
		[ATSupportPropertyChanged]
		public int Order
		{
			get => AutoGet(0);
			protected set => AutoSet(value);
		}

		[ATSupportPropertyChanged]
		public Exception ExecuteException
		{
			get => AutoGet<Exception>(default(Exception));
			// The exception is converted for display before being stored, so the getter may return
			// a different object than the one assigned.
			protected set => AutoSet(XPExceptionToDisplayConverter.Convert(value, null));
		}

		[ATSupportPropertyChanged]
		public bool IsLongRunning
		{
			get => AutoGet(false);
			private set => AutoSet(value);
		}

		/// <summary>
		/// Gets the root toolbar of the parent toolbar, null if there is none.
		/// </summary>
		public XPCommandToolbar RootToolbar
		{
			get
			{
				try
				{
					if (ParentToolbar == null)
					{
						return null;
					}
					// Errors while resolving the root toolbar are logged and treated as "no root
					// toolbar".
					return XPCommandToolbar.GetRootToolbar(ParentToolbar) as XPCommandToolbar;
				}
				catch(Exception ex)
				{
					XPLog.Command.ERROR("XPCommand.RootToolbar.get: Exception {0}", ex);
					return null;
				}
			}
		}

		public bool IsDropDownVisible { get; private set; }

		/// <summary>
		/// Up to now awaiting call is not supported by command interface -> just do an async call and ignore it
		/// </summary>
		/// <param name="a_parameter"></param>
		public async void Execute(object a_parameter)
		{
			// Execute is async void because ICommand cannot return a task. ExecuteAsync catches
			// the command's own exceptions, so errors are reported through ExecuteException and
			// the command manager rather than thrown here.
			if (GetCommandExecuteWithAwaitAndContinueWithThreadPool())
			{
				await ExecuteAsync().ContinueWithThreadPool(false);
			}
			else
			{
				await ExecuteAsync().ConfigureAwait(true);
			}
		}
		/// <summary>
		/// Awaitable execute to be used in other code
		/// </summary>
		/// <returns></returns>
		public Task ExecuteAsync(bool? a_continueOnCapturedContext = null)
		{
			return ExecuteAsync<object>(a_continueOnCapturedContext);
		}

		public async Task<TResult> ExecuteAsync<TResult>(bool? a_continueOnCapturedContext = null)
		{
			if (CommandMode.HasFlag(ATCommandMode.ProtectReentrace))
			{
				// Sets the reentrancy flag from 0 to 1 atomically. A second call that starts while
				// one is still running, even from another thread, finds the flag already 1 and
				// returns default without running the command. Only commands whose mode includes
				// ProtectsReentrace take part.
				if (Interlocked.CompareExchange(ref m_protectReentrace, 1, 0) != 0)
				{
					return default(TResult);
				}
				// Tells bindings and CanExecute listeners to re-read the state. From this point
				// the getter and CanExecute both return false until the finally block clears the
				// flag.
				RaisePropertyChanged(IsEnabledProperty, IsEnabled, false);
				RaiseLocalCanExecuteChanged();
			}
			bool bIsLongRunningSet = false;
			try
			{
				// Clears the error from a previous run, both here and on the manager, so a stale
				// error is not shown after a successful run.
				ExecuteException = null;

				if (ParentToolbar != null && ParentToolbar.CommandManager != null)
				{
					ParentToolbar.CommandManager.CommandExecuteException = null;
				}

				// Drop-down commands use the synchronous begin hook. Commands whose mode is
				// exactly DropDown, not just a flag of it, use the async hook. If either hook
				// returns false, the command is not run and default is returned.
				if (IsDropDown)
				{
					if (!OnBeginExecute())
					{
						return default(TResult);
					}
				}
				else if (CommandMode == ATCommandMode.DropDown)
				{
					bool beginExecute = true;
					if (GetCommandExecuteWithAwaitAndContinueWithThreadPool(a_continueOnCapturedContext))
					{
						beginExecute = await OnBeginExecuteAsync().ContinueWithThreadPool(false);
					}
					else
					{
						beginExecute = await OnBeginExecuteAsync().ConfigureAwait(true);
					}
					if (!beginExecute)
					{
						return default(TResult);
					}
				}

				ATCommand cmd;
				// If the command was held weakly and has been collected, nothing runs and default
				// is returned. The hooks and logging for the run are skipped as well.
				if (TryGetCommand(out cmd))
				{
					OnBeforeExecute();

					XPLog.Command.INFO("XPCommand.ExecuteAsync: Executing command {0}", this);

					// special treatment for long-running commands. Handled by WaitingAnimation to hide all button while executing this command.
					if (XPToolbarDeclaration.m_longRunningCommands.Contains(cmd.CommandId))
					{
						bIsLongRunningSet = true;
						IsLongRunning = true;
						if (ParentToolbar != null && ParentToolbar.CommandManager != null)
						{
							ParentToolbar.CommandManager.CommandLongRunning = true;
						}
						else
						{
							XPLog.Command.WARNING("XPCommand.ExecuteAsync: Cannot set CommandManager.CommandLongRunning=true for command {0}", this);
						}
					}

					TResult ret = default(TResult);
					Task task = cmd.Execute(CommandContext, this);
					// A null task means nothing is awaited and OnAfterExecute is not called.
					if (task != null)
					{
						if (GetCommandExecuteWithAwaitAndContinueWithThreadPool(a_continueOnCapturedContext))
						{
							await task.ContinueWithThreadPool(false);
						}
						else
						{
							await task.ConfigureAwait(true);
						}
						// A result is only returned when the command's task is a Task<TResult> of
						// the requested type; otherwise the caller gets default.
						Task<TResult> generic = task as Task<TResult>;
						if (generic != null)
						{
							ret = generic.Result;
						}
						OnAfterExecute();
					}
					

					if (bIsLongRunningSet)
					{
						IsLongRunning = false;
						if (ParentToolbar != null && ParentToolbar.CommandManager != null)
						{
							ParentToolbar.CommandManager.CommandLongRunning = false;
						}
						else
						{
							XPLog.Command.WARNING("XPCommand.ExecuteAsync: Cannot set CommandManager.CommandLongRunning=false for command {0}", this);
						}
					}

					XPLog.Command.INFO("XPCommand.ExecuteAsync: Executing command {0} finished", this);

					return ret;
				}
			}
			catch (TargetInvocationException ex)
			{
				// Reflection-based invocation wraps the real error. The inner exception is the one
				// shown and logged, and the wrapper itself is used only when it has no inner
				// exception.
				ExecuteException = ex.InnerException != null ? ex.InnerException : ex;
				XPLog.Command.ERROR("XPCommand.ExecuteAsync: TargetInvocationException while executing command {0}: {1}", this, ExecuteException);

				if (bIsLongRunningSet)
				{
					IsLongRunning = false;
					if (ParentToolbar != null && ParentToolbar.CommandManager != null)
					{
						ParentToolbar.CommandManager.CommandLongRunning = false;
					}
					else
					{
						XPLog.Command.WARNING("XPCommand.ExecuteAsync: Cannot set CommandManager.CommandLongRunning=false for command {0}", this);
					}
				}

				if (ParentToolbar != null && ParentToolbar.CommandManager != null)
				{
					// The command data is copied, so changes made to this command's data later do
					// not alter what the manager received with the error.
					ATCommandData contextCopy = new ATCommandData();
					contextCopy.CommandData.CopyFrom(m_cmdData.CommandData);
					ParentToolbar.CommandManager.CommandExecuteException = new Tuple<Exception, IATCommandData>(ex, contextCopy);
					// we process the exception here so it is not getting actually unhandled
				}
				else
				{
					XPLog.Command.WARNING("XPCommand.ExecuteAsync: Cannot set CommandManager.CommandExecuteException for command {0}", this);
				}
				// no rethrow
			}
			catch (Exception ex)
			{
				ExecuteException = ex;
				XPLog.Command.ERROR("XPCommand.ExecuteAsync: Error while executing command {0}: {1}", this, ExecuteException);

				if (bIsLongRunningSet)
				{
					IsLongRunning = false;
					if (ParentToolbar != null && ParentToolbar.CommandManager != null)
					{
						ParentToolbar.CommandManager.CommandLongRunning = false;
					}
					else
					{
						XPLog.Command.WARNING("XPCommand.ExecuteAsync: Cannot set CommandManager.CommandLongRunning=false for command {0}", this);
					}
				}

				if (ParentToolbar != null && ParentToolbar.CommandManager != null)
				{
					ATCommandData contextCopy = new ATCommandData();
					contextCopy.CommandData.CopyFrom(m_cmdData.CommandData);
					ParentToolbar.CommandManager.CommandExecuteException = new Tuple<Exception, IATCommandData>(ExecuteException, contextCopy);
					// we process the exception here so it is not getting actually unhandled
				}
				else
				{
					XPLog.Command.WARNING("XPCommand.ExecuteAsync: Cannot set CommandManager.CommandExecuteException for command {0}", this);
				}
				// no rethrow
			}
			finally
			{
				if (CommandMode.HasFlag(ATCommandMode.ProtectReentrace))
				{
					// Clears the flag only if it is still 1. This is the single place that ends
					// the reentrancy block, so every return path inside the try must pass through
					// this finally.
					Interlocked.CompareExchange(ref m_protectReentrace, 0, 1);
					RaisePropertyChanged(IsEnabledProperty, false, IsEnabled);
					RaiseLocalCanExecuteChanged();
				}
			}
			return default(TResult);
		}

		protected abstract bool OnBeginExecute();
		protected abstract Task<bool> OnBeginExecuteAsync();
		protected abstract void OnBeforeExecute();
		protected abstract void OnAfterExecute();

		private bool GetCommandExecuteWithAwaitAndContinueWithThreadPool(bool? a_continueOnCapturedContext = null)
		{
			if(a_continueOnCapturedContext.HasValue)
			{
				// An explicit argument wins and is inverted. True means continue on the captured
				// context, so the method returns false and the caller stays on the context. False
				// means continue on the thread pool.
				return !a_continueOnCapturedContext.Value;
			}
			// With no argument, the command manager setting decides. A command without a toolbar
			// or manager always continues on the captured context.
			return ParentToolbar != null && ParentToolbar.CommandManager != null && ParentToolbar.CommandManager.CommandExecuteWithAwaitAndContinueWithThreadPool;
		}

		protected bool TryGetCommand(out ATCommand a_cmd)
		{
			// Exactly one of m_cmd and m_cmdWeak is set by the main constructor. With a weak
			// reference, the command is gone as soon as its target has been collected.
			a_cmd = m_cmd;
			if(m_cmdWeak != null)
			{
				if (!m_cmdWeak.TryGetTarget(out a_cmd))
				{
					return false;
				}
			}
			return a_cmd != null;
		}

		internal void TraceCommand(string a_message)
		{
			if(!m_traceCommands.Contains(CommandId))
			{
				return;
			}
			XPLog.Command.TRACE("{0}: {1}", a_message, this);
		}

		protected XPCommand(ATCommand a_cmd, ATCommandId? a_id, bool a_strongReference, int a_group, ATCommandMode? a_cmdMode, XPCommandToolbar a_toolbar, SynchronizationContext a_syncContext)
		{
			if (a_cmd == null)
			{
				throw new ArgumentNullException(nameof(a_cmd));
			}
			if (a_toolbar == null)
			{
				throw new ArgumentNullException(nameof(a_toolbar));
			}

			// A weak reference lets the underlying command be collected while this UI wrapper
			// still exists. A strong reference keeps it alive for as long as this wrapper lives.
			if (a_strongReference)
			{
				m_cmd = a_cmd;
			}
			else
			{
				m_cmdWeak = new WeakReference<ATCommand>(a_cmd);
			}
			CommandId = a_cmd.CommandId;
			// An explicit id replaces the command's own id, so one command instance can serve
			// under another id.
			if (a_id != null)
			{
				CommandId = a_id.Value;
			}
			IconId = ATCommandId.None;
			m_syncContext = a_syncContext;
			m_toolbar = a_toolbar;
			m_cmdData = new ATCommandData(a_cmdMode, a_toolbar.ToolbarData);
			
			Group = a_group;
			// Feature changes are subscribed through a weak event manager, so the command does not
			// keep this wrapper alive. SmartDispose removes the handler using the same manager
			// type.
			m_eventManager = ATWeakEventManager<ATCommand, ATEventArg<ATCommand.Feature>>.AddHandler(a_cmd, "FeatureChanged",
				new EventHandler<ATEventArg<ATCommand.Feature>>(OnFeatureChanged), ATWeakEventManagerServices.ManagerType.Atlas);
		}

		protected XPCommand(ATCommandId a_id)
		{
			m_toolbar = null;
			m_cmd = null;
			m_cmdWeak = null;
			CommandId = a_id;
			IconId = ATCommandId.None;
			Group = 0;

			IsLongRunning = false;
		}

		public override string ToString()
		{
			// Reads the stored tooltip value directly rather than through the property getter.
			object tooltip = AutoGet<object>(TooltipTextProperty, null);
			return string.Format("XPCommand(Id={0}, Context={8}, Order={1}/{2}, Visible={3}, Enabled={4}, CmdText={5}, Tooltip={6}, Checked={7}, IsDropDown={9}, IsRoot={10}, IsLongRunning={11})",
				CommandId, Group, Order, IsVisible, IsEnabled, CommandText, tooltip, IsChecked, ContextType, IsDropDown, IsRoot, XPToolbarDeclaration.m_longRunningCommands.Contains(CommandId));
		}

		/// <summary>
		/// Raised when <see cref="CanExecute(object)"/> may result in other timing. Should actually never be raised.
		/// </summary>
		public event EventHandler CanExecuteChanged;

		protected void RaiseLocalCanExecuteChanged()
		{
			if (m_syncContext != null)
			{
				// Posting runs the handlers later on the context's thread, so they do not run
				// inside the caller's current call.
				m_syncContext.Post(x => ATCSServices.SaveInvoke(CanExecuteChanged, this, EventArgs.Empty), null);
			}
			else
			{
				ATCSServices.SaveInvoke(CanExecuteChanged, this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Unlike <see cref="ICommand.CanExecuteChanged"/> this calls <see cref="ATCommand.RaiseCanExecuteChanged"/> which forces to recheck <see cref="ICommand.CanExecute(object)"/> and
		/// raise <see cref="ICommand.CanExecuteChanged"/> in consequence.
		/// </summary>
		protected void RaiseCanExecuteChanged()
		{
			try
			{
				ATCommand cmd;
				if (TryGetCommand(out cmd))
				{
					cmd.RaiseCanExecuteChanged();
				}
			}
			catch (Exception ex)
			{
				XPLog.Command.ERROR("XPCommand.RaiseCanExecuteChanged: Error in command {0}: {1}", this, ex);
			}
		}

		public bool CanExecute(object a_parameter)
		{
			try
			{
				// Same reentrancy rule as IsEnabled: the command cannot be executed while its own
				// run is active.
				if (m_protectReentrace != 0)
				{
					return false;
				}
				ATCommand cmd;
				if (TryGetCommand(out cmd))
				{
					return cmd.CanExecute(CommandContext, this);
				}
			}
			catch (Exception ex)
			{
				XPLog.Command.ERROR("XPCommand.CanExecute: Error in command {0}: {1}", this, ex);
			}
			return false;
		}

		#region Feature changes

		/// <summary>
		/// Raises a change of the given features (<see cref="ATCommand.Feature"/>) for this command instance.
		/// </summary>
		/// <param name="a_features">Flags of <see cref="ATCommand.Feature"/> to check again.</param>
		public void RaiseFeaturesChanged(ATCommand.Feature a_features = ATCommand.Feature.All)
		{
			try
			{
				ATCommand cmd;
				if (TryGetCommand(out cmd))
				{
					cmd.RaiseFeaturesChanged(a_features);
				}
			}
			catch (Exception ex)
			{
				XPLog.Command.ERROR("XPCommand.RaiseFeaturesChanged: Error in command {0}: {1}", this, ex);
			}
		}

		/// <summary>
		/// Handles feature changes to properly adjust any own properties such as <see cref="CommandText"/>
		/// </summary>
		private void OnFeatureChanged(object a_sender, ATEventArg<ATCommand.Feature> a_args)
		{
			ATCommand cmd = (ATCommand)a_sender;
			if (cmd == null)
			{
				return;
			}

			// Property notifications are batched until the block ends, so the UI sees one
			// consistent update. The count of pending changes is compared at the end so that
			// "changed" is traced only when some value actually changed.
			using (SuspendPropertyChanged())
			{
				int beforeChanges = GetPendingChanges();

				if (a_args.Data.HasFlag(ATCommand.Feature.IsChecked))
				{
					IsChecked = cmd.IsChecked(CommandContext, this);
				}
				bool? canExecute = null;
				// CanExecute is computed once and shared, because visibility can depend on it when
				// the mode includes HideIfDisabled.
				if(a_args.Data.HasFlag(ATCommand.Feature.CanExecute) || a_args.Data.HasFlag(ATCommand.Feature.IsVisible))
				{
					canExecute = cmd.CanExecute(CommandContext, this);
				}
				if (a_args.Data.HasFlag(ATCommand.Feature.IsVisible))
				{
					bool isVisible = cmd.IsVisible(CommandContext, this);
					// With HideIfDisabled, a command that is visible but cannot execute is hidden
					// instead of greyed out.
					if (isVisible && !canExecute.GetValueOrDefault(IsEnabled) && CommandMode.HasFlag(ATCommandMode.DisabledToUnvisible))
					{
						isVisible = false;
					}
					IsVisible = isVisible;
				}
				if (canExecute.HasValue)
				{
					IsEnabled = canExecute.Value;

					// Listeners are posted to the sync context when one is given, so the event is
					// raised on that context's thread and not on the thread that raised the
					// feature change.
					if (m_syncContext != null)
					{
						m_syncContext.Post(x => ATCSServices.SaveInvoke(CanExecuteChanged, this, EventArgs.Empty), null);
					}
					else
					{
						ATCSServices.SaveInvoke(CanExecuteChanged, this, EventArgs.Empty);
					}
				}
				if (a_args.Data.HasFlag(ATCommand.Feature.CommandText))
				{
					// A text set through ChangeCommandText is stored under
					// DataOverrideCommandText. It takes precedence over the command's own text on
					// every refresh.
					CommandText = m_cmdData.CommandData.GetValue<object>(DataOverrideCommandText, cmd.GetCommandText(CommandContext, this), false, false);
				}
				if (a_args.Data.HasFlag(ATCommand.Feature.ToolTipText))
				{
					// The same override rule applies to the tooltip, using
					// DataOverrideToolTipText.
					ToolTipText = m_cmdData.CommandData.GetValue<object>(DataOverrideToolTipText, cmd.GetToolTipText(CommandContext, this), false, false);
				}
				if (a_args.Data.HasFlag(ATCommand.Feature.Order))
				{
					Order = cmd.GetOrder(CommandContext, this);
				}

				if (beforeChanges != GetPendingChanges())
				{
					TraceCommand("changed");
				}
			}

		}
		#endregion

		public ATCommandMode CommandMode => m_cmdData.CommandMode;
		/// <summary>
		/// Creates or overwrites command-data with the given key using the given value. Note: The value is not clones!
		/// </summary>
		/// <typeparam name="TValue">The type of the value.</typeparam>
		/// <param name="a_key">The a_key to use.</param>
		/// <param name="a_value">The a_value to set.</param>
		/// <exception cref="System.ArgumentNullException">a_key</exception>
		public void SetCommandData<TValue>(string a_key, TValue a_value)
		{
			m_cmdData.SetCommandData(a_key, a_value);
		}

		/// <summary>
		/// Gets the value for the given command-data and returns the default if either no value is stored or the value has the wrong type.
		/// </summary>
		/// <typeparam name="TValue">The type of the value.</typeparam>
		/// <param name="a_key">The key to use.</param>
		/// <param name="a_defaultValue">The value to use if the command-data is empty.</param>
		/// <param name="a_verifyKey">Should a missing key raise an exception?</param>
		/// <returns>The stored value or the default.</returns>
		/// <exception cref="System.ArgumentNullException"></exception>
		/// <exception cref="System.Collections.Generic.KeyNotFoundException">key not exists.</exception>
		public TValue GetCommandData<TValue>(string a_key, TValue a_defaultValue = default(TValue), bool a_verifyKey = false)
		{
			return m_cmdData.GetCommandData<TValue>(a_key, a_defaultValue, a_verifyKey);
		}

		/// <summary>
		/// Gets the value for the given command-data and returns the default if either no value is stored or the value has the wrong type.
		/// </summary>
		/// <typeparam name="TValue">The type of the value.</typeparam>
		/// <param name="a_key">The key to use.</param>
		/// <param name="a_defaultValue">The value to use if the command-data is empty.</param>
		/// <param name="a_verifyKey">Should a missing key raise an exception?</param>
		/// <returns>The stored value or the default.</returns>
		/// <exception cref="System.ArgumentNullException"></exception>
		/// <exception cref="System.Collections.Generic.KeyNotFoundException">key not exists.</exception>
		public TValue GetCommandData<TValue>(string a_key, Func<TValue> a_defaultValue, bool a_verifyKey = false)
		{
			return m_cmdData.GetCommandData<TValue>(a_key, a_defaultValue, a_verifyKey);
		}

		public bool GetCommandData<TValue>(string a_key, out TValue a_value)
		{
			return m_cmdData.GetCommandData<TValue>(a_key, out a_value);
		}

		/// <summary>
		/// Creates or overwrites command-data with the given key using the given value. Note: The value is not clones!
		/// </summary>
		/// <typeparam name="TValue">The type of the value.</typeparam>
		/// <param name="a_key">The key to use.</param>
		/// <param name="a_value">The value to set.</param>
		/// <exception cref="System.ArgumentNullException">key</exception>
		public void SetToolbarData<TValue>(string a_key, TValue a_value)
		{
			m_cmdData.SetToolbarData(a_key, a_value);
		}

		public bool GetToolbarData<TValue>(string a_key, out TValue a_value, bool a_searchParents = false)
		{
			return m_cmdData.GetToolbarData<TValue>(a_key, out a_value, a_searchParents);
		}

		/// <summary>
		/// Gets the value for the given toolbar-data and returns the default if either no value is stored or the value has the wrong type.
		/// </summary>
		/// <typeparam name="TValue">The type of the value.</typeparam>
		/// <param name="a_key">The key to use.</param>
		/// <param name="a_defaultValue">The default value.</param>
		/// <param name="a_verifyKey">Should a missing key raise an exception?</param>
		/// <param name="a_searchParents">Should parent containers be searched if the key is not set for the current one?</param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentNullException">key</exception>
		/// <exception cref="System.Collections.Generic.KeyNotFoundException">key not exists.</exception>
		public TValue GetToolbarData<TValue>(string a_key, TValue a_defaultValue = default(TValue), bool a_verifyKey = false, bool a_searchParents = false)
		{
			return m_cmdData.GetToolbarData<TValue>(a_key, a_defaultValue, a_verifyKey, a_searchParents);
		}

		/// <summary>
		/// Gets the value for the given toolbar-data and returns the default if either no value is stored or the value has the wrong type.
		/// </summary>
		/// <typeparam name="TValue">The type of the value.</typeparam>
		/// <param name="a_key">The key to use.</param>
		/// <param name="a_defaultValue">The value to use if the toolbar-data is empty.</param>
		/// <param name="a_verifyKey">Should a missing key raise an exception?</param>
		/// <param name="a_searchParents">Should parent containers be searched if the key is not set for the current one?</param>
		/// <returns>The stored value or the default.</returns>
		/// <exception cref="System.ArgumentNullException"></exception>
		/// <exception cref="System.Collections.Generic.KeyNotFoundException">key not exists.</exception>
		public TValue GetToolbarData<TValue>(string a_key, Func<TValue> a_defaultValue, bool a_verifyKey = false, bool a_searchParents = false)
		{
			return m_cmdData.GetToolbarData<TValue>(a_key, a_defaultValue, a_verifyKey, a_searchParents);
		}

		/// <summary>
		/// Removes the command-data with the given key from the Command-Data.
		/// </summary>
		/// <param name="a_key">The key to use.</param>
		/// <exception cref="System.ArgumentNullException">a_key</exception>
		public void RemoveCommandData(string a_key)
		{
			m_cmdData.RemoveCommandData(a_key);
		}
		/// <summary>
		/// Removes the toolbar-data with the given key from the Toolbar-Data.
		/// </summary>
		/// <param name="a_key">The key to use.</param>
		/// <exception cref="System.ArgumentNullException">a_key</exception>
		public void RemoveToolbarData(string a_key)
		{
			m_cmdData.RemoveToolbarData(a_key);
		}
		/// <summary>
		/// Creates a snapshot (deep copy) of all command-data.
		/// </summary>
		/// <returns>A snapshot of the command-data with all items copied using <see cref="ATReflectionHelper.CreateDeepCopy{T}(T)"/>.</returns>
		public ATCommandDataContainer SnapshotCommandData()
		{
			return m_cmdData.SnapshotCommandData();
		}

		/// <summary>
		/// Creates a snapshot (deep copy) of all toolbar-data.
		/// </summary>
		/// <returns>A snapshot of the toolbar-data with all items copied using <see cref="ATReflectionHelper.CreateDeepCopy{T}(T)"/>.</returns>
		public ATCommandDataContainer SnapshotToolbarData()
		{
			return m_cmdData.SnapshotToolbarData();
		}

		/// <summary>
		/// Used in XAML designer
		/// </summary>
		/// <param name="a_id"></param>
		/// <param name="a_cmdText"></param>
		/// <returns></returns>
		public static XPCommand CreateDummyCommand(ATCommandId a_id, string a_cmdText)
		{
			return new XPCommand<XPEmptyContext>(a_id, a_cmdText, new XPEmptyContext());
		}

		/// <summary>
		/// Changing the command text.
		/// </summary>
		/// <param name="a_value">Text to display.</param>
		public void ChangeCommandText(object a_value)
		{
			CommandText = a_value;
			// The override is also stored in command data so that a later feature refresh does not
			// replace the text set here.
			SetCommandData(DataOverrideCommandText, a_value);
		}
		/// <summary>
		/// Changing the command tooltip.
		/// </summary>
		/// <param name="a_value">ToolTip to display.</param>
		public void ChangeToolTipText(object a_value)
		{
			ToolTipText = a_value;
			// Stored for the same reason as the command text, so a later refresh keeps this
			// tooltip.
			SetCommandData(DataOverrideToolTipText, a_value);
		}
		/// <summary>
		/// Changing the command icon.
		/// </summary>
		/// <param name="a_value">Icon to display.</param>
		public void ChangeIconId(ATCommandId a_value)
		{
			IconId = a_value;
		}
		/// <summary>
		/// Sets visibility of the drop down button.
		/// </summary>
		/// <param name="a_value">The visibility.</param>
		public void SetIsDropDownVisible(bool a_value)
		{
			IsDropDownVisible = a_value;
		}


		/// <summary>
		/// Returns the drop down toolbar which contains all possible commands.
		/// </summary>
		/// <returns>Instance of <see cref="XPCommandToolbar"/>, usually a new instance.</returns>
		/// <exception cref="System.InvalidOperationException">Drop down is not active.</exception>
		public abstract XPCommandToolbar GetDropDownToolbar();

		/// <summary>
		/// Gets value indicating whether this instance has an active drop down button.
		/// </summary>
		public abstract bool IsDropDown { get; }

		/// <summary>
		/// Checks if this command belongs to a tool- or menubar that is a root toolbar.
		/// </summary>
		public abstract bool IsRoot { get; }

		/// <summary>
		/// Contextual toolbar for this command. Set by toolbar when creation is finished and per <see cref="XPToolbarDeclaration"/>
		/// </summary>
		public abstract XPCommandToolbar ParentToolbar { get; }

		/// <summary>
		/// Any objected relevant for the context of the owning toolbar, gets passed to Command.CanExecute/Execute
		/// </summary>
		public abstract object CommandContext { get; set; }

		/// <summary>
		/// Gets the type of the current <see cref="CommandContext"/> this command is bound to, returns null if none is bound.
		/// </summary>
		public abstract Type ContextType { get; }


		#region Observer

		public void AddAnyObserver(Action<ATPropertyObserver> a_initObserver)
		{
			if (a_initObserver == null)
			{
				throw new ArgumentNullException(nameof(a_initObserver));
			}
			if (m_observer == null)
			{
				// The list is created lazily. CompareExchange makes sure that when threads race,
				// only one list is kept and observers added by the others are not lost.
				Interlocked.CompareExchange(ref m_observer, new ATThreadSafeList<ATPropertyObserver>(), null);
			}
			if (m_observer == null)
			{
				throw new InvalidOperationException();
			}
			// The observer is created weak and bound to the same sync context, and the caller
			// configures it before the change handler is attached. Any observed change triggers a
			// full feature refresh.
			ATPropertyObserver observer = ATPropertyObserver.CreateWeak(ATPropertyObserver.SourceReference.Weak, m_syncContext, true, true);
			a_initObserver(observer);
			observer.RegisterAnyChangeHandler(AnyChanged);
			m_observer.Add(observer);
			// Refreshes all features at once, so state that depends on the new observer is correct
			// right away.
			RaiseFeaturesChanged();
		}

		public void AddContextObserver<TContext>(params ATPropertyInfo[] a_contextObserver)
			where TContext : class
		{
			if (m_observer == null)
			{
				Interlocked.CompareExchange(ref m_observer, new ATThreadSafeList<ATPropertyObserver>(), null);
			}
			if (m_observer == null)
			{
				throw new InvalidOperationException();
			}
			ATPropertyObserver observer = ATPropertyObserver.CreateWeak(ATPropertyObserver.SourceReference.Weak, m_syncContext, true, true);

			// When no properties are given, all properties of TContext are observed.
			if (a_contextObserver == null || a_contextObserver.Count() == 0)
			{
				observer.TryRegisterPropertiesHandler<TContext>(ContextChanged);
			}
			else
			{
				a_contextObserver.ForEach(p => observer.TryRegisterHandler<TContext>(p, ContextChanged));
			}

			// Observes whatever CommandContext holds at this moment. A context assigned later is
			// not picked up by this observer.
			observer.TryAddSource<object>(CommandContext, ATPropertyObserver.SourceReference.Default);

			m_observer.Add(observer);
			RaiseFeaturesChanged();
		}

		public void AddContextObserver<TContext>(TContext a_context, params ATPropertyInfo[] a_contextObserver)
			where TContext : class
		{
			if (m_observer == null)
			{
				Interlocked.CompareExchange(ref m_observer, new ATThreadSafeList<ATPropertyObserver>(), null);
			}
			if (m_observer == null)
			{
				throw new InvalidOperationException();
			}
			ATPropertyObserver observer = ATPropertyObserver.CreateWeak(ATPropertyObserver.SourceReference.Weak, m_syncContext, true, true);

			if (a_contextObserver == null || a_contextObserver.Count() == 0)
			{
				observer.TryRegisterPropertiesHandler<TContext>(ContextChanged);
			}
			else
			{
				a_contextObserver.ForEach(p => observer.TryRegisterHandler<TContext>(p, ContextChanged));
			}

			// Observes the given object rather than the current CommandContext.
			observer.TryAddSource(a_context, ATPropertyObserver.SourceReference.Default);

			m_observer.Add(observer);
			RaiseFeaturesChanged();
		}

		private void AnyChanged()
		{
			RaiseFeaturesChanged();
		}

		private void ContextChanged(object a_source, object a_change)
		{
			RaiseFeaturesChanged();
		}

		public void Dispose() => SmartDispose();

		public void SmartDispose()
		{
			try
			{
				ATCommand cmd;
				if (TryGetCommand(out cmd))
				{
					ATWeakEventManager<ATCommand, ATEventArg<ATCommand.Feature>>.RemoveHandler(cmd, "FeatureChanged",
						new EventHandler<ATEventArg<ATCommand.Feature>>(OnFeatureChanged), m_eventManager);
				}

				// Disposes every observer added through the Add methods. Exceptions during
				// disposal are swallowed.
				m_observer.SafeDisposeAll(null);

			}
			catch
			{ }
		}
		#endregion
	}
}
