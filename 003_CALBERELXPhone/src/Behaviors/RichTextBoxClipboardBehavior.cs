using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace CALBEREL.XPhone.Behaviors
{
  /// <summary>
  /// Clipboard handling for rich text selections (search box editor).
  /// </summary>
  public static class RichTextBoxClipboardBehavior
  {
    /// <summary>
    /// On the copy keys (Ctrl+C, Ctrl+Insert) the selection is put on the clipboard, as plain text when
    /// a_plainText is set, else as rich text; the key event is then marked handled.
    /// </summary>
    public static void CopySelectionToClipBoard( TextSelection a_selection, bool a_plainText, KeyEventArgs a_e )
    {
      if( a_selection == null || a_selection.IsEmpty || a_e == null ) return;
      if( Keyboard.Modifiers != ModifierKeys.Control || ( a_e.Key != Key.C && a_e.Key != Key.Insert ) ) return;

      if( a_plainText )
      {
        Clipboard.SetText( a_selection.Text );
      }
      else
      {
        var data = new DataObject();
        using( var stream = new System.IO.MemoryStream() )
        {
          a_selection.Save( stream, DataFormats.Rtf );
          data.SetData( DataFormats.Rtf, System.Text.Encoding.UTF8.GetString( stream.ToArray() ) );
        }
        data.SetText( a_selection.Text );
        Clipboard.SetDataObject( data );
      }
      a_e.Handled = true;
    }
  }
}
