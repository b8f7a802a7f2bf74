/*
 * Renders a chat message into the attached TextBlock's Inlines, turning the text into runs, emoji
 * and hyperlinks through ChatMessageParser. Parsing happens once on attach and again each time
 * Message changes while attached. The two brushes and the virtual EmojiScalingSettings are read at
 * parse time, so changing a brush alone does not redraw existing inlines.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CALBEREL.XPhone.Classes;
using Microsoft.Xaml.Behaviors;

namespace CALBEREL.XPhone.Behaviors
{
  /// <summary>
  /// This behavior is exactly like JournalEntryTextBlockBehavior except the naming is more descriptive
  /// and it has some optional data point properties for customizing the emoji, hyperlink, and highlighted
  /// hyperlink.
  /// </summary>
  public class ChatMessageTextBlockBehavior : Behavior<TextBlock>
  {
    public static readonly DependencyProperty MessageProperty =
      DependencyProperty.RegisterAttached("Message", typeof(string),
        typeof(ChatMessageTextBlockBehavior), new PropertyMetadata(null, MessageChanged));

    /// <summary>
    /// Both brushes default to the system hot-track brush, so the link and its highlight look the
    /// same unless one is set.
    /// </summary>
    public static readonly DependencyProperty HyperlinkBrushProperty =
      DependencyProperty.RegisterAttached("HyperlinkBrush", typeof(Brush),
        typeof(ChatMessageTextBlockBehavior), new PropertyMetadata(SystemColors.HotTrackBrush));

    public static readonly DependencyProperty HyperlinkHighlightBrushProperty =
      DependencyProperty.RegisterAttached("HyperlinkHighlightBrush", typeof(Brush),
        typeof(ChatMessageTextBlockBehavior), new PropertyMetadata(SystemColors.HotTrackBrush));

    /// <summary>
    /// Null by default; a subclass overrides this to pass its own emoji scaling to the parser.
    /// </summary>
    protected virtual EmojiScalingSettings? EmojiScalingSettings => null;

    /// <summary>
    /// Unlike OnAttached, this path has no try/catch, so a parser exception raised here propagates
    /// to whoever set Message.
    /// </summary>
    private static void MessageChanged(DependencyObject a_d, DependencyPropertyChangedEventArgs a_e)
    {
      if (!(a_d is ChatMessageTextBlockBehavior behavior))
      {
        return;
      }

      // A change made before attachment is skipped here; OnAttached parses the value later.
      if (behavior.AssociatedObject == null)
      {
        return;
      }

      behavior.ParseMessage();
    }

    public string Message
    {
      get => (string) GetValue(MessageProperty);
      set => SetValue(MessageProperty, value);
    }

    [Category("CALBEREL Additional")]
    [Description("Gets/Sets the brush used to draw the hyperlink object.")]
    public Brush HyperlinkBrush
    {
      get => (Brush)GetValue(HyperlinkBrushProperty);
      set => SetValue(HyperlinkBrushProperty, value);
    }

    [Category("CALBEREL Additional")]
    [Description("Gets/Sets the brush used to draw the highlight state of the hyperlink object.")]
    public Brush HyperlinkHighlightBrush
    {
      get => (Brush)GetValue(HyperlinkHighlightBrushProperty);
      set => SetValue(HyperlinkHighlightBrushProperty, value);
    }

    /// <summary>
    /// Exceptions from the first parse are swallowed, so a bad message leaves the TextBlock as it
    /// was rather than failing the attach.
    /// </summary>
    protected override void OnAttached()
    {
      base.OnAttached();

      try
      {
        ParseMessage();
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Message wins over Tag here, the reverse of the order used in
    /// JournalEntryTextBlockBehavior.OnAttached.
    /// </summary>
    protected virtual void ParseMessage()
    {
      var hookStr = Message;
      if (hookStr is null)
      {
        // With neither a Message nor a string Tag there is nothing to parse, and the existing
        // inlines stay untouched.
        if (!(AssociatedObject.Tag is string str))
        {
          return;
        }
        hookStr = str;
      }

      ChatMessageParser.ParseChatMessage(AssociatedObject.Inlines, hookStr, AssociatedObject.FontSize,
        HyperlinkBrush, HyperlinkHighlightBrush, EmojiScalingSettings, true);
    }
  }
}
