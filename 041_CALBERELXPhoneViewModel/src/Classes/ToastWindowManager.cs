/*
 * Shows desktop toast windows for items added to several observed toast collections (conversation,
 * journal, info-when-available and reminder sources, with handlers also registered for contact
 * toasts) and closes them again when the items are removed. Each added item is handed to a
 * type-specific factory that obtains a window through synchronous messenger callbacks. A window
 * that implements IToastView is stored in a concurrent dictionary keyed by the item. The windows
 * are then stacked upward from the bottom of the primary monitor's working area in creation order.
 * New windows slide in from the right, and existing ones animate to their new height whenever the
 * set changes or the display settings change. Conversation toasts pass extra checks before they
 * are shown and before they are closed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel.MessengerArgs;
using CALBEREL.XPhone.ViewModel.ViewModels;

using GalaSoft.MvvmLight.Messaging;


using Microsoft.Win32;

using Monitor = CALBEREL.XPhone.Classes.Monitor;

namespace CALBEREL.XPhone.ViewModel.Classes
{
  internal class ToastWindowManager : IDisposable
  {
    /// <summary>
    /// Lazily cached result of the frame-rate check in IsAnimationValid; null until first read,
    /// then fixed for the lifetime of the manager.
    /// </summary>
    private bool? m_isAnimationValid;
    /// <summary>
    /// Created with the synchronization context that is current when the manager is constructed, so
    /// construction should happen on the UI thread that owns the toast windows.
    /// </summary>
    private readonly ATPropertyObserver m_toasterObserver = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Default, SynchronizationContext.Current);
    /// <summary>
    /// Maps each toast data object (XPCToast, XPJournalToast, reminder entry and so on) to its
    /// window; TryAdd in ShowToastWindow keeps at most one window per data object.
    /// </summary>
    private readonly ConcurrentDictionary<object, IToastView> m_toasterWindows = new ConcurrentDictionary<object, IToastView>();


    internal ToastWindowManager()
    {
      // Handlers are registered per element type before the sources are added, so events from each
      // source can reach a matching handler.
      m_toasterObserver.RegisterObservableCollectionHandler<ATReadOnlyObservableCollection<XPCToast>, XPCToast>(null, ConversationToasts_CollectionChanged);
      m_toasterObserver.RegisterObservableCollectionHandler<ATReadOnlyObservableCollection<XPJournalToast>, XPJournalToast>(null, JournalToasts_CollectionChanged);
      m_toasterObserver.RegisterObservableCollectionHandler<ATReadOnlyObservableCollection<XPContactToast>, XPContactToast>(null, ContactToasts_CollectionChanged);
      m_toasterObserver.RegisterObservableCollectionHandler<ATReadOnlyObservableCollection<XPInfoWhenAvailableToast>, XPInfoWhenAvailableToast>(null, InfoWhenAvailableToasts_CollectionChanged);
      m_toasterObserver.RegisterObservableCollectionHandler<ATReadOnlyObservableCollection<XPReminderEntry>, XPReminderEntry>(null, ReminderToasts_CollectionChanged);

      m_toasterObserver.AddCollectionSource(MasterViewModel.Instance.Model.Main.ConversationManager.Toasters);
      m_toasterObserver.AddCollectionSource(MasterViewModel.Instance.Contacts.InfoWhenAvailableToasts);
      m_toasterObserver.AddCollectionSource(MasterViewModel.Instance.Contacts.Reminder.Toasts);
      m_toasterObserver.AddCollectionSource(MasterViewModel.Instance.Journal.Toasts);
      // A resolution or monitor change alters the working area, so the stack is recomputed;
      // Dispose must unhook this static event or SystemEvents keeps the manager alive.
      SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;

      // call method to consider toasts already loaded and create them initially
      ConversationToasts_CollectionChanged(MasterViewModel.Instance.Model.Main.ConversationManager.Toasters, null,
                                           new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                                             System.Collections.Specialized.NotifyCollectionChangedAction.Add,
                                             MasterViewModel.Instance.Model.Main.ConversationManager.Toasters.ToList()));
    }


    /// <summary>
    /// Stops collection notifications first, then detaches from the static display event; already
    /// open toast windows are not closed here.
    /// </summary>
    public void Dispose()
    {
      m_toasterObserver.SafeDispose();

      SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
    }


    /// <summary>
    /// Closes the window of the first conversation toast bound to the conversation, going straight
    /// to the three-argument overload and so skipping the offline-chat check of the XPCToast
    /// overload.
    /// </summary>
    internal void CloseConversationToastWindow(XPConversation a_conversation)
    {
      MasterViewModel.Instance.Logger.TRACE("Close conversation toast window for {0}", a_conversation);

      if (a_conversation == null)
      {
        return;
      }

      // When nothing matches, FirstOrDefault yields a default pair whose Value is null, which the
      // next check filters out.
      KeyValuePair<object, IToastView> keyValuePair = FindToastByConversation(a_conversation);
      if (keyValuePair.Value != null)
      {
        CloseConversationToastWindow(keyValuePair.Key, keyValuePair.Value, a_conversation);
      }
    }


    /// <summary>
    /// Stacks all toast windows bottom-up: the oldest sits lowest, and each window's top is the
    /// running bottom minus its height and a 10-pixel gap. Example: bottom 1040, heights 100 then
    /// 120 give tops 930 and 800.
    /// </summary>
    internal void UpdateToasterPositionValues()
    {
      try
      {
        // Sorting a snapshot by CreationTimeStamp gives a stable order, because the dictionary's
        // enumeration order is not defined.
        var toasterWindows = m_toasterWindows.Values.OrderBy(x => x.CreationTimeStamp).ToList();
        int count = toasterWindows.Count;

        if (count == 0)
        {
          return;
        }

        Rect workingArea = Monitor.GetPrimaryMonitor().WorkingAreaScaled;
        // Running bottom edge; it shrinks by each window's height plus gap as the loop moves
        // upward.
        double toastButton = workingArea.Bottom;

        int a_i = count - 1;
        if (a_i < 0)
        {
          return;
        }

        foreach (var toastView in toasterWindows)
        {
          if (toastView == null)
          {
            MasterViewModel.Instance.Logger.ERROR("Toast View is not available anymore.");
            continue;
          }

          // A per-window try keeps one broken window from stopping the layout of the others.
          try
          {
            Window toastWindow = toastView.Window;
            toastButton -= toastWindow.ActualHeight + 10;
            // Newly shown windows (flag set in ShowToastWindow) get the slide-in once; clearing
            // the flag makes later layout passes only move them vertically.
            if (toastView.AnimateLeftPosition)
            {
              // With a_i equal to count - 1, this evaluates to false, so ShowToastAnimation gives
              // the Top animation zero duration.
              bool a_animateTopPosition = !(count == a_i + 1);
              ShowToastAnimation(toastView, workingArea, toastButton, a_animateTopPosition);
              toastView.AnimateLeftPosition = false;
            }
            else
            {
              RearrangeToastTopPostion(toastWindow, workingArea, toastButton);
            }
          }
          catch (Exception a_ex)
          {
            MasterViewModel.Instance.Logger.ERROR(a_ex);
          }
        }
      }
      catch (Exception a_ex)
      {
        MasterViewModel.Instance.Logger.ERROR(a_ex);
      }
    }


    /// <summary>
    /// Queued at ApplicationIdle priority, so the re-layout runs after higher-priority dispatcher
    /// work and uses the updated monitor values.
    /// </summary>
    private void SystemEvents_DisplaySettingsChanged(object a_sender, EventArgs a_e)
    {
      if (Application.Current.Dispatcher != null)
      {
        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(UpdateToasterPositionValues));
      }
    }


    #region Handle Toast Collection Changed

    /// <summary>
    /// An async void event handler; ProcessToasts catches its own exceptions, so none escape to the
    /// synchronization context.
    /// </summary>
    private async void ConversationToasts_CollectionChanged(
        ATReadOnlyObservableCollection<XPCToast> a_collection,
        object a_o,
        System.Collections.Specialized.NotifyCollectionChangedEventArgs a_args)
    {
      await ProcessToasts(a_args, "conversation", CreateConversationToast);
    }


    private async void JournalToasts_CollectionChanged(
        ATReadOnlyObservableCollection<XPJournalToast> a_collection,
        object a_o,
        System.Collections.Specialized.NotifyCollectionChangedEventArgs a_args)
    {
      await ProcessToasts(a_args, "journal", CreateJournalToast);
    }


    /// <summary>
    /// The name string passed to ProcessToasts only appears in Remove's log messages.
    /// </summary>
    private async void ContactToasts_CollectionChanged(
        ATReadOnlyObservableCollection<XPContactToast> a_collection,
        object a_o,
        System.Collections.Specialized.NotifyCollectionChangedEventArgs a_args)
    {
      await ProcessToasts(a_args, "info", CreateInfoToast);
    }


    private async void InfoWhenAvailableToasts_CollectionChanged(
    ATReadOnlyObservableCollection<XPInfoWhenAvailableToast> a_collection,
    object a_o,
    System.Collections.Specialized.NotifyCollectionChangedEventArgs a_args)
    {
      await ProcessToasts(a_args, "info when available", CreateInfoWhenAvailableToast);
    }


    private async void ReminderToasts_CollectionChanged(
        ATReadOnlyObservableCollection<XPReminderEntry> a_collection,
        object a_o,
        System.Collections.Specialized.NotifyCollectionChangedEventArgs a_args)
    {
      await ProcessToasts(a_args, "reminder", CreateReminderToast);
    }


    /// <summary>
    /// Applies a chain of skip rules and returns null when the toast must not be shown, so no view
    /// is registered. Otherwise it asks view code for a window via a messenger callback. The method
    /// has no await, so the returned task is already complete.
    /// </summary>
    private async Task<Window> CreateConversationToast(object a_toastData)
    {
      XPCToast toast = a_toastData as XPCToast;
      if (toast == null)
      {
        return null;
      }

      // do not show toast for other devices if we have setting set.
      if (toast.Media.Type == XPCMediaType.CTI && !toast.Media.IsActiveDevice && IsToastHiddenForInactiveDevice())
      {
        MasterViewModel.Instance.Logger.INFO("Skipped Toast: {0} for conversation: {1} due to Setting 'Telephony.HideToastOnInactiveDevice'", toast, toast.Conversation);

        return null;
      }

      // Skips toasts for assisted softphone dialing that must not show a local toast.
      if (toast.IsAssistedSoftphoneDialWithoutLocalToast())
      {
        MasterViewModel.Instance.Logger.INFO("Skipped Toast: {0} for conversation: {1} due to IsAssistedSoftphoneDialWithoutLocalToast=true", toast, toast.Conversation);

        return null;
      }

      // Collapsed conversations never get their own toast.
      if (toast.Conversation.IsCollapsed)
      {
        MasterViewModel.Instance.Logger.INFO("Skipped Toast: {0} for collapsed conversation: {1}", toast, toast.Conversation);

        return null;
      }

      // Meeting conversations either get a dedicated meeting toast or nothing; they never fall
      // through to the normal conversation toast.
      if (toast.Conversation.IsMeetingV2OfferingOrActive())
      {
        if (toast.Conversation.ShowMeetingV2Toast())
        {
          return CreateMeetingToast(toast);
        }

        MasterViewModel.Instance.Logger.INFO("Skipped Toast: {0} for active meeting: {1}", toast, toast.Conversation);

        return null;
      }

      // For a connected chat, when the template prefers showing the conversation, the existing
      // conversation view is brought to front (if it has a navigation item) instead of showing a
      // toast.
      if (toast.Media.Type == XPCMediaType.Chat &&
          toast.Media.State == XPCMediaState.Connected &&
          MasterViewModel.Instance.Configuration.ClientTemplate.ChatBehaviour.HasFlag(ATChatBehaviourEnum.ShowConversation))
      {
        MasterViewModel.Instance.Logger.INFO("Skipped Toast: {0} ClientTemplate.ChatBehaviour == ATChatBehaviourEnum.ShowConversation", toast);
        if (MasterViewModel.Instance.ApplicationController.ConversationsViewManager.GetConversationNavigationItem(toast.Conversation) != null)
        {
          MasterViewModel.Instance.ApplicationController.Send(this, ApplicationControllerState.BringIntoFront, toast.Conversation);
        }

        return null;
      }

      // A null Status makes the comparison false, so the user counts as not busy.
      bool isBusy = MasterViewModel.Instance.Presence.UserPresence.Status?.Icon == CALBEREL.Atlas.UserPresence.AUPStatusIcon.Busy;
      if (isBusy &&
          MasterViewModel.Instance.Configuration.ClientTemplate.ChatBehaviour.HasFlag(ATChatBehaviourEnum.DoNotDisturb))
      {
        MasterViewModel.Instance.Logger.INFO("Skipped Toast: {0} ClientTemplate.ChatBehaviour == ATChatBehaviourEnum.DoNotDisturb", toast);

        return null;
      }

      MasterViewModel.Instance.Logger.TRACE("Create toast: {0} for conversation: {1}", toast, toast.Conversation);
      Window toastWindow = null;
      // MvvmLight's Send is synchronous, so the recipient's callback assigns toastWindow before
      // the method returns; without a recipient it stays null.
      Messenger.Default.Send<CreateConversationToastCallbackMessage>(new CreateConversationToastCallbackMessage(toast, a_wnd =>
                                                                                                                  {
                                                                                                                    toastWindow = a_wnd;
                                                                                                                  }));
      // Tells the application controller about the added toast, mirroring the Remove notification
      // sent in ProcessToasts.
      Messenger.Default.Send(new ApplicationControllerArgs(this, ApplicationControllerState.Toaster, System.Tuple.Create(System.Collections.Specialized.NotifyCollectionChangedAction.Add, new[] { toast })));

      return toastWindow;
    }


    /// <summary>
    /// Returns null when the conversation already has a toast window, has no meeting room, or its
    /// meeting window is already visible; otherwise the window comes from a synchronous callback.
    /// </summary>
    private Window CreateMeetingToast(XPCToast a_toast)
    {
      if (FindToastByConversation(a_toast.Conversation).Value != null)
      {
        return null;
      }

      if (a_toast.Conversation.MeetingRoom == null)
      {
        return null;
      }

      bool isMeetingWindowVisible = false;
      // The visibility answer arrives through the callback during Send, so isMeetingWindowVisible
      // is final on the next line.
      Messenger.Default.Send(BoolCallbackMessage.IsMeetingWindowVisible(a_toast.Conversation.MeetingRoom.Container.Access.CommonId, a_value =>
                                                                                                                                           {
                                                                                                                                             isMeetingWindowVisible = a_value;
                                                                                                                                           }));
      if (isMeetingWindowVisible)
      {
        return null;
      }

      Window toastWindow = null;
      Messenger.Default.Send(new CreateMeetingToastCallbackMessage(a_toast, a_wnd => toastWindow = a_wnd));

      return toastWindow;
    }


    /// <summary>
    /// The journal, info, info-when-available and reminder factories follow one pattern: wrap the
    /// item in its view model, let the view factory callback supply the window synchronously, and
    /// return it as a completed task.
    /// </summary>
    private Task<Window> CreateJournalToast(object a_toastData)
    {
      XPJournalToast toast = a_toastData as XPJournalToast;
      if (toast == null)
      {
        return null;
      }

      Window toastWindow = null;
      Messenger.Default.Send(ViewFactoryCallbackMessage.CreateJournalToaster(a_wnd => toastWindow = a_wnd, new JournalToasterViewModel(toast)));

      return Task.FromResult(toastWindow);
    }


    private Task<Window> CreateInfoToast(object a_toastData)
    {
      XPContactToast toast = a_toastData as XPContactToast;
      if (toast == null)
      {
        return null;
      }

      Window toastWindow = null;
      Messenger.Default.Send(ViewFactoryCallbackMessage.CreateInfoToaster(a_wnd => toastWindow = a_wnd, new InfoToasterViewModel(toast)));

      return Task.FromResult(toastWindow);
    }


    private Task<Window> CreateInfoWhenAvailableToast(object a_toastData)
    {
      XPInfoWhenAvailableToast toast = a_toastData as XPInfoWhenAvailableToast;
      if (toast == null)
      {
        return null;
      }

      Window toastWindow = null;
      Messenger.Default.Send(ViewFactoryCallbackMessage.CreateInfoWhenAvailableToaster(a_wnd => toastWindow = a_wnd, new InfoWhenAvailableToasterViewModel(toast)));

      return Task.FromResult(toastWindow);
    }


    private Task<Window> CreateReminderToast(object a_toastData)
    {
      XPReminderEntry toast = a_toastData as XPReminderEntry;
      if (toast == null)
      {
        return null;
      }

      Window toastWindow = null;
      Messenger.Default.Send(ViewFactoryCallbackMessage.CreateReminderToast(a_wnd => toastWindow = a_wnd, new ReminderToastViewModel(toast)));

      return Task.FromResult(toastWindow);
    }


    /// <summary>
    /// Handles only Add and Remove notifications; other actions such as Reset, Replace or Move are
    /// ignored. Added items are created one at a time in order, each awaited before the next. Any
    /// exception is shown to the user as an error message and logged.
    /// </summary>
    private async Task ProcessToasts(
        System.Collections.Specialized.NotifyCollectionChangedEventArgs a_args,
        string a_name,
        Func<object, Task<Window>> a_createToastViewCallback)
    {
      try
      {
        if (a_args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add && a_args.NewItems != null)
        {
          // add toasts
          foreach (object item in a_args.NewItems)
          {
            await CreateAndAddToastView(a_createToastViewCallback, item);
          }
        }
        else if (a_args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove && a_args.OldItems != null)
        {
          // remove toasts
          XPCToast[] removedToasts = a_args.OldItems.OfType<XPCToast>().ToArray();
          if (removedToasts.Length > 0)
          {
            MasterViewModel.Instance.ApplicationController.ConversationsViewManager.RemoveToasts(removedToasts);

            Messenger.Default.Send(new ApplicationControllerArgs(this, ApplicationControllerState.Toaster, System.Tuple.Create(a_args.Action, removedToasts)));
          }

          foreach (object item in a_args.OldItems)
          {
            XPCToast toastItem = item as XPCToast;
            if (toastItem != null)
            {
              // Conversation toasts go through the offline-chat and focus checks rather than being
              // closed unconditionally.
              CloseConversationToastWindow(toastItem);
            }
            else
            {
              // Non-conversation toasts are removed from the dictionary and closed directly.
              Remove(item, a_name);
            }
          }
        }
      }
      catch (Exception a_ex)
      {
        Messenger.Default.Send(a_ex.Message, MessengerToken.ShowError);
        MasterViewModel.Instance.Logger.ERROR(a_ex);
      }
    }


    /// <summary>
    /// Windows that do not implement IToastView, including a null window, are dropped without being
    /// tracked or shown.
    /// </summary>
    private async Task CreateAndAddToastView(Func<object, Task<Window>> a_createToastViewCallback, object a_toastData)
    {
      Window toastWindow = await a_createToastViewCallback(a_toastData);
      IToastView toastView = toastWindow as IToastView;
      if (toastView != null)
      {
        // Hooked before the window is shown, so closing it by any path (user, Remove or
        // conversation logic) untracks it and restacks the rest.
        toastWindow.Closed += (a_s, a_e) => ToastWindowClosed(a_toastData);

        AddToast(a_toastData, toastView);
      }
    }


    /// <summary>
    /// Rejects a null key because ConcurrentDictionary does not accept null keys; the view is then
    /// tracked and shown.
    /// </summary>
    private void AddToast(object a_toast, IToastView a_toastView)
    {
      if (a_toast == null)
      {
        MasterViewModel.Instance.Logger.ERROR("Failed adding " + a_toastView + " toasts: null toast object");
        return;
      }

      ShowToastWindow(a_toast, a_toastView);

      MasterViewModel.Instance.Logger.TRACE("Successfully added " + a_toastView + " toast {0}", a_toast);
    }


    /// <summary>
    /// Does nothing when the item has no tracked window; the Closed handler later finds the entry
    /// gone and only re-runs the layout.
    /// </summary>
    private void Remove(object a_toast, string a_toastName)
    {
      IToastView toastWindow;
      if (m_toasterWindows.TryRemove(a_toast, out toastWindow))
      {
        if (toastWindow == null)
        {
          MasterViewModel.Instance.Logger.ERROR("Failed closing " + a_toastName + " toast window: no toast window found");
          return;
        }

        toastWindow.Close();

        MasterViewModel.Instance.Logger.TRACE("Successfully closed " + a_toastName + " toast window for {0}", toastWindow);
      }
    }


    /// <summary>
    /// The entry may already be gone when Remove or the conversation close path removed it first;
    /// the layout is recomputed either way.
    /// </summary>
    private void ToastWindowClosed(object a_toastData)
    {
      try
      {
        m_toasterWindows.TryRemove(a_toastData, out var toastView);
        UpdateToasterPositionValues();
      }
      catch (Exception a_ex)
      {
        MasterViewModel.Instance.Logger.ERROR(a_ex);
      }
    }

    #endregion


    #region Toast Window Animation

    /// <summary>
    /// Registers and shows a new toast. A key that is already tracked leaves the existing window in
    /// place and this one unshown.
    /// </summary>
    private void ShowToastWindow(object a_toast, IToastView a_toastView)
    {
      if (!m_toasterWindows.TryAdd(a_toast, a_toastView))
      {
        return;
      }

      Window toastWindow = a_toastView.Window;
      toastWindow.ShowActivated = false;
      // Consumed by UpdateToasterPositionValues, which runs the slide-in once for this window.
      a_toastView.AnimateLeftPosition = true;

      if (a_toastView.AllowsTransparency)
      {
        var border = a_toastView.AnimationBorder;
        if (border != null)
        {
          // Shifts the content one window width to the right, so it starts hidden and the
          // animation can slide it in to margin zero.
          border.Margin = new Thickness(toastWindow.Width, 0, 0, 0);
        }
      }

      Rect workingArea = Monitor.GetPrimaryMonitor().WorkingAreaScaled;
      toastWindow.Left = GetToastWindowLeftValue(workingArea, toastWindow);
      // Provisional position only; UpdateToasterPositionValues below sets the final stacked Top.
      toastWindow.Top = workingArea.Height - 100;
      toastWindow.Show();
      UpdateToasterPositionValues();
    }

    /// <summary>
    /// Right-aligns the toast with a 10-pixel margin and also clears a team panel that is docked
    /// right in app-bar mode on the primary monitor. Example: width 1920, toast 360 gives 1550;
    /// with a 300-wide panel, the margin of 268 gives 1282.
    /// </summary>
    private static double GetToastWindowLeftValue(Rect a_workingArea, Window a_toastWindow)
    {
      double rightMarginValue = 0;
      Window teamPanelWindow = TeamPanelHelper.TeamPanelWindow;
      TeamPanelMainViewModel teamPanelViewModel = teamPanelWindow?.DataContext as TeamPanelMainViewModel;
      if (teamPanelViewModel != null &&
          teamPanelViewModel.DockingPosition == Dock.Right &&
          teamPanelViewModel.IsAppBarModeActive &&
          Monitor.GetMonitorFromWindow(teamPanelWindow).Equals(Monitor.GetPrimaryMonitor()))
      {
        rightMarginValue = teamPanelWindow.ActualWidth - 32;
      }

      return a_workingArea.Width - (a_toastWindow.Width + 10 + rightMarginValue);
    }

    /// <summary>
    /// Animations run only when the frame-rate category is not Low; the value is computed once and
    /// cached.
    /// </summary>
    private bool IsAnimationValid
    {
      get
      {
        if (!m_isAnimationValid.HasValue)
        {
          m_isAnimationValid = AnimationHelper.FrameRateCategory != FrameRateCategory.Low;
        }
        return m_isAnimationValid.Value;
      }
    }

    /// <summary>
    /// Positions a new toast and starts its slide-in. Without animation, the border margin is reset
    /// so the content appears immediately in place.
    /// </summary>
    private void ShowToastAnimation(IToastView a_toastView, Rect a_workingArea, double a_top, bool a_animateTopPosition)
    {
      if (a_toastView == null)
      {
        return;
      }

      Window toastWindow = a_toastView.Window;

      toastWindow.Left = GetToastWindowLeftValue(a_workingArea, toastWindow);
      toastWindow.Top = a_top;

      if (!IsAnimationValid)
      {
        var border = a_toastView.AnimationBorder;
        if (border != null)
        {
          border.Margin = new Thickness(0, 0, 0, 0);
        }
        return;
      }

      Storyboard storyboard = new Storyboard();

      // Targets Top over 300 ms or instantly, depending on a_animateTopPosition.
      var doubleAnimation = new DoubleAnimation(a_top, new Duration(TimeSpan.FromMilliseconds(a_animateTopPosition ? 300 : 0)));
      Storyboard.SetTarget(doubleAnimation, toastWindow);
      Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(Window.TopProperty));
      FreezableExtensions.TryFreeze(doubleAnimation);
      storyboard.Children.Add(doubleAnimation);

      if (a_toastView.AllowsTransparency)
      {
        var border = a_toastView.AnimationBorder;
        if (border != null)
        {
          var thicknessAnimation = new ThicknessAnimationUsingKeyFrames();
          Storyboard.SetTarget(thicknessAnimation, border);
          Storyboard.SetTargetProperty(thicknessAnimation, new PropertyPath(FrameworkElement.MarginProperty));
          // The margin goes from full window width to zero over 800 ms with a circle ease-out, so
          // the content glides in from the right edge.
          thicknessAnimation.KeyFrames.Add(new EasingThicknessKeyFrame(new Thickness(toastWindow.ActualWidth, 0, 0, 0), KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0))));
          thicknessAnimation.KeyFrames.Add(new EasingThicknessKeyFrame(new Thickness(0, 0, 0, 0), KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(800)), new CircleEase() { EasingMode = EasingMode.EaseOut }));
          FreezableExtensions.TryFreeze(thicknessAnimation);
          storyboard.Children.Add(thicknessAnimation);
        }
      }

      RunToastAnimation(a_toastView, storyboard, toastWindow);
    }

    /// <summary>
    /// Plays the reverse slide-out, margin zero to window width. It only does so for transparent
    /// windows with animation enabled; otherwise it returns without animating.
    /// </summary>
    private void CloseToastAnimation(IToastView a_toastView)
    {
      if (a_toastView == null)
      {
        return;
      }

      if (!a_toastView.AllowsTransparency)
      {
        return;
      }

      if (!IsAnimationValid)
      {
        return;
      }

      Window toastWindow = a_toastView.Window;


      Storyboard storyboard = new Storyboard();

      var controlBorder = a_toastView.AnimationBorder;
      if (controlBorder != null)
      {
        var thicknessAnimation = new ThicknessAnimationUsingKeyFrames();
        Storyboard.SetTarget(thicknessAnimation, controlBorder);
        Storyboard.SetTargetProperty(thicknessAnimation, new PropertyPath(FrameworkElement.MarginProperty));
        thicknessAnimation.KeyFrames.Add(new EasingThicknessKeyFrame(new Thickness(0, 0, 0, 0), KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0))));
        thicknessAnimation.KeyFrames.Add(new EasingThicknessKeyFrame(new Thickness(toastWindow.ActualWidth, 0, 0, 0), KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(800)), new CircleEase() { EasingMode = EasingMode.EaseOut }));
        FreezableExtensions.TryFreeze(thicknessAnimation);
        storyboard.Children.Add(thicknessAnimation);
      }

      RunToastAnimation(a_toastView, storyboard, toastWindow);
    }

    /// <summary>
    /// Marks the view as animating until the storyboard completes. The Completed handler is
    /// attached before TryFreeze, while the storyboard can still be modified. Begin uses the window
    /// as the containing object for the targeted animations.
    /// </summary>
    private static void RunToastAnimation(IToastView a_toastView, Storyboard a_storyboard, Window a_target)
    {
      Timeline.SetDesiredFrameRate(a_storyboard, AnimationHelper.DesiredFrameRate);
      a_storyboard.Completed += (a_s, a_e) =>
      {
        a_toastView.IsToastAnimationRunning = false;
      };
      FreezableExtensions.TryFreeze(a_storyboard);
      a_toastView.IsToastAnimationRunning = true;
      a_storyboard.Begin(a_target);
    }


    /// <summary>
    /// Closes a removed conversation toast unless it is an offline chat the user has noticed and
    /// whose conversation is still open; such windows stay visible.
    /// </summary>
    private void CloseConversationToastWindow(XPCToast a_toast)
    {
      if (a_toast == null)
      {
        return;
      }

      MasterViewModel.Instance.Logger.TRACE("Close conversation toast window for {0}", a_toast);

      XPConversation conversation = a_toast.Conversation;
      m_toasterWindows.TryGetValue(a_toast, out var toaster);
      if ((toaster == null) || (conversation == null))
      {
        return;
      }

      // Because && short-circuits, the DataContext cast and TookNotice are only evaluated after
      // the media-type and flag checks have passed.
      bool isOfflineChat = a_toast.Media.Type == XPCMediaType.Chat && conversation.MediaFlags.HasFlag(XPCMediaFlags.UserNotified) && !conversation.MediaFlags.HasFlag(XPCMediaFlags.DeviceChat) &&
                           !conversation.MediaFlags.HasFlag(XPCMediaFlags.WantsDeviceChat) && !conversation.MediaFlags.HasFlag(XPCMediaFlags.MeetingV2Client) &&
                           ((ConversationToasterViewModel)toaster.DataContext).TookNotice;
      MasterViewModel.Instance.Logger.TRACE("Close toast window for {0}, isOfflineChat={1}", a_toast, isOfflineChat);

      // A closed or scheduled conversation always closes the toast, even for an offline chat.
      if (conversation.Flags.IsClosedOrScheduled() || !isOfflineChat)
      {
        CloseConversationToastWindow(a_toast, toaster, conversation);
      }
    }

    /// <summary>
    /// For conversations with reason MainLineCongested, the window stays open while its model's
    /// toaster is still in the live collection or the chat was noticed. Any window then closes only
    /// if the conversation is closed or the user has no input focus in it.
    /// </summary>
    private void CloseConversationToastWindow(object a_toast, IToastView a_conversationToaster, XPConversation a_conversation)
    {
      ATReadOnlyObservableCollection<XPCToast> toasts = MasterViewModel.Instance.Model.Main.ConversationManager.Toasters;
      ConversationToasterViewModel model = a_conversationToaster.DataContext as ConversationToasterViewModel;

      if (model != null && toasts != null && toasts.Count > 0)
      {
        if (a_conversation.Reason == XPCReason.MainLineCongested)
        {
          XPCToast toaster = model.Toaster;
          XPCToast existingToaster = toasts.FirstOrDefault(a_t => a_t == toaster);
          if (existingToaster != null)
          {
            MasterViewModel.Instance.Logger.TRACE("Model toaster still exists => do not close the window. Toast {0}", toaster);
            return;
          }

          if (toaster?.Media is not null && toaster.Media.Type == XPCMediaType.Chat && model.TookNotice)
          {
            MasterViewModel.Instance.Logger.TRACE("Chat toaster window is touched => do not close the window. Toast {0}", toaster);
            return;
          }
        }
      }

      try
      {
        bool isClosed = model?.Toaster?.Conversation?.Flags.IsClosedOrScheduled() ?? false;
        bool hasUserToasterInputFocus = false;
        // The focus state comes back synchronously via the message callback; without a recipient
        // it stays false, which allows closing.
        Messenger.Default.Send(new ConversationToasterInputFocusCallbackMessage(a_conversationToaster.Window, model, a_bool => hasUserToasterInputFocus = a_bool));

        if (isClosed || !hasUserToasterInputFocus)
        {
          // Untracking before Close means the Closed handler finds no entry and only restacks the
          // remaining windows.
          m_toasterWindows.TryRemove(a_toast, out var toastWindow);
          CloseToastAnimation(a_conversationToaster);
          a_conversationToaster.Close();
        }
      }
      catch (Exception a_ex)
      {
        MasterViewModel.Instance.Logger.ERROR(a_ex);
      }
    }

    /// <summary>
    /// Returns the first tracked conversation toast whose conversation equals the argument. With
    /// several matches, which one is returned depends on dictionary enumeration order.
    /// </summary>
    private KeyValuePair<object, IToastView> FindToastByConversation(XPConversation a_conversation)
    {
      return m_toasterWindows.FirstOrDefault(a_t => a_t.Key is XPCToast toast && toast.Conversation?.Equals(a_conversation) == true);
    }



    #endregion


    /// <summary>
    /// Moves an existing toast to its new stacked Top, recomputing Left so a changed team panel or
    /// work area is respected. It animates over 500 ms from the current Top, or jumps there when
    /// animations are disabled.
    /// </summary>
    private void RearrangeToastTopPostion(Window a_target, Rect a_workingArea, double a_lastTopPosition)
    {
      a_target.Left = GetToastWindowLeftValue(a_workingArea, a_target);
      if (IsAnimationValid)
      {
        var animation = new DoubleAnimationUsingKeyFrames();
        Storyboard.SetTarget(animation, a_target);
        Storyboard.SetTargetProperty(animation, new PropertyPath(Window.TopProperty));
        animation.KeyFrames.Add(new SplineDoubleKeyFrame(a_target.Top));
        animation.KeyFrames.Add(new EasingDoubleKeyFrame(a_lastTopPosition, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(500)), new CircleEase() { EasingMode = EasingMode.EaseOut }));
        FreezableExtensions.TryFreeze(animation);

        Storyboard storyboard = new Storyboard();
        Timeline.SetDesiredFrameRate(storyboard, AnimationHelper.DesiredFrameRate);
        storyboard.Children.Add(animation);
        FreezableExtensions.TryFreeze(storyboard);
        storyboard.Begin(a_target);
      }
      else
      {
        a_target.Top = a_lastTopPosition;
      }
    }


    /// <summary>
    /// Template setting that hides toasts for CTI calls on inactive devices; it defaults to false
    /// when unset.
    /// </summary>
    private static bool IsToastHiddenForInactiveDevice()
    {
      return MasterViewModel.Instance.Configuration.ClientTemplate.GetBool("Telephony.HideToastOnInactiveDevice", false);
    }
  }
}
