#region Using Directives

using System;
using System.Windows;
using System.Windows.Automation.Peers;

#endregion

namespace CALBEREL.XPhone.View.Views;

/// <summary>
/// Custom AutomationPeer for MeetingToast that recognizes the type as a Window.
/// This improves accessibility by providing screen readers with proper semantic information.
/// </summary>
public class MeetingToastAutomationPeer : WindowAutomationPeer
{
    public MeetingToastAutomationPeer(MeetingToast owner)
        : base(owner)
    {
    }

    protected override string GetClassNameCore()
    {
        // Fixed class name that UI Automation clients can use to identify this window type.
        return "MeetingToast";
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Window;
    }

    /// <summary>
    /// Uses the announcement set by AnnounceNotification once it exists, and falls back to the
    /// generic notification text before then.
    /// </summary>
    protected override string GetNameCore()
    {
        String name = System.Windows.Automation.AutomationProperties.GetName((MeetingToast)Owner);
        if (String.IsNullOrEmpty(name))
        {
            return CALBEREL.XPhone.Properties.Resource.ScreenReader_MeetingToastMeetingNotification;
        }
        return name;
    }

    protected override string GetHelpTextCore()
    {
        return CALBEREL.XPhone.Properties.Resource.ScreenReader_MeetingToastHelpText;
    }

    protected override string GetItemTypeCore()
    {
        return "Notification";
    }
}
