/*
 * Reads and writes per-user accessibility settings under one current-user registry key and applies
 * them to the running WPF UI. The two on/off flags are cached in nullable statics, so the registry
 * is read once per process unless a setter replaces the cached value. The chosen focus color
 * becomes a frozen brush in application resources, and the EnhancedAccessibilityFocusVisual style
 * is assigned to focusable elements by walking visual trees. Screen readers are reached through UI
 * Automation: a native notification event, a live-region change on a TextBlock, or focus and
 * structure events for a newly shown window. Apart from brush creation, the public methods log
 * exceptions instead of throwing them.
 */
using CALBEREL.Atlas;
using System;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Media;

namespace CALBEREL.XPhone.Classes
{
    public class AccessibilityHelper
    {
        /// <summary>
        /// ProviderFromPeer is protected on AutomationPeer, so this subclass exists only to reach
        /// it; the instance created on the owner is a key to that call and does not replace the
        /// element's real peer.
        /// </summary>
        private class ProviderAccessPeer : FrameworkElementAutomationPeer
        {
            public ProviderAccessPeer(FrameworkElement owner) : base(owner) { }
            public IRawElementProviderSimple GetProviderFromPeer(AutomationPeer peer)
            {
                return ProviderFromPeer(peer);
            }
        }

        #region Notification (Windows 10+)

        /// <summary>
        /// Native UIA export used to make Narrator-style screen readers speak a string without
        /// moving focus; a negative HRESULT return means failure.
        /// </summary>
        [DllImport("UIAutomationCore.dll", CharSet = CharSet.Unicode, EntryPoint = "UiaRaiseNotificationEvent")]
        private static extern int UiaRaiseNotificationEvent(
            IRawElementProviderSimple provider,
            int notificationKind,
            int notificationProcessing,
            [MarshalAs(UnmanagedType.BStr)] string displayString,
            [MarshalAs(UnmanagedType.BStr)] string activityId);

        /// <summary>
        /// Lets RaiseNotification skip the peer and provider work when no UIA client such as a
        /// screen reader is attached.
        /// </summary>
        [DllImport("UIAutomationCore.dll", EntryPoint = "UiaClientsAreListening")]
        private static extern bool UiaClientsAreListening();

        private const int NotificationKind_ActionCompleted = 2;
        private const int NotificationKind_Other = 4;
        private const int NotificationProcessing_ImportantMostRecent = 1;

        /// <summary>
        /// Cleared for the rest of the process once the native export is found missing, so later
        /// calls return false immediately instead of failing again.
        /// </summary>
        private static bool s_uiaNotificationAvailable = true;

        /// <summary>
        /// Returns true only when a listening client exists, a provider is obtained for the element
        /// and the native call reports success; otherwise false.
        /// </summary>
        public static bool RaiseNotification(FrameworkElement sourceElement, string message, string activityId = "XPhoneNotification")
        {
            if (!s_uiaNotificationAvailable || sourceElement == null || string.IsNullOrEmpty(message))
            {
                return false;
            }

            try
            {
                if (!UiaClientsAreListening())
                {
                    return false;
                }

                // Reuses the element's existing peer, creating one only if none exists yet.
                var peer = UIElementAutomationPeer.FromElement(sourceElement)
                           ?? UIElementAutomationPeer.CreatePeerForElement(sourceElement);
                if (peer == null) { return false; }

                var providerAccess = new ProviderAccessPeer(sourceElement);
                // The provider comes from the element's real peer, not from the helper instance
                // used to make the call.
                var provider = providerAccess.GetProviderFromPeer(peer);
                if (provider == null) { return false; }

                int hr = UiaRaiseNotificationEvent(
                    provider,
                    NotificationKind_Other,
                    NotificationProcessing_ImportantMostRecent,
                    message,
                    activityId);
                // HRESULTs at or above zero are success codes, so S_FALSE counts as success too.
                return hr >= 0;
            }
            catch (EntryPointNotFoundException)
            {
                // Seen where the OS has no UiaRaiseNotificationEvent; remembered so the lookup is
                // not retried.
                s_uiaNotificationAvailable = false;
                return false;
            }
            catch (Exception ex)
            {
                Log.Common.ERROR($"Failed to raise UIA notification: {ex.Message}");
                return false;
            }
        }

        #endregion
        /// <summary>
        /// Null means not yet read. The value is set on first read or by SetFocusIndicator and is
        /// never re-read from the registry afterwards.
        /// </summary>
        private static bool? s_isEnhancedAccessibilityActivated;
        private static bool? s_isAutoFocusToastActivated;

        // Color palette matching the FocusIndicatorColor enum (first value == default)
        private static readonly string[] s_focusIndicatorColorKeys = new[]
        {
            "AccBlueColor", "AccDarkBlueColor", "AccOrangeColor", "AccPinkColor"
        };

        /// <summary>
        /// Indexed by the byte value of FocusIndicatorColor, so the order must match the enum;
        /// entry 0 is the fallback for any index outside the array.
        /// </summary>
        private static readonly System.Windows.Media.Color[] s_focusIndicatorColors = new[]
        {
            (Color)ColorConverter.ConvertFromString("#79D3FE"),
            (Color)ColorConverter.ConvertFromString("#3116FC"),
            (Color)ColorConverter.ConvertFromString("#F9A200"),
            (Color)ColorConverter.ConvertFromString("#F73BF4"),
        };


        /// <summary>
        /// Returns whether the enhanced accessibility shall be used or not.
        /// </summary>
        /// <returns>True if "Enhanced accessibility" shall be used, otherwise false</returns>
        public static bool IsEnhancedAccessibilityActivated()
        {
            // A cached value, including a false cached after a failed read, returns without
            // touching the registry.
            if (s_isEnhancedAccessibilityActivated.HasValue)
            {
                return s_isEnhancedAccessibilityActivated.Value;
            }


            var showIndicator = false;
            try
            {
                // If the read throws, it is logged and the flag stays false.
                showIndicator = ATRegistryHelper.ReadCurrentUser<bool>(@"SOFTWARE\CALBEREL\XPhone50\Accessibility", "ShowFocusIndicator");
            }
            catch (Exception ex)
            {
                Log.Common.ERROR(ex);
            }


            // The cache must be set before ApplyFocusIndicatorColor runs, because that method
            // calls back into this one; with a value cached, the nested call returns at once
            // instead of recursing.
            s_isEnhancedAccessibilityActivated = showIndicator;
            if (showIndicator)
            {
                ApplyFocusIndicatorColor(GetFocusIndicatorColor());
            }
            return showIndicator;
        }

        /// <summary>
        /// Returns whether Access+ feature "AutoFocus Toast" is activated
        /// </summary>
        public static bool IsAutoFocusToastActivated()
        {
            if (s_isAutoFocusToastActivated.HasValue)
            {
                return s_isAutoFocusToastActivated.Value;
            }

            var autoFocus = false;
            try
            {
                autoFocus = ATRegistryHelper.ReadCurrentUser<bool>(@"SOFTWARE\CALBEREL\XPhone50\Accessibility", "AutoFocusToast");
            }
            catch (Exception ex)
            {
                Log.Common.ERROR(ex);
            }

            // Caches the result even when the read failed, so a broken registry value yields false
            // for the rest of the process.
            s_isAutoFocusToastActivated = autoFocus;
            return autoFocus;
        }

        /// <summary>
        /// Saves if "AutoFocus Toast" shall be used or not.
        /// </summary>
        /// <param name="a_autoFocus">True if "AutoFocus Toast" shall be used, otherwise false</param>
        public static void SetAutoFocusToast(bool a_autoFocus)
        {
            try
            {
                // The cache is updated before the write, so the new value takes effect in this
                // process even if persisting it throws.
                s_isAutoFocusToastActivated = a_autoFocus;
                ATRegistryHelper.WriteCurrentUser(@"SOFTWARE\CALBEREL\XPhone50\Accessibility", "AutoFocusToast", a_autoFocus);
            }
            catch (Exception ex)
            {
                Log.Common.ERROR(ex);
            }
        }

        /// <summary>
        /// Gets the currently configured focus indicator color.
        /// </summary>
        public static XPhone.Enums.FocusIndicatorColor GetFocusIndicatorColor()
        {
            try
            {
                // Missing values read as 0, the default passed here.
                var value = ATRegistryHelper.ReadCurrentUser<int>(
                    @"SOFTWARE\CALBEREL\XPhone50\Accessibility", "FocusIndicatorColor", 0);
                // The stored int is narrowed to byte before the defined-member check, because the
                // enum values are compared as bytes; any stored value that is not a defined member
                // falls back to Blue.
                if (Enum.IsDefined(typeof(XPhone.Enums.FocusIndicatorColor), (byte)value))
                {
                    return (XPhone.Enums.FocusIndicatorColor)(byte)value;
                }
            }
            catch (Exception ex)
            {
                Log.Common.ERROR(ex);
            }

            return XPhone.Enums.FocusIndicatorColor.Blue;
        }

        /// <summary>
        /// Saves the focus indicator color.
        /// </summary>
        public static void SaveFocusIndicatorColor(XPhone.Enums.FocusIndicatorColor a_color)
        {
            try
            {
                // Stored as an int through its byte value, the same form GetFocusIndicatorColor
                // reads back.
                ATRegistryHelper.WriteCurrentUser(@"SOFTWARE\CALBEREL\XPhone50\Accessibility", "FocusIndicatorColor", (int)(byte)a_color);
            }
            catch (Exception ex)
            {
                Log.Common.ERROR(ex);
            }
        }

        /// <summary>
        /// Saves if "Enhanced accessibility" shall be used or not.
        /// </summary>
        /// <param name="a_showIndicator">True if "Enhanced accessibility" shall be used, otherwise false</param>
        public static void SetFocusIndicator(bool a_showIndicator)
        {
            try
            {
                // Only the cache and registry change here; elements already styled keep their
                // FocusVisualStyle until the style helpers run again.
                s_isEnhancedAccessibilityActivated = a_showIndicator;
                ATRegistryHelper.WriteCurrentUser(@"SOFTWARE\CALBEREL\XPhone50\Accessibility", "ShowFocusIndicator", a_showIndicator);
            }
            catch (Exception ex)
            {
                Log.Common.ERROR(ex);
            }
        }

        /// <summary>
        /// Creates a frozen SolidColorBrush for the specified focus indicator color.
        /// </summary>
        public static SolidColorBrush CreateFocusIndicatorBrush(XPhone.Enums.FocusIndicatorColor a_color)
        {
            // A byte-based index is never negative, so only the upper bound matters: with four
            // colors, an index of 4 or above uses entry 0.
            int idx = (int)(byte)a_color;
            var brush = new SolidColorBrush(idx >= 0 && idx < s_focusIndicatorColors.Length
                ? s_focusIndicatorColors[idx]
                : s_focusIndicatorColors[0]);
            // Freezing makes the brush immutable and usable from any thread, and lets WPF skip
            // change tracking for it.
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Applies the focus indicator color to the application resources and reapplies
        /// the EnhancedAccessibilityFocusVisual style to all elements in all windows,
        /// so the change takes effect immediately without restart.
        /// </summary>
        /// <param name="a_color">The color to apply</param>
        public static void ApplyFocusIndicatorColor(XPhone.Enums.FocusIndicatorColor a_color)
        {
            // With enhanced accessibility off, neither the resource nor any element is touched, so
            // the color is only applied once the feature is on.
            if (!IsEnhancedAccessibilityActivated())
            {
                return;
            }

            try
            {
                var brush = CreateFocusIndicatorBrush(a_color);
                // Replacing the resource entry updates every DynamicResource reference to
                // AccFocusIndicatorBrush.
                Application.Current.Resources["AccFocusIndicatorBrush"] = brush;

                // TryFindResource returns null instead of throwing, so a missing style simply
                // skips the re-styling after the brush is set.
                var focusVisualStyle = Application.Current.TryFindResource("EnhancedAccessibilityFocusVisual") as Style;
                if (focusVisualStyle != null)
                {
                    foreach (Window w in Application.Current.Windows)
                    {
                        // Unloaded windows have no built visual tree to walk; they are skipped
                        // here and need ApplyEnhancedFocusVisualStyleToChildren later.
                        if (w.IsLoaded)
                        {
                            ApplyStyleToVisualTree(w, focusVisualStyle);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Common.ERROR($"Failed to apply focus indicator color: {ex.Message}");
            }
        }

        /// <summary>
        /// Applies the EnhancedAccessibilityFocusVisual style to a single element.
        /// Only applies when Access+ is active.
        /// </summary>
        /// <param name="element">The element to style</param>
        public static void ApplyEnhancedFocusVisualStyle(FrameworkElement element)
        {
            if (element == null || !IsEnhancedAccessibilityActivated())
            {
                return;
            }

            try
            {
                // FindResource throws when the key is missing; the catch below logs that and
                // leaves the element unchanged.
                var focusVisualStyle = Application.Current.FindResource("EnhancedAccessibilityFocusVisual") as Style;
                if (focusVisualStyle != null)
                {
                    element.FocusVisualStyle = focusVisualStyle;
                }
            }
            catch (Exception ex)
            {
                Log.Common.ERROR($"Failed to apply EnhancedAccessibilityFocusVisual: {ex.Message}");
            }
        }

        /// <summary>
        /// Applies the EnhancedAccessibilityFocusVisual style to all focusable child elements.
        /// Only applies when Access+ is active.
        /// </summary>
        /// <param name="parent">The parent element to scan for focusable children</param>
        public static void ApplyEnhancedFocusVisualStyleToChildren(DependencyObject parent)
        {
            if (parent == null || !IsEnhancedAccessibilityActivated())
            {
                return;
            }

            try
            {
                var focusVisualStyle = Application.Current.FindResource("EnhancedAccessibilityFocusVisual") as Style;
                if (focusVisualStyle == null)
                {
                    return;
                }

                // The parent itself is not styled, only its descendants; use
                // ApplyEnhancedFocusVisualStyle for the parent.
                ApplyStyleToVisualTree(parent, focusVisualStyle);
            }
            catch (Exception ex)
            {
                Log.Common.ERROR($"Failed to apply EnhancedAccessibilityFocusVisual to children: {ex.Message}");
            }
        }

        /// <summary>
        /// Depth-first walk of the visual tree. It recurses into every child, focusable or not, so
        /// focusable controls nested inside non-focusable panels or templates are also reached.
        /// </summary>
        private static void ApplyStyleToVisualTree(DependencyObject parent, Style style)
        {
            if (parent == null)
            {
                return;
            }

            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var element = child as FrameworkElement;
                if (element != null && element.Focusable)
                {
                    element.FocusVisualStyle = style;
                }
                ApplyStyleToVisualTree(child, style);
            }
        }

        /// <summary>
        /// Announces a message to screen readers by raising the
        /// UIA LiveRegionChanged event on a TextBlock element.
        /// </summary>
        /// <param name="liveRegionElement">TextBlock whose automation peer raises the event</param>
        /// <param name="message">Message text to announce</param>
        public static void AnnounceToScreenReader(System.Windows.Controls.TextBlock liveRegionElement, string message)
        {
            if (liveRegionElement == null || string.IsNullOrEmpty(message))
            {
                return;
            }

            try
            {
                // Clearing first ensures the Text property really changes even when the same
                // message is announced twice in a row.
                liveRegionElement.Text = string.Empty;
                liveRegionElement.Text = message;

                var peer = UIElementAutomationPeer.FromElement(liveRegionElement)
                           ?? UIElementAutomationPeer.CreatePeerForElement(liveRegionElement);
                if (peer == null)
                {
                    return;
                }

                // Raised by hand after the text change so clients are told the live region was
                // updated.
                peer.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
            }
            catch (Exception ex)
            {
                Log.Common.ERROR($"Failed to announce to screen reader: {ex.Message}");
            }
        }

        /// <summary>
        /// Notifies UIA that a dialog window has opened, raising events so screen readers
        /// announce the dialog. Activates the window first to ensure it is foreground.
        /// Uses Dispatcher.BeginInvoke to run after WPF layout, ensuring the window peer exists.
        /// </summary>
        /// <param name="window">Dialog/Window instance that was just shown</param>
        public static void NotifyDialogOpened(Window window)
        {
            if (window == null)
            {
                return;
            }

            try
            {
                // Runs synchronously, before the queued work, so the window is brought to the
                // foreground first.
                window.Activate();
                // Input priority is below Render and Loaded, so the callback runs after pending
                // layout and load work and the window's peer can be created against a laid-out
                // tree.
                window.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, (Action)(() =>
                {
                    // This inner catch is needed because the callback runs later, outside the
                    // outer try block.
                    try
                    {
                        var peer = UIElementAutomationPeer.FromElement(window)
                                   ?? UIElementAutomationPeer.CreatePeerForElement(window);
                        if (peer != null)
                        {
                            // Focus change is raised before structure change, so the dialog is
                            // reported as focused before its content is described as changed.
                            peer.RaiseAutomationEvent(AutomationEvents.AutomationFocusChanged);
                            peer.RaiseAutomationEvent(AutomationEvents.StructureChanged);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Common.ERROR($"Failed to raise automation events: {ex.Message}");
                    }
                }));
            }
            catch (Exception ex)
            {
                Log.Common.ERROR($"Failed to notify dialog opened: {ex.Message}");
            }
        }
    }
}
