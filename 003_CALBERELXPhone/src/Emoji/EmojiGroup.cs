/*
 * A named, sorted set of emojis exposed through a read-only observable view, with optional
 * variants per skin color. SetContainedEmojis replaces the content and, when any emoji has skin
 * colors, precomputes one list per color. Each list holds that color's emojis plus every emoji
 * without a skin color. SkinColorChanged then swaps the visible list to the matching precomputed
 * one. Annotation picks a localized label from the current UI culture.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml.Serialization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;


namespace CALBEREL.XPhone.Emoji
{

	public class EmojiGroup : ATPropertyChangedBase
	{
		private readonly ATObservableCollection<Emoji> m_visibleEmojis = new ATObservableCollection<Emoji>(true);
		private DrawingBrush m_drawingBrush;
		/// <summary>
		/// Keys are skin color names; the empty-string key holds the emojis that have no skin
		/// color.
		/// </summary>
		private Dictionary<string, List<Emoji>> m_emojisBySkinColor;
		protected string SelectedSkinColor;


		/// <summary>
		/// XmlSerializer builds groups through this constructor, so the brush is created later by
		/// Image.
		/// </summary>
		public EmojiGroup()
		{
			m_emojisBySkinColor = new Dictionary<string, List<Emoji>>();
			IsSearchable = false;
		}

		public EmojiGroup(string a_name, int a_position, IEnumerable<Emoji> a_emojis, string a_serializedDrawingGroup)
		{
			Name = a_name;
			SortPos = a_position;
			m_emojisBySkinColor = new Dictionary<string, List<Emoji>>();
			SetContainedEmojis(a_emojis);
			IsSearchable = false;
			DrawingGroupSerialized = a_serializedDrawingGroup;
			m_drawingBrush = DrawingGroupDeserializer.CreateDrawingBrush(DrawingGroupSerialized);
		}


		[ATSupportPropertyChanged]
		public string Name { get => AutoGet<string>(); set => AutoSet(value); }

		[ATSupportPropertyChanged]
		public int SortPos { get => AutoGet<int>(); set => AutoSet(value); }

		public string Annotation
		{
			get
			{
				// Any UI language other than de, fr or it falls back to the English annotation.
				switch (System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
				{
					case "de":
						return AnnotationDe;
					case "fr":
						return AnnotationFr;
					case "it":
						return AnnotationIt;
					default:
						return AnnotationEn;
				}
			}
		}

		public string AnnotationDe { get; set; }
		public string AnnotationEn { get; set; }
		public string AnnotationFr { get; set; }
		public string AnnotationIt { get; set; }


		public string DrawingGroupSerialized { get; set; }

		public DrawingBrush Image
		{
			// The brush is created on first access when no constructor built it, and reused after
			// that.
			get => m_drawingBrush ?? (m_drawingBrush = DrawingGroupDeserializer.CreateDrawingBrush(DrawingGroupSerialized));
		}

		[XmlIgnore]
		public virtual ATReadOnlyObservableCollection<Emoji> VisibleEmojis { get; private set; }

		[XmlIgnore]
		[ATSupportPropertyChanged]
		public virtual bool ContainsSkinModifiers { get => AutoGet<bool>(); protected set => AutoSet(value); }

		[XmlIgnore]
		[ATSupportPropertyChanged]
		public bool IsSearchable { get => AutoGet<bool>(); protected set =>	AutoSet(value); }


		public void SetContainedEmojis(IEnumerable<Emoji> a_emojis)
		{
			m_visibleEmojis.Swap(a_emojis);
			VisibleEmojis = new ATReadOnlyObservableCollection<Emoji>(m_visibleEmojis);

			ContainsSkinModifiers = m_visibleEmojis.Any(a_e => a_e.HasAnySkinColor);

			if (ContainsSkinModifiers)
			{
				var emojisWithoutSkinColor = m_visibleEmojis.Where(a_e => !a_e.HasAnySkinColor).ToList();
				// Example: emoji A with skin colors light and dark, and B with none, give light →
				// [A, B], dark → [A, B] and "" → [B].
				m_emojisBySkinColor = m_visibleEmojis.Where(a_e => a_e.HasAnySkinColor)
													 .Select(a_e => a_e.SkinColors.Select(a_skin => new { skin = a_skin, emoji = a_e }))
													 .SelectMany(a_list => a_list)
													 .GroupBy(a_e => a_e.skin)
													 .ToDictionary(a_g => a_g.Key, a_g => a_g.Select(a_item => a_item.emoji).ToList());

				// Emojis without a skin color are appended before the "" entry is added, so that
				// list is not doubled.
				m_emojisBySkinColor.Values.ForEach(a_g => a_g.AddRange(emojisWithoutSkinColor));
				m_emojisBySkinColor.Add(noSkinColor, emojisWithoutSkinColor);
			}
		}


		/// <summary>
		/// Without skin modifiers only the color is stored; a color missing from the dictionary
		/// shows an empty list.
		/// </summary>
		public virtual void SkinColorChanged(string a_newSkinColor)
		{
			SelectedSkinColor = a_newSkinColor;
			if (ContainsSkinModifiers)
			{
				if (m_emojisBySkinColor.TryGetValue(a_newSkinColor, out var emojis))
				{
					m_visibleEmojis.Swap(emojis);
				}
				else
				{
					m_visibleEmojis.Swap(new List<Emoji>());
				}
			}
		}

		private const string noSkinColor = "";
	}
}
