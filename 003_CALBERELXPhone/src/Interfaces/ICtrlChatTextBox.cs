/*
 * Chat text box contract: bool-returning clipboard paste, an Attachment, image clearing, read-only
 * flag.
 */
using CALBEREL.XPhone.Classes;

namespace CALBEREL.XPhone.Interfaces;

public interface ICtrlChatTextBox
{
    bool PasteFromClipBoard();
    Attachment Attachment { get; set;}
    void ClearImage();
    bool ChatTextBoxReadOnly { get; }
}
