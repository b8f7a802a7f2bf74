using CALBEREL.XPhone.Properties;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CALBEREL.XPhone.View.Views
{
	/// <summary>
	/// Automation peer for CtrlContacts to provide screen reader context
	/// </summary>
	public class CtrlContactsAutomationPeer : UserControlAutomationPeer
	{
		private readonly CtrlContacts _owner;

		public CtrlContactsAutomationPeer(CtrlContacts owner) : base(owner)
		{
			_owner = owner;
		}

		protected override string GetClassNameCore()
		{
			return "ContactsControl";
		}

		protected override string GetNameCore()
		{
			// Try to get filter description from ViewModel
			var viewModel = _owner.DataContext as ViewModel.ViewModels.CtrlContactsViewModel;
			if (viewModel != null)
			{
				// A null Data list counts as zero contacts, so the announced name still carries a
				// count.
				var count = viewModel.Data?.Count ?? 0;
				
				// An empty filter selects the count-only text; otherwise the filter text is placed
				// before the count.
				if (string.IsNullOrEmpty(viewModel.Filter))
				{
					return string.Format(Resource.ScreenReader_ContactsControlWithCount, count);
				}
				else
				{
					return string.Format(Resource.ScreenReader_ContactsControlWithFilter, viewModel.Filter, count);
				}
			}

			// Without the expected view model as DataContext, the name carries neither count nor
			// filter.
			return Resource.ScreenReader_ContactsControl;
		}

		protected override string GetHelpTextCore()
		{
			return Resource.ScreenReader_ContactsControlHelp;
		}

		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			return AutomationControlType.List;
		}

		protected override bool IsControlElementCore()
		{
			return true;
		}

		protected override bool IsContentElementCore()
		{
			return true;
		}

		public override object GetPattern(PatternInterface patternInterface)
		{
			// Selection requests are answered by the base lookup, as this peer provides no
			// selection pattern of its own.
			return base.GetPattern(patternInterface);
		}
	}
}
