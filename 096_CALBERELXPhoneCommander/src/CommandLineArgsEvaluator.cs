/*
 * Joins the command line into one string and routes it. Tel links, with callto: rewritten to tel:,
 * go to the fax or SMS dialog when they carry the fax or SMS suffix, and otherwise go to the
 * client as a message together with the configured prefix. The exact switches for a new status,
 * reminder or meeting are sent as typed messages, and anything else is dropped.
 */
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.Commander
{
    /// <summary>
    /// Turns the command line of this start, or the one a second instance forwards, into the
    /// dial, fax, SMS, status, reminder and meeting requests of the client.
    /// </summary>
    internal static class CommandLineArgsEvaluator
    {
        internal static void Evaluate(string[] a_args)
        {
            // no arguments given, e.g. XPhone.Commander.exe
            if (a_args == null || a_args.Length == 0 || string.IsNullOrWhiteSpace(a_args[a_args.Length - 1]))
            {
                // Only the last argument is tested for blankness, so a command line that ends in
                // an empty argument is ignored even when earlier arguments are set.
                return;
            }

            string cmdLineArgsAsOne = string.Join(" ", a_args);
            if (cmdLineArgsAsOne.ToLower().Contains("callto:"))
            {
                // Four spellings are rewritten; e.g. "CALLTO:0815" becomes "tel:0815".
                cmdLineArgsAsOne = cmdLineArgsAsOne.Replace("callto:", "tel:");
                cmdLineArgsAsOne = cmdLineArgsAsOne.Replace("CALLTO:", "tel:");
                cmdLineArgsAsOne = cmdLineArgsAsOne.Replace("Callto:", "tel:");
                cmdLineArgsAsOne = cmdLineArgsAsOne.Replace("CallTo:", "tel:");
            }// tel:35?@xphonefax
            // The configured prefix is searched in the lowercased string, so it matches only as
            // the lowercase text it is configured as.
            if (cmdLineArgsAsOne.ToLower().Contains(XPhoneConfigurationSection.Instance.Telhandler.Prefix))
            {
                // The fax suffix is tested before the SMS suffix, so a string that holds both
                // opens the fax dialog.
                if (cmdLineArgsAsOne.ToLower().Contains("@xphonefax"))
                {
                    // The number comes from the lowercased string with the suffix and the prefix
                    // removed; e.g. "tel:35@xphonefax" with the prefix "tel:" gives "35".
                    string number = cmdLineArgsAsOne.ToLower().Replace("@xphonefax", "").
                        Replace(XPhoneConfigurationSection.Instance.Telhandler.Prefix, "");
                    UmExternalTool.OpenSendFaxDialog(null, number);
                    return;
                }
                if (cmdLineArgsAsOne.ToLower().Contains("@xphonesms"))
                {
                    string number = cmdLineArgsAsOne.ToLower().Replace("@xphonesms", "").
                        Replace(XPhoneConfigurationSection.Instance.Telhandler.Prefix, "");
                    UmExternalTool.OpenSendSmsDialog(null, number);
                    return;
                }

                // The full string, prefix included, is sent together with the prefix, so the
                // receiver can strip it itself.
                Messenger.Default.Send(new HandleCommandLineArgsMessage(cmdLineArgsAsOne,
                    XPhoneConfigurationSection.Instance.Telhandler.Prefix));
            }
            else
            {
                // The switches are compared exactly and case-sensitively with the joined string,
                // so "/statusNew x" or "/statusnew" match none of them.
                if (cmdLineArgsAsOne == "/statusNew")
                {
                    Messenger.Default.Send(new HandleCommandLineArgsMessage(cmdLineArgsAsOne, HandleCommandLineArgsMessage.Type.StatusNew));
                }
                else if (cmdLineArgsAsOne == "/reminderNew")
                {
                    Messenger.Default.Send(new HandleCommandLineArgsMessage(cmdLineArgsAsOne, HandleCommandLineArgsMessage.Type.ReminderNew));
                }
                else if (cmdLineArgsAsOne == "/meetingNew")
                {
                    Messenger.Default.Send(new HandleCommandLineArgsMessage(cmdLineArgsAsOne, HandleCommandLineArgsMessage.Type.MeetingNew));
                }
            }
        }
    }
}
