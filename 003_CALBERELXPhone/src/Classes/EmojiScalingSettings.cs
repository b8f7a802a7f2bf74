namespace CALBEREL.XPhone.Classes
{
	/// <summary>
	/// Factors of the font size for emojis of a message that holds only emojis (see ChatMessageParser).
	/// </summary>
	public struct EmojiScalingSettings
	{
		public double SmallEmojiSize { get; set; }

		public double MiddleEmojiSize { get; set; }

		public double BigEmojiSize { get; set; }
	}
}
