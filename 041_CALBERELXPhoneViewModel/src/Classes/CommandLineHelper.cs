/*
 * Turns command-line requests, received as HandleCommandLineArgsMessage through the MVVM Light
 * messenger, into app actions: placing a call, opening the presence drop-down or reminder dialog,
 * or running the new-meeting command. A call request first waits for the telephony device to be
 * online. It then strips the tel-handler prefix and quote characters from the argument string. A
 * valid phone number is dialled, and anything else becomes a search request sent back through the
 * messenger. The instance stays registered from construction until Dispose.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    internal class CommandLineHelper : IDisposable
    {
        private readonly Action<Window, bool> m_activateApplicationWindow;

        public CommandLineHelper(Action<Window, bool> a_activateApplicationWindow)
        {
            m_activateApplicationWindow = a_activateApplicationWindow;
            // Registration in the constructor ties message handling to this instance's lifetime.
            // Dispose must be called to unregister it.
            Messenger.Default.Register<HandleCommandLineArgsMessage>(this, HandeCommandLineArgs);
        }

        private void HandeCommandLineArgs(HandleCommandLineArgsMessage a_message)
        {
            switch (a_message.ArgsType)
            {
                case HandleCommandLineArgsMessage.Type.MakeCall:
                    // "call" function runs in background thread --> we need to run this method on the main thread
                    DispatcherHelper.CheckBeginInvokeOnUI(() => TryMakeCallAsync(a_message.AllArgs, a_message.TelhandlerPrefix));
                    break;
                case HandleCommandLineArgsMessage.Type.StatusNew:
                    Messenger.Default.Send(true, MessengerToken.OpenPresenceStatusDropDown);
                    break;
                case HandleCommandLineArgsMessage.Type.ReminderNew:
                    Messenger.Default.Send(true, MessengerToken.CreateReminderDialog);
                    break;
                case HandleCommandLineArgsMessage.Type.MeetingNew:
                    TryExecuteCommandMeetingNew();
                    break;
            }
        }

        /// <summary>
        /// async void, so every failure is caught here and reported as an error message, since no
        /// caller can observe the task.
        /// </summary>
        private async void TryMakeCallAsync(string a_allArgsAsString, string a_telHandlerPrefix)
        {
            try
            {
                var telephony = MasterViewModel.Instance.Telephony;
                // The awaiter watches ActiveDeviceOnline on the telephony component. Task.WhenAny
                // resumes when either that task finishes or 20 seconds pass, whichever comes
                // first.
                var awaiter = ATPropertyAwaiter<XPComponentTelephony>
                    .Create(a_t => a_t.ActiveDeviceOnline, XPComponentTelephony.ActiveDeviceOnlineProperty);
                awaiter.AddSource(telephony);
                await Task.WhenAny(awaiter.Task, Task.Delay(TimeSpan.FromSeconds(20)));

                // The flag is read again after the wait because a timeout also resumes the method.
                if (!telephony.ActiveDeviceOnline)
                {
                    // Telephony not ready (online) --> abort
                    return;
                }

                // get telephone number
                var telString = GetValidPhoneNumberString(a_allArgsAsString, a_telHandlerPrefix);

                if (telString.IsValidPhoneNumber())
                {
                    await telephony.MakeCallAsync(telString, null, true);
                }
                else
                {
                    // bring xphone commander window to front on user-specific setting only if it is a search request
                    if (MasterViewModel.Instance.ClientConfiguration.CommanderBringToFrontOnPhoneCall)
                    {
                        // The window is only raised on the search path. A valid number is dialled
                        // without bringing the window forward.
                        m_activateApplicationWindow(Application.Current.MainWindow, false);
                    }

                    // get search string
                    var searchString = GetValidSearchString(a_allArgsAsString, a_telHandlerPrefix);
                    // send message to view model --> read by app's main page
                    Messenger.Default.Send(searchString, MessengerToken.CommandLineSearchRequest);
                }
            }
            catch (Exception ex)
            {
                // The error is posted at ContextIdle priority and the returned task is not
                // awaited, so the catch block does not block on the UI.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(
                    () => Messenger.Default.Send(ex.GetDetailedMessage(), MessengerToken.ErrorMessage)
                )).Task.Forget();
            }
        }

        /// <summary>
        /// Removes "%20" before unescaping so encoded spaces vanish instead of becoming spaces.
        /// With prefix "tel:", "tel:+49%2089%20123" becomes "+4989123".
        /// </summary>
        private string GetValidPhoneNumberString(string a_allArgsAsString, string a_telHandlerPrefix)
        {
            var telString = GetSearchString(a_allArgsAsString, a_telHandlerPrefix);
            return Uri.UnescapeDataString(telString.Replace("%20", ""));
        }

        private string GetValidSearchString(string a_allArgsAsString, string a_telHandlerPrefix)
        {
            // Unlike the phone-number path, "%20" is kept and unescaped to a real space, so
            // multi-word searches keep their spacing.
            var searchString = GetSearchString(a_allArgsAsString, a_telHandlerPrefix);
            return Uri.UnescapeDataString(searchString);
        }

        /// <summary>
        /// Removes straight double quotes, the left curly quote and the encoded form %22 wherever
        /// they appear, not only at the ends.
        /// </summary>
        private string GetSearchString(string a_allArgsAsString, string a_telHandlerPrefix)
        {
            return RemoveTelHandlerProtocol(a_allArgsAsString, a_telHandlerPrefix)
                    .Replace("\"", "")
                    .Replace("“", "")
                    .Replace("%22", "");
        }

        /// <summary>
        /// Returns an empty string for empty input or a missing prefix. Otherwise it returns the
        /// trimmed input, without the prefix when it starts with it (compared case-insensitively).
        /// </summary>
        private string RemoveTelHandlerProtocol(string a_searchString, string a_telHandlerPrefix)
        {
            if (string.IsNullOrEmpty(a_searchString))
            {
                return string.Empty;
            }

            if (!string.IsNullOrEmpty(a_telHandlerPrefix))
            {
                // Trimming happens only when a prefix is configured. Surrounding spaces would
                // otherwise stop StartsWith from matching.
                a_searchString = a_searchString.Trim();
                if (a_searchString.StartsWith(a_telHandlerPrefix, StringComparison.InvariantCultureIgnoreCase))
                {
                    return a_searchString.Substring(a_telHandlerPrefix.Length);
                }
                else
                {
                    // fallback: return input string
                    return a_searchString;
                }
            }
            else
            {
                // A missing prefix is logged and yields an empty string, so no call or search uses
                // the raw arguments.
                MasterViewModel.Instance.Logger.ERROR("TelHandler: AppConfig not found");
            }
            return string.Empty;
        }

        private async void TryExecuteCommandMeetingNew()
        {
            await MasterViewModel.Instance.Model.Main.CommandManager.CreateCommand<XPEmptyContext>(ATCommandId.ConversationMeetingNew).ExecuteAsync();
        }

        public void Dispose()
        {
            // Must match the constructor's registration so the messenger stops delivering to this
            // instance.
            Messenger.Default.Unregister<HandleCommandLineArgsMessage>(this, HandeCommandLineArgs);
        }
    }
}
