// Stand-in for the COM interop of Windows' native UI Automation (UIAutomationCore; a host, not served).
// There is no desktop of native windows here: ElementFromHandle finds no element for a window handle.
using System;

namespace interop.UIAutomationCore
{
    public interface IUIAutomationElement
    {
        object GetCurrentPattern(int patternId);
    }

    public interface IUIAutomationLegacyIAccessiblePattern
    {
        string CurrentValue { get; }
        void SetValue(string szValue);
    }

    public interface IUIAutomation
    {
        IUIAutomationElement ElementFromHandle(IntPtr hwnd);
    }

    public class CUIAutomation : IUIAutomation
    {
        public IUIAutomationElement ElementFromHandle(IntPtr hwnd) => null;
    }
}
