/*
 * Binds an ATCommand to a typed context and a toolbar, reading its checked, visible and enabled
 * state, text, tooltip and order once at construction. The full constructor first lets a
 * caller-supplied delegate fill the command data, so text overrides and mode flags are in place
 * before the state is read. Asynchronous execution asks the toolbar's FuncOnNewContext whether to
 * continue. The before and after hooks run the per-command action stored in the data and then the
 * toolbar-wide actions. Assigning CommandContext moves any registered observers to the new
 * context.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.Model
{
	public class XPCommand<TContext> : XPCommand
		where TContext : class
	{
		/// <summary>
		/// constructor
		/// </summary>
		internal XPCommand(ATCommand a_cmd, ATCommandId? a_id, bool a_strongReference, int a_group, ATCommandMode? a_cmdMode, XPCommandToolbar a_toolbar, TContext a_context, Action<TContext, ATCommandDataContainer> a_setCmdData, SynchronizationContext a_syncContext)
			: base(a_cmd, a_id, a_strongReference, a_group, a_cmdMode, a_toolbar, a_syncContext)
		{
			if (a_cmd == null) throw new ArgumentNullException("a_cmd");
			if (a_toolbar == null) throw new ArgumentNullException("a_toolbar");

			m_cmdContext = a_context;
			// Filling the command data here, before the state is read, is what lets the overrides
			// and mode flags below take effect.
			if (a_setCmdData != null)
				a_setCmdData(a_context, m_cmdData.CommandData);

			IsChecked = a_cmd.IsChecked(m_cmdContext, this);
			IsVisible = a_cmd.IsVisible(m_cmdContext, this);
			IsEnabled = a_cmd.CanExecute(m_cmdContext, this);

			// With the DisabledToUnvisible mode flag, a visible but disabled command is hidden.
			if (IsVisible && !IsEnabled && m_cmdData.CommandMode.HasFlag(ATCommandMode.DisabledToUnvisible)) IsVisible = false;

			// A value stored under the override key replaces the command's own text; otherwise
			// that text is the fallback.
			CommandText = m_cmdData.CommandData.GetValue<object>(XPCommand.DataOverrideCommandText, a_cmd.GetCommandText(m_cmdContext, this));
			ToolTipText = m_cmdData.CommandData.GetValue<object>(XPCommand.DataOverrideToolTipText, a_cmd.GetToolTipText(m_cmdContext, this));
			Order = a_cmd.GetOrder(m_cmdContext, this);

			TraceCommand("constructed");
		}

		/// <summary>
		/// constructor
		/// </summary>
		internal XPCommand(ATCommandId a_id, string a_cmdText, TContext a_context)
			: base(a_id)
		{
			m_cmdContext = a_context;
			CommandText = a_cmdText;
			IsEnabled = true;
			IsVisible = true;

			TraceCommand("constructed");
		}

		protected object m_cmdContext;

		/// <summary>
		/// async execute for default command
		/// </summary>
		/// <returns>if the command should continue</returns>
		protected override async Task<bool> OnBeginExecuteAsync()
		{
			// With no FuncOnNewContext the command continues; otherwise its awaited result
			// decides, resuming on the captured context.
			return (m_toolbar.FuncOnNewContext == null || await m_toolbar.FuncOnNewContext(m_toolbar, this).ConfigureAwait(true));
		}

		/// <summary>
		/// sync execute for default command
		/// </summary>
		protected override bool OnBeginExecute()
		{
			throw new NotSupportedException();
		}

		protected override void OnBeforeExecute()
		{
			Action<XPCommand> action;

			// The action stored in this command's data runs before the toolbar-wide action.
			if (m_cmdData.GetCommandData<Action<XPCommand>>(ActionOnBeforeExecute, out action) && action != null)
				action(this);

			if (m_toolbar.ActionOnBeforeExecute != null)
				m_toolbar.ActionOnBeforeExecute(m_toolbar, this);
		}

		protected override void OnAfterExecute()
		{
			if (m_toolbar.ActionOnAfterExecute != null)
				m_toolbar.ActionOnAfterExecute(m_toolbar, this);
		}

		public override XPCommandToolbar GetDropDownToolbar()
		{
			return null;
		}

		/// <summary>
		/// IsDropDown
		/// </summary>
		public override bool IsDropDown { get { return false; } }

		/// <summary>
		/// IsRoot
		/// </summary>
		public override bool IsRoot { get { return (m_toolbar.ParentToolbar == null); } }

		/// <summary>
		/// CommandContext
		/// </summary>
		public override object CommandContext
		{
			get { return m_cmdContext; }
			set 
			{ 
				// The observers are re-sourced before the field changes; a value that is not a
				// TContext becomes a null source through the as cast.
				if(m_observer != null)
					m_observer.ForEach(o => o.AddOrReplaceSource(value as TContext));

				m_cmdContext = value;
			}
		}

		/// <summary>
		/// ContextType
		/// </summary>
		public override Type ContextType { get { return typeof(TContext); } }

		/// <summary>
		/// ParentToolbar
		/// </summary>
		public override XPCommandToolbar ParentToolbar { get { return m_toolbar; } }
	}
}
