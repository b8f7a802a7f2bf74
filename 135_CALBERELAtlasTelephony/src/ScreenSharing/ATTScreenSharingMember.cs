using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using CALBEREL.Atlas;
using CALBEREL.Common;

namespace CALBEREL.Atlas.Telephony.ScreenSharing
{
    #region class ATTScreenSharingMember
    /// <summary>
    /// Represents the screen sharing state of a group member.
    /// </summary>
    [DataContract]
    public sealed class ATTScreenSharingMember : IEquatable<ATTScreenSharingMember>, ICloneable
    {
        /// <summary>
        /// Shared zero-length array used when no connections are given, so Connections is never
        /// null and lookups on it never need a null check.
        /// </summary>
        static readonly (ATGuid, string, ATTScreenSharingConnectionState)[] s_emptyConnections = new (ATGuid, string, ATTScreenSharingConnectionState)[0];

        /// <summary>
        /// Matches connections by id and key only; used by Equals when state is ignored, so a
        /// change of state alone does not count as a change.
        /// </summary>
        static readonly IEqualityComparer<(ATGuid, string, ATTScreenSharingConnectionState)> CompareConnectionsWithoutState = new LambdaEqualityComparer2<(ATGuid, string, ATTScreenSharingConnectionState)>(
            (c1, c2) => c1.Item1 == c2.Item1 && string.Equals(c1.Item2, c2.Item2));

        /// <summary>
        /// Identifier of the member
        /// </summary>
        [DataMember]
        public ATUri MemberId { get; private set; }
        /// <summary>
        /// The active connections of the member
        /// </summary>
        [DataMember]
        public (ATGuid ConnectionId, string ConnectionKey, ATTScreenSharingConnectionState State)[] Connections { get; private set; }
        /// <summary>
        /// The presenter connection of the member, if the member is/was the presenter for this group.
        /// </summary>
        [DataMember]
        public (ATGuid ConnectionId, string ConnectionKey)? IsPresenter { get; private set; }
        /// <summary>
        /// State of the presenter connection
        /// </summary>
        public ATTScreenSharingConnectionState? PresenterState => IsPresenter is not null ? Connections.FirstOrDefault(x => x.ConnectionId == IsPresenter.Value.ConnectionId).State : null;

        /// <summary>
        /// Computes the overall state for all connections
        /// </summary>
        public ATTScreenSharingConnectionState ConnectionState
        {
            get
            {
                // Unknown is the starting value, so an empty Connections yields Unknown. Otherwise
                // the highest enum value among the connections wins; for example Unknown, Idle and
                // a higher state give the higher state.
                var state = ATTScreenSharingConnectionState.Unknown;
                foreach (var connection in Connections)
                    if (connection.State > state)
                        state = connection.State;
                return state;
            }
        }

        /// <summary>
        /// Resolves the connectionKey from the connectionId
        /// </summary>
        /// <param name="a_connectionId">Id of the connection</param>
        /// <param name="a_connectionKey">Out parameter with the connectionKey</param>
        /// <returns>True if connectionKey could be resolved</returns>
        public bool TryGetConnectionKey(ATGuid a_connectionId, out string a_connectionKey)
        {
            (ATGuid ConnectionId, string ConnectionKey, ATTScreenSharingConnectionState State) c = Connections.FirstOrDefault(x => x.ConnectionId == a_connectionId);
            (_, a_connectionKey, _) = c;
            // FirstOrDefault returns a default tuple when nothing matches. An empty id therefore
            // means not found, and the key is then null.
            return !c.ConnectionId.IsEmptyGuid;
        }

        /// <summary>
        /// Resolves the connectionId from the connectionKey
        /// </summary>
        /// <param name="a_connectionKey">AppId of the connection</param>
        /// <param name="a_connectionId">Out parameter with the connectionId</param>
        /// <returns>True if connectionId could be resolved</returns>
        public bool TryGetConnectionId(string a_connectionKey, out ATGuid a_connectionId)
        {
            // An empty key could match a default entry or an empty stored key, so null and empty
            // keys are refused before the lookup.
            if (string.IsNullOrEmpty(a_connectionKey))
            {
                a_connectionId = ATGuid.Empty;
                return false;
            }

            var connection = Connections.FirstOrDefault(x => x.ConnectionKey == a_connectionKey);
            a_connectionId = connection.ConnectionId;
            // Found only if the matching entry has a non-empty id. A connection stored with the
            // empty id is reported as missing.
            return !a_connectionId.IsEmptyGuid;
        }

        /// <summary>
        /// Resolves the connection state from the connectionId
        /// </summary>
        /// <param name="a_connectionId">Id of the connection</param>
        /// <param name="a_state">Out parameter with the connection state</param>
        /// <returns>True if state could be found</returns>
        public bool TryGetConnectionState(ATGuid a_connectionId, out ATTScreenSharingConnectionState a_state)
        {
            (ATGuid ConnectionId, string ConnectionKey, ATTScreenSharingConnectionState State) c = Connections.FirstOrDefault(x => x.ConnectionId == a_connectionId);
            (a_connectionId, _, a_state) = c;
            // The out parameter is overwritten with the id that was found, so the empty id signals
            // a miss. The out state is then the default state value.
            return !a_connectionId.IsEmptyGuid;
        }

        /// <summary>
        /// Resolves the connection state from the connectionKey
        /// </summary>
        /// <param name="a_connectionKey">Key of the connection</param>
        /// <param name="a_state">Out parameter with the connection state</param>
        /// <returns>True if state could be found</returns>
        public bool TryGetConnectionState(string a_connectionKey, out ATTScreenSharingConnectionState a_state)
        {
            if (string.IsNullOrEmpty(a_connectionKey))
            {
                a_state = ATTScreenSharingConnectionState.Unknown;
                return false;
            }

            (ATGuid ConnectionId, string ConnectionKey, ATTScreenSharingConnectionState State) c = Connections.FirstOrDefault(x => x.ConnectionKey == a_connectionKey);
            (_, _, a_state) = c;
            // The same empty-id check as above tells a real match apart from the default tuple.
            return !c.ConnectionId.IsEmptyGuid;
        }

        /// <summary>
        /// Resolves the connection state from the connectionId
        /// </summary>
        /// <param name="a_connectionId">Id of the connection</param>
        /// <returns>State, or null if not connected</returns>
        public ATTScreenSharingConnectionState? GetConnectionState(ATGuid a_connectionId)
        {
            // A missing connection becomes null rather than a state value.
            if (TryGetConnectionState(a_connectionId, out var state))
                return state;
            return null;
        }

        /// <summary>
        /// Constructs a group member
        /// </summary>
        /// <param name="a_memberId">Id of that member</param>
        /// <param name="a_connections">Initial list of connections</param>
        /// <param name="a_presenterConnectionId">If set, this connection is the presenter</param>
        /// <param name="a_getConnectionState">Method to get the connection state</param>
        /// <param name="a_defaultConnectionState">State to use when a connection is not in the storage anymore</param>
        public ATTScreenSharingMember(ATUri a_memberId, IEnumerable<(ATGuid ConnectionId, string ConnectionKey)>? a_connections = null, ATGuid? a_presenterConnectionId = null,
            Func<ATGuid, ATTScreenSharingConnectionState?>? a_getConnectionState = null, ATTScreenSharingConnectionState a_defaultConnectionState = ATTScreenSharingConnectionState.Unknown)
            : this(a_memberId, a_connections?.Select(x => (x.ConnectionId, x.ConnectionKey, a_getConnectionState?.Invoke(x.ConnectionId) ?? a_defaultConnectionState)), a_presenterConnectionId)
        {
        }

        ATTScreenSharingMember(ATUri a_memberId, IEnumerable<(ATGuid ConnectionId, string ConnectionKey, ATTScreenSharingConnectionState State)>? a_connections = null, ATGuid? a_presenterConnectionId = null)
        {
            // A member id that is invalid or empty throws ArgumentNullException, even when the
            // value is not null.
            if (!ATUri.IsUriValidAndNotEmpty(a_memberId, ATUri.UriKind.Unknown))
                throw new ArgumentNullException(nameof(a_memberId));

            // The member id is set before connections are checked, but the object is not returned
            // if a later check throws.
            MemberId = a_memberId;

            var connections = a_connections?.ToList();
            // ToDictionary throws ArgumentException on a duplicate id or key, so every instance
            // keeps connection ids and keys unique. A null key also throws here.
            var byId = connections?.ToDictionary(x => x.ConnectionId);
            var byKey = connections?.ToDictionary(x => x.ConnectionKey);

            if (a_presenterConnectionId != null)
            {
                // A presenter id that is not among the connections is rejected, so IsPresenter
                // always names a connection that is held. With no connections at all, any
                // presenter id throws.
                if (byId is null || !byId.TryGetValue(a_presenterConnectionId.Value, out var c))
                    throw new ArgumentException("Unknown ConnectionId", nameof(a_presenterConnectionId));

                IsPresenter = (c.ConnectionId, c.ConnectionKey);
                var idx = connections.IndexOf(c);
                // The presenter connection is always kept at index 0. Equals compares Connections
                // in order, so this order is part of equality.
                if (idx != 0)
                {
                    // Move presenters connection id to the front so we can quickly identify it
                    connections.RemoveAt(idx);
                    connections.Insert(0, c);
                }
            }

            // ToArray copies the list, so the caller's sequence is not kept.
            Connections = connections?.ToArray() ?? s_emptyConnections;
        }

        /// <inheritdoc />
        /// <returns>String representation of the instance</returns>
        public override string ToString()
        {
            // Leaves out connections; use ToString(true) to include them.
            return $"ATTScreenSharingMember({MemberId}, Presenter={IsPresenter}";
        }

        /// <summary>
        /// Returns a trace string of the instance
        /// </summary>
        /// <returns>Trace string representation of the instance</returns>
        public string ToString(bool a_trace)
        {
            if (!a_trace)
                return ToString();

            return
                $"ATTScreenSharingMember({MemberId}, Presenter={IsPresenter}, Connections={string.Join("|", Connections.Select(x => $"({x.ConnectionId}, key:{x.ConnectionKey}, {x.State})"))}";
        }

        /// <summary>
        /// Returns a clone with updated MemberId
        /// </summary>
        /// <param name="a_memberId">Updated MemberId</param>
        /// <returns>Cloned instance with updated value, or this if nothing changed</returns>
        public ATTScreenSharingMember UpdateMemberId(ATUri a_memberId) =>
            MemberId.Equals(a_memberId) ? this : new ATTScreenSharingMember(a_memberId, Connections, IsPresenter?.ConnectionId);

        /// <summary>
        /// Returns a clone with an updated IsPresent
        /// </summary>
        /// <param name="a_connectionId">Updated connectionId</param>
        /// <returns>Cloned instance with updated value, or this if nothing changed</returns>
        public ATTScreenSharingMember UpdatePresenter(ATGuid? a_connectionId)
        {
            var isPresenter = IsPresenter?.ConnectionId;
            // Comparing nullable ids also treats "no presenter" on both sides as no change.
            // Passing null clears the presenter.
            if (isPresenter == a_connectionId)
                return this;

            // Throws if the new presenter id is not one of the current connections.
            return new ATTScreenSharingMember(MemberId, Connections, a_connectionId);
        }

        /// <summary>
        /// Returns a clone with updated connections
        /// </summary>
        /// <param name="a_connections">Updated connections</param>
        /// <returns>Cloned instance with updated value, or this if nothing changed</returns>
        public ATTScreenSharingMember UpdateConnections(IEnumerable<(ATGuid ConnectionId, string ConnectionKey)>? a_connections)
        {
            var cloned = new ATTScreenSharingMember(
                MemberId,
                a_connections?.Select(c =>
                {
                    // Connections that are kept carry over their current state. New ids start as
                    // Unknown.
                    if (!TryGetConnectionState(c.ConnectionId, out var state))
                        return (c.ConnectionId, c.ConnectionKey, ATTScreenSharingConnectionState.Unknown);

                    return (c.ConnectionId, c.ConnectionKey, state);
                }),
                IsPresenter?.ConnectionId);

            // State is ignored in this comparison. The result is this when only states differ, and
            // states of existing ids are unchanged anyway.
            return cloned.Equals(this, true) ? this : cloned;
        }

        /// <summary>
        /// Returns a clone with a connection removed
        /// </summary>
        /// <param name="a_connectionId">Connection Id</param>
        /// <returns>Cloned instance with updated value, or this if nothing changed</returns>
        public ATTScreenSharingMember UpdateRemoveConnection(ATGuid a_connectionId)
        {
            // Only removes when the id is found. Removing the presenter connection makes the
            // constructor throw, because IsPresenter is passed on.
            if (!TryGetConnectionKey(a_connectionId, out _))
                return this;

            return new ATTScreenSharingMember(MemberId, Connections.Where(x => x.ConnectionId != a_connectionId), IsPresenter?.ConnectionId);
        }

        /// <summary>
        /// Returns a clone with a connection added or replaced
        /// </summary>
        /// <param name="a_connection">Connection</param>
        /// <returns>Cloned instance with updated value, or this if nothing changed</returns>
        public ATTScreenSharingMember UpdateAddOrReplaceConnection((ATGuid ConnectionId, string ConnectionKey, ATTScreenSharingConnectionState State) a_connection)
        {
            var add = true;
            var equal = false;
            // Matching is by id only; a replacement with the same id but a different key takes
            // over that slot. The key still has to stay unique.
            var connections = Connections.Select(x =>
            {
                if (x.ConnectionId == a_connection.ConnectionId)
                {
                    add = false;
                    equal = x.Equals(a_connection);
                    return a_connection;
                }
                return x;
            }).ToList();

            // The tuple is equal on id, key and state, so nothing is cloned.
            if (!add && equal)
                return this;

            // New connections go to the end; the constructor keeps the presenter first.
            if (add)
                connections.Add(a_connection);

            return new ATTScreenSharingMember(MemberId, connections, IsPresenter?.ConnectionId);
        }

        /// <summary>
        /// Returns a clone with the updated connection state
        /// </summary>
        /// <param name="a_state">New state</param>
        /// <returns>Cloned instance with updated value, or this if nothing changed</returns>
        public ATTScreenSharingMember UpdateSetConnectionState(ATTScreenSharingConnectionState a_state)
        {
            // Every connection gets the same state; Equals including state decides whether a copy
            // is needed.
            var cloned = new ATTScreenSharingMember(MemberId, Connections.Select(x => (x.ConnectionId, x.ConnectionKey, a_state)), IsPresenter?.ConnectionId);
            return cloned.Equals(this) ? this : cloned;
        }

        /// <summary>
        /// Returns a clone with the updated connection state
        /// </summary>
        /// <param name="a_getConnectionState">Method to get the state of a connection</param>
        /// <param name="a_defaultConnectionState">Default state if connection state returns null</param>
        /// <returns>Cloned instance with updated value, or this if nothing changed</returns>
        public ATTScreenSharingMember UpdateSetConnectionState(Func<ATGuid, ATTScreenSharingConnectionState?> a_getConnectionState, ATTScreenSharingConnectionState a_defaultConnectionState = ATTScreenSharingConnectionState.Idle)
        {
            // A null callback result falls back to the default, which here is Idle, not the
            // constructor's Unknown.
            var cloned = new ATTScreenSharingMember(MemberId, Connections.Select(x => (x.ConnectionId, x.ConnectionKey)), IsPresenter?.ConnectionId, a_getConnectionState, a_defaultConnectionState);
            return cloned.Equals(this) ? this : cloned;
        }

        /// <summary>
        /// Returns a clone of the instance
        /// </summary>
        /// <returns>Cloned instance</returns>
        public ATTScreenSharingMember Clone() => (ATTScreenSharingMember)MemberwiseClone();
        /// <summary>
        /// MemberwiseClone shares the same Connections array. This is harmless only while nothing
        /// writes to it after construction.
        /// </summary>
        object ICloneable.Clone() => Clone();

        /// <summary>
        /// Compares an instance to this member
        /// </summary>
        /// <param name="a_other">Instance to compare to</param>
        /// <returns>True if equal; otherwise false</returns>
        public bool Equals(ATTScreenSharingMember a_other) => Equals(a_other, false);

        /// <summary>
        /// Compares an instance to this member; and include connection state optionally
        /// </summary>
        /// <param name="a_other">Instance to compare to</param>
        /// <param name="a_ignoreState">If true, state are not compared</param>
        /// <returns>True if equal; otherwise false</returns>
        public bool Equals(ATTScreenSharingMember a_other, bool a_ignoreState)
        {
            // Uses reference comparison, because the == operator is not overloaded for this class.
            if (a_other == null)
                return false;

            if (a_other == this)
                return true;

            if (MemberId != a_other.MemberId)
                return false;

            var p = IsPresenter;
            var p2 = a_other.IsPresenter;
            // The presenter must match on both id and key, or be absent on both sides.
            if (!(p.HasValue == p2.HasValue && (!p.HasValue || (p.Value.ConnectionId == p2.Value.ConnectionId && p.Value.ConnectionKey == p2.Value.ConnectionKey))))
                return false;

            // The comparison depends on order; the same connections in a different order are not
            // equal.
            return
                a_ignoreState
                    ? (Connections.SequenceEqual(a_other.Connections, CompareConnectionsWithoutState))
                    : (Connections.SequenceEqual(a_other.Connections));
        }

        /// <summary>
        /// Compares an instance to this member with basic type check
        /// </summary>
        /// <param name="a_obj">Instance to compare to</param>
        /// <returns>True if equal; otherwise false</returns>
        public override bool Equals(object a_obj) => Equals(a_obj as ATTScreenSharingMember);

        /// <summary>
        /// Returns hash code of the object
        /// </summary>
        /// <returns>Hashcode of object</returns>
        public override int GetHashCode() => MemberId.GetHashCode();
        #endregion
    }
}
