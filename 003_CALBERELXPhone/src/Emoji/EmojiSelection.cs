/*
 * Pairs an emoji with a selection flag, both raising change notifications; EmojiCache wraps each
 * skin-tone emoji in one.
 */
using CALBEREL.Atlas.Model;


namespace CALBEREL.XPhone.Emoji
{

	public class EmojiSelection : ATPropertyChangedBase
	{
		[ATSupportPropertyChanged]
		public Emoji Emoji { get => AutoGet<Emoji>(); set => AutoSet(value); }

		[ATSupportPropertyChanged]
		public bool IsSelected { get => AutoGet<bool>(); set => AutoSet(value); }
	}
}
