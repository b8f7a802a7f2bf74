/*
 * Carries command-line text to the handler, tagged by ArgsType with the command it represents so
 * the handler can route it.
 */
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class HandleCommandLineArgsMessage : ViewControllerMessage
    {
        /// <summary>
        /// The command the arguments stand for. The first constructor always sets MakeCall; the
        /// other values must be passed to the second constructor.
        /// </summary>
        public enum Type
        {
            MakeCall,
            StatusNew,
            ReminderNew,
            MeetingNew,
        }

        public HandleCommandLineArgsMessage.Type ArgsType { get; }
        public string AllArgs { get; }
        /// <summary>
        /// Set only by the make-call constructor and left null for the other commands.
        /// </summary>
        public string TelhandlerPrefix { get; }

        //For "make call" command
        public HandleCommandLineArgsMessage(string a_allArgs, string a_telhandlerPrefix) : base(ViewControllerMessageState.HandleCommandLineArgs)
        {
            AllArgs = a_allArgs;
            TelhandlerPrefix = a_telhandlerPrefix;

            ArgsType = Type.MakeCall;
        }

        //For "status new", "reminder new" and "meeting new" commands
        public HandleCommandLineArgsMessage(string a_allArgs, Type a_argsType) : base(ViewControllerMessageState.HandleCommandLineArgs)
        {
            AllArgs = a_allArgs;

            ArgsType = a_argsType;
        }
    }
}
