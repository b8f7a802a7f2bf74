/*
 * Plain data for an emoji's subgroup; EmojiCache matches GroupName against the names of the
 * groups.
 */
namespace CALBEREL.XPhone.Emoji
{
	public class EmojiSubGroup
	{
		public string UnicodeSign { get; set; }

		public string Name { get; set; }

		public int SortPos { get; set; }

		public string GroupName { get; set; }

		public EmojiGroup Group { get; set; }
	}
}
