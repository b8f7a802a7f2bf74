#region Using Directives

using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Markup;
using CALBEREL.XPhone.Classes;

#endregion

namespace CALBEREL.XPhone.View.Views;

/// <summary>
///     Interaction logic for CtrlCallCenterSupervisorOverview.xaml
/// </summary>
public partial class CtrlCallCenterSupervisorOverview
{
    /// <summary>
    /// Wires the load handler that applies the enhanced focus visuals for keyboard users.
    /// </summary>
    public CtrlCallCenterSupervisorOverview()
    {
        InitializeComponent();
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    private void OnLoaded(object a_sender, RoutedEventArgs a_e)
    {
        // Apply enhanced focus visual style for keyboard navigation accessibility (Screenreader)
        AccessibilityHelper.ApplyEnhancedFocusVisualStyle(this);
    }

    /// <summary>
    /// Unhooks both handlers, so a control that is unloaded and then loaded again does not reapply
    /// the focus style.
    /// </summary>
    private void OnUnloaded(object a_sender, RoutedEventArgs a_e)
    {
        Loaded -= OnLoaded;
        Unloaded -= OnUnloaded;
    }

    #region Accessibility

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new CtrlCallCenterSupervisorOverviewAutomationPeer(this);
    }

    #endregion
    }

/// <summary>
/// This CtrlCallCenterSupervisorOverviewAutomationPeer class allows CALBEREL to manipulate the particular aspects of the
/// UI Automation tree that connects the object in the UI with automation clients.
/// </summary>
public class CtrlCallCenterSupervisorOverviewAutomationPeer : UserControlAutomationPeer
{
    public CtrlCallCenterSupervisorOverviewAutomationPeer(CtrlCallCenterSupervisorOverview a_owner) : base(a_owner)
    {
    }

    protected override string GetClassNameCore()
    {
        return "CtrlCallCenterSupervisorOverview";
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        // Exposed as a Group with a fixed localized name and help text, so screen readers announce
        // the panel as a single region.
        return AutomationControlType.Group;
    }

    protected override string GetNameCore()
    {
        return CALBEREL.XPhone.Properties.Resource.ScreenReader_CallCenterSupervisorOverview;
    }

    protected override string GetHelpTextCore()
    {
        return CALBEREL.XPhone.Properties.Resource.ScreenReader_CallCenterSupervisorOverviewHelpText;
    }
}
