/*
 * Two EventArgs wrappers that each carry one payload to event subscribers: a ProgressData snapshot
 * or a WordFaxItem, both set by the constructor.
 */
using System;

namespace CALBEREL.AddIn.Word.Fax.GetSettings.Execute
{
  internal class SendProgressDataEventArgs : EventArgs
  {
    public Dialog.ProgressData Data { get; set; }

    public SendProgressDataEventArgs(Dialog.ProgressData a_data)
    {
      Data = a_data;
    }
  }

  internal class SendFaxEventArgs : EventArgs
  {
    public Fax.Execute.WordFaxItem Item { get; set; }

    public SendFaxEventArgs(Fax.Execute.WordFaxItem a_item)
    {
      Item = a_item;
    }
  }
}
