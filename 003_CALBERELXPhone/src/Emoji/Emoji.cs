using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Serialization;


namespace CALBEREL.XPhone.Emoji
{

	/// <summary>
	/// One emoji of the emoji file: its code points as hex ("1F44D 1F3FB"), the skin tones it
	/// carries, its sub group and its picture as a serialized DrawingGroup.
	/// </summary>
	public class Emoji
	{
		private string m_unicodeString;
		private DrawingBrush m_drawingBrush;


		[XmlAttribute]
		public string Code { get; set; }

		[XmlAttribute]
		public string Name { get; set; }

		[XmlAttribute]
		public int SortPos { get; set; }

		public EmojiSubGroup SubGroup { get; set; }

		[XmlElement("SkinColor")]
		public List<string> SkinColors { get; set; } = new List<string>();

		[XmlElement("SearchTerm")]
		public List<string> SearchTerms { get; set; } = new List<string>();

		public string DrawingGroupSerialized { get; set; }

		[XmlIgnore]
		public List<string> Emoticons { get; set; }

		/// <summary>
		/// The emoji as text, built from the hex code points of Code.
		/// </summary>
		[XmlIgnore]
		public string UnicodeString =>
			m_unicodeString ?? (m_unicodeString = string.Concat((Code ?? string.Empty).Split(new[] { ' ', '-' }, StringSplitOptions.RemoveEmptyEntries).Select(UnicodeCodePoint.ToUnicodeSymbol)));

		/// <summary>
		/// The text with and without the colourful emoji modifier, as both are typed.
		/// </summary>
		[XmlIgnore]
		public IEnumerable<string> VariantUnicodeStrings =>
			new[] { UnicodeString, UnicodeString.Replace(UnicodeCodePoint.ColorfulEmojiModifier, string.Empty) }.Where(a_s => a_s.Length > 0).Distinct();

		[XmlIgnore]
		public bool HasAnySkinColor => SkinColors.Count > 0;

		[XmlIgnore]
		public DrawingBrush Image => m_drawingBrush ?? (m_drawingBrush = DrawingGroupDeserializer.CreateDrawingBrush(DrawingGroupSerialized));


		public bool HasSkinColor(string a_skinColor)
		{
			return SkinColors.Contains(a_skinColor);
		}

		public bool SearchTermsContain(string a_input)
		{
			return new[] { Name }.Concat(SearchTerms).Concat(Emoticons ?? Enumerable.Empty<string>())
								 .Any(a_term => a_term?.IndexOf(a_input, StringComparison.CurrentCultureIgnoreCase) >= 0);
		}

		/// <summary>
		/// A square of the given size filled with the emoji picture, for a chat text.
		/// </summary>
		public Rectangle GetRectangle(int a_size)
		{
			return new Rectangle { Width = a_size, Height = a_size, Fill = Image, ToolTip = Name };
		}
	}
}
