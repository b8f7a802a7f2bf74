/*
 * Presents one conference member (`ATTConferenceMember`) as a media source. It answers property
 * lookups from the attached member and its room, turning room and member states into media state
 * and status values. Attach subscribes to member and room change events, which later raise
 * property-changed notifications, and Detach removes those subscriptions. A hidden flag is shared
 * across a room: the connector for the local member pushes its value to the connectors of every
 * member, and other connectors copy it from that connector when they attach.
 */
namespace CALBEREL.XPhone.Model
{
    using CALBEREL.Atlas;                    //for logging
    using CALBEREL.Atlas.Log;                //for logging
    using CALBEREL.Atlas.Model;              //for model utilities
    using CALBEREL.Atlas.Telephony;
    using CALBEREL.Atlas.Telephony.Conference;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    //primary type declaration (XPCMediaConnectorConference) --------------------

    /// <summary>An <see cref="XPCMediaConnector{ATTConferenceMember}"/></summary>
    internal class XPCMediaConnectorConference : XPCMediaConnector<ATTConferenceMember>
    {
        //construction/destruction ----------------------------------------------

        internal readonly XPhoneClient Root;

        /// <param name="a_root">XPhoneClient</param>
        public XPCMediaConnectorConference(XPhoneClient a_root) : base(null, null)
        {
            // Root is required because number formatting and the local time zone for start times
            // are both read through it.
            if (a_root == null) throw new ArgumentNullException("a_root");
            this.Root = a_root;
        }

        //protected methods -----------------------------------------------------

        /// <summary>Get <typeparamref name="TProperty"/> value of a specific <see cref="XPCMediaProperty"/></summary>
        /// <exception cref="System.InvalidOperationException">No value available</exception>
        public override TProperty GetProperty<TProperty>(XPCMedia a_media, XPCMediaProperty a_property)
        {
            // Any failure in the lookup or in the cast is logged and turns into the default value,
            // so a caller asking for State as string gets null instead of an exception.
            try
            {
                object value = GetProperty(a_media, a_property);
                // A null lookup result also falls through to default(TProperty).
                if (value != null) return (TProperty)value;
            }
            catch (Exception ex)
            {
                XPLog.Conversation.ERROR(ex);
            }

            return default(TProperty);
        }

        private object GetProperty(XPCMedia a_media, XPCMediaProperty a_property)
        {
            // Source is read once so that every check in a case works on the same member, even if
            // Source changes meanwhile.
            ATTConferenceMember member = this.Source;
            switch (a_property)
            {
                case XPCMediaProperty.State:
                    return this.GetMediaState();

                case XPCMediaProperty.Status:
                    return this.GetMediaStatus();

                // With no member the description is an empty string, not null; a blank member name
                // falls back to the NativeDescription case.
                case XPCMediaProperty.Description:
                    if (member == null) return string.Empty;
                    if (!string.IsNullOrWhiteSpace(member.Name)) return member.Name;
                    return this.GetProperty(a_media, XPCMediaProperty.NativeDescription);

                case XPCMediaProperty.NativeDescription:
                    if (member != null)
                    {
                        // The caller number comes first, then the first stored number; with
                        // neither, the case breaks and the lookup returns null.
                        if (!ATTCallNumber.IsNullOrEmpty(member.CallerFromNumber))
                            return ATTCallNumber.GetDisplayNumber(member.CallerFromNumber, n => this.Root.GetComponent<XPComponentTelephony>()?.NumberFormat.FormatDisplayNumber(n));
                        else
                        {
                            IReadOnlyList<ATTCallNumber> numbers = member.StoredFromNumbers;
                            if (numbers.Count > 0)
                                return ATTCallNumber.GetDisplayNumber(numbers[0], n => this.Root.GetComponent<XPComponentTelephony>()?.NumberFormat.FormatDisplayNumber(n));
                        }
                    }
                    break;

                // Checked in this order: user guid (only when flagged and UserId has a value),
                // caller number, XMPP URI, then the first stored number; a guid member without
                // UserId still goes on to the later checks.
                case XPCMediaProperty.ContactUri:
                    if (member != null)
                    {
                        if (member.IsXPhoneUserGuid)
                        {
                            //guid
                            if (member.UserId.HasValue)
                                return ATUri.FromUserGuid(member.UserId.Value);
                        }

                        //number
                        if (!ATTCallNumber.IsNullOrEmpty(member.CallerFromNumber))
                            return ATTCallNumber.ToUri(member.CallerFromNumber);

                        //xmpp
                        if (ATUri.IsUriValidAndNotEmpty(member.UserXmpp))
                            return member.UserXmpp;

                        //fallback
                        IReadOnlyList<ATTCallNumber> numbers = member.StoredFromNumbers;
                        if (numbers.Count > 0)
                            return ATTCallNumber.ToUri(numbers[0]);
                    }
                    break;

                case XPCMediaProperty.NativeCommands:
                    // An empty list rather than null, so callers can enumerate the result without
                    // a check.
                    if (member == null) return ATCommand.EmptyList;
                    return member.GetCommands();

                case XPCMediaProperty.TimeStarted:
                    // MinValue marks a missing member; otherwise the UTC start time is shown in
                    // the client's local time zone.
                    if (member == null) return System.DateTime.MinValue;
                    return ATCSServices.ConvertTimeFromUtc(member.TimeStarted, this.Root.LocalTimeZone);

                case XPCMediaProperty.IsActiveDevice:
                    // A conference member is never reported as the active device.
                    return false;

                case XPCMediaProperty.ContactSearchUris:
                    if (member != null && !member.IsXPhoneUserGuid)
                    {
                        // Lazy is used so a list exists only once something is added; with no
                        // DnReference and no email addresses the case breaks and the lookup
                        // returns null. Guid-identified members never get search URIs.
                        Lazy<List<ATUri>> uris = new Lazy<List<ATUri>>();
                        if (!string.IsNullOrWhiteSpace(member.DnReference))
                            uris.Value.Add(new ATUri(member.DnReference));
                        if (member.EmailAddresses.Count > 0) uris.Value.AddRange(member.EmailAddresses);
                        if (uris.IsValueCreated) return uris.Value;
                    }
                    break;
            }

            return null;
        }

        /// <summary>
        /// Room state comes first. A closing room means Disconnecting for every member. A hidden
        /// room means Offline unless the member is idle or kicked, which fall through to the member
        /// mapping (hidden room plus connected member gives Offline, hidden room plus kicked gives
        /// Disconnecting).
        /// </summary>
        private XPCMediaState GetMediaState()
        {
            ATTConferenceMember member = this.Source;
            if (member == null) return XPCMediaState.Disconnected;

            switch (member.Room.State)
            {
                case enumConferenceRoomStates.CFRS_CLOSING:
                    return XPCMediaState.Disconnecting;

                case enumConferenceRoomStates.CFRS_HIDDEN:
                    switch (member.State)
                    {
                        case enumConferenceMemberStates.CFMS_IDLE:
                        case enumConferenceMemberStates.CFMS_KICKED:
                            break;

                        default:
                            return XPCMediaState.Offline;
                    }

                    break;
            }

            //preview
            if (member.IsSelf && member.State == enumConferenceMemberStates.CFMS_SIGNALLING) return XPCMediaState.Offering;

            switch (member.State)
            {
                case enumConferenceMemberStates.CFMS_SIGNALLING: return XPCMediaState.Prepared;
                case enumConferenceMemberStates.CFMS_KICKED: return XPCMediaState.Disconnecting;
                case enumConferenceMemberStates.CFMS_IDLE: return XPCMediaState.Disconnected;
                case enumConferenceMemberStates.Alerting: return XPCMediaState.Notified;
                case enumConferenceMemberStates.CFMS_CONNECTED: return XPCMediaState.Connected;
            }

            // Member states with no mapping here yield Unknown.
            return XPCMediaState.Unknown;
        }

        /// <summary>
        /// Precedence runs missing member or hidden room, then muted, then speaking, then member
        /// state; a muted current speaker is therefore Muted, not Speaking.
        /// </summary>
        private XPCMediaStatus GetMediaStatus()
        {
            ATTConferenceMember member = this.Source;
            if (member == null || member.Room.State == enumConferenceRoomStates.CFRS_HIDDEN) return XPCMediaStatus.Disabled;
            if (member.StateFlags.HasFlag(enumConferenceMemberStateFlags.CFMA_MUTED)) return XPCMediaStatus.Muted;
            if (member.IsCurrentSpeaker) return XPCMediaStatus.Speaking;
            switch (member.State)
            {
                case enumConferenceMemberStates.CFMS_CONNECTED: return XPCMediaStatus.Active;
                case enumConferenceMemberStates.CFMS_KICKED: return XPCMediaStatus.Hidden;
            }

            return XPCMediaStatus.Disabled;
        }

        private void Source_OnMemberChange(object sender, ATTConferenceMemberEventArgs e)
        {
            // The handler ignores changes of any member other than the one this connector
            // presents.
            if (sender != this.Source) return;

            //if self is hidden -> propagate to all others (room)
            if (this.IsSelf && ((e.ChangedStateFlags & enumConferenceMemberStateFlags.CFMA_HIDDEN) != 0))
            {
                this.IsHidden = e.Member.IsHidden;
                this.HandleHiddenChange();
            }

            // All properties derived from the member are refreshed; NativeCommands and TimeStarted
            // are not included.
            this.FirePropertyChanged(XPCMediaProperty.State, XPCMediaProperty.Status, XPCMediaProperty.Description, XPCMediaProperty.NativeDescription, XPCMediaProperty.ContactUri, XPCMediaProperty.ContactSearchUris);
        }

        private void Source_OnRoomChange(object sender, ATTConferenceRoomEventArgs e)
        {
            ATTConferenceMember member = this.Source;
            if (member == null || sender != member.Room) return;

            //only handle state changes
            if (e.OldState == e.NewState || (((e.OldState | e.NewState) & (enumConferenceRoomStates.CFRS_CLOSING | enumConferenceRoomStates.CFRS_HIDDEN)) == 0)) return;
            this.FirePropertyChanged(XPCMediaProperty.State, XPCMediaProperty.Status);
        }

        private bool IsSelf
        {
            get;
            set;
        }

        private bool IsHidden
        {
            get;
            set;
        }

        /// <summary>
        /// Stores the value without raising notifications; an equal value is a no-op.
        /// </summary>
        private void SetHidden(bool a_hidden)
        {
            if (this.IsHidden == a_hidden) return;

            this.IsHidden = a_hidden;
        }

        /// <summary>
        /// Each room member's connector is found through its extensions; members without one yield
        /// null and are skipped. The list includes this connector, for which SetHidden is a no-op.
        /// Failures are logged, not rethrown.
        /// </summary>
        private void HandleHiddenChange()
        {
            ATTConferenceMember member = this.Source;
            if (!this.IsSelf || (member == null)) return;

            try
            {
                //propagate state to others (room)
                member.Room.Members.Select(m => m.Extensions.Find<XPCMediaConnectorConference>()).ToList()
                    .ForEach(c => c?.SetHidden(this.IsHidden));
            }
            catch (Exception ex)
            {
                XPLog.Conversation.ERROR(ex);
            }
        }

        //subclass methods ------------------------------------------------------

        /// <summary>Read/update selected <see cref="XPCMedia"/> properties from a <see cref="ATTConferenceMember"/></summary>
        public override void Attach(ATTConferenceMember owner)
        {
            // The handlers are attached to this member and its room; Detach removes them only from
            // the member that is the current Source.
            owner.OnMemberChange += this.Source_OnMemberChange;
            owner.Room.OnRoomChange += this.Source_OnRoomChange;

            this.IsSelf = owner.IsSelf;
            // The local member takes the hidden flag from its owner and pushes it to connectors
            // that attached earlier. Any other member copies the flag from the local member's
            // connector, or is not hidden if that connector has not attached yet.
            if (owner.IsSelf)
            {
                //take over state
                this.IsHidden = owner.IsHidden;
                this.HandleHiddenChange();
            }
            else
            {
                //inherit from self
                XPCMediaConnectorConference self = owner.Room.Members.Select(m => m.Extensions.Find<XPCMediaConnectorConference>()).FirstOrDefault(m => m != null && m.IsSelf);
                this.IsHidden = self != null && self.IsHidden;
            }

            // The base attach runs after IsSelf and IsHidden are set.
            base.Attach(owner);
        }

        /// <summary>Detach self from reader</summary>
        public override void Detach(ATTConferenceMember owner)
        {
            // Unsubscribing only when the owner is the current Source keeps the handlers paired
            // with the member and room they were added to; the base detach runs either way.
            if (owner == this.Source)
            {
                //detach
                owner.OnMemberChange -= this.Source_OnMemberChange;
                owner.Room.OnRoomChange -= this.Source_OnRoomChange;
            }

            base.Detach(owner);
        }
    }
}
