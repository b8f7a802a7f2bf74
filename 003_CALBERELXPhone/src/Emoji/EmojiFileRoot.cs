/*
 * XML root whose Elements list keeps Emoji and EmojiGroup elements in document order; Emojis and
 * EmojiGroups build a new list from it on every access.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;


namespace CALBEREL.XPhone.Emoji
{

	[XmlRoot(ElementName = "Emojis")]
	public class EmojiFileRoot
	{
		[XmlElement(typeof(Emoji), ElementName = "Emoji")]
		[XmlElement(typeof(EmojiGroup), ElementName = "EmojiGroup")]
		public List<object> Elements { get; set; } = new List<object>();

		public List<Emoji> Emojis => Elements.Where(a_e => a_e is Emoji).Cast<Emoji>().ToList();

		public List<EmojiGroup> EmojiGroups => Elements.Where(a_e => a_e is EmojiGroup).Cast<EmojiGroup>().ToList();
	}
}
