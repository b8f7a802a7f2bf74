/*
 * Classifies chat states and client-state flags, and tests chat sessions for acceptance and
 * connection, all as extension methods whose only state is two fixed lookup sets. The set-based
 * checks and the explicit comparisons overlap, so the helper a caller picks decides how Unknown
 * and Disabled are treated.
 */
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.IM
{
    public static class IMExtensions
    {
        #region States

        /// <summary>
        /// These four states count as an ongoing conversation; IsActive and the session overload of
        /// IsActiveOnOtherClient test the session state against this set.
        /// </summary>
        private static readonly HashSet<IMChatState> m_activeStates = new HashSet<IMChatState>
        {
            IMChatState.Active, IMChatState.Composing, IMChatState.Paused, IMChatState.Inactive
        };

        private static readonly HashSet<IMChatState> m_disabledStates = new HashSet<IMChatState>
        {
            IMChatState.Disabled, IMChatState.Gone
        };

        public static Boolean IsActive(this IMChatState a_state)
        {
            return m_activeStates.Contains(a_state);
        }

        public static Boolean IsDisabledOrGone(this IMChatState a_state)
        {
            return m_disabledStates.Contains(a_state);
        }

        public static Boolean IsDisabled(this IMChatState a_state)
        {
            return a_state == IMChatState.Disabled;
        }

        /// <summary>
        /// Unknown also gives false here, so this is not the negation of IsDisabledOrGone: for
        /// Unknown both return false.
        /// </summary>
        public static Boolean IsNotDisabledOrGone(this IMChatState a_state)
        {
            return (a_state != IMChatState.Gone) && (a_state != IMChatState.Unknown) &&
                   (a_state != IMChatState.Disabled);
        }

        /// <summary>
        /// Disabled counts as not gone; only Gone and Unknown give false.
        /// </summary>
        public static Boolean IsNotGone(this IMChatState a_state)
        {
            return (a_state != IMChatState.Gone) && (a_state != IMChatState.Unknown);
        }

        public static Boolean IsStarting(this IMChatState a_state)
        {
            return a_state == IMChatState.Starting;
        }

        /// <summary>
        /// True when the local side is only Starting or Disabled while the session state is active;
        /// a null session gives false.
        /// </summary>
        public static Boolean IsActiveOnOtherClient(this IMChatSession a_session)
        {
            return a_session != null &&
                   ((a_session.LocalState == IMChatState.Starting) || (a_session.LocalState == IMChatState.Disabled)) &&
                   a_session.SessionState.IsActive();
        }

        /// <summary>
        /// Example: with HasActiveEndpoint and HasLocalEndpoint set and HasLocalActiveEndpoint
        /// clear, the result is true only when a_activeWhenLocalEndpoint is true; a set
        /// HasLocalActiveEndpoint gives false whatever the argument.
        /// </summary>
        public static Boolean IsActiveOnOtherClient(this IMClientState a_state, Boolean a_activeWhenLocalEndpoint = false)
        {
            return (a_state & IMClientState.HasActiveEndpoint) != 0 &&
                   (a_state & IMClientState.HasLocalActiveEndpoint) == 0 &&
                   (a_activeWhenLocalEndpoint || (a_state & IMClientState.HasLocalEndpoint) == 0);
        }
        #endregion States

        #region Session

        /// <summary>
        /// A session that is already accepted can be accepted again only while its local state is
        /// Disabled or Starting; a null, offline or close-pending session gives false.
        /// </summary>
        public static Boolean CanAccept(this IMChatSession a_session)
        {
            return a_session != null &&
                   !a_session.IsOffline && !a_session.IsClosePending &&
                   (!a_session.IsAccepted || a_session.LocalState == IMChatState.Disabled || a_session.LocalState == IMChatState.Starting);
        }

        public static Boolean IsConnected(this IMChatSession a_session)
        {
            return a_session != null &&
                   !a_session.IsOffline && !a_session.IsClosePending && !a_session.IsClosed && !a_session.IsDisconnected;
        }

        #endregion Session
    }
}
