/*
 * Shows a bound message text. For the Notification type, the text clears itself six seconds after
 * it becomes non-blank while the control is visible, or six seconds after the control becomes
 * visible while holding a message. Error messages stay until ClearMessageCommand runs. A single
 * CancellationTokenSource field tracks the one pending auto-clear: starting a new delay cancels
 * the old one, and unloading cancels it too. Clearing sets Message to an empty string. Each
 * data-bound update of the message text block raises a live-region automation event so screen
 * readers announce the new text.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Extensions;

using GalaSoft.MvvmLight.Threading;

using Resource = CALBEREL.XPhone.Properties.Resource;

namespace CALBEREL.XPhone.Controls
{
  /// <summary>
  /// This control displays a message to the user and can have one of two message types:
  /// Error: The designated message is fixed and must be dismissed by the user.
  /// Notification: The designated message disappears automatically.
  /// </summary>
  public sealed partial class MessageBox
  {
    /// <summary>
    /// Belongs to the pending auto-clear and is null when none is scheduled. It is cancelled,
    /// disposed and replaced only through CancelPendingClearMessage, so at most one delay can clear
    /// the text.
    /// </summary>
    private CancellationTokenSource m_clearMessageCts;

    public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
      nameof(Message), typeof(string), typeof(MessageBox), new PropertyMetadata(null, MessageChanged));

    public string Message
    {
      get => (string)GetValue(MessageProperty);
      set => SetValue(MessageProperty, value);
    }

    public static readonly DependencyProperty HyperLinkTextProperty = DependencyProperty.Register(
    nameof(HyperLinkText), typeof(string), typeof(MessageBox), new PropertyMetadata(null));
    public string HyperLinkText
    {
      get => (string)GetValue(HyperLinkTextProperty);
      set => SetValue(HyperLinkTextProperty, value);
    }

    /// <summary>
    /// Starts the auto-clear only for non-blank new text on a visible Notification box. If the box
    /// is hidden, OnIsVisibleChanged starts the clear later, when the box appears. Clearing to
    /// empty never schedules another clear.
    /// </summary>
    private static void MessageChanged(DependencyObject a_d, DependencyPropertyChangedEventArgs a_e)
    {
      if (a_d is MessageBox p &&
        p.Type == MessageType.Notification &&
        a_e.NewValue is string text &&
        !string.IsNullOrWhiteSpace(text) &&
        p.IsVisible)
      {
        p.ClearMessageWithDelay();
      }
    }

    public static readonly DependencyProperty TypeProperty = DependencyProperty.Register(
      nameof(Type), typeof(MessageType), typeof(MessageBox), new PropertyMetadata(MessageType.Error));

    public MessageType Type
    {
      get => (MessageType)GetValue(TypeProperty);
      set => SetValue(TypeProperty, value);
    }

    public ICommand ClearMessageCommand { get; private set; }

    public static readonly DependencyProperty HyperLinkCommandProperty =
      DependencyProperty.Register(nameof(HyperLinkCommand), typeof(ICommand), typeof(MessageBox));

    public ICommand HyperLinkCommand
    {
      get => (ICommand)GetValue(HyperLinkCommandProperty);
      set => SetValue(HyperLinkCommandProperty, value);
    }
    /// <summary>
    /// The type of the message, which determines the behavior of the control.
    /// </summary>
    public enum MessageType
    {
      /// <summary>Designates the message as an error. The message is not dismissed automatically and must be removed by the user.</summary>
      Error,
      /// <summary>Designates the message as a notification. The message is dismissed automatically.</summary>
      Notification
    }

    public MessageBox()
    {
      InitializeComponent();

      ClearMessageCommand = new ATCommand(
        ATCommandId.ClearMessageText,
        a_data => ExecuteClearMessage()
      );

      // Starts from an empty string rather than null. The control is not yet visible here, so the
      // change callback does not schedule a clear.
      Message = string.Empty;

      IsVisibleChanged += OnIsVisibleChanged;
      Unloaded += OnUnloaded;
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
      CancelPendingClearMessage();
    }
    
    private void CancelPendingClearMessage()
    {
      if (m_clearMessageCts != null)
      {
        m_clearMessageCts.Cancel();
        m_clearMessageCts.Dispose();
        m_clearMessageCts = null;
      }
    }
    private void OnIsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_args)
    {
      // Only the hidden-to-visible transition counts, so a notification set while hidden still
      // gets its full six seconds after it shows.
      if (false == (bool)a_args.OldValue &&
          true == (bool)a_args.NewValue &&
          Type == MessageType.Notification &&
          false == string.IsNullOrWhiteSpace(Message))
      {
        ClearMessageWithDelay();
      }
    }

    private Task ExecuteClearMessage()
    {
      Message = string.Empty;
      return Task.FromResult(true);
    }

    private void ClearMessageWithDelay()
    {
      // Cancelling first means a new message restarts the timer: text set at 0 s and replaced at 4
      // s is cleared at 10 s, not at 6 s.
      CancelPendingClearMessage();
      m_clearMessageCts = new CancellationTokenSource();
      var token = m_clearMessageCts.Token;

      DispatcherHelper.RunAsync(async () =>
      {
        try
        {
          await Task.Delay(6000, token);
          // Covers a cancel that arrives after the delay has finished but before this check.
          if (false == token.IsCancellationRequested)
          {
            await ExecuteClearMessage();
          }
        }
        catch (TaskCanceledException)
        {
        }
      });
    }

    /// <summary>
    /// Any exception from looking up the peer or raising the event is swallowed, so the binding
    /// update itself is not interrupted.
    /// </summary>
    private void MessageTextBlock_OnTargetUpdated(object sender, DataTransferEventArgs e)
    {
      try
      {
        // fire automation event on updating text
        var peer = UIElementAutomationPeer.FromElement(MessageTextBlock);
        if (peer != null && !string.IsNullOrEmpty(MessageTextBlock.Text))
        {
          peer.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
        }
      }
      catch (Exception) { }
    }
  }
}
