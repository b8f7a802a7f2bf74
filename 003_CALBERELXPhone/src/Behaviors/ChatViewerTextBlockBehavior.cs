/*
 * Gives chat viewer messages a fixed emoji scaling: small 1.5, middle 2 and big 4, exposed through
 * the base behavior's EmojiScalingSettings override.
 */
using CALBEREL.XPhone.Classes;
using System.Windows.Controls;

namespace CALBEREL.XPhone.Behaviors
{
    /// <summary>
    /// ChatViewer-specific TextBlockBehavior implementation.
    /// </summary>
    public sealed class ChatViewerTextBlockBehavior : ChatMessageTextBlockBehavior
    {
        protected override EmojiScalingSettings? EmojiScalingSettings => m_scalingSettings;

        private readonly EmojiScalingSettings m_scalingSettings = new EmojiScalingSettings
        {
            SmallEmojiSize = 1.5,
            MiddleEmojiSize = 2,
            BigEmojiSize = 4
        };
    }
}
