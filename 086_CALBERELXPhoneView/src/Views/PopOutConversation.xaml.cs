/*
 * Hosts one conversation in its own window, bound to the same view model as the conversation's
 * existing navigation view. The constructor takes that view model and subscribes to its resize
 * events and to broadcast messages that switch screen-sharing presentation on or off.
 * OnSourceInitialized then sizes and places the window from the stored pop-out size and the
 * measured heights of the conversation's parts. Later resize events from the view model animate
 * the height through the AnimationHeight property. Alt+1/2/3, Tab and Escape move focus between
 * regions and announce the change to screen readers. On closing, the window runs the
 * conversation's close command, saves its size if the user resized it, and removes every
 * subscription.
 */
using CALBEREL.Atlas;
using CALBEREL.GUI.Windows;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Conversations;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.Classes;
using CALBEREL.XPhone.ViewModel.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Keyboard = System.Windows.Input.Keyboard;

namespace CALBEREL.XPhone.View.Views
{
  using Classes;

  /// <summary>
  /// Interaktionslogik f√ºr PopOutConversation.xaml
  /// </summary>
  public sealed partial class PopOutConversation : XWindow, IPopOutConversation, IArrangeWindow
  {

    /// <summary>
    /// A DoubleAnimation cannot drive Height directly here, so it animates this property and
    /// AnimationHeightChanged copies each new value into Height.
    /// </summary>
    public static readonly DependencyProperty AnimationHeightProperty =
        DependencyProperty.Register("AnimationHeight", typeof(double), typeof(PopOutConversation), new PropertyMetadata(AnimationHeightChanged));

    /// <summary>
    /// Result passed from CalculateHeights to SetHeight; when AnimateHeight is false, only
    /// MinHeight is applied and the current height stays as it is.
    /// </summary>
    private class CalculateHeightsResult
    {
      public double InitialHeight { get; }

      public double FinalHeight { get; }

      public double MinHeight { get; }

      public bool AnimateHeight { get; }

      public CalculateHeightsResult(double a_initialHeight,
                                    double a_finalHeight,
                                    double a_minHeight,
                                    bool a_animateHeight)
      {
        InitialHeight = a_initialHeight;
        FinalHeight = a_finalHeight;
        MinHeight = a_minHeight;
        AnimateHeight = a_animateHeight;
      }
    }

    /// <summary>
    /// Always reports false.
    /// </summary>
    public bool IsAutoClosingAfterDeactivation => false;

    /// <summary>
    /// Win32 messages that begin and end a user move or resize loop; WindowProc compares the window
    /// size between the two.
    /// </summary>
    const int WmEnterSizeMove = 561; // WM_ENTERSIZEMOVE
    const int WmExitSizeMove = 562; // WM_EXITSIZEMOVE
    /// <summary>
    /// Extra height reserved when the chat or dashboard area is shown; AnimateHeight also uses it
    /// as the animation length, so resizes take 200 ms.
    /// </summary>
    const double MinChatHeight = 200;

    /// <summary>
    /// Set only when a move/resize loop ends with a different size; it decides whether the size is
    /// saved on close and which branch CalculateHeights takes.
    /// </summary>
    bool m_isTouched;
    /// <summary>
    /// Size captured when a move/resize loop starts.
    /// </summary>
    Size m_size;
    /// <summary>
    /// Stops the presentation layout from being built twice; DestructPresentationView clears it.
    /// </summary>
    bool m_presentationViewConstructed;
    /// <summary>
    /// While true, resize events from the view model are ignored and the window size is not saved
    /// on close, so the enlarged sharing size never becomes the stored pop-out size.
    /// </summary>
    bool m_isScreenSharingActivated;

    /// <summary>
    /// MinWidth as set in XAML, read before any layout change; both the screen-sharing caption
    /// width and the MinWidth restored afterwards are based on it.
    /// </summary>
    readonly double m_initialMinWidth;

    public bool IsExecutedFromTeamPanel { get; set; }

    /// <summary>
    /// Team panel window when the conversation was started from the team panel, otherwise the
    /// application's main window; cleared in OnClosed.
    /// </summary>
    public Window ReferringWindow { get; set; }

    public PopOutConversation(XPConversation a_conversation)
    {
      // Must run first, because every following step uses named XAML elements or the XAML
      // MinWidth.
      InitializeComponent();

      IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
      // The window does not take activation when it is first shown.
      ShowActivated = false;
      m_initialMinWidth = MinWidth;
      IsVisibleChanged += PopOutConversation_IsVisibleChanged;

      // Registered with this window as recipient; both registrations are removed in OnClosed.
      Messenger.Default.Register<WDSConstructPresentationViewMessage>(this, ConstructPresentationView);
      Messenger.Default.Register<WDSDestructPresentationViewMessage>(this, DestructPresentationView);

      // Sets DataContext and the view model subscriptions before Loaded fires, so the Loaded
      // handler can read the conversation description.
      SetDataContext(a_conversation);
      SetupKeyboardHandlers();

      Loaded += PopOutConversation_Loaded;
    }

    void PopOutConversation_Loaded(object sender, RoutedEventArgs e)
    {
      // Initial focus is moved only in enhanced accessibility mode, but the automation name is set
      // in either mode.
      if (IsEnhancedAccessibility)
      {
        SetInitialFocus();
      }
      UpdateAutomationName();
    }

    /// <summary>
    /// Called on load and again whenever the conversation's Description changes, so the
    /// screen-reader name of the window follows the conversation.
    /// </summary>
    void UpdateAutomationName()
    {
      try
      {
        var viewModel = DataContext as CtrlConversationViewModel;
        if (viewModel != null)
        {
          string conversationName = viewModel.NavigationItem?.Conversation?.Description?.ToString();
          // With an empty description the previous automation name is kept; for example,
          // description "Team call" gives "<pop-out window name>: Team call".
          if (!string.IsNullOrWhiteSpace(conversationName))
          {
            string automationName = $"{Resource.ScreenReader_PopOutWindowName}: {conversationName}";
            AutomationProperties.SetName(this, automationName);
            Log.Write.TRACE($"Updated automation name: {automationName}");
          }
        }
      }
      catch (Exception ex)
      {
        Log.Write.ERROR(ex);
      }
    }

    void SetupKeyboardHandlers()
    {
      PreviewKeyDown += PopOutConversation_PreviewKeyDown;
      ScreenSharingHost.PreviewKeyDown += ScreenSharingHost_PreviewKeyDown;
    }

    /// <summary>
    /// Inside the screen-sharing host, Tab and Shift+Tab are moved by this handler. Escape returns
    /// focus to the conversation. Any other key is left to normal processing.
    /// </summary>
    void ScreenSharingHost_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      try
      {
        if (e.Key == Key.Tab)
        {
          // Checks both the host itself and any element nested in it, because focus can sit on a
          // child of the host.
          if (Keyboard.FocusedElement as UIElement == ScreenSharingHost ||
              ScreenSharingHost.IsKeyboardFocusWithin)
          {
            var traversalRequest = new TraversalRequest(
                (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift ?
                FocusNavigationDirection.Previous :
                FocusNavigationDirection.Next);

            // MoveFocus returns false when there is nothing to move to in that direction; the key
            // is then left unhandled and no announcement is made.
            if (ScreenSharingHost is UIElement element &&
                element.MoveFocus(traversalRequest))
            {
              e.Handled = true;

              // Announce to the screen reader
              var focusedElement = Keyboard.FocusedElement;
              // Announces only when focus landed in the toolbar or the conversation; a move to any
              // other element is silent.
              if (focusedElement == ScreenSharingToolbar ||
                  ScreenSharingToolbar.IsKeyboardFocusWithin)
              {
                AnnounceToScreenReader(Resource.ScreenReader_PopOutWindowScreensharingToolbarFocused);
              }
              else if (focusedElement == CtrlConversation ||
                       CtrlConversation.IsKeyboardFocusWithin)
              {
                AnnounceToScreenReader(Resource.ScreenReader_PopOutWindowConversationFocused);
              }
            }
          }
        }
        else if (e.Key == Key.Escape)
        {
          if (ScreenSharingHost.IsKeyboardFocusWithin)
          {
            CtrlConversation.Focus();
            AnnounceToScreenReader(Resource.ScreenReader_PopOutWindowConversationFocused);
            e.Handled = true;
          }
        }
      }
      catch (Exception ex)
      {
        Log.Write.ERROR(ex);
      }
    }

    void PopOutConversation_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      try
      {
        // While Alt is held, WPF reports Key.System and puts the real key in SystemKey, so each
        // shortcut unwraps it before comparing with D1, D2 or D3.
        if ((e.Key == Key.System ? e.SystemKey : e.Key) == Key.D1 && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
        {
          // Alt + 1: Focus Conversation area
          CtrlConversation.Focus();
          AnnounceToScreenReader(Resource.ScreenReader_PopOutWindowConversationFocused);
          e.Handled = true;
        }
        else if ((e.Key == Key.System ? e.SystemKey : e.Key) == Key.D2 && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
        {
          // Alt + 2: Focus Screen Sharing Toolbar (when visible)
          if (ScreenSharingToolbar.Visibility == Visibility.Visible)
          {
            ScreenSharingToolbar.Focus();
            AnnounceToScreenReader(Resource.ScreenReader_PopOutWindowScreensharingToolbarFocused);
            e.Handled = true;
          }
        }
        else if ((e.Key == Key.System ? e.SystemKey : e.Key) == Key.D3 && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
        {
          // Alt + 3: Focus Screen Sharing Host (when visible)
          if (ScreenSharingPanel.Visibility == Visibility.Visible)
          {
            ScreenSharingHost.Focus();
            AnnounceToScreenReader(Resource.ScreenReader_PopOutWindowScreensharingFocused);
            e.Handled = true;
          }
        }
      }
      catch (Exception ex)
      {
        Log.Write.ERROR(ex);
      }
    }

    /// <summary>
    /// Focus is queued at Input priority instead of being set inside Loaded, so it runs after the
    /// current layout and loading work.
    /// </summary>
    void SetInitialFocus()
    {
      try
      {
        Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
        {
          CtrlConversation.Focus();
        }));
      }
      catch (Exception ex)
      {
        Log.Write.ERROR(ex);
      }
    }

    /// <summary>
    /// Makes a screen reader speak a message. It sets the window's automation name to the message,
    /// marks the window as an assertive live region and raises LiveRegionChanged. It then queues
    /// the old name at ApplicationIdle, so the message does not stay as the window's name. Nothing
    /// is said unless enhanced accessibility is on.
    /// </summary>
    void AnnounceToScreenReader(string message)
    {
      try
      {
        if (IsEnhancedAccessibility && !string.IsNullOrWhiteSpace(message))
        {
          // Enhanced screen reader announcement with live region
          var peer = UIElementAutomationPeer.CreatePeerForElement(this);
          if (peer != null)
          {
            // Use automation event to trigger screen reader announcement
            string previousName = AutomationProperties.GetName(this);
            AutomationProperties.SetLiveSetting(this, AutomationLiveSetting.Assertive);
            AutomationProperties.SetName(this, message);
            peer.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => AutomationProperties.SetName(this, previousName)));
          }

          // Also log for debugging
          Log.Write.TRACE($"Accessibility announcement: {message}");
        }
      }
      catch (Exception ex)
      {
        Log.Write.ERROR(ex);
      }
    }

    /// <summary>
    /// Ignores senders that are not this window type and values that are not doubles.
    /// </summary>
    static void AnimationHeightChanged(DependencyObject a_d, DependencyPropertyChangedEventArgs a_e)
    {
      if (a_d is PopOutConversation window)
      {
        if (a_e.NewValue is double height)
        {
          window.Height = height;
        }
      }
    }

    /// <summary>
    /// Uses measured ActualHeight values, so it gives correct results only after layout has run.
    /// </summary>
    public void ResetMinHeight()
    {
      MinHeight = GetMinHeight();
    }

    /// <summary>
    /// Cancel is set before the await because WPF reads it as soon as the handler returns at its
    /// first await.
    /// </summary>
    protected override async void OnClosing(CancelEventArgs a_args)
    {
      // During application exit, the close command, the dialog cleanup and base.OnClosing are all
      // skipped.
      if (MasterViewModel.Instance.IsApplicationExitInitiated)
      {
        Log.Write.TRACE("OnClosing: application exit initiated");
        return;
      }

      try
      {
        // To trigger properly conference cleanups
        var viewModel = CtrlConversation.DataContext
            as CtrlConversationViewModel;
        // Runs the close command only if it can run, the conversation exists and is not
        // terminated, and Tag is not true; Tag set to false afterwards marks that the command was
        // started.
        if (viewModel?.CloseConversationCommand != null &&
            viewModel.CloseConversationCommand.CanExecute(null) &&
            viewModel.NavigationItem.Conversation != null &&
            (!viewModel.NavigationItem.Conversation.State.HasFlag(XPCState.Terminated)) &&
            !(Tag != null && Tag.Equals(true)))
        {
          Log.Write.TRACE("OnClosing: execute CloseConversationCommand");
          Tag = false; // Prevent to call conversation close again.
          a_args.Cancel = true;
          await viewModel.CloseConversationCommand.ExecuteAsync(null);
          // Stays cancelled unless Tag was set to null while the command ran, or if the
          // conversation is now collapsed.
          a_args.Cancel = Tag != null || viewModel.NavigationItem?.Conversation?.IsCollapsed == true;
        }
        // Runs whether or not the close command ran.
        MessageDialog.CloseAndCancel(this);
      }
      catch (Exception ex)
      {
        Log.Write.ERROR(ex);
      }

      base.OnClosing(a_args);
    }

    /// <summary>
    /// Removes the handlers added in the constructor and SetDataContext, so the shared view model,
    /// the conversation and the messenger stop referencing and calling this closed window.
    /// </summary>
    protected override void OnClosed(EventArgs a_args)
    {
      try
      {
        ReferringWindow = null;

        Messenger.Default.Unregister<WDSConstructPresentationViewMessage>(this, ConstructPresentationView);
        Messenger.Default.Unregister<WDSDestructPresentationViewMessage>(this, DestructPresentationView);

        IsVisibleChanged -= PopOutConversation_IsVisibleChanged;
        PreviewKeyDown -= PopOutConversation_PreviewKeyDown;
        Loaded -= PopOutConversation_Loaded;
        ScreenSharingHost.PreviewKeyDown -= ScreenSharingHost_PreviewKeyDown;

        var vm = CtrlConversation.DataContext as CtrlConversationViewModel;
        Log.Write.TRACE($"On pop-out window closed{(vm == null ? string.Empty : " for " + vm.NavigationItem?.Conversation)}");

        if (vm != null)
        {
          vm.ConversationResizeEvent -= OnViewModelConversationResize;

          if (vm.NavigationItem?.Conversation != null)
          {
            vm.NavigationItem.Conversation.PropertyChanged -= Conversation_PropertyChanged;
          }

          // The size is saved without awaiting, and only when the user changed it and no
          // screen-sharing layout is shown.
          if (!m_isScreenSharingActivated && !vm.IsScreenSharingVisible && m_isTouched)
          {
            // Store the new window size
            ATCSServices.Forget(MasterViewModel.Instance.ClientConfiguration.SavePopOutWindowSizeAsync(ActualWidth, ActualHeight));
          }
        }

        // Prevent visual remnants in WPF 4.5.1
        CtrlConversation.DispatchDispose();
      }
      catch (Exception ex)
      {
        Log.Write.ERROR(ex);
      }

      // Done after the try block so bindings are cleared even when cleanup above threw.
      BindingOperations.ClearAllBindings(this);
      base.OnClosed(a_args);
    }

    /// <summary>
    /// Runs once the native window exists and before it is first shown. A screen-sharing
    /// conversation starts centred; otherwise Arrange places it. A collapsed conversation keeps the
    /// window hidden.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs a_e)
    {
      base.OnSourceInitialized(a_e);

      var viewModel = DataContext as CtrlConversationViewModel;
      if (viewModel == null)
      {
        return;
      }

      WindowStartupLocation = viewModel.IsScreenSharingVisible
          ? WindowStartupLocation.CenterScreen
          : WindowStartupLocation.Manual;

      if (viewModel.NavigationItem.Conversation != null &&
          viewModel.NavigationItem.Conversation.IsCollapsed)
      {
        Visibility = Visibility.Hidden;
      }

      SetSizeAndArrange(viewModel);

      // For terminal-server or remote-app sessions, a second Arrange is queued at Input priority
      // after the first one.
      if (ATSystemInfo.IsTerminalServerSession || ATSystemInfo.IsRemoteApp)
      {
        // Try to bring the window back to a visible location when TS-user logs off/on
        Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Input,
            new Action(() => ArrangeWindowManager<PopOutConversation>.Arrange(this)));
      }

    }

    /// <summary>
    /// Order matters: MinHeight first, then the stored size, then Arrange, which places the window
    /// using the final size.
    /// </summary>
    void SetSizeAndArrange(CtrlConversationViewModel a_viewModel)
    {
      ResetMinHeight();
      LoadPopoutWindowSettings(a_viewModel);
      ArrangeWindowManager<PopOutConversation>.Arrange(this);
    }

    void PopOutConversation_IsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_e)
    {
      try
      {
        CtrlConversationViewModel viewModel = DataContext as CtrlConversationViewModel;
        Log.Write.TRACE("Pop-out window IsVisibleChanged [Visibility: {0}, IsCollapsed: {1}, Tag: {2}]",
            Visibility, viewModel?.NavigationItem?.Conversation?.IsCollapsed, Tag);
      }
      catch (Exception ex)
      {
        Log.Write.ERROR(ex);
      }
    }

    /// <summary>
    /// Records the size when a move/resize loop starts; on exit, 400x600 becoming 400x650 sets
    /// m_isTouched, while a pure move leaves it unchanged. The base procedure still runs for both
    /// messages even though a_handled is set.
    /// </summary>
    protected override IntPtr WindowProc(IntPtr a_hwnd, int a_msg, IntPtr a_wParam, IntPtr a_lParam, ref bool a_handled)
    {
      switch (a_msg)
      {
        case WmEnterSizeMove:
          m_size = new Size(ActualWidth, ActualHeight);
          a_handled = true;
          break;
        case WmExitSizeMove:
          if (Math.Abs(m_size.Width - ActualWidth) > double.Epsilon || Math.Abs(m_size.Height - ActualHeight) > double.Epsilon)
          {
            m_isTouched = true;
            m_size = new Size(ActualWidth, ActualHeight);
          }
          a_handled = true;
          break;
      }

      return base.WindowProc(a_hwnd, a_msg, a_wParam, a_lParam, ref a_handled);
    }

    /// <summary>
    /// Uses the DataContext of the conversation's navigation view, so the pop-out and that view
    /// share one view model; SetOwner passes this window to it.
    /// </summary>
    void SetDataContext(XPConversation a_conversation)
    {
      ConversationNavigationItem navigationItem = MasterViewModel.Instance.ApplicationController.ConversationsViewManager.GetConversationNavigationItem(a_conversation);
      DataContext = navigationItem.View.DataContext;

      CtrlConversationViewModel viewModel = DataContext as CtrlConversationViewModel;
      if (viewModel != null)
      {
        viewModel.ConversationResizeEvent += OnViewModelConversationResize;
        viewModel.SetOwner(this);

        if (viewModel.NavigationItem?.Conversation != null)
        {
          viewModel.NavigationItem.Conversation.PropertyChanged += Conversation_PropertyChanged;
        }
      }

      var commandInfo = a_conversation.Extensions.Find<XPConversationCommandInfo>();
      XPhone.Classes.CommonDeclarations.CommandExecutionSource source = default;
      // IsExecutedFromTeamPanel becomes true only when the command data names the team panel as
      // source; without command data it keeps its current value.
      if (commandInfo?.CommandData != null && commandInfo.CommandData.GetCommandData("CommandExecutionSource", out source))
      {
        IsExecutedFromTeamPanel = source == XPhone.Classes.CommonDeclarations.CommandExecutionSource.TeamPanel;
      }

      ReferringWindow = IsExecutedFromTeamPanel ? TeamPanelHelper.TeamPanelWindow : Application.Current.MainWindow;

      // For an already terminated conversation, the window that ConversationViewState holds for it
      // is closed right away.
      if (a_conversation.State == XPCState.Terminated)
      {
        ConversationViewState.GetOrAdd(a_conversation)?.ConversationWindow?.Close();
      }
    }

    void Conversation_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(XPConversation.Description))
      {
        UpdateAutomationName();
      }
    }

    /// <summary>
    /// Without a stored size the XAML size stays. Width always comes from the stored size. Height
    /// comes from the stored value only for chat, dashboard or conference; otherwise it starts from
    /// GetMinHeight.
    /// </summary>
    void LoadPopoutWindowSettings(CtrlConversationViewModel a_vm)
    {
      // Set last known size and arrange the window
      var windowSize = MasterViewModel.Instance.ClientConfiguration.GetPopoutWindowSize();
      if (windowSize == null)
      {
        return;
      }

      double wndHeight = windowSize.Value.Height;
      double wndWidth = windowSize.Value.Width;
      if (a_vm.IsChatVisible || a_vm.IsDashboardVisible || a_vm.NavigationItem.Conversation != null && a_vm.NavigationItem.Conversation.IsConference)
      {
        // Example: stored height 500, GetMinHeight 150 gives a minimum of 350. Since 500 is not
        // below it, a visible 60-unit call control area is subtracted to 440. The call-control
        // step below then adds the area's Height back.
        double minHeight = MinChatHeight + GetMinHeight();
        if (wndHeight < minHeight)
        {
          wndHeight = minHeight;
        }
        else
        {
          double callControlHeight = CtrlConversation.CallControlArea.IsVisible ? CtrlConversation.CallControlArea.ActualHeight : 0;
          wndHeight -= callControlHeight;
        }
      }
      else
      {
        wndHeight = GetMinHeight();
      }

      if (a_vm.Invitations.Count > 0 || (a_vm.InvitationsToolbarCommands != null && a_vm.InvitationsToolbarCommands.Any(a_c => a_c.IsVisible)))
      {
        // An auto-sized panel has Height NaN, and adding it would make the whole height NaN.
        if (!double.IsNaN(CtrlConversation.InvitationsPanel.Height))
        {
          wndHeight += CtrlConversation.InvitationsPanel.Height;
        }
      }

      // Add a call control area
      if (a_vm.IsCallControlPanelVisible)
      {
        wndHeight += CtrlConversation.CallControlArea.Height;
      }

      if (a_vm.IsChatControlPanelVisible)
      {
        wndHeight += CtrlConversation.ChatControlArea.Height;
      }

      // Always stretch width
      Width = wndWidth;

      // Make window as small as it should always be. For more content in participant panel
      wndHeight += CtrlConversation.ParticipantsContentControl.ActualHeight;
      Height = wndHeight;
    }

    /// <summary>
    /// Sums the measured heights of the caption, the header grid with its top and bottom margins,
    /// the media panel and the active and held call areas; collapsed parts count as 0.
    /// </summary>
    double GetMinHeight()
    {
      return Caption.ActualHeight
          + CtrlConversation.ConversationHeaderGrid.ActualHeight
          + CtrlConversation.ConversationHeaderGrid.Margin.Top
          + CtrlConversation.ConversationHeaderGrid.Margin.Bottom
          + CtrlConversation.MediaPanel.ActualHeight
          + CtrlConversation.ActiveCall.ActualHeight
          + CtrlConversation.HoldCall.ActualHeight;
    }

    void OnViewModelConversationResize(object a_sender, ConversationResizeEventArgs a_args)
    {
      // Queued at Background priority so the newly shown area has been laid out before
      // CalculateHeights reads the ActualHeight values.
      Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
      {
        try
        {
          // Calling resize before arrange leads to errors so make sure it is loaded
          if (IsLoaded)
          {
            SetHeight(a_args);
          }
        }
        catch (Exception ex)
        {
          Log.Write.ERROR(ex);
        }

      }));
    }

    void SetHeight(ConversationResizeEventArgs a_args)
    {
      // The screen-sharing layout sets its own size, so resize events are dropped while it is
      // shown.
      if (m_isScreenSharingActivated)
      {
        return;
      }

      CalculateHeightsResult result = CalculateHeights(a_args);
      // A null result means the window is left exactly as it is.
      if (result == null)
      {
        return;
      }

      if (result.AnimateHeight)
      {
        AnimateHeight(result.InitialHeight, result.FinalHeight, result.MinHeight);
      }
      else
      {
        SetMinHeight(result.MinHeight);
      }
    }

    /// <summary>
    /// Target height is the minimum height plus call control, visible invitations, and
    /// MinChatHeight when chat or dashboard appears. The window is changed only if it is smaller
    /// than that target or the user never resized it. Otherwise AnimateHeight stays false and only
    /// MinHeight is refreshed.
    /// </summary>
    CalculateHeightsResult CalculateHeights(ConversationResizeEventArgs a_args)
    {
      var animateHeight = false;
      var finalHeight = 0d;
      var initialHeight = ActualHeight;
      var minHeight = GetMinHeight();
      var height = minHeight + CtrlConversation.CallControlArea.ActualHeight;

      if (CtrlConversation.InvitationsPanel.Visibility == Visibility.Visible)
      {
        height += CtrlConversation.InvitationsPanel.ActualHeight;
      }

      if (a_args.NewArea.HasFlag(ConversationResizeEventArgs.ConversationArea.ChatView) ||
          a_args.NewArea.HasFlag(ConversationResizeEventArgs.ConversationArea.Dashboard))
      {
        height += MinChatHeight;
      }

      // Example: minimum 150, call control 50, chat shown gives height 400. For an untouched
      // window at 300, a stored height of 600 gives final 650, with minHeight 200.
      if (initialHeight < height || !m_isTouched)
      {
        // Area None: leaving the chat view changes nothing; leaving any other area animates to the
        // target.
        if (a_args.NewArea == ConversationResizeEventArgs.ConversationArea.None)
        {
          if (a_args.OldArea == ConversationResizeEventArgs.ConversationArea.ChatView)
          {
            // No further adjustments are required
            return null;
          }

          // Align the height and minheight to the minimal height
          animateHeight = true;
          finalHeight = height;
        }
        else if (a_args.NewArea.HasFlag(ConversationResizeEventArgs.ConversationArea.ChatView) ||
                 a_args.NewArea.HasFlag(ConversationResizeEventArgs.ConversationArea.Dashboard))
        {
          // Chat or dashboard can shrink by MinChatHeight, so the minimum excludes it. An
          // untouched window already taller than the target gets no animation.
          minHeight = height - MinChatHeight;
          if (m_isTouched)
          {
            // Resize and align to the top
            animateHeight = true;
            finalHeight = height;
          }
          else if (initialHeight <= height)
          {
            // Retrieve the last known or enlarge minimal height to a higher value when user never has touched the window
            animateHeight = true;
            var wndSize = MasterViewModel.Instance.ClientConfiguration.GetPopoutWindowSize();
            if (wndSize != null)
            {
              if (wndSize.Value.Height > height)
              {
                // Replace if stored height is higher
                finalHeight = wndSize.Value.Height + CtrlConversation.CallControlArea.ActualHeight;
              }
              else
              {
                finalHeight = height;
              }
            }
            else
            {
              finalHeight = height;
            }
          }
        }
        else
        {
          // Adjust minheight
          minHeight = height;
          animateHeight = true;

          // If user has not downsized the window, restore to the minheight
          if (!m_isTouched && a_args.NewArea == ConversationResizeEventArgs.ConversationArea.MediaControlBar)
          {
            finalHeight = height;
          }
          else
          {
            finalHeight = initialHeight > height ? initialHeight : height;
          }
        }
      }

      // The value logged as height is initialHeight, not the computed target.
      Log.Write.TRACE("CalculateHeights({0}): height={1}, minheight={2}", a_args.NewArea, initialHeight, minHeight);

      return new CalculateHeightsResult(initialHeight, finalHeight, minHeight, animateHeight);
    }

    /// <summary>
    /// MinHeight is set before animating, so the animated Height is not held above an old, larger
    /// minimum. Starting a new animation on the property replaces any running one.
    /// </summary>
    void AnimateHeight(double a_initialHeight, double a_finalHeight, double a_minHeight)
    {
      SetMinHeight(a_minHeight);

      var heightAnimator = new DoubleAnimation(a_initialHeight, a_finalHeight, TimeSpan.FromMilliseconds(MinChatHeight));
      heightAnimator.TryFreeze();

      BeginAnimation(AnimationHeightProperty, heightAnimator);
    }

    void SetMinHeight(double a_minHeight)
    {
      MinHeight = a_minHeight;
    }

    void ConstructPresentationView(WDSConstructPresentationViewMessage a_args)
    {

      // The message may arrive off the UI thread, so the layout change is run on the UI thread.
      DispatcherHelper.CheckBeginInvokeOnUI(() =>
      {
        ConstructPresentationView(a_args.PopOutWindow, a_args.ScreenSharingPresenterSize, a_args.ScreenSharingWindowCaptionAndToolbarHeights);
      });
    }

    /// <summary>
    /// Every pop-out window gets the broadcast, and each ignores messages addressed to another
    /// window. The flag is set before the try block, so a failed attempt is not repeated.
    /// </summary>
    void ConstructPresentationView(Window a_popoutWindow, Size a_screenSharingPresenterSize, double a_screenSharingWindowCaptionAndToolbarHeights)
    {
      if (m_presentationViewConstructed)
      {
        return;
      }

      if (a_popoutWindow != this)
      {
        return;
      }

      m_presentationViewConstructed = true;
      Log.Write.TRACE("WDS.OnWdsViewer: Begin ConstructPresentationView");

      try
      {
        // Set width of participant list, so that there is maximal free space for the WDS window
        Caption.MinWidth = m_initialMinWidth - 4;
        Caption.MaxWidth = Caption.MinWidth;
        Caption.Width = Caption.MinWidth;
        ColConversation.Width = GridLength.Auto;
        ColPresentation.Width = new GridLength(1, GridUnitType.Star);

        // Adjust window size to fit minimum presentation size (screensharingHost) and current and minimum conversation participants panel.
        double newWidth = a_screenSharingPresenterSize.Width + CtrlConversation.ActualWidth;
        double newHeight = a_screenSharingPresenterSize.Height + a_screenSharingWindowCaptionAndToolbarHeights;
        // Example: presenter 800x450, conversation width 300 and caption plus toolbar 50 give
        // 1100x500. The ratio is 2.2, so MinWidth 1000 gives MinHeight about 454.5.
        double aspectRatio = newWidth / newHeight;

        MinWidth = 1000;
        MinHeight = MinWidth / aspectRatio;

        Width = newWidth;
        Height = newHeight;

        m_isScreenSharingActivated = true;

        // Reposition window
        this.RepositionToFitInScreen();
        this.BringToTop();

        // Notify screenreader
        AnnounceToScreenReader(Resource.ScreenReader_PopOutWindowScreensharingActivated);
      }
      catch (Exception ex)
      {
        Log.Write.ERROR(ex);
      }
      Log.Write.TRACE("WDS.OnWdsViewer: End ConstructPresentationView");
    }

    /// <summary>
    /// Undoes ConstructPresentationView for this window only, widening the layout to the
    /// conversation width plus 30 and freeing the caption width.
    /// </summary>
    void DestructPresentationView(WDSDestructPresentationViewMessage a_args)
    {
      if (a_args.PopOutWindow != this)
      {
        return;
      }

      Log.Write.TRACE("WDS.OnWdsViewer: Begin DestructPresentationView");
      try
      {
        RestoreWindowSizeAndLocation();

        // Free min. widths to allow full screen participants list
        ResetMinHeight();
        MinWidth = m_initialMinWidth + 30;
        Width = CtrlConversation.ActualWidth + 30;
        ColConversation.Width = new GridLength(1, GridUnitType.Star);
        ColPresentation.Width = GridLength.Auto;
        Caption.MaxWidth = double.PositiveInfinity;
        Caption.Width = double.NaN;

        // Notify screenreader
        AnnounceToScreenReader(Resource.ScreenReader_PopOutWindowScreensharingDeactivated);
      }
      catch (Exception ex)
      {
        Log.Write.ERROR(ex);
      }
      // Reset outside the try block, so a later construct message can rebuild the layout even if
      // restoring failed.
      m_presentationViewConstructed = false; // Mark as either already destructed or error.
      m_isScreenSharingActivated = false;
      Log.Write.TRACE("WDS.OnWdsViewer: End DestructPresentationView");

    }
  }
}
