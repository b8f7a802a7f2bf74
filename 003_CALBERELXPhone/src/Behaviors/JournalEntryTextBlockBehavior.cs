using CALBEREL.XPhone.Classes;
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CALBEREL.XPhone.Behaviors
{
  public sealed class JournalEntryTextBlockBehavior : Behavior<TextBlock>
  {
    public static readonly DependencyProperty MessageProperty =
        DependencyProperty.RegisterAttached("Message", typeof(string),
        typeof(JournalEntryTextBlockBehavior), new PropertyMetadata(null, MessageChanged));

    /// <summary>
    /// Re-parses whenever Message changes. Changes before attachment are skipped; OnAttached then
    /// reads the text from Tag, or from Message when Tag is not a string.
    /// </summary>
    private static void MessageChanged(DependencyObject a_d, DependencyPropertyChangedEventArgs a_e)
    {
      if (!(a_d is JournalEntryTextBlockBehavior behavior))
      {
        return;
      }

      if (behavior.AssociatedObject == null)
      {
        return;
      }

      // ParseChatMessage receives the TextBlock's Inlines and font size, so links and emoji follow
      // the block's current size.
      ChatMessageParser.ParseChatMessage(behavior.AssociatedObject.Inlines, behavior.Message,
        behavior.AssociatedObject.FontSize);
    }

    public string Message
    {
      get => (string)GetValue(MessageProperty);
      set => SetValue(MessageProperty, value);
    }

    #region Private Methods

    protected override void OnAttached()
    {
        base.OnAttached();

        try
        {
            // On attach the text comes from Tag, or from Message when Tag is not a string. If both
            // are missing the TextBlock is left untouched.
            string message = AssociatedObject.Tag as string ?? Message;
            if (message == null)
            {
                return;
            }

            ChatMessageParser.ParseChatMessage(AssociatedObject.Inlines, message, AssociatedObject.FontSize);
        }
        catch (Exception)
        {
        }
    }

    #endregion
  }
}
