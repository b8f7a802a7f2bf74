/*
 * Represents one toast notification for a conversation medium. The constructor gives it a unique
 * id and resolves its member and conversation. Priority and IsClosed raise change notifications
 * through the base class's AutoGet/AutoSet. CloseAsync may end a one-to-one chat first, then marks
 * the toast closed.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Model
{
    public class XPCToast : ATPropertyChangedBase
    {
        private static long m_nextId = 0;

        internal XPCToast(XPCMedia a_media, XPCMember a_member = null)
        {
            if (a_media == null)
                throw new ArgumentNullException(nameof(a_media));

            // Interlocked.Increment keeps ids unique when toasts are created on several threads;
            // the first toast gets 1.
            Id = Interlocked.Increment(ref m_nextId);

            Media = a_media;
            Member = a_member;

            // With no explicit member, the media's own member is used; the result must not be
            // null, since Conversation is read from it next.
            if (Member == null)
                Member = Media.Member;

            Conversation = Member.Conversation;
        }

        public long Id { get; private set; }
        public XPCMedia Media { get; private set; }
        public XPCMember Member { get; private set; }
        public XPConversation Conversation { get; private set; }

        [ATSupportPropertyChanged(true)]
        public int Priority
        {
            get { return AutoGet(0); }
            private set { AutoSet(value); }
        }
        public static readonly ATPropertyInfo PriorityProperty = ATPropertyInfo.Create<XPCToast>(m => m.Priority, true);

        [ATSupportPropertyChanged(true)]
        public bool IsClosed
        {
            get { return AutoGet(false); }
            // Assigning false is ignored, so once a toast is closed it stays closed.
            internal set { if (value == true) AutoSet(value); }
        }
        public static readonly ATPropertyInfo IsClosedProperty = ATPropertyInfo.Create<XPCToast>(m => m.IsClosed, true);

        public void TakeNotice()
        {
            Conversation.TakeNotice();
        }

        public async Task CloseAsync()
        {
            // Only a toast still listed in the manager's Toasters tears down chat; any other toast
            // is just flagged closed.
            if (Conversation.Manager.Toasters.Contains(this))
            {
                if (Media.Type == XPCMediaType.Chat && !Conversation.IsConference)
                {
                    // An attached offline chat is switched offline instead of having its local
                    // chat media terminated.
                    if (Conversation.AttachedOfflineChat)
                        Conversation.Chat.Execute(s => s.GoOffline(true));
                    else
                        await Conversation.TerminateLocalMediaAsync(XPCMediaFlags.Chat, true, false).ContinueWithThreadPool(false);
                }
            }
            IsClosed = true;
        }

        public override string ToString()
        {
            // Any exception while building the chat form is swallowed, so the plain format below
            // is used instead.
            try
            {
                if (Media != null && Media.Type == XPCMediaType.Chat && Media.Member.Conversation != null && Media.Member.Conversation.Chat != null)
                    return String.Format("XPCToast({3}, XPConversation({4}), {0}): {1}, {2}", Priority, Media, Media.Member.Conversation.Chat.Toast, Id, Conversation?.Id);
            }
            catch { }

            return String.Format("XPCToast({2}, XPConversation({3}), {0}): {1}", Priority, Media, Id, Conversation?.Id);
        }
    }
}
