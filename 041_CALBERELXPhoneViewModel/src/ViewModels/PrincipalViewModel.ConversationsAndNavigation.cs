/*
 * Keeps the principal view's navigation list in step with the conversation model and the
 * telephony, presence and softphone events. Conversation activations are moved onto the UI thread.
 * There, a navigation item and its conversation control are created, selected or shown. Items
 * whose conversation has left the manager's list are torn down. Removing the selected item falls
 * back to the previously active item in m_navigationItemsActivationList, or to the contacts item.
 * HID phone, forwarding and softphone test-call changes are turned into view-model properties or
 * messenger broadcasts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Classes.CommonDeclarations;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Converters;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel.Classes;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;


namespace CALBEREL.XPhone.ViewModel.ViewModels
{
	public sealed partial class PrincipalViewModel : ViewModel
	{
		//---private------------------------

		private void SetSoftphoneQualityInfo(XPConversation a_conversation, ATTQoSSnapshot a_qoSSnapshot, bool a_isVisible)
		{
			// Conversations without a navigation item are ignored, so quality info is only shown
			// for conversations already in the list.
			ConversationNavigationItem conversationNavigationItem = GetConversationNavigationItem(a_conversation);
			if (conversationNavigationItem == null)
				return;

			conversationNavigationItem.IsSoftphoneQualityInfoVisible = a_isVisible;
			conversationNavigationItem.QoSSnapshot = a_qoSSnapshot;

			Brush greenColor = (Brush)Application.Current.FindResource("GreenTextBrush");
			Brush yellowColor = (Brush)Application.Current.FindResource("YellowTextBrush");
			Brush redColor = (Brush)Application.Current.FindResource("RedTextBrush");

			// A null snapshot clears every quality field, so the view shows no stale rating from
			// an earlier snapshot.
			if (a_qoSSnapshot == null)
			{
				conversationNavigationItem.SoftphoneQualityDescription = null;
				conversationNavigationItem.SoftphoneQualityIcon = null;
				conversationNavigationItem.SoftphoneQualityHoverIcon = null;
				conversationNavigationItem.MosQualityIndicator = null;
				conversationNavigationItem.JitterQualityIndicator = null;
				conversationNavigationItem.RttQualityIndicator = null;
				conversationNavigationItem.BufferSizeIndicator = null;
				conversationNavigationItem.PacketLossQualityIndicator = null;

				return;
			}

			string qosProvider = string.Empty;

			// MOS is bucketed from the top down: for example, 3.7 fails the 4.5 test and passes
			// 3.5, giving the Good text, the SoftphoneStatus_3 icons and a green MOS indicator.
			// Poor and Bad share the same icons and differ only in their text.
			if (a_qoSSnapshot.MOS >= 4.5)
			{
				conversationNavigationItem.SoftphoneQualityDescription = Resource.Principal_SoftphoneQualityExcellent + qosProvider;
				conversationNavigationItem.SoftphoneQualityIcon = (Brush)Application.Current.FindResource("SoftphoneStatus_4");
				conversationNavigationItem.SoftphoneQualityHoverIcon = (Brush)Application.Current.FindResource("SoftphoneStatus_4_Hover");
				conversationNavigationItem.MosQualityIndicator = greenColor;
			}
			else if (a_qoSSnapshot.MOS >= 3.5)
			{
				conversationNavigationItem.SoftphoneQualityDescription = Resource.Principal_SoftphoneQualityGood + qosProvider;
				conversationNavigationItem.SoftphoneQualityIcon = (Brush)Application.Current.FindResource("SoftphoneStatus_3");
				conversationNavigationItem.SoftphoneQualityHoverIcon = (Brush)Application.Current.FindResource("SoftphoneStatus_3_Hover");
				conversationNavigationItem.MosQualityIndicator = greenColor;
			}
			else if (a_qoSSnapshot.MOS >= 2.5)
			{
				conversationNavigationItem.SoftphoneQualityDescription = Resource.Principal_SoftphoneQualityFair + qosProvider;
				conversationNavigationItem.SoftphoneQualityIcon = (Brush)Application.Current.FindResource("SoftphoneStatus_2");
				conversationNavigationItem.SoftphoneQualityHoverIcon = (Brush)Application.Current.FindResource("SoftphoneStatus_2_Hover");
				conversationNavigationItem.MosQualityIndicator = yellowColor;
			}
			else if (a_qoSSnapshot.MOS >= 1.5)
			{
				conversationNavigationItem.SoftphoneQualityDescription = Resource.Principal_SoftphoneQualityPoor + qosProvider;
				conversationNavigationItem.SoftphoneQualityIcon = (Brush)Application.Current.FindResource("SoftphoneStatus_1");
				conversationNavigationItem.SoftphoneQualityHoverIcon = (Brush)Application.Current.FindResource("SoftphoneStatus_1_Hover");
				conversationNavigationItem.MosQualityIndicator = redColor;
			}
			else
			{
				conversationNavigationItem.SoftphoneQualityDescription = Resource.Principal_SoftphoneQualityBad + qosProvider;
				conversationNavigationItem.SoftphoneQualityIcon = (Brush)Application.Current.FindResource("SoftphoneStatus_1");
				conversationNavigationItem.SoftphoneQualityHoverIcon = (Brush)Application.Current.FindResource("SoftphoneStatus_1_Hover");
				conversationNavigationItem.MosQualityIndicator = redColor;
			}

			// Each metric gets its own three-colour scale. For example, jitter 50 is not below 30
			// but is below 100, so it shows yellow.
			conversationNavigationItem.JitterQualityIndicator = a_qoSSnapshot.Jitter < 30 ? greenColor :
																a_qoSSnapshot.Jitter < 100 ? yellowColor :
																redColor;

			conversationNavigationItem.RttQualityIndicator = a_qoSSnapshot.RoundTripTime < 120 ? greenColor :
															 a_qoSSnapshot.RoundTripTime < 240 ? yellowColor :
															 redColor;

			conversationNavigationItem.BufferSizeIndicator = a_qoSSnapshot.BufferSizeRX < 140 ? greenColor :
															 a_qoSSnapshot.BufferSizeRX < 420 ? yellowColor :
															 redColor;

			// Packet loss uses inclusive bounds, unlike the other metrics. A rate of exactly 1 is
			// still green and exactly 3 is still yellow.
			conversationNavigationItem.PacketLossQualityIndicator = a_qoSSnapshot.PacketLossRateRX <= 1 ? greenColor :
																	a_qoSSnapshot.PacketLossRateRX <= 3 ? yellowColor :
																	redColor;
		}

		/// <summary>
		/// Disposes the current test call and detaches it from the observer.
		/// SoftphoneTestCall_StateChanged then ignores any further events from that instance.
		/// </summary>
		private void ResetSoftphoneTestCall()
		{
			ATCSServices.SafeDispose(m_softphoneTestCall);
			m_softphoneTestCall = null;
			m_observer.RemoveSource<ATTSoftphoneTestCall>();
		}

		private void ComponentTelephony_ForwardingChanged(XPComponentTelephony a_telephony, PropertyChangedEventArgs a_args)
		{
			// The consolidated forwarding list is rebuilt on the UI thread, because the component
			// may raise the change from another thread.
			DispatcherHelper.CheckBeginInvokeOnUI(CreateConsolidatedForwardingList);
		}

		private void ComponentTelephony_ActiveForwardingChanged(XPComponentTelephony a_telephony, PropertyChangedEventArgs a_args)
		{
			try
			{
				ViewModel.Logger.INFO(nameof(ComponentTelephony_ActiveForwardingChanged), null, ATLogLevel.Debug);

				// Two separate UI invocations are queued: ActiveForwarding is updated before the
				// consolidated list is rebuilt.
				DispatcherHelper.CheckBeginInvokeOnUI(() =>
				{
					ActiveForwarding = Tuple.Create(a_telephony.ActiveForwarding, "");
				});

				DispatcherHelper.CheckBeginInvokeOnUI(CreateConsolidatedForwardingList);
			}
			catch (Exception ex2)
			{
				ViewModel.Logger.ERROR(ex2);
			}

			// Logged outside the try block, so the trace is written even when scheduling the UI
			// work threw.
			ViewModel.Logger.TRACE("Active forwarding is {0}", a_telephony.ActiveForwarding);
		}

		private void ComponentPresence_IsOnlineOrIsEnabledChanged(XPComponentPresence a_presence, PropertyChangedEventArgs a_args)
		{
			try
			{
				SetIsPresenceOnline();
			}
			catch (Exception ex2)
			{
				ViewModel.Logger.ERROR(ex2);
			}

			ViewModel.Logger.TRACE("Presence is {0} online", IsPresenceOnline ? string.Empty : "not");
		}

		private void ComponentPresence_UserPresenceChanged(XPComponentPresence a_componentPresence, PropertyChangedEventArgs a_args)
		{
			try
			{
				// The args are passed as typed appointment args. UserPresenceChanged returns early
				// when the cast yields null. Presence is then reinitialised either way.
				UserPresenceChanged(a_args as PropertyChangedEventArgs<AUPAppointmentInfo>);

				InitPresence();
			}
			catch (Exception ex2)
			{
				ViewModel.Logger.ERROR(ex2);
			}
		}

		private void UserPresenceChanged(PropertyChangedEventArgs<AUPAppointmentInfo> a_args)
		{
			try
			{
				// Only transitions into or out of DoNotDisturb get past this check. A change
				// between two other statuses returns here without a notification.
				if ((a_args == null) || ((a_args.OldValue.Status?.Icon != AUPStatusIcon.DoNotDisturb) && (a_args.NewValue.Status?.Icon != AUPStatusIcon.DoNotDisturb)))
					return;
				// The notification is only sent when the client template's chat behaviour includes
				// the DoNotDisturb flag.
				if ((MasterViewModel.Instance.Configuration.ClientTemplate.ChatBehaviour & ATChatBehaviourEnum.DoNotDisturb) == 0)
					return;

				Messenger.Default.Send(Resource.Principal_NoChatNotifications, MessengerToken.NotificationMessage);
			}
			catch (Exception ex2)
			{
				ViewModel.Logger.ERROR(ex2);
			}
		}

		/// <summary>
		/// Reports a failed command to the user only when it came from the view or carries no
		/// source. Failures from other execution sources are dropped here.
		/// </summary>
		private void CommandManager_CommandExecuteException(XPCommandManager a_commandManager, PropertyChangedEventArgs a_args)
		{
			Tuple<Exception, IATCommandData> exceptionWithCommandData = a_commandManager.CommandExecuteException;
			if (exceptionWithCommandData?.Item1 == null || exceptionWithCommandData.Item2 == null)
			{
				return;
			}
			// The source is read from the command data under the key "CommandExecutionSource"; the
			// out value is compared below.
			exceptionWithCommandData.Item2.GetCommandData("CommandExecutionSource", out CommandExecutionSource commandExecutionSource);
			if (commandExecutionSource != CommandExecutionSource.View &&
				commandExecutionSource != CommandExecutionSource.None)
			{
				return;
			}
			ErrorMessageProcessing(exceptionWithCommandData.Item1);
		}

		/// <summary>
		/// Returns whether the HID phone counts as paused, plus the name of the running
		/// collaboration client when one is detected. For example, with Teams running and the HID
		/// phone paused but not open, the result is (true, "Teams"). Without a monitor, or when no
		/// such client runs, the result is (false, null).
		/// </summary>
		private (bool, string) EvaluatePauseHIDPhone(LyncMonitor a_lyncMonitor = null)
		{
			if (a_lyncMonitor == null || !a_lyncMonitor.IsLyncRunning)
			{
				return (false, null);
			}
			// While a detected client runs, a paused but open HID phone is not reported as paused.
			bool isHIDPhoneStatePaused = HIDPhoneState.IsPaused && !HIDPhoneState.IsOpen;
			if ((a_lyncMonitor.Running & LyncMonitor.LyncType.Lync) != 0)
			{
				return (isHIDPhoneStatePaused, "Skype For Business");
			}
			if ((a_lyncMonitor.Running & (LyncMonitor.LyncType.Teams | LyncMonitor.LyncType.TeamsNew)) != 0)
			{
				return (isHIDPhoneStatePaused, "Teams");
			}
			// Reached when the monitor reports a client running but neither type flag matches.
			// Here only IsPaused is used, without the open check.
			return (HIDPhoneState.IsPaused, null);
		}

		private ATTHIDPhoneState HIDPhoneState
		{
			get => m_hidPhoneState;
			set
			{
				// A null state is normalised to Closed, so m_hidPhoneState is never null and the
				// Equals call below cannot fail on it.
				value = value ?? ATTHIDPhoneState.Closed;

				if (m_hidPhoneState.Equals(value))
				{
					return;
				}
				m_hidPhoneState = value;
				// Listeners are re-notified on every real state change, before the pause
				// notification is decided.
				RaisePauseHIDPhone(null);
				// The pause notification appears only for a pause that is neither the default
				// pause nor one with the phone open. It is hidden once the phone is open. Other
				// states leave it as it was.
				if (value.IsPaused && !value.IsOpen && !value.IsPausedDefault)
				{
					SetPauseHIDPhoneNotification(true);
					return;
				}
				if (value.IsOpen)
				{
					SetPauseHIDPhoneNotification(false);
				}
			}
		}

		private void Softphone_HIDPhoneStateChanged(IATTSoftphoneClient a_softphone, PropertyChangedEventArgs a_args)
		{
			// While m_hidPhoneStateEnabled is false, softphone state changes are not copied into
			// HIDPhoneState.
			if (!m_hidPhoneStateEnabled)
			{
				return;
			}

			HIDPhoneState = a_softphone.HIDPhoneState;
		}

		private void LyncMonitor_IsLyncRunningChanged(LyncMonitor a_lyncMonitor, PropertyChangedEventArgs a_args)
		{
			if (m_softphone != null)
			{
				// The softphone's HID phone is paused exactly while the monitor reports a client
				// running, and resumed when it stops. The combined pause evaluation is then
				// broadcast.
				m_softphone.PauseHIDPhone = a_lyncMonitor.IsLyncRunning;
			}
			Messenger.Default.Send(EvaluatePauseHIDPhone(a_lyncMonitor), MessengerToken.PauseHIDPhone);
		}

		private void SoftphoneTestCall_StateChanged(ATTSoftphoneTestCall a_softPhoneTestCall, PropertyChangedEventArgs a_arg)
		{
			// Events from a test call that has already been replaced or reset are ignored.
			if (a_softPhoneTestCall != m_softphoneTestCall)
			{
				return;
			}
			// The state is sent as its integer value. Receivers of
			// MessengerToken.SoftphoneTestCall get an int, not the enum.
			Messenger.Default.Send((int)a_softPhoneTestCall.State, MessengerToken.SoftphoneTestCall);
			// Reaching idle ends the test call, so its resources are released here.
			if (a_softPhoneTestCall.State == enumCallStates.CS_IDLE)
			{
				ResetSoftphoneTestCall();
			}
		}

		private void ConversationManager_ConversationActivated(object a_sender, XPConversationActivatedEventArgs a_args)
		{
			ActivateConversation(a_args);
		}

		private void ActivateConversation(XPConversationActivatedEventArgs a_args)
		{
			try
			{
				// Terminated conversations are never added or shown.
				if (a_args.Conversation.State == XPCState.Terminated)
				{
					return;
				}

				// For a meeting, the meeting web view is only opened for a new conversation or a
				// modality update, so repeated activations do not re-send ShowMeetingMessage. The
				// conversation view itself is skipped unless the meeting component asks for it.
				if (a_args.Conversation.IsMeetingV2OfferingOrActive())
				{
					if (a_args.Conversation.ShowMeetingV2WebView())
					{
						if ((a_args.NewConversation) || a_args.Reason.HasFlag(XPCReason.ModalityUpdated))
							DispatcherHelper.CheckBeginInvokeOnUI(() =>
							{
								Messenger.Default.Send(new ShowMeetingMessage(a_args.Conversation));
							});
					}

					if (ComponentMeeting?.ShowConversation != true)
						return;
				}

				DispatcherHelper.CheckBeginInvokeOnUI(() =>
				{
					try
					{
						// An activation may arrive for a conversation that already has an item.
						// Only a missing item leads to AddConversation.
						var conversationNavigationItem = GetConversationNavigationItem(a_args.Conversation);
						if (conversationNavigationItem == null)
						{
							AddConversation(a_args.Conversation, a_args.NewConversation);
						}
						// New conversations stop after being added. Their selection is handled by
						// InitializePoppedInConversation.
						if (a_args.NewConversation)
						{
							return;
						}
						// A progressing conversation is only brought forward when the
						// configuration prefers the conversation view over a toast for it. Any
						// other activation reason always shows the conversation.
						if (a_args.Reason != XPCReason.Progressing ||
							MasterViewModel.Instance.ClientConfiguration.ShowConversationInsteadOfToastOnPhoneCall(a_args.Conversation))
						{
							MasterViewModel.Instance.ApplicationController.ConversationsViewManager.ShowConversation(a_args.Conversation, a_args.Reason);
						}
					}
					catch (Exception ex1)
					{
						ErrorMessage = ex1.Message;
						ViewModel.Logger.ERROR(ex1);
					}
				});
			}
			catch (Exception ex2)
			{
				ErrorMessage = ex2.Message;
				ViewModel.Logger.ERROR(ex2);
			}
		}

		private void Conversation_ItemChanged(ATReadOnlyObservableCollection<XPConversation> a_conversations, PropertyChangedEventArgs a_args)
		{
			TidyUpConversations(false);
		}

		/// <summary>
		/// Items without a conversation have nothing to remove.
		/// </summary>
		private static bool RemoveConversationFilter(XPConversation a_conversation) => a_conversation != null;

		/// <summary>
		/// With a_removeAll true, every item's conversation is removed. Otherwise only
		/// conversations that no longer appear in the manager's list are removed.
		/// </summary>
		private void TidyUpConversations(bool a_removeAll)
		{
			try
			{
				// Both sequences are copied to lists first. The loop then enumerates neither
				// NavigationItems nor the manager's collection while conversations are removed.
				List<XPConversation> conversationModelInCtrl = NavigationItems.ToList().OfType<ConversationNavigationItem>().Select(navigationItem => navigationItem.Conversation).ToList();
				List<XPConversation> conversationsFrozen = MasterViewModel.Instance.Model.Main.ConversationManager.Conversations.ToList();
				foreach (XPConversation conversation in conversationModelInCtrl.Where(controlledConversation => a_removeAll || !conversationsFrozen.Contains(controlledConversation)).Where(RemoveConversationFilter))
				{
					RemoveConversation(conversation);
				}
			}
			catch (Exception ex2)
			{
				ViewModel.Logger.ERROR(ex2);
			}
		}

		private void AddConversation(XPConversation a_conversation, bool a_newConversation)
		{
			// New chat conversations are not added while the user's status is DoNotDisturb and the
			// template's chat behaviour has the DoNotDisturb flag. No item is created for them
			// here.
			if ((MasterViewModel.Instance.Configuration.ClientTemplate.ChatBehaviour & ATChatBehaviourEnum.DoNotDisturb) != ATChatBehaviourEnum.Unknown &&
				a_conversation.MediaFlags.HasFlag(XPCMediaFlags.Chat) &&
				a_conversation.Chat != null &&
				a_newConversation &&
				MasterViewModel.Instance.Presence.UserPresence.Status?.Icon == AUPStatusIcon.DoNotDisturb)
			{
				return;
			}
			UserControl ctrlConversation = null;
			// The control arrives through the callback in the message. The next line dereferences
			// it, so a recipient must set it before Send returns.
			Messenger.Default.Send(CreateUserControlCallbackMessage.CreateCtrlConversation(wnd => ctrlConversation = wnd));
			ctrlConversation.DataContext = new CtrlConversationViewModel();
			// A null item from the manager means no item was created, so no selection or end-call
			// control follows.
			var conversationNavigationItem = MasterViewModel.Instance.ApplicationController.ConversationsViewManager.Create(a_conversation, (ICtrlConversation)ctrlConversation, this);
			if (conversationNavigationItem == null)
			{
				return;
			}

			InitializePoppedInConversation(conversationNavigationItem, a_conversation);
			CreateEndCallControl(conversationNavigationItem, a_conversation);
			// Adding an item is also a moment to drop items whose conversations have ended.
			TidyUpConversations(false);
			ViewModel.Logger.TRACE("Adding conversation completed");
		}

		private void InitializePoppedInConversation(ConversationNavigationItem a_navigationItem, XPConversation a_conversation)
		{
			// Popped-out conversations are not selected or raised inside the main window.
			if (MasterViewModel.Instance.ClientConfiguration.IsConfiguredPopOut)
			{
				return;
			}

			bool isMainWindowActivationNeeded = false;
			if (a_conversation.MediaFlags.HasFlag(XPCMediaFlags.Chat))
			{
				// Phone-call chats are selected when configured to be shown instead of a toast.
				// New chats are selected only when so configured and the main window exists but is
				// inactive. Only these two cases raise the conversation's owner window.
				if (MasterViewModel.Instance.ClientConfiguration.ShowConversationInsteadOfToastOnPhoneCall(a_conversation) ||
					(MasterViewModel.Instance.ClientConfiguration.ShowConversationInsteadOfToastOnNewChat(a_conversation) && Application.Current.MainWindow != null && !Application.Current.MainWindow.IsActive))
				{
					SelectedItem = a_navigationItem;
					isMainWindowActivationNeeded = true;
				}

				var conversationViewModel = (CtrlConversationViewModel)(a_navigationItem?.View)?.DataContext;
				// An assisted call is also selected when the selected device's ID is 2064, but its
				// window is not brought to the top.
				if (SelectedDevice?.ID == 2064 && conversationViewModel is {IsAssistedCall: true})
				{
					SelectedItem = a_navigationItem;
				}
			}
			else
			{
				// Non-chat conversations are selected unless they are speech conversations and the
				// bring-to-front option is off.
				if (MasterViewModel.Instance.ClientConfiguration.CommanderBringToFrontOnPhoneCall || !a_conversation.IsSpeechConversation())
				{
					SelectedItem = a_navigationItem;
				}
			}

			if (!isMainWindowActivationNeeded)
			{
				return;
			}

			Window window = ((CtrlConversationViewModel) a_navigationItem.View.DataContext).Owner;
			window?.BringToTop();
		}

		private void CreateEndCallControl(ConversationNavigationItem a_navigationItem,
			XPConversation a_conversation)
		{
			// Incoming conversations get no end-call control. One is only created for other
			// conversations.
			if (a_conversation.Reason.HasFlag(XPCReason.Incoming))
			{
				return;
			}

			Window endCallControlWindow = null;

			Messenger.Default.Send(ViewFactoryCallbackMessage.CreateEndCallControl(wnd => endCallControlWindow = wnd, a_navigationItem,
				((CtrlConversationViewModel)a_navigationItem.View.DataContext).Owner));

			// The window is shown only if a recipient created one through the callback.
			endCallControlWindow?.Show();
		}

		private void RemoveConversation(XPConversation a_conversation)
		{
			try
			{
				// m_isConversationRemoving marks the removal while it runs. The finally block
				// clears it even when a step throws, though the exception still propagates to the
				// caller.
				if (m_shouldHide)
					HideMainWindow();

				m_isConversationRemoving = true;

				ViewModel.Logger.TRACE("Removing conversation in progress: {0}", a_conversation);

				// Phone-call listeners are told about the removal before the navigation item is
				// taken apart.
				Messenger.Default.Send(a_conversation, MessengerToken.RemovePhoneCallEvent);

				ConversationNavigationItem conversationNavigationItem = MasterViewModel.Instance.ApplicationController.ConversationsViewManager.Remove(a_conversation);

				if (conversationNavigationItem != null)
				{
					// The activation list is updated first, so the selection moves off this item
					// before its view and conversation are cleared.
					RemoveFromNavigationItemsActivationList(conversationNavigationItem);

					(conversationNavigationItem.View as ICtrlConversation)?.DispatchDispose();

					// The view model is cleaned up before DataContext is cleared. The references
					// are then nulled so the item no longer points at the view or the
					// conversation.
					conversationNavigationItem.View.CleanUpViewModel();
					conversationNavigationItem.View.DataContext = null;
					conversationNavigationItem.View = null;
					conversationNavigationItem.Conversation = null;
				}

				ViewModel.Logger.TRACE("Removing conversation completed");
			}
			finally
			{
				m_isConversationRemoving = false;
			}
		}

		internal void RemoveFromNavigationItemsActivationList(NavigationItem a_navigationItem)
		{
			if (!m_navigationItemsActivationList.Contains(a_navigationItem))
			{
				return;
			}

			// The item before the removed one in the activation list becomes selected. For a list
			// [A, B, C], removing C selects B. Removing A at index 0 makes ElementAtOrDefault(-1)
			// return null, so the contacts item is selected.
			int index = m_navigationItemsActivationList.IndexOf(a_navigationItem);
			// Select previously active conversation
			NavigationItem newNavigationItem = m_navigationItemsActivationList.ElementAtOrDefault(index - 1);
			m_navigationItemsActivationList.Remove(a_navigationItem);
			SelectedItem = newNavigationItem ?? m_contactsNavigationItem;
		}

		/// Please do not make this method public as the new selected item has to be added to the navigation items activation list!
		/// All valid selected navigation items have to be in the list.
		private void SetSelectedItem(NavigationItem a_value)
		{
			// Null and re-selecting the current item are both ignored, so Leave and Enter are not
			// called for them.
			if (a_value == null)
			{
				return;
			}

			if (m_selectedItem == a_value)
			{
				return;
			}

			var oldViewModel = m_selectedItem?.View?.DataContext as ViewModelBase;
			var newViewModel = a_value.View?.DataContext as ViewModelBase;

			// The old view model is told it is being left before CanSelectNavigationItem runs, so
			// Leave is called even when the new item is then refused.
			LeaveOldNavigationItem(oldViewModel, newViewModel);

			if (!CanSelectNavigationItem(a_value))
				return;

			m_selectedItem = a_value;
			Messenger.Default.Send(true, MessengerToken.ResetAppModeToActive);

			ViewModel.Logger.TRACE("Selected {0}", a_value.Entry);

			// The property change is raised before the activation list and Enter are updated.
			// Handlers of SelectedItem run before the new view model has been entered.
			RaisePropertyChanged(() => SelectedItem);

			UpdateNavigationItemsActivationList(a_value);

			EnterNewNavigationItem(newViewModel, oldViewModel);
		}

		/// <summary>
		/// Only view models implementing IPrincipalModelNavigateable are told. Exceptions from
		/// Leave are logged and do not stop the selection change; Enter is handled the same way
		/// below.
		/// </summary>
		private static void LeaveOldNavigationItem(ViewModelBase a_oldViewModel, ViewModelBase a_newViewModel)
		{
			try
			{
				var prinicipalModelNavigateableOld = a_oldViewModel as IPrincipalModelNavigateable;
				prinicipalModelNavigateableOld?.Leave(a_newViewModel);
			}
			catch (Exception ex2)
			{
				ViewModel.Logger.ERROR(ex2);
			}
		}

		private static void EnterNewNavigationItem(ViewModelBase a_newViewModel, ViewModelBase a_oldViewModel)
		{
			try
			{
				var prinicipalModelNavigateableNew = a_newViewModel as IPrincipalModelNavigateable;
				prinicipalModelNavigateableNew?.Enter(a_oldViewModel);
			}
			catch (Exception ex2)
			{
				ViewModel.Logger.ERROR(ex2);
			}
		}
	}
}
