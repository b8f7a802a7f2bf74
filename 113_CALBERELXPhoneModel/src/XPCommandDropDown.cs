/*
 * Models a command that opens a child toolbar, created through the parent toolbar's command
 * manager, and picks its behaviour from a DropDownType looked up by the new toolbar's id. In
 * ExecuteAll mode the child commands are built once in the constructor and observed, so this
 * command's visibility and enabled state follow its children, and executing it runs every visible,
 * enabled child. In the other modes the child toolbar is rebuilt on each execution.
 * ExecuteFirstOnly then runs a lone available child directly instead of showing the list.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.Model
{
	public class XPCommandDropDown<TContext> : XPCommand<TContext>
		where TContext : class
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="XPCommandDropDown{TContext}"/> class.
		/// </summary>
		internal XPCommandDropDown(ATCommand a_cmd, ATCommandId? a_id, bool a_strongReference, int a_group, XPCommandToolbar a_toolbar, TContext a_context, XPCommandToolbarId a_newToolbarId, Action<TContext, ATCommandDataContainer> a_setCmdData, Action<TContext, ATCommandDataContainer> a_setToolbarData, SynchronizationContext a_syncContext)
			: base(a_cmd, a_id, a_strongReference, a_group, null, a_toolbar, a_context, a_setCmdData, a_syncContext)
		{
			if (a_toolbar == null) throw new ArgumentNullException("a_toolbar");
			if (a_toolbar.CommandManager == null) throw new ArgumentNullException("a_toolbar.CommandManager");

			SetIsDropDownVisible(true);
			DropDownType = DropDownTypeEnum.Default;

			DropDownTypeEnum dropdownType;
			// Toolbar ids without an entry in the declaration table keep the Default type set just
			// above.
			if (XPToolbarDeclaration.m_toolbarTypes.TryGetValue(a_newToolbarId, out dropdownType))
			{
				DropDownType = dropdownType;
			}

			m_setToolbarData = a_setToolbarData;

			// The child toolbar is created whatever the type, so CommandToolbar is never null
			// after construction.
			CommandToolbar = a_toolbar.CommandManager.CreateDropDownCommandToolbar<TContext>(a_newToolbarId, a_toolbar, m_syncContext);

			if (DropDownType == DropDownTypeEnum.ExecuteAll)
			{
				m_commandobserver = ATPropertyObserver.CreateWeak(ATPropertyObserver.SourceReference.Weak, a_syncContext, true, true);

				// The toolbar data is filled before GetCommands so the commands are built from it;
				// this happens only once in ExecuteAll mode.
				if (m_setToolbarData != null) m_setToolbarData(a_context, CommandToolbar.ToolbarData);

				CommandToolbar.GetCommands(m_cmdContext as TContext);

				m_commandobserver.RegisterHandler<XPCommand>(XPCommand.IsVisibleProperty, (XPCommand s, PropertyChangedEventArgs c) => RefreshVisible());
				m_commandobserver.RegisterHandler<XPCommand>(XPCommand.IsEnabledProperty, (XPCommand s, PropertyChangedEventArgs c) => RefreshEnabled());

				// Every child is added as an observed source, so a change to any child's IsVisible
				// or IsEnabled recomputes this command's state.
				CommandToolbar.Collection.ForEach((c) => m_commandobserver.TryAddSource(c));

				// The initial refresh is needed because the handlers only fire on later changes.
				RefreshVisible();
				RefreshEnabled();
			}
		}

		private void RefreshVisible()
		{
			bool isVisible = false;

			ATCommand actualCommand;
			if (TryGetCommand(out actualCommand))
				isVisible = actualCommand.IsVisible(m_cmdContext, this);

			// Visible only if the wrapped command is visible and at least one child is; for
			// example, children [false, true] aggregate to true, while an empty collection gives
			// false.
			IsVisible = isVisible && CommandToolbar.Collection.Aggregate(false, (ret, x) => (ret || x.IsVisible));
		}

		private void RefreshEnabled()
		{
			bool isEnabled = false;

			ATCommand actualCommand;
			if (TryGetCommand(out actualCommand))
				isEnabled = actualCommand.CanExecute(m_cmdContext, this);

			// Same rule as visibility: with no enabled child, the drop-down itself is disabled.
			IsEnabled = isEnabled && CommandToolbar.Collection.Aggregate(false, (ret, x) => (ret || x.IsEnabled));
		}

		protected override bool OnBeginExecute()
		{
			if (DropDownType != DropDownTypeEnum.ExecuteAll)
			{
				// The toolbar and its data are cleared first so that commands from an earlier
				// context do not linger before rebuilding for the current context.
				CommandToolbar.Clear();
				CommandToolbar.ToolbarData.Clear(false);

				if (m_setToolbarData != null) m_setToolbarData(m_cmdContext as TContext, CommandToolbar.ToolbarData);

				CommandToolbar.GetCommands(m_cmdContext as TContext);
			}

			if (DropDownType == DropDownTypeEnum.ExecuteFirstOnly)
			{
				// The list is taken before anything executes, and the command runs directly only
				// when exactly one child qualifies; with zero or several, control falls through to
				// ActionOnDropDown.
				var cmds = CommandToolbar.Collection.Where(cmd => cmd.IsVisible && cmd.IsEnabled).ToList();

				if (cmds.Count == 1)
				{
					cmds.First().Execute(null);
					return false;
				}
			}
			else if (DropDownType == DropDownTypeEnum.ExecuteAll)
			{
				// Execution returns right after the children run, so ActionOnDropDown is not
				// invoked in this mode.
				var cmds = CommandToolbar.Collection.Where(cmd => cmd.IsVisible && cmd.IsEnabled).ToList();

				foreach (var cmd in cmds)
					cmd.Execute(null);

				return false;
			}

			if (CommandToolbar.ActionOnDropDown != null)
				CommandToolbar.ActionOnDropDown(CommandToolbar);

			// Every path returns false.
			return false;
		}

		/// <summary>
		/// async execute
		/// </summary>
		protected override Task<bool> OnBeginExecuteAsync()
		{
			throw new NotSupportedException();
		}

		public XPCommandToolbar<TContext> CommandToolbar { get; private set; }

		/// <summary>
		/// IsDropDown
		/// </summary>
		public override bool IsDropDown { get { return true; } }

		/// <summary>
		/// DropDownType
		/// </summary>
		public DropDownTypeEnum DropDownType { get; private set; }

		private readonly ATPropertyObserver m_commandobserver;
		private readonly Action<TContext, ATCommandDataContainer> m_setToolbarData;

		private static readonly ATCommand m_atCmdDummy = new ATCommand(
			ATCommandId.DropDownDummy,
			null,
			null,
			(a_cd) => false,
			(a_cd) => false,
			null,
			(a_cd) => "DropDown-Dummy",
			null);

		public override XPCommandToolbar GetDropDownToolbar()
		{
			return CommandToolbar;
		}
	}
}
