using CALBEREL.Atlas.Log;
using CALBEREL.GUI.Windows.Controls;
using CALBEREL.Dashboard.Client;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewModel;
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MessageBox = CALBEREL.XPhone.Controls.MessageBox;

namespace CALBEREL.XPhone.View.Views
{
	/// <summary>
	/// Interaction logic for CtrlConversation.xaml
	/// </summary>
	public sealed partial class CtrlConversation : IDisposable, ICtrlConversation
	{
		#region Disposal
		/// <summary>
		/// true after Dispose() was called.
		/// </summary>
		private bool m_disposed;
		#endregion

		#region Ctor
		public CtrlConversation()
		{
			InitializeComponent();
			IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
			SetupKeyboardHandlers();
			Loaded += OnLoaded;
			Unloaded += OnUnloaded;
		}
		#endregion

		#region Events
		public event EventHandler Disposing;
		#endregion

		#region Properties
		/// <summary>
		/// True when the enhanced accessibility mode is active.
		/// </summary>
		public bool IsEnhancedAccessibility { get; }
		#endregion

		#region Event Handlers
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			ChatViewer.ExternalLiveRegion = ChatViewerLiveRegion;
			if (IsEnhancedAccessibility)
			{
				SetInitialFocus();
			}
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
		}
		#endregion

		#region Keyboard navigation
		/// <summary>
		/// Registers the keyboard shortcuts of the control.
		/// </summary>
		private void SetupKeyboardHandlers()
		{
			this.PreviewKeyDown += CtrlConversation_PreviewKeyDown;
		}

		/// <summary>
		/// Moves the focus to the chat input, chat history, participants or media toolbar.
		/// </summary>
		private void CtrlConversation_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				// While focus is inside the chat history, arrow, paging, Home and End keys return
				// early so the viewer keeps its own scrolling and navigation.
				if (ChatViewer != null && ChatViewer.IsKeyboardFocusWithin)
				{
					if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right
						|| e.Key == Key.PageUp || e.Key == Key.PageDown || e.Key == Key.Home || e.Key == Key.End)
					{
						return;
					}
				}

				// Alt is read from the keyboard state rather than the event, so any extra modifier
				// held with Alt still matches.
				bool altPressed = (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt;
				Key key = e.Key == Key.System ? e.SystemKey : e.Key;

				if (key == Key.C && altPressed)
				{
					// Each shortcut acts only when its target is visible; otherwise the key is
					// left unhandled and continues routing.
					if (ChatTextBox.Visibility == Visibility.Visible)
					{
						ChatTextBox.Focus();
						AnnounceToScreenReader(Resource.ScreenReader_ChatInputFocused);
						e.Handled = true;
					}
				}
				else if (key == Key.V && altPressed)
				{
					// ChatViewer is used here without a null check, which only the early branch
					// above performs.
					if (ChatViewer.Visibility == Visibility.Visible)
					{
						ChatViewer.Focus();
						AnnounceToScreenReader(Resource.ScreenReader_ChatHistoryFocused);
						e.Handled = true;
					}
				}
				else if (key == Key.P && altPressed)
				{
					if (ParticipantsContentControl.Visibility == Visibility.Visible)
					{
						ParticipantsContentControl.Focus();
						AnnounceToScreenReader(Resource.ScreenReader_ParticipantsListFocused);
						e.Handled = true;
					}
				}
				else if (key == Key.M && altPressed && MediaToolbar.Visibility == Visibility.Visible)
				{
					MediaToolbar.Focus();
					AnnounceToScreenReader(Resource.ScreenReader_MediaToolbarFocused);
					e.Handled = true;
				}
			}
			catch (Exception exc)
			{
				// Exceptions are logged and swallowed so a failing shortcut never escapes the key
				// handler.
				Log.Write.ERROR(exc);
			}
		}

		/// <summary>
		/// Focuses the chat input or, if hidden, the media toolbar.
		/// </summary>
		private void SetInitialFocus()
		{
			try
			{
				// The chat input takes priority; the media toolbar is only the fallback when the
				// input is hidden.
				if (ChatTextBox.Visibility == Visibility.Visible)
				{
					ChatTextBox.Focus();
				}
				else if (MediaToolbar.Visibility == Visibility.Visible)
				{
					MediaToolbar.Focus();
				}
			}
			catch (Exception exc)
			{
				Log.Write.ERROR(exc);
			}
		}

		/// <summary>
		/// Raises a live region change so that screen readers pick up the message.
		/// </summary>
		private void AnnounceToScreenReader(string message)
		{
			try
			{
				// Announcements are made only in enhanced accessibility mode and never for blank
				// messages.
				if (IsEnhancedAccessibility && !string.IsNullOrWhiteSpace(message))
				{
					AutomationPeer peer = UIElementAutomationPeer.CreatePeerForElement(this);
					if (peer != null)
					{
						// The message is given to the peer as the control's name for the live region
						// change, and the previous name is restored once the announcement is out.
						string previousName = AutomationProperties.GetName(this);
						AutomationProperties.SetLiveSetting(this, AutomationLiveSetting.Assertive);
						AutomationProperties.SetName(this, message);
						peer.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
						Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() => AutomationProperties.SetName(this, previousName)));
					}
					Log.Write.TRACE("CtrlConversation Accessibility announcement: " + message);
				}
			}
			catch (Exception exc)
			{
				Log.Write.ERROR(exc);
			}
		}
		#endregion

		#region ICtrlConversation interface

		/// <summary>
		/// Returns the control visible or not.
		/// </summary>
		bool ICtrlConversation.IsVisible
		{
			get
			{
				return this.IsVisible;
			}
		}

		/// <summary>
		/// Returns the current DataContext of the control.
		/// </summary>
		object ICtrlConversation.DataContext
		{
			get
			{
				return this.DataContext;
			}
		}
		#endregion

		#region IDisposable implementation

		/// <summary>
		/// Dispatches the dispose call if necessary.
		/// </summary>
		public void DispatchDispose()
		{
			try
			{
				// Controls must be disposed on the UI thread, so calls from other threads are
				// marshalled synchronously through the application dispatcher.
				if (Application.Current.Dispatcher.CheckAccess())
					this.Dispose();
				else
					Application.Current.Dispatcher.Invoke(new Action(this.Dispose));
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Disposes this control.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
		}

		/// <summary>
		/// Disposes this object releasing all references to hold by this.
		/// </summary>
		void Dispose(bool a_disposing)
		{
			// Repeated calls return here, so Dispose can run safely more than once.
			if (this.m_disposed)
				return;

			// If disposing equals true, dispose all managed
			// and unmanaged resources.
			if (a_disposing)
			{
				try
				{
					// Subscribers are notified before toolbars and bindings are released, while
					// the control is still intact.
					if (this.Disposing != null)
						this.Disposing(this, EventArgs.Empty);

					this.PreviewKeyDown -= CtrlConversation_PreviewKeyDown;
					this.Loaded -= OnLoaded;

					// A failure in either step is logged, and m_disposed is still set so cleanup
					// is not retried.
					ClearToolbars();
					ClearBindings();
				}
				catch (Exception exc)
				{
					Log.Write.ERROR(exc, null, ATLogLevel.Error, "Dispose");
				}
			}

			// Note disposing has been done.
			this.m_disposed = true;
		}

		/// <summary>
		/// Disposes all toolbars of the control.
		/// </summary>
		private void ClearToolbars()
		{
			MemberToolbar.SmartDispose();
			// Each toolbar is disposed and then its field nulled so the control holds no further
			// reference to it.
			MemberToolbar = null;

			ConferenceToolbar.SmartDispose();
			ConferenceToolbar = null;

			MediaToolbar.SmartDispose();
			MediaToolbar = null;

			MediaControlToolbar.SmartDispose();
			MediaControlToolbar = null;

			MediaToolbarConference.SmartDispose();
			MediaToolbarConference = null;

			MediaToolbarScreenSharing.SmartDispose();
			MediaToolbarScreenSharing = null;

			MediaToolbarChat.SmartDispose();
			MediaToolbarChat = null;

			CallControlToolbar.SmartDispose();
			CallControlToolbar = null;

			ChatControlToolbar.SmartDispose();
			ChatControlToolbar = null;

			ChatAcceptToolbar.SmartDispose();
			ChatAcceptToolbar = null;

			InvitationsToolbar.SmartDispose();
			InvitationsToolbar = null;
		}

		/// <summary>
		/// Clears the bindings of all child controls.
		/// </summary>
		private void ClearBindings()
		{
			SoftphoneStatus.ClearAllBindings();
			SoftphoneStatusPopup.ClearAllBindings();
			TimeIndicator.ClearAllBindings();

			// Participants
			AdditionalInfoButton.ClearAllBindings();
			ParticipantsContentControl.ClearAllBindings();

			// Meeting
			StartMeetingButton.ClearAllBindings();
			MediaPanel.ClearAllBindings();

			// Call Control
			CallControlArea.ClearAllBindings();

			// Chat Control
			ChatControlArea.ClearAllBindings();

			// Chat Accept
			ChatAcceptArea.ClearAllBindings();

			// Normal Invitations
			InvitationsList.ClearAllBindings();
			// ItemsSource is reset explicitly in addition to clearing bindings.
			InvitationsList.ItemsSource = null;
			InvitationsPanel.ClearAllBindings();

			// Filetransfer Invitations
			WrapPanelInvitations.ClearAllBindings();

			// Chat
			ChatViewer.ExternalLiveRegion = null;
			ChatViewer.Cleanup();
			ChatTextBox.Cleanup();
			ChatArea.ClearAllBindings();

			// Dashboard
			DashboardCtrl.ClearAllBindings();
			// The dashboard is disposed after its bindings are cleared, then its field is nulled.
			DashboardCtrl.Dispose();
			DashboardCtrl = null;

			// Header
			ConversationHeader.SmartDispose();

			// ScreenSelection
			ScreenSelectionControl1.ClearAllBindings();
			ScreenSelectionControl2.ClearAllBindings();

			// StatsPopup
			TextBlockMos.ClearAllBindings();
			TextBlockJitter.ClearAllBindings();
			TextBlockPacketLossRateRx.ClearAllBindings();
			TextBlockRoundTripTime.ClearAllBindings();
			TextBlockCodecName.ClearAllBindings();
			TextBlockByteRateRx.ClearAllBindings();
			TextBlockPacketRateRx.ClearAllBindings();
			TextBlockByteRateTx.ClearAllBindings();
			TextBlockPacketRateTx.ClearAllBindings();

			// Meeting info popup
			ButtonDialInNumber.ClearAllBindings();
			ButtonMemberPIN.ClearAllBindings();
			ButtonDialInId.ClearAllBindings();
			ButtonDialInNumber2.ClearAllBindings();
			ButtonMemberPIN2.ClearAllBindings();
			ButtonDialInId2.ClearAllBindings();
			ButtonWebMeetingUrl2.ClearAllBindings();
			ButtonDialInNumber3.ClearAllBindings();
			ButtonMemberPIN3.ClearAllBindings();

			Grid.ClearAllBindings();

			// The control's own bindings are cleared last, after all children.
			this.ClearAllBindings();
		}
		#endregion

		#region Drag and Drop
		/// <summary>
		/// OnDragEnter
		/// </summary>
		protected override void OnDragEnter(DragEventArgs a_e)
		{
			base.OnDragEnter(a_e);
			// Each drag event runs the base handling first and then forwards to the chat input.
			ChatTextBox.HandleDragEnter(a_e);
		}

		/// <summary>
		/// OnDragLeave
		/// </summary>
		protected override void OnDragLeave(DragEventArgs a_e)
		{
			base.OnDragLeave(a_e);
			ChatTextBox.HandleDragLeave();
		}

		/// <summary>
		/// OnDragOver
		/// </summary>
		protected override void OnDragOver(DragEventArgs a_e)
		{
			base.OnDragOver(a_e);
			ChatTextBox.HandleDragOver(a_e);
		}

		/// <summary>
		/// OnDrop
		/// </summary>
		protected override void OnDrop(DragEventArgs a_e)
		{
			base.OnDrop(a_e);
			ChatTextBox.HandleDrop(a_e);
		}
		#endregion

		private void MessageBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			MessageBox messageBox = sender as MessageBox;
			if (messageBox!=null)
			{
				if (messageBox.Visibility == System.Windows.Visibility.Visible)
				{
					// The row is not enlarged while the control is not hosted in a window.
					if (Window.GetWindow(this) == null)
						return;


					// The notification row is 70 pixels while a message box shows and 15 pixels
					// once it collapses; Hidden leaves the height unchanged.
					this.NotificationRow.Height = new System.Windows.GridLength(70, GridUnitType.Pixel);
				}
				else if (messageBox.Visibility == System.Windows.Visibility.Collapsed)
					this.NotificationRow.Height = new System.Windows.GridLength(15, GridUnitType.Pixel);
			}
		}
	}
}
