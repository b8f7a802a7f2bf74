/*
 * Extension helpers that run a delegate against a chat's underlying IMChatSession only when both
 * the chat and its session are present, and otherwise do nothing or return a fallback value. A
 * further helper reports whether a multi-user chat session has been closed.
 */
using System;
using System.ServiceModel;
using CALBEREL.Atlas;
using CALBEREL.Atlas.IM;

namespace CALBEREL.XPhone.Model.Extensions
{
    public static class XPChatExtensions
    {
        internal static void Execute<T>( this XPChatSessionBase<T> a_chat, Action<IMChatSession> a_execute )
            where T : IMChatMemberBase, IExtensibleObject<T>
        {
            if ( a_chat == null || a_execute == null )
            {
                return;
            }

            IMChatSession session = a_chat.Session;
            if ( session != null )
            {
                a_execute( session );
            }
        }

        internal static TReturn Execute<T, TReturn>( this XPChatSessionBase<T> a_chat, Func<IMChatSession, TReturn> a_execute,
            TReturn a_default = default )
            where T : IMChatMemberBase, IExtensibleObject<T>
        {
            if ( a_chat == null || a_execute == null )
            {
                return a_default;
            }

            IMChatSession session = a_chat.Session;
            if ( session != null )
            {
                return a_execute( session );
            }

            // Reached when the chat has no session, so callers get a_default, which is the type's
            // default value unless one is passed in.
            return a_default;
        }

        internal static bool IsConversationClosed(this IMChatSession a_chat)
        {
            if ( a_chat == null || !a_chat.IsMUC )
            {
                return false;
            }

            var reason = a_chat.LastOfflineOrCloseReason;

            if ( reason == null )
            {
                return false;
            }

            // Only a multi-user session whose offline-or-close reason holds a non-empty URI as its
            // first item counts as closed. One-to-one sessions always report false.
            return !ATUri.IsUriNullOrEmpty( reason.Item1 );
        }
    }
}
