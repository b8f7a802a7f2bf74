/*
 * A read-only observable list of ChatMessage view models that mirrors a collection of
 * XPChatMessage models. The base class receives a converter that builds a view item from a model,
 * and a matcher that pairs the two by message id. Before each change notification is passed on,
 * the header flags and time labels of all items are recomputed. As a result, consecutive messages
 * from one member less than a minute apart show a single time.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;

using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Classes
{
	public class ChatMessageObservableCollection : ATReadOnlyObservableCollectionConvertableVM<XPChatMessage, ChatMessage>
	{
		public ChatMessageObservableCollection(IEnumerable<XPChatMessage> a_collection, SynchronizationContext a_dispatcher = null)
			: base(a_collection, ConvertXPChatMessage, CompareChatMessage, a_dispatcher)
		{
		}

		private static ChatMessage ConvertXPChatMessage(XPChatMessage a_xPChatMessage)
		{
			ChatMessage m;
		
			// Commands are checked first and midnight markers second; any other model becomes a
			// plain ChatMessage.
			if (a_xPChatMessage is XPChatCommand)
			{
				// The command view model is bound to the SynchronizationContext of whichever
				// thread runs the conversion.
				m = new CommandMessage(new ATCommandVM((a_xPChatMessage as XPChatCommand).Command, SynchronizationContext.Current));
			}
			else if (a_xPChatMessage is XPChatMidnight)
			{
				m = new MidnightMessage();
			}
			else
			{
				m = new ChatMessage();
			}

			m.MessageId = a_xPChatMessage.BaseMessage.MessageId;
			m.LocalTimeStamp = a_xPChatMessage.LocalTimeStamp;
			m.Member = a_xPChatMessage.Member;
			m.Message = a_xPChatMessage.BaseMessage.Message;
			m.Attachments = a_xPChatMessage.Attachments;
			m.IsSystemMessage = a_xPChatMessage.IsSystemMessage;
			m.IsAttachmentMessage = a_xPChatMessage.IsAttachmentMessage;

			return m;
		}

		private static bool CompareChatMessage(XPChatMessage a_xpChatMessage, ChatMessage a_chatMessage)
		{
			// Message ids are the only thing compared, so two models with the same id count as the
			// same item.
			return a_xpChatMessage.BaseMessage.MessageId == a_chatMessage.MessageId;
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs a_args)
		{
			// Entries are updated before the base call, so handlers of this notification already
			// see the new flags.
			UpdateMessageEntries();
			base.OnCollectionChanged(a_args);
		}

		/// <summary>
		/// Walks neighbouring pairs from last to first. Header flags are only ever set to true and
		/// never cleared, while timestamps are rewritten on every run. An empty list does nothing,
		/// and the first item always becomes a header with a time label.
		/// </summary>
		private void UpdateMessageEntries()
		{
			if (Items.Count == 1)
			{
				Items[0].IsHeaderMessage = true;
				Items[0].ChatMessageTimestamp = Items[0].LocalTimeStamp.ToString("HH:mm");
			}
			for (int i = Items.Count - 1; i > 0; i--)
			{
				ChatMessage prev = Items[i - 1];
				ChatMessage next = Items[i];

				if (prev.Member != next.Member)
				{
					next.IsHeaderMessage = true;
				}

				string timestamp = next.LocalTimeStamp.ToString("HH:mm");
				// Example: the same member at 10:00:00 and 10:00:50 leaves the second message
				// without a label, while 10:02:00 shows "10:02".
				if (next.Member == prev.Member && (next.LocalTimeStamp - prev.LocalTimeStamp) <= TimeSpan.FromMinutes(1))
				{
					timestamp = string.Empty;
				};

				next.ChatMessageTimestamp = timestamp;

				if (i == 1)
				{
					prev.IsHeaderMessage = true;
					prev.ChatMessageTimestamp = prev.LocalTimeStamp.ToString("HH:mm");
				}
			}
		}
	}
}
