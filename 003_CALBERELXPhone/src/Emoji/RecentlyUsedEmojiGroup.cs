/*
 * Keeps the most recently used emojis, newest first and up to a fixed capacity, as the group
 * content; ContainsSkinModifiers is always false.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;


namespace CALBEREL.XPhone.Emoji
{

	public class RecentlyUsedEmojiGroup : EmojiGroup
	{
		private readonly int m_capacity;
		private readonly List<Emoji> m_orderOfUsage;


		public RecentlyUsedEmojiGroup(string a_name, int a_position, List<Emoji> a_emojis, int a_capacity)
			: base(a_name, a_position, a_emojis, null)
		{
			m_capacity = a_capacity;
			m_orderOfUsage = new List<Emoji>(a_capacity);
			AddUsedEmojis(a_emojis);
		}

		[XmlIgnore]
		[ATSupportPropertyChanged]
		public override bool ContainsSkinModifiers => false;


		public void AddUsedEmojis(IEnumerable<Emoji> a_emojis)
		{
			foreach (var emoji in a_emojis)
			{
				RegisterUsedEmoji(emoji);
			}

			SetContainedEmojis(m_orderOfUsage);
		}

		public void AddUsedEmoji(Emoji a_emoji)
		{
			RegisterUsedEmoji(a_emoji);
			SetContainedEmojis(m_orderOfUsage);
		}

		private void RegisterUsedEmoji(Emoji a_emoji)
		{
			// An earlier entry with the same UnicodeString is removed, so the emoji moves to the
			// front instead of appearing twice.
			for (var i = 0; i < m_orderOfUsage.Count; i++)
			{
				if (m_orderOfUsage[i].UnicodeString == a_emoji.UnicodeString)
				{
					m_orderOfUsage.RemoveAt(i);
				}
			}

			m_orderOfUsage.Insert(0, a_emoji);
			// Emojis are added one at a time, so at most one overflows; with capacity 64, a 65th
			// distinct emoji evicts the oldest.
			if (m_orderOfUsage.Count > m_capacity)
			{
				m_orderOfUsage.RemoveAt(m_orderOfUsage.Count - 1);
			}
		}

		public List<Emoji> GetAllUsedEmojis()
		{
			// Oldest first, the reverse of display order, so replaying this list through
			// AddUsedEmojis restores the same order.
			return m_orderOfUsage.Select(a_i => a_i).Reverse().ToList();
		}
	}
}
