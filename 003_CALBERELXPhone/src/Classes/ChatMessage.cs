/*
 * Bindable view model for one chat line. Each setter stores its value and raises PropertyChanged,
 * with the property name supplied by CallerMemberName. Most values are copied from a model message
 * by ChatMessageObservableCollection's converter, while IsHeaderMessage and ChatMessageTimestamp
 * are display values that collection recomputes. MidnightMessage adds nothing and is recognised
 * only by its type; CommandMessage carries a command view model fixed at construction.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Classes
{
	public class ChatMessage : INotifyPropertyChanged
	{
		private long m_messageId;
		/// <summary>
		/// Set to true by the owning collection when the sender changes, or for the first message.
		/// </summary>
		private bool m_isHeaderMessage;
		/// <summary>
		/// Either an "HH:mm" label or an empty string when the line is grouped with the previous
		/// one.
		/// </summary>
		private string m_chatMessageTimestamp;
		/// <summary>
		/// Compared between neighbouring messages to decide whether they fall within one minute.
		/// </summary>
		private System.DateTime m_localTimeStamp;
		private XPCMember m_member;
		private string m_message;
		private bool m_isSystemMessage;
		private bool m_isAttachmentMessage;
		private System.Collections.Generic.IReadOnlyList<XPChatAttachment> m_attachments;

		public long MessageId
		{
			get
			{
				return m_messageId;
			}
			set
			{
				// Every setter raises the event on each assignment, even when the value is
				// unchanged.
				m_messageId = value;
				NotifyPropertyChanged();
			}
		}

		public bool IsHeaderMessage
		{
			get
			{
				return m_isHeaderMessage;
			}
			set
			{
				m_isHeaderMessage = value;
				NotifyPropertyChanged();
			}
		}

		public string ChatMessageTimestamp
		{
			get
			{
				return m_chatMessageTimestamp;
			}
			set
			{
				m_chatMessageTimestamp = value;
				NotifyPropertyChanged();
			}
		}

		public System.DateTime LocalTimeStamp
		{
			get
			{
				return m_localTimeStamp;
			}
			set
			{
				m_localTimeStamp = value;
				NotifyPropertyChanged();
			}
		}

		public XPCMember Member
		{
			get
			{
				return m_member;
			}
			set
			{
				m_member = value;
				NotifyPropertyChanged();
			}
		}

		public string Message
		{
			get
			{
				return m_message;
			}
			set
			{
				m_message = value;
				NotifyPropertyChanged();
			}
		}

		public bool IsSystemMessage
		{
			get
			{
				return m_isSystemMessage;
			}
			set
			{
				m_isSystemMessage = value;
				NotifyPropertyChanged();
			}
		}

		public bool IsAttachmentMessage
		{
			get
			{
				return m_isAttachmentMessage;
			}
			set
			{
				m_isAttachmentMessage = value;
				NotifyPropertyChanged();
			}
		}

		public System.Collections.Generic.IReadOnlyList<XPChatAttachment> Attachments
		{
			get
			{
				return m_attachments;
			}
			set
			{
				m_attachments = value;
				NotifyPropertyChanged();
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The empty default is replaced by the calling property's name at compile time.
		/// </summary>
		private void NotifyPropertyChanged([CallerMemberName] string a_propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_propertyName));
		}
	}

	/// <summary>
	/// Carries no data of its own; only its type separates it from a plain message.
	/// </summary>
	public class MidnightMessage : ChatMessage
	{
	}


	public class CommandMessage : ChatMessage
	{
		/// <summary>
		/// Read-only; set once in the constructor.
		/// </summary>
		public Atlas.Model.ATCommandVM Command { get; }

		public CommandMessage(Atlas.Model.ATCommandVM a_command)
		{
			this.Command = a_command;
		}
	}
}
