/*
 * Holds one process-wide emoji catalog, built the first time the type is touched. The constructor
 * reads the XML resource, indexes every variant unicode string, builds the display groups and then
 * attaches emoticons. The static members forward to that single instance. Init later restores the
 * recently used list, the visible group index and the skin color. Skin color changes fan out to
 * every group, while filtering and usage tracking go through the filtered group kept at index 0 of
 * EmojiGroups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Model.Extensions;


namespace CALBEREL.XPhone.Emoji
{

	/// <summary>
	/// Collection of all emojis a user can possibly enter
	/// </summary>
	public class EmojiCache : ATPropertyChangedBase, IEmojiCache
	{
		public static EmojiCache Instance { get; }


		/// <summary>
		/// Runs once, before any static member is first used, so an error while loading the
		/// resource surfaces as a type initializer failure.
		/// </summary>
		static EmojiCache()
		{
			Instance = new EmojiCache();
		}


		public const string ComponentGroupName = "Component";
		private const string RecentlyUsedGroupName = "Recently Used";
		private FilteredEmojiGroup m_filteredEmojiGroup;
		private string m_selectedSkinColor;


		public static List<EmojiGroup> EmojiGroups => Instance.m_emojiGroups;
		public static List<EmojiSelection> SkinColorEmojis => Instance.m_skinColorEmojis;

		public static string SelectedSkinColor
		{
			get => Instance.m_selectedSkinColor;
			// Every group receives the new color, so each group with skin modifiers swaps its
			// visible list at once.
			set
			{
				Instance.m_selectedSkinColor = value;
				Instance.m_emojiGroups.ForEach(a_g => a_g.SkinColorChanged(value));
			}
		}


		/// <summary>
		/// Maps each variant unicode string to its emoji; when two emojis share a string, the one
		/// reached first in GetEmojis order keeps it.
		/// </summary>
		private readonly Dictionary<string, Emoji> m_emojisIndex = new Dictionary<string, Emoji>();
		// secondary index for emojis with long code points like flags, skin colors etc. (to restrict search)
		private readonly Dictionary<string, Emoji> m_longCodeEmojisIndex = new Dictionary<string, Emoji>();

		private List<EmojiSelection> m_skinColorEmojis = new List<EmojiSelection>();

		private readonly List<EmojiGroup> m_emojiGroups = new List<EmojiGroup>();


		private EmojiCache()
		{
			Deserialize();

			AddEmoticons();
		}


		/// <summary>
		/// Index of Emoji group visible to the user (for "remembering" after restart)
		/// </summary>
		[ATSupportPropertyChanged]
		public int SelectedGroupIndex { get => AutoGet<int>(); private set => AutoSet(value); }


		/// <summary>
		/// Unknown or empty last-used keys are dropped without notice, and a null or empty skin
		/// color becomes "default" before it is pushed to all groups.
		/// </summary>
		public static void Init(string a_selectedSkinColor, string[] a_lastUsedEmojis, int a_selectedGroupIndex)
		{
			Instance.PopulateFilteredGroups(a_lastUsedEmojis);
			Instance.SelectedGroupIndex = a_selectedGroupIndex;

			SelectedSkinColor = string.IsNullOrEmpty(a_selectedSkinColor) ? "default" : a_selectedSkinColor;
		}

		/// <summary>
		/// Mark emoji as used (for "last used" group)
		/// </summary>
		/// <param name="a_emoji"></param>
		public static void EmojiUsed(Emoji a_emoji)
		{
			Instance.RegisterEmojiUsed(a_emoji);
		}


		/// <summary>
		/// Activate "search" emoji group and show filtered emojis
		/// </summary>
		/// <param name="a_input"></param>
		public static void ShowFilteredEmojis(string a_input)
		{
			Instance.FilterEmojis(a_input);
		}

		/// <summary>
		/// Codes come out oldest first, which is the order in which Init can feed them back to
		/// rebuild the same list.
		/// </summary>
		public static List<string> LastUsedEmojis => Instance.m_filteredEmojiGroup.LastUsedEmojiCodes;

		public static bool TryFindEmoji(string a_key, out Emoji a_emoji)
		{
			return Instance.FindEmoji(a_key, out a_emoji);
		}

		public void SetSelectedGroupIndex(int a_selectedIndex)
		{
			SelectedGroupIndex = a_selectedIndex;
		}


		private void PopulateFilteredGroups(string[] a_lastUsedEmojis)
		{
			m_filteredEmojiGroup.PopulateLastUsedEmojis(FindEmojis(a_lastUsedEmojis).ToArray());
		}

		private void AddEmoticons()
		{
			// Only emoticon strings that are also keys of the main index get emoticons attached;
			// the others are skipped.
			XPEmoticonsTextExtension.AvailableEmoticons().ForEach(unicode =>
			{
				if (m_emojisIndex.TryGetValue(unicode, out var emoji))
				{
					emoji.Emoticons = unicode.ToEmoticons();
				}
			});
		}

		private IEnumerable<Emoji> FindEmojis(string[] a_keys)
		{
			foreach (var key in a_keys)
			{
				if (FindEmoji(key, out var found))
				{
					yield return found;
				}
			}
		}

		public bool IsEmoji(string a_key)
		{
			if (string.IsNullOrEmpty(a_key))
			{
				return false;
			}
			return m_emojisIndex.ContainsKey(a_key);
		}

		public bool FindEmoji(string a_key, out Emoji a_emoji)
		{
			if (string.IsNullOrEmpty(a_key))
			{
				a_emoji = null;
				return false;
			}
			return m_emojisIndex.TryGetValue(a_key, out a_emoji);
		}

		/// <summary>
		/// True only when some long-code key strictly extends the input, e.g. a 14-character key
		/// that starts with a 12-character input; keys in the main index alone never count.
		/// </summary>
		public bool HasCandidate(string a_key)
		{
			if (string.IsNullOrEmpty(a_key))
			{
				return false;
			}
			return m_longCodeEmojisIndex.Keys.Any(a_k => a_k.StartsWith(a_key) && (a_k.Length > a_key.Length));
		}


		private void RegisterEmojiUsed(Emoji a_emoji)
		{
			m_filteredEmojiGroup.AddUsedEmoji(a_emoji);
		}

		private void FilterEmojis(string a_input)
		{
			m_filteredEmojiGroup.Filter(a_input);
		}


		private void Deserialize()
		{
			var root = EmojiCacheDeserializer.Deserialize();

			GetEmojis(root.Emojis);
			m_skinColorEmojis = GetSkinColorEmojis(root.Emojis).Select(a_color => new EmojiSelection { Emoji = a_color }).ToList();

			// The Recently Used and Component descriptors are left out of the regular groups; the
			// Recently Used one supplies the name, icon and annotations of the filtered group.
			var groups = root.EmojiGroups.Where(a_g => (a_g.Name != RecentlyUsedGroupName) && (a_g.Name != ComponentGroupName)).ToList();
			GetEmojiGroups(root.Emojis, groups);
			// First throws if the file has no group named "Recently Used".
			m_filteredEmojiGroup = GetFilteredGroup(root.Emojis, root.EmojiGroups.First(a_g => a_g.Name == RecentlyUsedGroupName));
			// first group is always filtered group (containing "last used" and "search" group)
			m_emojiGroups.Insert(0, (EmojiGroup)m_filteredEmojiGroup);
		}

		private void GetEmojis(IEnumerable<Emoji> a_emojis)
		{
			// This ordering decides which emoji claims a variant string that several emojis share.
			var ordered = a_emojis.OrderBy(a_g => a_g.SubGroup.SortPos).ThenBy(a_s => a_s.SubGroup.SortPos).ThenBy(a_e => a_e.SortPos);
			foreach (var emoji in ordered)
			{
				foreach (var unicodes in emoji.VariantUnicodeStrings)
				{
					if (!m_emojisIndex.ContainsKey(unicodes))
					{
						m_emojisIndex.Add(unicodes, emoji);

						// - for restricting candidates => will not find "thumbs up"
						// - for preventing skin color duplicates
						if (unicodes.Length > 12)
						{
							// Keys of 12 characters or fewer stay out of this index, so
							// HasCandidate never reports them.
							m_longCodeEmojisIndex.Add(unicodes, emoji);
						}
					}
				}
			}
		}

		private IEnumerable<Emoji> GetSkinColorEmojis(List<Emoji> a_emojis)
		{
			// Skin tones are the emojis of the Component group's "skin-tone" subgroup, in SortPos
			// order.
			return a_emojis.Where(a_e => a_e.SubGroup.GroupName == ComponentGroupName && a_e.SubGroup.Name == "skin-tone").OrderBy(a_e => a_e.SortPos);
		}

		private void GetEmojiGroups(List<Emoji> a_emojis, List<EmojiGroup> a_emojiGroups)
		{
			// Groups are appended in SortPos order; each one takes the emojis whose subgroup names
			// it, sorted by subgroup position and then by emoji position.
			foreach (var group in a_emojiGroups.OrderBy(a_g => a_g.SortPos))
			{
				var emojisOfGroup = a_emojis.Where(a_e => a_e.SubGroup.GroupName == group.Name)
										 .OrderBy(a_s => a_s.SubGroup.SortPos)
										 .ThenBy(a_e => a_e.SortPos)
										 .ToList();
				group.SetContainedEmojis(emojisOfGroup);
				m_emojiGroups.Add(group);
			}
		}

		private FilteredEmojiGroup GetFilteredGroup(List<Emoji> a_emojis, EmojiGroup a_groupDescriptor)
		{
			// The recently used group starts empty and keeps at most 64 emojis; the search group
			// looks through every loaded emoji and shows at most 96 matches.
			var searchGroup = new RecentlyUsedEmojiGroup("Last Used", 0, new List<Emoji>(), 64);
			var recentlyUsedGroup = new SearchEmojiGroup("Search", 0, a_emojis, 96);
			return new FilteredEmojiGroup(a_groupDescriptor.Name, 0, searchGroup, recentlyUsedGroup, a_groupDescriptor.DrawingGroupSerialized)
			{
				AnnotationDe = a_groupDescriptor.AnnotationDe,
				AnnotationEn = a_groupDescriptor.AnnotationEn,
				AnnotationFr = a_groupDescriptor.AnnotationFr,
				AnnotationIt = a_groupDescriptor.AnnotationIt
			};
		}
	}
}
