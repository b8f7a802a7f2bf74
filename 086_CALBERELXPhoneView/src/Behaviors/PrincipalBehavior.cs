/*
 * Connects the main `Principal` window to the taskbar, the tray icon and the Windows jump list,
 * and records when the user last used the window. On attach it subscribes to window, input and
 * messenger events and starts observing telephony and the new-meeting command. When the window's
 * native handle exists, it restores the saved window bounds and registers badge and presence
 * callbacks on the `PrincipalViewModel`. Badge counts flow through `BadgeCounterChanged` into a
 * rendered overlay bitmap, the tray icon and its tooltip. Each user input goes through
 * `TakeNotice`, which stamps `m_lastClientInteraction`; `MainWindowTaskBarBlinking` reads that
 * stamp to hold back blinking. Closing disposes the tray icon and empties the jump list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using System.Windows.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Emoji;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.View.Classes;
using CALBEREL.XPhone.View.Views;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.Classes;
using CALBEREL.XPhone.ViewModel.MessengerArgs;
using CALBEREL.XPhone.ViewModel.ViewModels;
using CALBEREL.XPhone.ViewModels;
using CALBEREL.XPhone.Views;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Xaml.Behaviors;

namespace CALBEREL.XPhone.View.Behaviors;

public class PrincipalBehavior : Behavior<Principal>
{
    /// <summary>
    /// Milliseconds that must pass since the last user interaction before a blinking request is
    /// acted on; `MainWindowTaskBarBlinking` compares it with the time elapsed since
    /// `m_lastClientInteraction`.
    /// </summary>
    private const int TaskBarBlinkingDelay = 5000;
    /// <summary>
    /// Width of the conversation navigation column in device-independent units.
    /// `BtnExpandCollapse_Click` subtracts it from or adds it to the window width, and
    /// `Principal_SizeChanged` uses it to pick the collapse thresholds.
    /// </summary>
    private const double ConversationNavigationWidth = 102;
    /// <summary>
    /// Calls `MeetingCommandAvailability_Changed` when the telephony online state or the meeting
    /// command's visibility or enablement changes, so the jump list gets rebuilt. Sources are added
    /// in `OnAttached`; they are cleared and the observer disposed in `Principal_Closed`.
    /// </summary>
    private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak);

    private readonly Dictionary<Key, int> m_numeralKeys = new()
                                                          {
                                                              {Key.D1, 0},
                                                              {Key.D2, 1},
                                                              {Key.D3, 2},
                                                              {Key.D4, 3},
                                                              {Key.D5, 4},
                                                              {Key.D6, 5},
                                                              {Key.D7, 6},
                                                              {Key.D8, 7},
                                                              {Key.D9, 8}
                                                          };

    /// <summary>
    /// Tray icon owned by this behavior and disposed when the window closes.
    /// </summary>
    private readonly TrayIcon m_trayIcon;
    /// <summary>
    /// Its `IsVisible` and `IsEnabled` decide whether `CreateMeetingNewJumpTask` adds the
    /// new-meeting task.
    /// </summary>
    private readonly XPCommand m_meetingNewCommand;
    /// <summary>
    /// True while the user has checked the expand/collapse button; it stops `Principal_SizeChanged`
    /// from expanding the navigation again when the window is widened.
    /// </summary>
    private bool m_collapsedManually;
    /// <summary>
    /// Collapsed state loaded from the saved settings; the first `SizeChanged` applies it once and
    /// then resets it to false.
    /// </summary>
    private bool m_isCollapsed;
    /// <summary>
    /// Loaded from the settings or set after the first balloon tip, so hiding the client shows the
    /// balloon only once; it is written back in `SavePrincipalWindowSettings`.
    /// </summary>
    private bool m_alreadyMinimizedToTray;
    /// <summary>
    /// Until the first input this holds `DateTime.MinValue`, so the elapsed time always exceeds
    /// `TaskBarBlinkingDelay` and blinking is allowed.
    /// </summary>
    private DateTime m_lastClientInteraction;

    public PrincipalBehavior()
    {
        m_trayIcon = new TrayIcon();
        m_meetingNewCommand = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommand<XPEmptyContext>(ATCommandId.ConversationMeetingNew);
        // The handlers are registered by property here, but they fire only for the sources added
        // in `OnAttached`.
        m_observer.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.IsOnlineProperty, MeetingCommandAvailability_Changed);
        m_observer.RegisterHandler<XPCommand>(XPCommand.IsVisibleProperty, MeetingCommandAvailability_Changed);
        m_observer.RegisterHandler<XPCommand>(XPCommand.IsEnabledProperty, MeetingCommandAvailability_Changed);
    }

    #region base overrides

    /// <summary>
    /// Subscribes to window, input and messenger events and starts observing. Every subscription
    /// except the settings-save message has a matching removal in `OnDetaching`.
    /// </summary>
    protected override void OnAttached()
    {
        base.OnAttached();

        //Window
        AssociatedObject.SourceInitialized += Principal_SourceInitialized;
        AssociatedObject.SizeChanged += Principal_SizeChanged;
        AssociatedObject.Closed += Principal_Closed;

        //UI
        AssociatedObject.PreviewMouseDown += Principal_PreviewMouseLeftButtonDown;
        AssociatedObject.PreviewKeyDown += Principal_PreviewKeyDown;
        AssociatedObject.PreviewMouseMove += Principal_Interacting;
        AssociatedObject.PreviewMouseWheel += Principal_Interacting;
        AssociatedObject.BtnExpandCollapse.Click += BtnExpandCollapse_Click;
        AssociatedObject.TxtNote.ContextMenuOpening += TxtNote_ContextMenuOpening;
        AssociatedObject.ContactPresence.MouseDoubleClick += ContactPresence_MouseDoubleClick;
        AssociatedObject.UiNavigationListBox.SelectionChanged += UiNavigationListBox_SelectionChanged;
        // Makes the presence image focusable; the tooltip and the UI Automation name use the same
        // resource text.
        AssociatedObject.ContactPresence.Focusable = true;
        AssociatedObject.ContactPresence.ToolTip = Resource.Principal_OpenOwnContactCardToolTipp;
        AutomationProperties.SetName(AssociatedObject.ContactPresence, Resource.Principal_OpenOwnContactCardToolTipp);
        AssociatedObject.ContactPresence.MouseLeftButtonDown += ContactPresence_MouseLeftButtonDown;
        AssociatedObject.ContactPresence.MouseEnter += ContactPresence_MouseEnter;
        AssociatedObject.ContactPresence.MouseLeave += ContactPresence_MouseLeave;

        //Messenger
        Messenger.Default.Register<SavePrincipalWindowSettingsCallbackMessage>(this, SavePrincipalWindowSettings);
        Messenger.Default.Register<ViewControllerMessage>(this, HandleMessages);
        Messenger.Default.Register<MainWindowTaskBarBlinkingArgs>(this, MainWindowTaskBarBlinking);
        Messenger.Default.Register<bool>(this, MessengerToken.TaskBarBadgeCounter, TaskBarBadgeCounter);
        Messenger.Default.Register<bool>(this, MessengerToken.OpenPresenceStatusDropDown, OpenPresenceStatusDropDown);

        //Observer
        m_observer.ClearSource();
        m_observer.AddSource(MasterViewModel.Instance.Telephony);
        m_observer.AddSource(m_meetingNewCommand);

        // Shows the current presence in the tray menu at once; if the `DataContext` is not yet a
        // `PrincipalViewModel`, `DoUpdateTrayMenu` does nothing.
        DoUpdateTrayMenu();
    }

    /// <summary>
    /// Restores full opacity on the profile image found in the control template. A missing template
    /// or part, including a null `Template` that throws, is caught and leaves the image as it is.
    /// </summary>
    private void ContactPresence_MouseLeave(object sender, MouseEventArgs e)
    {
        try
        {
            // Remove highlight effect
            if (AssociatedObject.ContactPresence.Template.FindName("ProfileImageLayout", AssociatedObject.ContactPresence) is Border border and { Child: not null })
            {
                border.Child.Opacity = 1;
            }
        }
        catch (Exception)
        {
            // ignored
        }
    }

    /// <summary>
    /// Dims the profile image in the template to 60% opacity as a hover highlight; lookup failures
    /// are caught and ignored, as in the `MouseLeave` handler.
    /// </summary>
    private void ContactPresence_MouseEnter(object sender, MouseEventArgs e)
    {
        try
        {
            // Add highlight effect
            if (AssociatedObject.ContactPresence.Template.FindName("ProfileImageLayout", AssociatedObject.ContactPresence) is Border border and { Child: not null })
            {
                border.Child.Opacity = 0.6;
            }
        }
        catch (Exception)
        {
            // ignored
        }
    }

    /// <summary>
    /// Messenger registrations are removed before the window events; the null check covers
    /// detaching when no object is attached.
    /// </summary>
    protected override void OnDetaching()
    {
        Messenger.Default.Unregister<ViewControllerMessage>(this, HandleMessages);
        Messenger.Default.Unregister<MainWindowTaskBarBlinkingArgs>(this, MainWindowTaskBarBlinking);
        Messenger.Default.Unregister<bool>(this, MessengerToken.TaskBarBadgeCounter, TaskBarBadgeCounter);
        Messenger.Default.Unregister<bool>(this, MessengerToken.OpenPresenceStatusDropDown, OpenPresenceStatusDropDown);
        if (AssociatedObject != null)
        {
            AssociatedObject.SourceInitialized -= Principal_SourceInitialized;
            AssociatedObject.SizeChanged -= Principal_SizeChanged;
            AssociatedObject.Closed -= Principal_Closed;
            AssociatedObject.PreviewMouseDown -= Principal_PreviewMouseLeftButtonDown;
            AssociatedObject.PreviewKeyDown -= Principal_PreviewKeyDown;
            AssociatedObject.PreviewMouseMove -= Principal_Interacting;
            AssociatedObject.PreviewMouseWheel -= Principal_Interacting;
            AssociatedObject.BtnExpandCollapse.Click -= BtnExpandCollapse_Click;
            AssociatedObject.ContactPresence.MouseLeftButtonDown -= ContactPresence_MouseLeftButtonDown;
            AssociatedObject.TxtNote.ContextMenuOpening -= TxtNote_ContextMenuOpening;
            AssociatedObject.ContactPresence.MouseDoubleClick -= ContactPresence_MouseDoubleClick;
            AssociatedObject.UiNavigationListBox.SelectionChanged -= UiNavigationListBox_SelectionChanged;
            AssociatedObject.ContactPresence.MouseEnter -= ContactPresence_MouseEnter;
            AssociatedObject.ContactPresence.MouseLeave -= ContactPresence_MouseLeave;
        }

        base.OnDetaching();
    }

    #endregion

    #region meeting handling

    private void MeetingCommandAvailability_Changed(object? a_sender, EventArgs a_e)
    {
        // Rebuilds the jump list on the behavior's dispatcher thread and blocks the caller until
        // it is done; if there is no dispatcher, the rebuild is skipped.
        Dispatcher?.Invoke(CreateJumplist);
    }

    #endregion

    #region event handling

    /// <summary>
    /// Blinks only when the request asks for it and more than 5000 ms have passed since the last
    /// input. An input 3 seconds earlier gives 3000 ms, so the request is ignored; 6 seconds gives
    /// 6000 ms, so the icon blinks and the client is shown minimized. Errors are logged and also
    /// sent as `ShowError` messages.
    /// </summary>
    private void MainWindowTaskBarBlinking(MainWindowTaskBarBlinkingArgs a_args)
    {
        try
        {
            if (a_args.IsBlinking && (DateTime.Now - m_lastClientInteraction).TotalMilliseconds > TaskBarBlinkingDelay)
            {
                Application.Current.Dispatcher?.Invoke(() =>
                                                       {
                                                           AssociatedObject.StartTaskBarIconBlinking();
                                                           MasterViewModel.Instance.ShowClientMinimized();
                                                       });
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
            Messenger.Default.Send(ex, MessengerToken.ShowError);
        }
    }

    private void TaskBarBadgeCounter(bool a_)
    {
        // The bool is ignored. Passing null makes `UpdateTaskbarIconBadge` take the count from the
        // view model, or an empty counter if there is none.
        BadgeCounterChanged(null);
    }

    private void Principal_SourceInitialized(object a_sender, EventArgs a_e)
    {
        try
        {
            // Switches to manual sizing before applying the saved size, so that content sizing
            // does not override it.
            AssociatedObject.SizeToContent = SizeToContent.Manual;
            LoadAndSetWindowSettings();
            if (AssociatedObject.DataContext is PrincipalViewModel viewModel)
            {
                viewModel.SetWindow(AssociatedObject);
                // All three counters feed the same handler, so any one of them refreshes the whole
                // badge and the tooltip.
                viewModel.JournalEntryCounterChangedAction(BadgeCounterChanged);
                viewModel.ExpiredReminderCounterChangedAction(BadgeCounterChanged);
                viewModel.ActiveMeetingsCountChangedAction(BadgeCounterChanged);
                viewModel.PresenceStatusChangedAction(PresenceStatusChanged);
            }

            // Builds the jump list once the window exists; it is rebuilt later on presence and
            // meeting-command changes.
            CreateJumplist();
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.WARNING(ex.GetDetailedMessage());
        }
    }

    /// <summary>
    /// Starts from position 100,100 and the window's current `Width` and `Height`. Saved values
    /// replace them only when settings exist and `IgnoreLastWindowPosition` is false; only then are
    /// the collapse and tray flags restored.
    /// </summary>
    private void LoadAndSetWindowSettings()
    {
        double x = 100;
        double y = 100;
        double width = AssociatedObject.Width;
        double height = AssociatedObject.Height;
        PrincipalWindowSettings? windowSettings = MasterViewModel.Instance.ClientConfiguration.GetPrincipalWindowSettings();
        if (windowSettings != null && !StandardWindowLocationHelper.IgnoreLastWindowPosition())
        {
            x = windowSettings.WindowX;
            y = windowSettings.WindowY;
            width = windowSettings.WindowWidth;
            height = windowSettings.WindowHeight;
            m_isCollapsed = windowSettings.WindowCollapsedNavigation;
            m_alreadyMinimizedToTray = windowSettings.AlreadyMinimizedToTray;
        }

        IntPtr hWnd = new WindowInteropHelper(AssociatedObject).Handle;
        // Casting to int truncates, so a saved `WindowX` of 120.7 moves the window to 120. The
        // final false argument asks `MoveWindow` not to repaint.
        NativeMethods.MoveWindow(hWnd,
                                 (int)x,
                                 (int)y,
                                 (int)width,
                                 (int)height,
                                 false);
        NativeMethods.MoveWindow(hWnd,
                                 (int)x,
                                 (int)y,
                                 (int)width,
                                 (int)height,
                                 false);

        // Deferred with `BeginInvoke`, so the fit-to-screen check runs after the current
        // initialization work on the dispatcher.
        AssociatedObject.Dispatcher?.BeginInvoke(() =>
                                                 {
                                                     AssociatedObject.RepositionToFitInScreen();
                                                 });
    }

    /// <summary>
    /// Applies hysteresis around the navigation width. With a `MinWidth` of 400, widths below 497
    /// check the collapse button. Widths from 497 up to 502 leave it unchanged. Widths of 502 or
    /// more uncheck it unless the user collapsed it manually. Setting `IsChecked` in code does not
    /// raise `Click`, so these changes do not resize the window again.
    /// </summary>
    private void Principal_SizeChanged(object a_sender, SizeChangedEventArgs a_e)
    {
        try
        {
            if (a_e.NewSize.Width < AssociatedObject.MinWidth + ConversationNavigationWidth - 5)
            {
                AssociatedObject.BtnExpandCollapse.IsChecked = true;
            }
            else if (a_e.NewSize.Width >= AssociatedObject.MinWidth + ConversationNavigationWidth && !m_collapsedManually)
            {
                AssociatedObject.BtnExpandCollapse.IsChecked = false;
            }

            // The saved collapsed state is applied at `ContextIdle`, after the pending layout work
            // that could run the unchecking branch. The flag is cleared so that only the first
            // size change restores it.
            if (m_isCollapsed)
            {
                Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle,
                                        () =>
                                        {
                                            AssociatedObject.BtnExpandCollapse.IsChecked = true;
                                        });
                m_isCollapsed = false;
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Disposes the tray icon, then empties and re-applies the jump list so the shell no longer
    /// shows its tasks, and releases the observer. The `finally` block clears the window's bindings
    /// even when any of this throws.
    /// </summary>
    private void Principal_Closed(object a_sender, EventArgs a_e)
    {
        try
        {
            m_trayIcon.Dispose();

            JumpList jumplist = JumpList.GetJumpList(Application.Current);
            if (jumplist != null)
            {
                jumplist.JumpItems.Clear();
                jumplist.Apply();
            }

            m_observer.ClearSource();
            ATCSServices.SafeDispose(m_observer);
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
        finally
        {
            BindingOperations.ClearAllBindings(AssociatedObject);
        }
    }

    /// <summary>
    /// Handles any mouse button, despite the name. When the note box has focus and the click lands
    /// on a non-focusable element, keyboard focus is cleared so editing the note ends. Every press
    /// then counts as an interaction.
    /// </summary>
    private void Principal_PreviewMouseLeftButtonDown(object a_sender, MouseButtonEventArgs a_e)
    {
        try
        {
            if (FocusManager.GetFocusedElement(AssociatedObject) is TextBox tbNote && tbNote == AssociatedObject.TxtNote)
            {
                if (a_e.Source is UIElement element && element.Focusable == false)
                {
                    Keyboard.ClearFocus();
                }
            }

            TakeNotice();
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    private void Principal_PreviewKeyDown(object a_sender, KeyEventArgs a_e)
    {
        TakeNotice();
    }

    /// <summary>
    /// Mouse moves and wheel turns count as interaction only while the window element itself has
    /// focus; keys and presses always count.
    /// </summary>
    private void Principal_Interacting(object a_sender, RoutedEventArgs a_e)
    {
        if (AssociatedObject.IsFocused)
        {
            TakeNotice();
        }
    }

    private void BtnExpandCollapse_Click(object a_sender, RoutedEventArgs a_e)
    {
        try
        {
            // Reads the state after the toggle; a null `IsChecked` counts as not collapsed. The
            // window then shrinks or grows by 102 units.
            m_collapsedManually = AssociatedObject.BtnExpandCollapse.IsChecked.HasValue && AssociatedObject.BtnExpandCollapse.IsChecked.Value;
            if (m_collapsedManually)
            {
                AssociatedObject.Width -= ConversationNavigationWidth;
            }
            else
            {
                AssociatedObject.Width += ConversationNavigationWidth;
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Builds the command context menu each time it opens. The visibility handler removes itself
    /// when the menu hides, so a subscription lasts only while the menu is shown.
    /// </summary>
    private void TxtNote_ContextMenuOpening(object a_sender, ContextMenuEventArgs a_e)
    {
        if (a_sender is not TextBox textbox) return;
        ControlHelper.CreateCommandsContextMenu(textbox, MasterViewModel.Instance.Model.Main.CommandManager);
        if (textbox.ContextMenu != null)
        {
            textbox.ContextMenu.IsVisibleChanged += CommandsMenuOnIsVisibleChanged;
        }
    }

    /// <summary>
    /// Skips the work once the dispatcher is shutting down; `InvokeAsync` queues the update without
    /// blocking the caller.
    /// </summary>
    private void BadgeCounterChanged(object? a_textObj)
    {
        if (Dispatcher == null || Dispatcher.HasShutdownStarted)
        {
            return;
        }

        Dispatcher.InvokeAsync(() =>
                               {
                                   UpdateTaskbarIconBadge(a_textObj);
                                   UpdateTrayTooltip();
                               });
    }

    /// <summary>
    /// Unlike the badge path, this runs synchronously, then refreshes the tooltip, the tray
    /// presence menu and the jump list in that order.
    /// </summary>
    private void PresenceStatusChanged(object? a_textObj)
    {
        Dispatcher?.Invoke(() =>
                           {
                               UpdateTrayTooltip();
                               DoUpdateTrayMenu();
                               CreateJumplist();
                           });
    }

    /// <summary>
    /// The view model's calculated count takes precedence; the passed text is used only when the
    /// `DataContext` is not a `PrincipalViewModel`. A null bitmap, from a count of 0 or empty text,
    /// removes the overlay and switches the tray back to the plain icon.
    /// </summary>
    private void UpdateTaskbarIconBadge(object? a_textObj)
    {
        try
        {
            string? counter;
            if (AssociatedObject.DataContext is PrincipalViewModel viewModel)
            {
                counter = viewModel.CalculateBadgeCounter().ToString();
            }
            else
            {
                counter = a_textObj?.ToString() ?? string.Empty;
            }

            // Caps the shown number at 99 and renders a 20×20 pixel image.
            RenderTargetBitmap? renderTargetBitmap = GetRenderTargetBitmap(counter, a_maxCounter: 99, a_iconSize: 20);
            if (renderTargetBitmap != null)
            {
                m_trayIcon.SetIconWithBadge();
            }
            else
            {
                m_trayIcon.SetIcon();
            }

            AssociatedObject.TaskbarItemInfo.Overlay = renderTargetBitmap;
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    private void UpdateTrayTooltip()
    {
        try
        {
            if (AssociatedObject.DataContext is PrincipalViewModel viewModel)
            {
                viewModel.UpdateTrayIconTooltip();
                m_trayIcon.SetTooltipText(viewModel.TrayIconToolTip);
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    private void DoUpdateTrayMenu()
    {
        try
        {
            if (AssociatedObject.DataContext is PrincipalViewModel viewModel)
            {
                m_trayIcon.ChangePresenceStatus(viewModel.GetPresenceStatus());
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Brings the window to the front first, then runs the presence toolbar command with the given
    /// flag and moves keyboard focus to the presence control.
    /// </summary>
    private void OpenPresenceStatusDropDown(bool a_param)
    {
        AssociatedObject.BringToTopAndSetFocus(() =>
                                               {
                                                   AssociatedObject.PresenceStatusControl.GetCommandToolbarCommand.Execute(a_param);
                                                   Keyboard.Focus(AssociatedObject.PresenceStatusControl);
                                               });
    }

    #region private helpers

    /// <summary>
    /// Returns null for null, empty or "0", so no badge is drawn. Numeric text is clamped: "150"
    /// becomes "99", "7" stays "7". Text that does not parse is drawn as it is. The overlay
    /// template from the window's resources is laid out at the icon size and rendered at 96 DPI, so
    /// pixels equal device-independent units.
    /// </summary>
    private RenderTargetBitmap? GetRenderTargetBitmap(string? a_text, int a_maxCounter, int a_iconSize)
    {
        if (string.IsNullOrEmpty(a_text) || a_text == "0")
        {
            return null;
        }

        if (int.TryParse(a_text, out int res))
        {
            a_text = res > a_maxCounter ? a_maxCounter.ToString() : res.ToString();
        }

        var taskbarIconOverlay = new ContentControl
                                 {
                                     ContentTemplate = (DataTemplate)AssociatedObject.Resources["TaskbarOverlayIcon"],
                                     Content = a_text
                                 };
        // Arrange the content control
        taskbarIconOverlay.Arrange(new Rect(x: 0, y: 0, a_iconSize, a_iconSize));

        var control = new RenderTargetBitmap(pixelWidth: a_iconSize, pixelHeight: a_iconSize, dpiX: 96, dpiY: 96, PixelFormats.Default);
        control.Render(taskbarIconOverlay);

        return control;
    }

    /// <summary>
    /// Static, so the `-=` in this method removes the same delegate that was added from any
    /// instance. Each visibility change sets a slide animation on the parent popup; the handler
    /// unsubscribes when the menu becomes hidden.
    /// </summary>
    private static void CommandsMenuOnIsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_args)
    {
        var commandsMenu = a_sender as ContextMenu;
        if (commandsMenu != null)
        {
            var popupParent = commandsMenu.Parent as Popup;
            if (popupParent != null)
            {
                popupParent.PopupAnimation = PopupAnimation.Slide;
            }
        }

        // cleanup for not leaking memory and stuff
        if (a_args.NewValue is false && commandsMenu != null)
        {
            commandsMenu.IsVisibleChanged -= CommandsMenuOnIsVisibleChanged;
        }
    }

    /// <summary>
    /// Stops taskbar blinking, stamps the interaction time that `MainWindowTaskBarBlinking` checks,
    /// and passes the notice to the view model.
    /// </summary>
    private void TakeNotice()
    {
        try
        {
            AssociatedObject.StopTaskBarIconBlinking();
            m_lastClientInteraction = DateTime.Now;
            if (AssociatedObject.DataContext is PrincipalViewModel viewModel)
            {
                viewModel.TakeNotice();
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    private void HandleMessages(ViewControllerMessage a_args)
    {
        try
        {
            // A null message throws into this method's own catch block, so it is only logged.
            if (a_args == null)
            {
                throw new Exception("Null MessengerViewControllerState argument on HandleMessages(...) call.");
            }

            // The balloon tip appears only the first time the client is hidden; the flag is then
            // saved with the window settings.
            if (a_args.State == ViewControllerMessageState.ClientHidden && !m_alreadyMinimizedToTray)
            {
                m_trayIcon.ShowBalloonTip();
                m_alreadyMinimizedToTray = true;
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Reports the window's current state through the message's callback. The position comes from
    /// `PointToScreen`, in screen pixels. The size is scaled by the monitor's DPI into the same
    /// pixel units: an `ActualWidth` of 800 at a scale of 1.5 is saved as 1200, which is what
    /// `MoveWindow` receives on the next start. Emoji picker state is saved alongside.
    /// </summary>
    private void SavePrincipalWindowSettings(SavePrincipalWindowSettingsCallbackMessage a_args)
    {
        // window was not yet initialized
        if (AssociatedObject is null)
        {
            return;
        }

        var monitor = Monitor.GetMonitorFromWindow(AssociatedObject);
        var point = AssociatedObject.PointToScreen(new Point());

        a_args?.CallBack(new PrincipalWindowSettings
                         {
                             WindowX = point.X,
                             WindowY = point.Y,
                             WindowWidth = AssociatedObject.ActualWidth * monitor.DpiScale.DpiScaleX,
                             WindowHeight = AssociatedObject.ActualHeight * monitor.DpiScale.DpiScaleY,
                             WindowCollapsedNavigation = AssociatedObject.BtnExpandCollapse.IsChecked.GetValueOrDefault(),
                             AlreadyMinimizedToTray = m_alreadyMinimizedToTray,
                             SelectedEmojiGroupIndex = EmojiCache.Instance.SelectedGroupIndex,
                             SelectedSkinColor = EmojiCache.SelectedSkinColor,
                             LastUsedEmojis = EmojiCache.LastUsedEmojis.ToArray()
                         });
    }

    #endregion

    /// <summary>
    /// Opens the presence appointment configuration only while the left Ctrl key is held. Because
    /// the method is `async void`, the try block catches failures from `Initialize` after the
    /// await. The dialog is modal and owned by the main window.
    /// </summary>
    private async void ContactPresence_MouseDoubleClick(object a_sender, MouseButtonEventArgs a_e)
    {
        try
        {
            // No double click action, only with ctrl hold
            if (!Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                return;
            }

            var viewModel = new CtrlPresenceProfilesViewModel(MasterViewModel.Instance.Model);
            await viewModel.Initialize();
            var window = new ConfigurationPresenceAppointments
                         {
                             DataContext = viewModel,
                             Owner = AssociatedObject
                         };
            _ = window.ShowDialog();
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    private void ContactPresence_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        try
        {
            // do not open user profile if ctrl is hold, because that's switching to the preferred status 
            if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                return;
            }

            if (AssociatedObject.DataContext is PrincipalViewModel viewModel)
            {
                e.Handled = true;
                viewModel.OpenOwnContactCard();
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Only `ConversationNavigationItem` selections are handled; a null or other selection returns
    /// early.
    /// </summary>
    private void UiNavigationListBox_SelectionChanged(object a_sender, SelectionChangedEventArgs a_e)
    {
        // Stops the blinking of the selected conversation
        if (AssociatedObject.UiNavigationListBox.SelectedItem is not ConversationNavigationItem selectedItem)
        {
            return;
        }

        if (selectedItem.IsBlinking)
        {
            selectedItem.IsBlinking = false;
        }
    }

    /// <summary>
    /// Reuses the application's existing jump list and re-applies it after rebuilding; when there
    /// is none, a new list is filled and then registered with `SetJumpList`.
    /// </summary>
    private void CreateJumplist()
    {
        JumpList jumplist = JumpList.GetJumpList(Application.Current);
        bool shouldCreateJumplist = false;
        if (jumplist == null)
        {
            jumplist = new JumpList();
            shouldCreateJumplist = true;
        }

        CreateJumpTasks(jumplist);

        if (shouldCreateJumplist)
        {
            JumpList.SetJumpList(Application.Current, jumplist);
        }
        else
        {
            jumplist.Apply();
        }
    }

    /// <summary>
    /// Always clears the items first. An elevated process, or a missing entry or icon assembly,
    /// therefore leaves the list empty. Otherwise tasks are added in the order presence, new
    /// reminder, new meeting.
    /// </summary>
    private void CreateJumpTasks(JumpList a_jumpList)
    {
        a_jumpList.JumpItems.Clear();

        if (IsRunningAsAdministrator())
        {
            return;
        }

        Assembly? commanderAssembly = Assembly.GetEntryAssembly();
        if (commanderAssembly == null)
        {
            return;
        }

        Assembly? commanderIcons = Assembly.GetAssembly(typeof(JumpListIcon));
        if (commanderIcons == null)
        {
            return;
        }

        CreatePresenceJumpTask(commanderAssembly, commanderIcons, a_jumpList);
        CreateReminderNewJumpTask(commanderAssembly, commanderIcons, a_jumpList);
        CreateMeetingNewJumpTask(commanderAssembly, commanderIcons, a_jumpList);
    }

    /// <summary>
    /// Checks whether the current Windows identity is in the built-in Administrators role.
    /// </summary>
    private bool IsRunningAsAdministrator()
    {
        var identity = WindowsIdentity.GetCurrent();
        var principal = new WindowsPrincipal(identity);
        return principal.IsInRole(WindowsBuiltInRole.Administrator);
    }

    /// <summary>
    /// Skipped when there is no presence status. The title is null when `CurrentInfo` is null, and
    /// the icon index comes from the status icon. The task starts the entry assembly with
    /// `/statusNew`.
    /// </summary>
    private void CreatePresenceJumpTask(Assembly a_commander, Assembly a_ressource, JumpList a_jumpList)
    {
        if (MasterViewModel.Instance.Presence.UserPresence.Status == null)
        {
            return;
        }

        var presenceTask = new JumpTask
                           {
                               Title = MasterViewModel.Instance.Presence.UserPresence.CurrentInfo?.InfoDisplay,
                               Arguments = "/statusNew",
                               Description = MasterViewModel.Instance.Presence.UserPresence.Status.Name,
                               CustomCategory = Resource.Application_Title,
                               IconResourcePath = a_ressource.CodeBase,
                               IconResourceIndex = JumpListIcon.GetIconIndex(MasterViewModel.Instance.Presence.UserPresence.Status.Icon),
                               ApplicationPath = a_commander.CodeBase
                           };
        a_jumpList.JumpItems.Add(presenceTask);
    }

    private void CreateReminderNewJumpTask(Assembly a_commander, Assembly a_ressource, JumpList a_jumpList)
    {
        // On Windows versions with a major number below 10, the non-white icon variant is used;
        // the same rule applies to the meeting task.
        JumpListIcon.IconIndex iconIndex = JumpListIcon.IconIndex.ReminderNewWhite;
        if (Environment.OSVersion.Version.Major < 10)
        {
            iconIndex = JumpListIcon.IconIndex.ReminderNew;
        }

        var reminderNewTask = new JumpTask
                              {
                                  Title = Resource.JumpList_ReminderNew,
                                  Arguments = "/reminderNew",
                                  Description = Resource.JumpList_ReminderNewToolTip,
                                  CustomCategory = Resource.Application_Title,
                                  IconResourcePath = a_ressource.CodeBase,
                                  IconResourceIndex = JumpListIcon.GetIconIndex(iconIndex),
                                  ApplicationPath = a_commander.CodeBase
                              };
        a_jumpList.JumpItems.Add(reminderNewTask);
    }

    /// <summary>
    /// Added only while the meeting command is both visible and enabled. Because the observer
    /// rebuilds the jump list when either flag changes, the task appears and disappears with the
    /// command.
    /// </summary>
    private void CreateMeetingNewJumpTask(Assembly a_commander, Assembly a_ressource, JumpList a_jumpList)
    {
        if (!m_meetingNewCommand.IsVisible || !m_meetingNewCommand.IsEnabled)
        {
            return;
        }

        JumpListIcon.IconIndex iconIndex = JumpListIcon.IconIndex.MeetingNewWhite;
        if (Environment.OSVersion.Version.Major < 10)
        {
            iconIndex = JumpListIcon.IconIndex.MeetingNew;
        }

        var meetingNewTask = new JumpTask
                             {
                                 Title = Resource.JumpList_MeetingNew,
                                 Arguments = "/meetingNew",
                                 Description = Resource.JumpList_MeetingNewToolTip,
                                 CustomCategory = Resource.Application_Title,
                                 IconResourcePath = a_ressource.CodeBase,
                                 IconResourceIndex = JumpListIcon.GetIconIndex(iconIndex),
                                 ApplicationPath = a_commander.CodeBase
                             };
        a_jumpList.JumpItems.Add(meetingNewTask);
    }

    #endregion
}
