/*
 * Defines a protobuf-net wire record for a MAPI-style object, whose MessageList can nest further
 * records of the same type, along with byte-array round-trip helpers and a text dump. The
 * bool-returning static Serialize and Deserialize catch any exception and report failure through
 * their result, leaving the out value null. The instance Serialize and the static
 * Deserialize(Byte[]) wrap them and turn failure into null. ToDisplayString walks the nested list
 * recursively, tagging each record with its depth.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using ProtoBuf;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol
{
	/// <summary>
	/// The ProtoMember numbers are the wire tags, so renumbering a property breaks reading of bytes
	/// that were written earlier.
	/// </summary>
	[ProtoContract]
	public class MAPIProtocolMessage
	{
		/// <summary>
		/// With IsRequired set, protobuf-net writes ObjectType and IsWLink even when they hold
		/// their default values of 0 and false.
		/// </summary>
		[ProtoMember(1, IsRequired = true)]
		public Int32 ObjectType { get; set; }

		[ProtoMember(2, IsRequired = true)]
		public Boolean IsWLink { get; set; }

		[ProtoMember(3)]
		public String Subject { get; set; }

		[ProtoMember(4)]
		public String MessageClass { get; set; }

		[ProtoMember(5)]
		public String hexStoreEntryId { get; set; }

		[ProtoMember(6)]
		public String hexFolderEntryId { get; set; }

		[ProtoMember(7)]
		public Int32 WLinkType { get; set; }

		[ProtoMember(8)]
		public Int32 WLinkFlags { get; set; }

		[ProtoMember(9)]
		public String hexWLinkEntryId { get; set; }

		[ProtoMember(10)]
		public String hexWLinkStoreId { get; set; }

		[ProtoMember(11)]
		public Int32 MessageUse { get; set; }

		/// <summary>
		/// Child records are serialized recursively under tag 12, so a tree of any depth
		/// round-trips in a single buffer.
		/// </summary>
		[ProtoMember(12)]
		public List<MAPIProtocolMessage> MessageList { get; set; }

		[ProtoMember(13)]
		public String ProfileName { get; set; }

		#region serialize
		public static bool Serialize(MAPIProtocolMessage message, out byte[] serializedMessage)
		{
			serializedMessage = null;
			// A null message yields false and a null byte array rather than an exception.
			if (message == null)
				return false;

			bool bResult = false;
			MemoryStream stream = new MemoryStream();
			try
			{
				global::ProtoBuf.Serializer.Serialize(stream, message);
				// ToArray copies only the bytes written, not the stream's whole internal buffer.
				serializedMessage = stream.ToArray();
				bResult = true;
			}
			catch (Exception)
			{
				bResult = false;
			}
			return bResult;
		}

		public Byte[] Serialize()
		{
			Byte[] serializedMessage = null;
			if (Serialize(this, out serializedMessage))
				return serializedMessage;

			return null;
		}


		public static bool Deserialize(byte[] serializedMessage, out MAPIProtocolMessage message)
		{
			message = null;
			if (serializedMessage == null)
				return false;

			bool bResult = false;
			try
			{
				MemoryStream stream = new MemoryStream(serializedMessage);
                stream.Seek(0, SeekOrigin.Begin);

				message = ProtoBuf.Serializer.Deserialize<MAPIProtocolMessage>(stream);
				// Success requires a non-null result, so a caught exception and a null result both
				// end with message null and false.
				if (message != null)
					bResult = true;
			}
			catch (Exception)
			{
				message = null;
				bResult = false;
			}
			return bResult;
		}

		public static MAPIProtocolMessage Deserialize(Byte[] serializedMessage)
		{
			MAPIProtocolMessage message = null;
			if (Deserialize(serializedMessage, out message))
				return message;

			return null;
		}

		#endregion serialize

		public MAPIProtocolMessage Clone()
		{
			// MessageList is copied by reference, so the clone and the original share one list and
			// the same child objects.
			return new MAPIProtocolMessage
			{
				ObjectType = ObjectType,
				IsWLink = IsWLink,
				Subject = Subject,
				MessageClass = MessageClass,
				hexStoreEntryId = hexStoreEntryId,
				hexFolderEntryId = hexFolderEntryId,
				WLinkType = WLinkType,
				WLinkFlags = WLinkFlags,
				hexWLinkEntryId = hexWLinkEntryId,
				hexWLinkStoreId = hexWLinkStoreId,
				MessageUse = MessageUse,
				MessageList = MessageList,
				ProfileName = ProfileName
			};
		}

		#region to display
		public String ToDisplayString()
		{
			return MAPIProtocolMessage.toDisplayString(this, 0);
		}

		/// <summary>
		/// Each child is dumped at nLevel+1, and its "MessageEntry (i)" label is written both
		/// before and after the child's text to bracket it.
		/// </summary>
		private static String toDisplayString(MAPIProtocolMessage message, Int32 nLevel)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine();
			String s = String.Format("folderobject.{0}", getDisplayLevel(nLevel));
			sb.AppendLine(s);
			s = String.Format("Object type: {0}", message.ObjectType);
			sb.AppendLine(s);
			s = String.Format("IsWLink: {0}", message.IsWLink);
			sb.AppendLine(s);
			s = String.Format("MessageClass: {0}", toDisplayString(message.MessageClass));
			sb.AppendLine(s);
			s = String.Format("Subject: {0}", toDisplayString(message.Subject));
			sb.AppendLine(s);
			s = String.Format("StoreEntryId (hex): {0}", toDisplayString(message.hexStoreEntryId));
			sb.AppendLine(s);
			s = String.Format("FolderEntryId (hex): {0}", toDisplayString(message.hexFolderEntryId));
			sb.AppendLine(s);
			s = String.Format("WLinkType: {0}", message.WLinkType);
			sb.AppendLine(s);
			s = String.Format("WLinkFlags: {0}", message.WLinkFlags);
			sb.AppendLine(s);
			s = String.Format("WLinkStoreId (hex): {0}", toDisplayString(message.hexWLinkStoreId));
			sb.AppendLine(s);
			s = String.Format("WLinkEntryId (hex): {0}", toDisplayString(message.hexWLinkEntryId));
			sb.AppendLine(s);
			s = String.Format("ProfileName: {0}", toDisplayString(message.ProfileName));
			sb.AppendLine(s);
			s = String.Format("MessageUse: {0}", message.MessageUse);
			sb.AppendLine(s);
			if (message.MessageList == null)
			{
				// The explicit newline together with AppendLine leaves a blank line after the null
				// marker.
				s = String.Format("MessageList: <null>\n");
				sb.AppendLine(s);
				return sb.ToString();
			}
			int index = 0;
			foreach (var subMessage in message.MessageList)
			{
				String sub = MAPIProtocolMessage.toDisplayString(subMessage, nLevel+1);
				if (sub != null)
				{
					sb.AppendLine();
					s = String.Format("MessageEntry ({0})", index);
					sb.AppendLine(s);
					sb.Append(sub);
					sb.Append(s);
					sb.AppendLine();
					++index;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Null and empty strings get distinct markers, so "&lt;null&gt;" and "&lt;empty&gt;" can
		/// be told apart in the dump.
		/// </summary>
		private static String toDisplayString(string s)
		{
			if (s == null)
				return "<null>";
			else if (String.IsNullOrEmpty(s))
				return "<empty>";
			return s;
		}

		/// <summary>
		/// For example, 0 and 1 both give "base", 2 gives "base.level1", and 3 gives
		/// "base.level1.level2", because the loop appends suffixes only for 1 up to nLevel-1.
		/// </summary>
		private static String getDisplayLevel(Int32 nLevel)
		{
			if (nLevel < 1)
				return "base";
			StringBuilder sb = new StringBuilder();
			sb.Append("base");
			for (int i = 1; i< nLevel; ++i)
			{
				String s = String.Format(".level{0}", i);
				sb.Append(s);
			}
			return sb.ToString();
		}

		#endregion to display
	}
}
