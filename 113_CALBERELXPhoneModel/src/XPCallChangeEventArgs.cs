/*
 * Carries a call change notification: the media, the call it wraps, the member, and a state and
 * flags pair. When the optional state or flags are omitted, the call's current values are copied
 * at construction. The args therefore keep that snapshot instead of reading the call later.
 * ToString adds the member's partner party only when a member exists.
 */
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Model;
using System;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Model
{
    public class XPCallChangeEventArgs : EventArgs
    {
        public XPCallChangeEventArgs(XPCMedia<XPCall> a_media, enumCallStates? a_state = null, enumCallStateFlags? a_flags = null)
        {
            if (a_media == null)
            {
                throw new ArgumentNullException(nameof(a_media));
            }

            Media = a_media;
            Call = Media.Source;
            Member = Media.Member;

            // Example: passing only a_state keeps that state and takes Flags from Call.Flags at
            // this moment.
            State = a_state ?? Call.State;
            Flags = a_flags ?? Call.Flags;
        }

        public enumCallStates State { get; private set; }

        public enumCallStateFlags Flags { get; private set; }

        public XPCall Call { get; private set; }
        
        public XPCMedia<XPCall> Media { get; private set; }

        public XPCMember Member { get; private set; }

        public override string ToString()
        {
            if (this.Member == null)
            {
                return $"{nameof(XPCallChangeEventArgs)}: state={ATTCltRoot.EnumToString(State)}, flags={ATTCltRoot.EnumToString(Flags)}, {this.Call}, {this.Media}";
            }
            return $"{nameof(XPCallChangeEventArgs)}: state={ATTCltRoot.EnumToString(State)}, flags={ATTCltRoot.EnumToString(Flags)}, {this.Call}, {this.Media}, {this.Member.PartnerMediaParty}";
        }
    }
}
