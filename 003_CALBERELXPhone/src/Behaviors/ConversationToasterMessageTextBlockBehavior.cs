using CALBEREL.XPhone.Classes;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;

namespace CALBEREL.XPhone.Behaviors
{
    /// <summary>
    /// ConversationToaster-specific TextBlockBehavior implementation.
    /// </summary>
    public sealed class ConversationToasterMessageTextBlockBehavior : ChatMessageTextBlockBehavior
    {
        protected override EmojiScalingSettings? EmojiScalingSettings => m_scalingSettings;

        /// <summary>
        /// Falls back to the Tag text when Message is null; with neither, the inlines are left
        /// unchanged.
        /// </summary>
        protected override void ParseMessage()
        {
            var text = Message;
            if (text == null)
            {
                if (AssociatedObject.Tag is string tagString)
                {
                    text = tagString;
                }
                else
                {
                    return;
                }
            }

            // Line breaks become spaces because the toast shows a single line.
            text = RemoveLineSplits(text);
            // The flag passed on is true when the text fits on one line, despite its name.
            var isTrimmed = !IsTextTrimmed(text);

            ChatMessageParser.ParseChatMessage(AssociatedObject.Inlines, text, AssociatedObject.FontSize, HyperlinkBrush, HyperlinkHighlightBrush, EmojiScalingSettings, isTrimmed);
        }

        /// <summary>
        /// Remove line splits because we do not support multi lines in ConversationToasts
        /// </summary>
        private string RemoveLineSplits(string a_source)
        {
            // Environment.NewLine is replaced first so a CRLF pair becomes one space, not two.
            foreach (string newLine in s_newlines)
            {
                a_source = a_source.Replace(newLine, " ");
            }

            return a_source;
        }

        /// <summary>
        /// Check if the message is to long and cannot be fully displayed on one line.
        /// </summary>
        private bool IsTextTrimmed(string a_message)
        {
            var element = AssociatedObject;

            var dpi = VisualTreeHelper.GetDpi(element);
            var typeface = new Typeface(element.FontFamily, element.FontStyle, element.FontWeight, element.FontStretch);
            var ft = new FormattedText(a_message, Thread.CurrentThread.CurrentCulture, element.FlowDirection, typeface, element.FontSize, element.Foreground, dpi.PixelsPerDip);

            // Toast width is 360 => markup does not work correctly, we will take 300px to be sure it fits => the height cannot be calculated, because we do not know the nr. of lines
            var maxToastWith = 300d / dpi.DpiScaleX;
            return ft.Width > maxToastWith;
        }

        /// <summary>
        /// Big emojis stay at 2 so a large emoji does not overflow the single-line toast.
        /// </summary>
        private readonly EmojiScalingSettings m_scalingSettings = new EmojiScalingSettings
        {
            SmallEmojiSize = 1.5,
            MiddleEmojiSize = 2,
            BigEmojiSize = 2
        };
        private static readonly string[] s_newlines = new[] { Environment.NewLine, "\n" };
    }
}
