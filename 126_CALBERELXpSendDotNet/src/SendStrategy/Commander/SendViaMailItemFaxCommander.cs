/*
 * A fax mail-item sender that, once the base class has set its message properties, writes a From
 * address built from the sender GUID. The GUID starts as ATGuid.Empty and changes only when
 * SetSenderGuid is called.
 */
using System;
using CALBEREL.Atlas;
using CALBEREL.Component.contracts.XpSendDotNet;

namespace CALBEREL.XpSendDotNet.SendStrategy.Commander
{
  internal class SendViaMailItemFaxCommander : SendViaMailItem.SendViaMailItemFax
  {
    private ATGuid _senderGuid;

    public SendViaMailItemFaxCommander()
    {
      this._senderGuid = ATGuid.Empty;
    }

    public void SetSenderGuid(ATGuid sender)
    {
      this._senderGuid = sender;
    }

    protected override bool SetMailMessagePropertiesSpecific(Action<string> out_errMsg)
    {
      var retVal = base.SetMailMessagePropertiesSpecific(out_errMsg);
      // From is set only when the base step returns true, so a failed base step leaves the sender
      // unset and passes false on.
      if (retVal) {
        this.SetFrom();
      }
      return retVal;
    }

    private void SetFrom()
    {
      // The address is the GUID's string form, followed by "@IVMailServer.local".
      var senderFax = $"{ this._senderGuid}@IVMailServer.local";

      this.MailItem.From = senderFax;
    }
  }
}
