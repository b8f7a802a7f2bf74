/*
 * A group whose content mirrors whichever of two inner groups is active: recently used or search.
 * Empty or whitespace filter input, and every recorded use, switch back to recently used; other
 * input filters the search group and shows it. ActivateGroup and ResetContent copy the active
 * group's visible emojis and skin-modifier flag into this group.
 */
using System.Collections.Generic;
using System.Linq;


namespace CALBEREL.XPhone.Emoji
{
	public sealed class FilteredEmojiGroup : EmojiGroup
	{
		private readonly RecentlyUsedEmojiGroup m_recentlyUsedGroup;
		private readonly SearchEmojiGroup m_searchGroup;

		private EmojiGroup m_activeGroup;


		public FilteredEmojiGroup(string a_name, int a_position, RecentlyUsedEmojiGroup a_recentlyUsedGroup, SearchEmojiGroup a_searchGroup, string a_serializedDrawingGroup)
			: base(a_name, a_position, new Emoji[0], a_serializedDrawingGroup)
		{
			m_recentlyUsedGroup = a_recentlyUsedGroup;
			m_searchGroup = a_searchGroup;
			ActivateGroup(m_recentlyUsedGroup);
			IsSearchable = true;
		}


		public void Filter(string a_input)
		{
			if (string.IsNullOrWhiteSpace(a_input))
			{
				ActivateGroup(m_recentlyUsedGroup);
				return;
			}

			m_searchGroup.Filter(a_input);
			ActivateGroup(m_searchGroup);
		}

		public override void SkinColorChanged(string a_newSkinColor)
		{
			m_searchGroup.SkinColorChanged(a_newSkinColor);
			base.SkinColorChanged(a_newSkinColor);

			// Search results depend on the skin color, so they are copied again while search is
			// active, replacing whatever the base call swapped in.
			if (m_activeGroup == m_searchGroup)
			{
				ResetContent();
			}
		}

		public void AddUsedEmoji(Emoji a_emoji)
		{
			m_recentlyUsedGroup.AddUsedEmoji(a_emoji);
			ActivateGroup(m_recentlyUsedGroup);
		}


		private void ActivateGroup(EmojiGroup a_group)
		{
			m_activeGroup = a_group;
			ResetContent();
		}

		private void ResetContent()
		{
			SetContainedEmojis(m_activeGroup.VisibleEmojis);
			ContainsSkinModifiers = m_activeGroup.ContainsSkinModifiers;
		}

		/// <summary>
		/// Codes come out oldest first.
		/// </summary>
		public List<string> LastUsedEmojiCodes => m_recentlyUsedGroup.GetAllUsedEmojis().Select(a_e => a_e.UnicodeString).ToList();

		public void PopulateLastUsedEmojis(Emoji[] a_lastUsedEmojis)
		{
			m_recentlyUsedGroup.AddUsedEmojis(a_lastUsedEmojis);
			ActivateGroup(m_recentlyUsedGroup);
		}
	}
}
