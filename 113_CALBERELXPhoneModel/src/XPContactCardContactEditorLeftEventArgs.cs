using System;

namespace CALBEREL.XPhone.Model
{
  /// <summary>
  /// Result of arguments when leaving the contact editor
  /// Used in <see cref="XPComponentContacts.ContactEditorHasEnded"/>.
  /// </summary>
  public class XPContactCardContactEditorLeftEventArgs : EventArgs
  {
    /// <summary>
    /// Different types of result the editor can return
    /// </summary>
    public enum ResultState
    {
      /// <summary>
      /// Editor (adding or editing a contact) was cancelled (<see cref="ContactEditorHasEnded"/>)
      /// </summary>
      Cancel,

      /// <summary>
      /// A contact has been saved (regardless of wether it is new or updated)
      /// </summary>
      Save
    }

    /// <summary>
    /// Result state
    /// </summary>
    public ResultState State { get; set; }

    /// <summary>
    /// If an exception is occured, result state is <see cref="ResultState.Cancel"/>. In that case, exception is set.
    /// </summary>
    public Exception ExceptionWhileSaving { get; set; }

    /// <summary>
    /// If result state is <see cref="ResultState.Save"/>, you can set this value to inform listener,
    /// which contact was being edited.
    /// 
    /// Note: Due to Sharing function and editor concept is not be important a modifed or new contact. 
    /// </summary>
    public XPContact NewOrModifiedContact { get; set; }
  }
}
