using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using CALBEREL.Atlas;
using CALBEREL.GUI.Windows.Screen;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel.MessengerArgs;
using CALBEREL.XPhone.ViewModel.ViewModels;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight.Messaging;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.ViewModel;
using static CALBEREL.XPhone.View.Classes.MeetingHelper;
using CALBEREL.XPhone.View.Views;
using CALBEREL.XPhone.ViewControllerMessages;
using MeetingWindow = CALBEREL.XPhone.View.Views.MeetingWindow;
using Microsoft.Web.WebView2.Core;
using Microsoft.Xaml.Behaviors;
using Newtonsoft.Json;

namespace CALBEREL.XPhone.View.Behaviors
{
	/// <summary>
	/// Behavior for the meeting window
	/// </summary>
	public class MeetingWindowBehavior : Behavior<MeetingWindow>
	{
		/// <summary>
		/// Member variable for the border drawer process
		/// </summary>
		private Process m_borderDrawerProcess;

		/// <summary>
		/// Wether the window was maximized before switching to fullscreen
		/// </summary>
		private bool m_wasMaximized;


		/// <summary>
		/// Whether the next closing call should be cancelled
		/// </summary>
		private bool m_cancelClose;

		/// <summary>
		/// Registered in the constructor, not in OnAttached, so device changes can arrive before
		/// attach or after the window closed. The handler guards every step against null.
		/// OnDetaching removes the registration, and OnAttached does not add it again.
		/// </summary>
		public MeetingWindowBehavior()
		{
			//Register to active device change notification
			Messenger.Default.Register<ConsolidatedDevice>(this, MessengerToken.ActiveDeviceChanged, ActiveDeviceChanged);
		}

		/// <summary>
		/// Called when attached on an UI element.
		/// Register event handler
		/// </summary>
		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.Closing += AssociatedObject_Closing;
			AssociatedObject.Closed += MeetingWindow_Closed;
			AssociatedObject.SourceInitialized += MeetingWindow_SourceInitialized;
		}

		/// <summary>
		/// Called when detaching on an UI element.
		/// Unregister event handler
		/// </summary>
		protected override void OnDetaching()
		{
			Messenger.Default.Unregister<ConsolidatedDevice>(this, MessengerToken.ActiveDeviceChanged, ActiveDeviceChanged);
			if (AssociatedObject != null)
			{
				AssociatedObject.Closing -= AssociatedObject_Closing;
				AssociatedObject.Closed -= MeetingWindow_Closed;
				AssociatedObject.SourceInitialized -= MeetingWindow_SourceInitialized;

				if (AssociatedObject.WebView != null)
				{
					AssociatedObject.WebView.CoreWebView2InitializationCompleted -=
						WebView_CoreWebView2InitializationCompleted;
					AssociatedObject.WebView.NavigationCompleted -= WebView_NavigationCompleted;

					// A null CoreWebView2 means AttachWebViewEvents never ran, so there is nothing
					// to detach.
					if (AssociatedObject.WebView.CoreWebView2 != null)
					{
						AssociatedObject.WebView.CoreWebView2.ContainsFullScreenElementChanged -=
							CoreWebView2_ContainsFullScreenElementChanged;
						AssociatedObject.WebView.CoreWebView2.WebMessageReceived -= MessageReceivedHandler;
						AssociatedObject.WebView.CoreWebView2.PermissionRequested -= CoreWebView2OnPermissionRequested;
					}
				}
			}
			base.OnDetaching();
		}

		/// <summary>
		/// Event handler for the Closing event of the meeting window if set cancel flag.
		/// Post an close message to the web meeting.
		/// </summary>
		private void AssociatedObject_Closing(object a_sender, CancelEventArgs a_e)
		{
			if (!m_cancelClose)
				return;

			// The flag is reset before cancelling, so at most one close is cancelled per
			// handshake. A second close attempt goes through even if the web app never answers
			// with CloseContainer.
			m_cancelClose = false;
			a_e.Cancel = true;
			PostCloseWebMeeting();
		}

		/// <summary>
		/// Event handler for closed event of the window.
		/// Stop loading web and dispose the web view.
		/// </summary>
		private void MeetingWindow_Closed(object a_sender, EventArgs a_e)
		{
			try
			{
				// Any error while stopping or disposing is swallowed, so the rest of closing is
				// not interrupted.
				AssociatedObject.WebView.Stop();
				AssociatedObject.WebView.Dispose();
			}
			catch
			{
				// ignored, because this is very rarely happened
			}
		}

		/// <summary>
		/// Event handler for initialized event of the meeting window.
		/// </summary>
		private void MeetingWindow_SourceInitialized(object a_sender, EventArgs a_e)
		{
			try
			{
				// In the simplest scenario, this should already be initialized
				// since it first gets initialized in displaying the meeting list.
				if (AssociatedObject.WebView.CoreWebView2 == null)
				{
					// If it wasn't initialized, the user may be prompted to upgrade their
					// WebView2 version, which should be handled in this event's handler.
					AssociatedObject.WebView.CoreWebView2InitializationCompleted +=
						WebView_CoreWebView2InitializationCompleted;
				}
				else
				{
					AttachWebViewEvents();
				}
			}
			catch (Exception e)
			{
				Log.Write.ERROR(e);
			}
		}

		/// <summary>
		/// Event handler for the initialized event of the web view.
		/// Register message event handlers for web view. 
		/// </summary>
		private void WebView_CoreWebView2InitializationCompleted(object a_sender,
			CoreWebView2InitializationCompletedEventArgs a_e)
		{
			try
			{
				if (a_e.IsSuccess)
				{
					AttachWebViewEvents();
				}
				else
				{
					Log.Write.ERROR(a_e.InitializationException);
					Messenger.Default.Send(Resource.Principal_NoWebViewMeetings, MessengerToken.NotificationMessage);
				}
			}
			catch (Exception e)
			{
				Log.Write.ERROR(e);
			}
		}

		/// <summary>
		/// Initializes the sethods that are being used
		/// </summary>
		private void AttachWebViewEvents()
		{
			AssociatedObject.WebView.NavigationCompleted += WebView_NavigationCompleted;
			AssociatedObject.WebView.CoreWebView2.ContainsFullScreenElementChanged +=
				CoreWebView2_ContainsFullScreenElementChanged;
			AssociatedObject.WebView.CoreWebView2.WebMessageReceived += MessageReceivedHandler;
			AssociatedObject.WebView.CoreWebView2.PermissionRequested += CoreWebView2OnPermissionRequested;
			AssociatedObject.WebView.CoreWebView2.Settings.IsStatusBarEnabled = false;
			// Source is set last, after the handlers are attached, so NavigationCompleted for this
			// navigation is not missed. The cast throws if the DataContext is not a
			// MeetingWindowViewModel, and the callers' catch blocks log it.
			AssociatedObject.WebView.Source = ((MeetingWindowViewModel)AssociatedObject.WebView.DataContext).MeetingUri;
		}

		/// <summary>
		/// Event handler for navigation completed event of the web view.
		/// Post web messages to web app
		/// </summary>
		private void WebView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
		{
			// Unsubscribed after the first navigation, so ContainerInitialized and the device
			// selection are posted once per window, not on every later navigation inside the web
			// app.
			AssociatedObject.WebView.NavigationCompleted -= WebView_NavigationCompleted;
			AssociatedObject.WebView.Focus();
			// Capture is taken and released at once, so the web view is not left holding mouse
			// input.
			AssociatedObject.WebView.CaptureMouse();
			AssociatedObject.WebView.ReleaseMouseCapture();

			PostContainerInitialized();
			PostSelectedConsolidatedDevice();
		}

		/// <summary>
		/// Event handler for permission requested event on the web view.
		/// Automatically authorized camera and microphone access for web view.
		/// </summary>
		private void CoreWebView2OnPermissionRequested(object a_sender, CoreWebView2PermissionRequestedEventArgs a_e)
		{
			// Only camera and microphone are granted. Other permission kinds keep their default
			// state, so WebView2 handles them as usual.
			if (a_e.PermissionKind == CoreWebView2PermissionKind.Camera ||
			    a_e.PermissionKind == CoreWebView2PermissionKind.Microphone)
			{
				a_e.State = CoreWebView2PermissionState.Allow;
			}
		}

		/// <summary>
		/// Event handler for <see cref="CoreWebView2.ContainsFullScreenElementChanged"/> event.
		/// Resize meeting window according to the fullscreen element.
		/// </summary>
		private void CoreWebView2_ContainsFullScreenElementChanged(object a_sender, object a_e)
		{
			try
			{
				if (AssociatedObject.WebView.CoreWebView2.ContainsFullScreenElement)
				{
					Messenger.Default.Send(TeamPanelMessage.TeamPanelHidePanel());
					// The maximized state is read before RestoreWindowState runs, because that
					// call may change it. On leaving full screen it decides whether to maximize
					// again.
					m_wasMaximized = AssociatedObject.Maximized;
					AssociatedObject.RestoreWindowState();
					AssociatedObject.SaveRestoreBounds();
					AssociatedObject.WindowState = WindowState.Maximized;
					AssociatedObject.Caption.Visibility = Visibility.Collapsed;
					AssociatedObject.ResizeMode = ResizeMode.NoResize;
				}
				else
				{
					// The order is undone in reverse: normal state first, then the saved bounds,
					// then maximize again if the window was maximized before.
					AssociatedObject.WindowState = WindowState.Normal;
					AssociatedObject.Caption.Visibility = Visibility.Visible;
					AssociatedObject.ResizeMode = ResizeMode.CanResizeWithGrip;
					AssociatedObject.RestoreWindowBounds();
					if (m_wasMaximized)
						AssociatedObject.SetMaximized();
				}
			}
			catch (Exception e)
			{
				Log.Write.ERROR(e);
			}
		}

		/// <summary>
		/// Event handler for <see cref="CoreWebView2.WebMessageReceived"/> event of the web view.
		/// </summary>
		private void MessageReceivedHandler(object a_sender, CoreWebView2WebMessageReceivedEventArgs a_args)
		{
			try
			{
				// WebMessageAsJson holds the posted value as JSON. A message posted as a plain
				// string arrives as a JSON string literal, fails to deserialize into this object
				// and is logged. Unknown message names are ignored.
				AppContainerMessage message = JsonConvert.DeserializeObject<AppContainerMessage>(a_args.WebMessageAsJson);
				switch (message.MessageName)
				{
					case MessageName.ContainerInitialized:
						// From here on, closing the window is turned into a CloseMeeting request
						// to the web app, which answers with CloseContainer.
						m_cancelClose = true;
						break;
					case MessageName.CloseContainer:
						// Cleared before Close so the Closing handler does not cancel this close
						// and post CloseMeeting again.
						m_cancelClose = false;
						AssociatedObject.Close();
						break;
					case MessageName.CreateMeetingLoaded:
						CreateMeetingLoaded(a_args.WebMessageAsJson);
						break;
					case MessageName.MeetingTitleChanged:
						MeetingTitleChanged(a_args.WebMessageAsJson);
						break;
					case MessageName.RequestAuthenticationToken:
						RequestAuthenticationToken();
						break;
					case MessageName.ShowContactSearch:
						ShowContactSearch(a_args.WebMessageAsJson);
						break;
					case MessageName.OpenGroupwareMeetingItem:
						OpenGroupwareMeetingItem(a_args.WebMessageAsJson);
						break;
					case MessageName.RequestMeetingSource:
						RequestMeetingSource(a_args.WebMessageAsJson);
						break;
					case MessageName.ScreenSharingStarted:
						ScreenSharingStarted(a_args.WebMessageAsJson);
						break;
					case MessageName.ScreenSharingStopped:
						StopBorderDrawerProcess();
						break;
					case MessageName.RequestSoftphoneGuid:
						RequestSoftphoneGuid();
						break;
					case MessageName.OpenContactCard:
						OpenContactCard(a_args.WebMessageAsJson);
						break;
				}
			}
			catch (Exception e)
			{
				Log.Write.ERROR(e);
			}
		}

		/// <summary>
		/// Receives a <see cref="CreateMeetingLoadedMessage"/>.
		/// Sets the mettingId in the <see cref="MeetingWindowViewModel"/> and posts an <see cref="InitialAttendeesEvent"/> to the meeting window.
		/// </summary>
		/// <param name="a_json">The incoming received <see cref="CreateMeetingLoadedMessage"/> in string format</param>
		private void CreateMeetingLoaded(string a_json)
		{
			try
			{
				// Without a MeetingWindowViewModel the message is dropped and no attendees are
				// posted.
				if (!(AssociatedObject.DataContext is MeetingWindowViewModel viewModel))
					return;
				CreateMeetingLoadedMessage message = JsonConvert.DeserializeObject<CreateMeetingLoadedMessage>(a_json);
				viewModel.MeetingId = message.MeetingId;
				InitialAttendeesEvent attendeesEvent = new InitialAttendeesEvent(viewModel.Contacts);
				// Initial attendees are posted before the rest of the app learns the meeting id
				// through UpdateMeetingWindowMessage.
				PostWebMessage(attendeesEvent);
				Messenger.Default.Send(new UpdateMeetingWindowMessage(viewModel.MeetingId, AssociatedObject));
			}
			catch (Exception e)
			{
				Log.Write.ERROR(e);;
			}
		}

		/// <summary>
		/// Receives a <see cref="MeetingTitleChangedMessage"/>.
		/// </summary>
		/// <param name="a_json">The incoming received <see cref="MeetingTitleChangedMessage"/> in string format</param>
		private void MeetingTitleChanged(string a_json)
		{
			try
			{
				if (!(AssociatedObject.DataContext is MeetingWindowViewModel viewModel))
					return;
				MeetingTitleChangedMessage message = JsonConvert.DeserializeObject<MeetingTitleChangedMessage>(a_json);
				viewModel.Subject = message.Title;
			}
			catch (Exception e)
			{
				Log.Write.ERROR(e);;
			}
		}

		/// <summary>
		/// Posts an <see cref="AuthenticationTokenReceivedEvent"/> to web view.
		/// </summary>
		private void RequestAuthenticationToken()
		{
			AuthenticationTokenReceivedEvent tokenEvent = new AuthenticationTokenReceivedEvent(
				MasterViewModel.Instance.CreateAuthorizationToken());
			PostWebMessage(tokenEvent);
		}

		/// <summary>
		/// Receives a <see cref="ShowContactSearchMessage"/>.
		/// </summary>
		/// <param name="a_json">The incoming received <see cref="ShowContactSearchMessage"/> in string format</param>
		private void ShowContactSearch(string a_json)
		{
			ShowContactSearchMessage message = JsonConvert.DeserializeObject<ShowContactSearchMessage>(a_json);
			// PointToScreen maps the coordinates, which are relative to the web view, to screen
			// coordinates in device pixels.
			Point fromLogicalToDeviceUnits = AssociatedObject.WebView.PointToScreen(new Point(message.X, message.Y));
			FindContactPopup popup = new FindContactPopup(ContactSelected, fromLogicalToDeviceUnits, message.Width, message.Height + 200,
				false, false)
			{
				PlacementTarget = AssociatedObject.WebView,
				Owner = AssociatedObject,
			};

			popup.Show();
		}

		/// <summary>
		/// The selected contact should be spend to the web view
		/// </summary>
		private void ContactSelected(XPContact a_contact)
		{
			ContactSelectedEvent contactSelectedEvent = new ContactSelectedEvent(a_contact);
			PostWebMessage(contactSelectedEvent);
		}

		/// <summary>
		/// Posts an closing message to the web view
		/// </summary>
		private void PostCloseWebMeeting()
		{
			AppContainerEvent appContainerEvent = new AppContainerEvent(AppContainerEventType.CloseMeeting);
			PostWebMessage(appContainerEvent);
		}

		/// <summary>
		/// Posts an container initialized message to the web view
		/// </summary>
		private void PostContainerInitialized()
		{
			AppContainerEvent appContainerEvent = new AppContainerEvent(AppContainerEventType.ContainerInitialized);
			PostWebMessage(appContainerEvent);
		}

		/// <summary>
		/// Posts an selected consolidated device (microphone and speaker) to the web view
		/// </summary>
		private void PostSelectedConsolidatedDevice()
		{
			if (!(AssociatedObject.DataContext is MeetingWindowViewModel vm))
				return;

			// Both names come from the same AudioDevice. If no device is selected, both are sent
			// as null.
			string selectedAudioDevice = vm.SelectedConsolidatedDevice?.AudioDevice?.DisplayName;
			string selectedSpeakerDevice = vm.SelectedConsolidatedDevice?.AudioDevice?.RenderName;
			SelectedConsolidatedDeviceEvent consolidatedDeviceEvent = new SelectedConsolidatedDeviceEvent(selectedAudioDevice, selectedSpeakerDevice);

			PostWebMessage(consolidatedDeviceEvent);
		}

		/// <summary>
		/// Posts an event as message to the web view
		/// </summary>
		private void PostWebMessage(AppContainerEvent a_event)
		{
			string jsonMessage = JsonConvert.SerializeObject(a_event);
			// The JSON is sent as a string, so the web app receives text it must parse itself.
			AssociatedObject.WebView.CoreWebView2.PostWebMessageAsString(jsonMessage);
		}

		/// <summary>
		/// Receives a <see cref="GroupwareMeetingItemGuidMessage"/>.
		/// </summary>
		/// <param name="a_json">The incoming received <see cref="GroupwareMeetingItemGuidMessage"/> in string format</param>
		private void OpenGroupwareMeetingItem(string a_json)
		{
			if (!(AssociatedObject.DataContext is MeetingWindowViewModel viewModel))
				return;
			GroupwareMeetingItemGuidMessage message = JsonConvert.DeserializeObject<GroupwareMeetingItemGuidMessage>(a_json);
			viewModel.OpenGroupwareMeetingItem(message.MeetingGuid);
		}

		/// <summary>
		/// Receives a <see cref="RequestMeetingSourceMessage"/>.
		/// </summary>
		/// <param name="a_json">The incoming received <see cref="RequestMeetingSourceMessage"/> in string format</param>
		private void RequestMeetingSource(string a_json)
		{
			if (!(AssociatedObject.DataContext is MeetingWindowViewModel viewModel))
				return;
			RequestMeetingSourceMessage message = JsonConvert.DeserializeObject<RequestMeetingSourceMessage>(a_json);
			MeetingSourceReceivedEvent eventMessage = new MeetingSourceReceivedEvent(viewModel.GetMeetingSource(message.MeetingGuid));
			PostWebMessage(eventMessage);
		}

		/// <summary>
		/// Receives a <see cref="ScreenSharingStartedMessage"/>.
		/// </summary>
		/// <param name="a_json">The incoming received <see cref="ScreenSharingStartedMessage"/> in string format</param>
		private void ScreenSharingStarted(string a_json)
		{
			try
			{
				// Any earlier frame process is stopped first, so at most one runs, even when the
				// new label is empty or invalid.
				StopBorderDrawerProcess();
				ScreenSharingStartedMessage message = JsonConvert.DeserializeObject<ScreenSharingStartedMessage>(a_json);
				if (string.IsNullOrEmpty(message?.Label))
					return;
				string[] labelTokens = message.Label.Split(':');
				// The label is expected as "kind:number". For example, "screen:1" with two screens
				// picks screens[1] and passes its monitor handle. Any kind other than "screen"
				// passes the number on unchanged as a window handle.
				bool tmpSharingScreen = string.Compare(labelTokens[0], "screen", StringComparison.OrdinalIgnoreCase) == 0;
				if (!int.TryParse(labelTokens[1].Trim(), out int handle))
					return;
				if (tmpSharingScreen)
				{
					var screens = ScreenInfos.GetAllScreens();
					// The number is a screen index here, not a handle. With 2 screens, "screen:2"
					// gives 2 > 1, so nothing is drawn.
					if (handle > screens.Count - 1)
						return;
					// We need the native handle here so we convert it to int
					handle = screens[handle].MonitorHandle.ToInt32();
				}
				StartBorderDrawerProcess(handle, tmpSharingScreen);
			}
			catch (Exception e)
			{
				Log.Write.ERROR(e);
			}
		}

		/// <summary>
		/// Receives a <see cref="OpenContactCardMessage"/>.
		/// </summary>
		/// <param name="a_json">The incoming received <see cref="OpenContactCardMessage"/> in string format</param>
		private async void OpenContactCard(string a_json)
		{
			try
			{
				OpenContactCardMessage message = JsonConvert.DeserializeObject<OpenContactCardMessage>(a_json);
				XPContact contact = await SearchContact(message.ContactGuid, message.DistinguishedName);
				if (contact == null)
					return;
				XPContactCard model = MasterViewModel.Instance.Contacts.CreateContactCardModel(contact);
				OpenContactCardArgs contactCard = new OpenContactCardArgs
				{
					Model = model,
					ExecutedFromTeamPanel = false,
					Owner = AssociatedObject
				};
				MasterViewModel.Instance.ApplicationController.Send(AssociatedObject, ApplicationControllerState.OpenContactCard, contactCard, false);
				// Details are loaded after the card was sent, so the card shows first and fills in
				// later.
				model.LoadAndDisplayInitContactInBackground();
			}
			catch (Exception e)
			{
				Log.Write.ERROR(e);
			}
		}

		/// <summary>
		/// Search the contact by guid or distinguishedName
		/// </summary>
		/// <param name="a_contactGuid">Contact guid to search for</param>
		/// <param name="a_distinguishedName">The distinguished name of the contact</param>
		/// <returns>If a contact was found it returns a not null XPContact</returns>
		private async Task<XPContact> SearchContact(string a_contactGuid, string a_distinguishedName)
		{
			// First search by contact guid
			try
			{
				// Only an invalid, empty or all-zero GUID, or an exception, falls through to the
				// distinguished-name search. A valid GUID search that finds nothing returns null
				// without trying the name.
				if (!string.IsNullOrEmpty(a_contactGuid) && Guid.TryParse(a_contactGuid, out Guid contactGuid) && contactGuid != Guid.Empty)
				{
					ATUri atUri = new ATUri(a_contactGuid, ATUri.UriKind.UserGuid);
					return await MasterViewModel.Instance.Contacts.SearchFirstAsync(atUri);
				}
			}
			catch (Exception e)
			{
				Log.Write.ERROR($"Contact with GUID {a_contactGuid} not found. {e}");
			}

			// If contact was not found by contact guid, search by distinguished name
			try
			{
				// Reached only when the GUID path did not return. A null or empty name makes the
				// search fail or find nothing, and null is returned.
				ATUri atUri = new ATUri(a_distinguishedName, ATUri.UriKind.VDir);
				return await MasterViewModel.Instance.Contacts.SearchFirstAsync(atUri);
			}
			catch (Exception e)
			{
				Log.Write.ERROR($"Contact with DistinguishedName {a_distinguishedName} not found. {e}");
				return null;
			}
		}

		#region Borderdrawer

		/// <summary>
		/// Set the handle of the element and start the board drawer process
		/// </summary>
		/// <param name="a_handle">Handle of window or screen to start the board drawer process on</param>
		/// <param name="a_isScreen">Is the handle a screen handle?</param>
		private void StartBorderDrawerProcess(int a_handle, bool a_isScreen)
		{
			try
			{
				string borderPath = null;
				string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				if (assemblyPath != null)
					borderPath = Path.Combine(assemblyPath, "XPhoneDesktopSharingFrame.exe");

				if (string.IsNullOrEmpty(borderPath) || !File.Exists(borderPath))
					throw new Exception("File '" + borderPath + "' does not exist.");

				ProcessStartInfo processStartInfo = new ProcessStartInfo
				{
					FileName = borderPath,
					Arguments = $"{a_handle}:{a_isScreen}",
					UseShellExecute = false
				};

				Log.Write.TRACE("Start border drawer process." + "\nFileName: " + processStartInfo.FileName + "\nArguments: " + processStartInfo.Arguments);

				// Process.Start can return null when no new process was started. That case is
				// reported through the catch below.
				m_borderDrawerProcess = Process.Start(processStartInfo);
				if (m_borderDrawerProcess == null)
					throw new Exception("Cannot start border drawer process '" + borderPath + "'.");
			}
			catch (Exception e)
			{
				Log.Write.ERROR(e);
			}
		}

		/// <summary>
		/// Stops the border drawer process
		/// </summary>
		private void StopBorderDrawerProcess()
		{
			try
			{
				if (m_borderDrawerProcess == null)
					return;

				// The exit code is read only if the process has already exited. Reading it while
				// it still runs would throw.
				if (m_borderDrawerProcess.HasExited)
					if (m_borderDrawerProcess.ExitCode != 0)
						Log.Write.WARNING($"Border drawer process failed.\n" + $"Exit code: {m_borderDrawerProcess.ExitCode}\n" +
						                  "1: InvalidArgument\n" + "2: ObservedWindowNotFound\n" + "3: CannotRegisterFrameWindowClass\n" +
						                  "4: CannotCreateFrameWindow");

				// The process gets 200 ms to end on its own before it is killed. The field is
				// cleared only on the kill path, so a process that exited in time stays referenced
				// until the next start replaces it.
				if (!m_borderDrawerProcess.WaitForExit(200))
				{
					m_borderDrawerProcess.Kill();
					m_borderDrawerProcess = null;
				}
			}
			catch (Exception e)
			{
				Log.Write.ERROR(e);
			}
		}

		#endregion Borderdrawer

		/// <summary>
		/// Requests the SoftphoneGuid from the active line and sends it to react app.
		/// </summary>
		private void RequestSoftphoneGuid()
		{
			if (!(Application.Current.MainWindow?.DataContext is PrincipalViewModel vm))
				return;
			// A null softphone GUID is sent as the empty GUID, so the web app always gets a reply.
			if (vm.SoftphoneGuid != null)
				SendSoftphoneGuid(vm.SoftphoneGuid.Value);
			else
				SendSoftphoneGuid(ATGuid.EmptyGuid());
		}

		/// <summary>
		/// Sends the <paramref name="a_softphoneGuid"/> to react app.
		/// </summary>
		/// <param name="a_softphoneGuid">The value to send.</param>
		private void SendSoftphoneGuid(ATGuid a_softphoneGuid)
		{
			SoftphoneGuidReceivedEvent message = new SoftphoneGuidReceivedEvent(a_softphoneGuid.Guid.ToString());
			string jsonMessage = JsonConvert.SerializeObject(message);
			AssociatedObject.WebView.CoreWebView2.PostWebMessageAsString(jsonMessage);
		}

		/// <summary>
		/// Informs React app that the active device has changed.
		/// </summary>
		private void ActiveDeviceChanged(ConsolidatedDevice a_device)
		{
			try
			{
				ActiveDeviceChanged message = new ActiveDeviceChanged();
				string jsonMessage = JsonConvert.SerializeObject(message);
				// Each step may be null: before attach, or before the web view finished
				// initializing. Any exception from a disposed web view is caught below.
				AssociatedObject?.WebView?.CoreWebView2?.PostWebMessageAsString(jsonMessage);
			}
			catch (Exception e)
			{
				Log.Write.ERROR(e);
			}
		}
	}
}
