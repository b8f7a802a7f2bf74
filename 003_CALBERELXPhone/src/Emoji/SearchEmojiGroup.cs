/*
 * Holds a fixed list of candidate emojis and shows those that match the current search string,
 * re-running the search whenever the string or the skin color changes.
 */
using System.Collections.Generic;
using System.Linq;


namespace CALBEREL.XPhone.Emoji
{

	public class SearchEmojiGroup : EmojiGroup
	{
		private const int MinSearchLength = 2;

		private readonly int m_capacity;
		private readonly List<Emoji> m_searchOptions;

		private string m_currentSearchString;


		public SearchEmojiGroup(string a_name, int a_position, List<Emoji> a_emojis, int a_capacity)
			: base(a_name, a_position, a_emojis, null)
		{
			m_capacity = a_capacity;
			m_searchOptions = new List<Emoji>(a_emojis);
			IsSearchable = true;
		}


		public override void SkinColorChanged(string a_newSkinColor)
		{
			base.SkinColorChanged(a_newSkinColor);
			ApplyFilter();
		}


		public void Filter(string a_input)
		{
			m_currentSearchString = a_input;
			ApplyFilter();
		}

		private void ApplyFilter()
		{
			IEnumerable<Emoji> enumerable;
			// The length check runs before trimming: "a" shows nothing, while " a" passes and is
			// then searched as "a".
			if (string.IsNullOrWhiteSpace(m_currentSearchString) || (m_currentSearchString.Length < MinSearchLength))
			{
				enumerable = new List<Emoji>();
			}
			else
			{
				enumerable = Search(m_currentSearchString.Trim().ToLowerInvariant());
			}

			SetContainedEmojis(enumerable);
		}

		private List<Emoji> Search(string a_input)
		{
			// Emojis with skin colors other than the selected one and Component emojis are
			// excluded, and results stop at the capacity.
			return m_searchOptions.Where(a_emoji => a_emoji.SearchTermsContain(a_input))
								  .Where(a_emoji => !a_emoji.HasAnySkinColor || a_emoji.HasSkinColor(SelectedSkinColor))
								  .Where(a_emoji => a_emoji.SubGroup.GroupName != EmojiCache.ComponentGroupName)
								  .Take(m_capacity)
								  .ToList();
		}
	}
}
