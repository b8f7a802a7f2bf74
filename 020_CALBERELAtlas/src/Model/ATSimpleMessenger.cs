using System;
using System.Collections.Concurrent;
using System.Linq;

namespace CALBEREL.Atlas.Model
{
	/// <summary>
	/// A messenger class built concurrency patterns to send a message to a recipient.
	/// </summary>
	public class ATSimpleMessenger
	{
		/// <summary>Default instance</summary>
		public static readonly ATSimpleMessenger Default = new ATSimpleMessenger();
		/// <summary>
		/// A key is recipient plus context, regardless of message type, so each pair holds at most
		/// one action.
		/// </summary>
		protected class MessengerKey
		{
			/// <summary>Reference of the recipient</summary>
			public object Recipient { get; private set; }
			/// <summary>Context of the recipient to distinguish between similar or multiple actions</summary>
			public object Context { get; private set; }

			public MessengerKey(object recipient, object context)
			{
				Recipient = recipient;
				Context = context;
			}
			protected bool Equals(MessengerKey other)
			{
				return object.Equals(Recipient, other.Recipient) && object.Equals(Context, other.Context);
			}

			public override bool Equals(object obj)
			{
				if (ReferenceEquals(null, obj)) return false;
				if (ReferenceEquals(this, obj)) return true;
				if (obj.GetType() != GetType()) return false;
				return Equals((MessengerKey)obj);
			}

			public override int GetHashCode()
			{
				return ((Recipient != null ? Recipient.GetHashCode() : 0) * 397) ^ (Context != null ? Context.GetHashCode() : 0);
			}


		}

		private readonly ConcurrentDictionary<MessengerKey, object> m_dictionary = new ConcurrentDictionary<MessengerKey, object>();


		public bool Register<T>(object recipient, Action<T> action)
		{
			return Register(recipient, action, null);
		}

		public bool Register<T>(object recipient, Action<T> action, object context)
		{
			var key = new MessengerKey(recipient, context);
			// Returns false and keeps the existing action when the pair is already registered,
			// even if it was registered for another T.
			return m_dictionary.TryAdd(key, action);
		}

		/// <summary>
		/// Removes only the registration made without a context.
		/// </summary>
		public void Unregister(object recipient)
		{
			Unregister(recipient, null);
		}

		public void Unregister(object recipient, object context)
		{
			object tmp;
			var key = new MessengerKey(recipient, context);
			m_dictionary.TryRemove(key, out tmp);
		}

		/// <summary>
		/// Sends a message to all registered recipient that that message type.
		/// </summary>
		/// <typeparam name="T">Type of the message</typeparam>
		/// <param name="message">Message content</param>
		/// <returns>Number of recipients how get the message</returns>
		public int Send<T>(T message)
		{
			return Send(message, null);
		}
		public int Send<T>(T message, object context)
		{
			// A null context reaches only registrations without a context. Otherwise the context's
			// Equals decides the match.
			var values = context == null
				? m_dictionary.Where(r => r.Key.Context == null)
				: m_dictionary.Where(r => r.Key.Context != null && r.Key.Context.Equals(context));

			int count = 0;
			// Materialised first, so actions can register or unregister during Send. Actions
			// registered for an unrelated T are skipped.
			var actions = values.Select(x => x.Value).OfType<Action<T>>().ToList();
			foreach (var action in actions)
			{
				try
				{
					action(message);
				}
				catch 
				{
				}
				// Actions that threw are still counted, because their exceptions are swallowed.
				count++;
			}
			return count;
		}
	}
}
