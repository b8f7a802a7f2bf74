/*
 * String-key lookups: an IsEmoji test, FindEmoji returning through out, and HasCandidate.
 */
namespace CALBEREL.XPhone.Emoji;

public interface IEmojiCache
{
    bool IsEmoji(string a_key);
    bool FindEmoji(string a_key, out Emoji a_emoji);
    bool HasCandidate(string a_key);
}
