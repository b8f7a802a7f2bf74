using System;
using System.Linq;
using CALBEREL.Atlas.Log;

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Snapshot of one server callback: the event name, whether it ends the current sequence, and
	/// the parsed state of the five dialog buttons.
	/// </summary>
	public class XPVoicemailDlgEventArgs : EventArgs
	{
        /// <summary>
        /// Gets the event back.
        /// </summary>
        /// <value>The event back.</value>
        public string EventBack { get; set; }
        /// <summary>
        /// Gets the last event.
        /// </summary>
        /// <value>The last event.</value>
        public bool LastEvent { get; set; }

        /// <summary>
        /// Gets the play.
        /// </summary>
        /// <value>The play.</value>
        public XPVoicemailDlgButton Play { get; set; }
        /// <summary>
        /// Gets the record.
        /// </summary>
        /// <value>The record.</value>
        public XPVoicemailDlgButton Record { get; set; }
        /// <summary>
        /// Gets the stop.
        /// </summary>
        /// <value>The stop.</value>
        public XPVoicemailDlgButton Stop { get; set; }
        /// <summary>
        /// Gets the save.
        /// </summary>
        /// <value>The save.</value>
        public XPVoicemailDlgButton Save { get; set; }
        /// <summary>
        /// Gets the cancel.
        /// </summary>
        /// <value>The cancel.</value>
        public XPVoicemailDlgButton Cancel { get; set; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return string.Format("XPVoicemailDlgEventArgs(EventBack={0}, LastEvent={1}, Play={2}, Record={3}, Stop={4}, Save={5}, Cancel={6})", EventBack, LastEvent, Play, Record, Stop, Save, Cancel);
        }
    }

    /// <summary>
    /// Contains the the infomation which button is to be enabled/disabled and what is the dtmf of the button.
    /// </summary>
    public class XPVoicemailDlgButton
    {
        /// <summary>
        /// The values are bits and combine. For example, "show" plus "enable" gives Show | Enable
        /// (5). DontChange is only set for a null or empty info string and is never combined with
        /// other values.
        /// </summary>
        [Flags]
        public enum EnState
        {
            /// <summary>
            /// The unknown
            /// </summary>
            Unknown       = 0,
            /// <summary>
            /// The show
            /// </summary>
            Show          = 1,
            /// <summary>
            /// The hide
            /// </summary>
            Hide          = 2,
            /// <summary>
            /// The enable
            /// </summary>
            Enable        = 4,
            /// <summary>
            /// The disable
            /// </summary>
            Disable       = 8,
            /// <summary>
            /// The dont change
            /// </summary>
            DontChange    = 16
        }


        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>The state.</value>
        public EnState State { get; private set; }
        /// <summary>
        /// Gets the DTMF.
        /// </summary>
        /// <value>The DTMF.</value>
        public string Dtmf { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="XPVoicemailDlgButton"/> class.
        /// </summary>
        /// <param name="a_info">The information.</param>
        public XPVoicemailDlgButton(string a_info)
        {
            // These defaults remain when parsing fails. Errors are logged, not thrown, so a
            // malformed string leaves an empty Dtmf and a State of Unknown, or only the flags read
            // before the bad item.
            Dtmf = string.Empty;
            State = EnState.Unknown;

            if (string.IsNullOrEmpty(a_info))
            {
                State = EnState.DontChange;
                return;
            }

            try
            {
                // The format is "dtmf,flag[,flag...]" and needs at least two items.
                // "5,enable,show" gives Dtmf "5" with Enable | Show, and "-,disable" gives no Dtmf
                // with Disable. "5," has two items but no flag, so State stays Unknown.
                string[] items = a_info.Split(new[] { ',' });
                if (items.Count() < 2)
                {
                    throw new ArgumentException();
                }

                if (items[0] != "-")
                {
                    Dtmf = items[0];
                }

                for (int i = 1; i < items.Count(); i++)
                {
                    // Empty items, as in "5,,hide", are skipped. An unknown word stops parsing and
                    // keeps the flags already read.
                    if (!string.IsNullOrEmpty(items[i]))
                    {
                        switch (items[i])
                        {
                            case "disable":
                                State |= EnState.Disable;
                                break;
                            case "enable":
                                State |= EnState.Enable;
                                break;
                            case "hide":
                                State |= EnState.Hide;
                                break;
                            case "show":
                                State |= EnState.Show;
                                break;
                            default:
                                throw new ArgumentException();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                XPLog.Configuration.ERROR(ex);
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return string.Format("(State={0}, Dtmf={1})", State, Dtmf);
        }
    }
}
