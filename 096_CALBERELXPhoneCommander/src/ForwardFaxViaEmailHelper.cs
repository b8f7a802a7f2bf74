/*
 * Opens a prefilled Outlook mail that forwards a received fax as an attachment. Outlook is reached
 * by late-bound COM through its ProgID, so every call goes through reflection InvokeMember on
 * plain object references. The mail gets the recipient, a prefixed subject, a body listing fax
 * number, sender id, receive time and page count, and the fax file. It is then displayed for the
 * user to send rather than sent. Any failure ends the method silently, and finally releases each
 * COM object that was obtained.
 */
using CALBEREL.XPhone.Commander.Api;
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace CALBEREL.XPhone.Commander {
  class ForwardFaxViaEmailHelper
  {
    internal void ForwardFaxViaEmailOutlook( CommanderEMailData a_sendEmailData )
    {
      object _outlookApp = null;
      object _mailItem = null;
      object _attachments = null;
      object _attachment = null;

      try
      {
        _outlookApp = Activator.CreateInstance( Type.GetTypeFromProgID( "Outlook.Application" ) );

        // Argument 0 is olMailItem, so a mail item is created.
        _mailItem = _outlookApp.GetType().InvokeMember( "CreateItem", System.Reflection.BindingFlags.InvokeMethod, null, _outlookApp, new object[] { 0 } );
        _mailItem.GetType().InvokeMember( "To", System.Reflection.BindingFlags.SetProperty, null, _mailItem, new object[] { a_sendEmailData.To } );
        string _modifiedSubject = $"{Properties.Resource.Um_ForwardFaxSubjectPrefix} {a_sendEmailData.Subject}";
        _mailItem.GetType().InvokeMember( "Subject", System.Reflection.BindingFlags.SetProperty, null, _mailItem, new object[] { _modifiedSubject } );
        _mailItem.GetType().InvokeMember( "BodyFormat", System.Reflection.BindingFlags.SetProperty, null, _mailItem, new object[] { 2 } ); //2 = Html -> important for attachment to be displayed in the mail

        _attachments = _mailItem.GetType().InvokeMember( "Attachments", System.Reflection.BindingFlags.GetProperty, null, _mailItem, null );

        // Attachments.Add takes source, type, position and display name. Type 1 is olByValue,
        // which attaches a copy of the file, and Type.Missing leaves the last two at Outlook's
        // defaults.
        object[] _attachmentAsArg = new object[] { a_sendEmailData.Path2Attachment, 1, Type.Missing, Type.Missing };
        string _faxNumber = $"{Properties.Resource.Um_ForwardFaxFaxNumber} {a_sendEmailData.FaxNumber}";
        string _senderId = $"{Properties.Resource.Um_ForwardFaxSenderId} {a_sendEmailData.SenderId}";
        string _receivedDateTime = $"{Properties.Resource.Um_ForwardFaxReceivedTime} {a_sendEmailData.ReceivedDateTime}";
        string _numberOfPages = $"{Properties.Resource.Um_ForwardFaxAmountOfPages} {a_sendEmailData.NumberOfPages}";
        // Each label line is followed by a space and a newline, giving four lines in the body.
        string _body = $"{_faxNumber} \n{_senderId} \n{_receivedDateTime} \n{_numberOfPages}";

        _mailItem.GetType().InvokeMember( "Body", System.Reflection.BindingFlags.SetProperty, null, _mailItem, new object[] { _body } );
        _attachment = _attachments.GetType().InvokeMember( "Add", System.Reflection.BindingFlags.InvokeMethod, null, _attachments, _attachmentAsArg );

        // Display opens the mail window without sending it.
        _mailItem.GetType().InvokeMember( "Display", System.Reflection.BindingFlags.InvokeMethod, null, _mailItem, null );
      }
      catch
      {
        return;
      }
      finally
      {
        // Objects are released in reverse order of creation. The null checks skip objects never
        // obtained when an earlier call failed.
        if( _attachment != null ) Marshal.ReleaseComObject( _attachment );
        if( _attachments != null ) Marshal.ReleaseComObject( _attachments );
        if( _mailItem != null ) Marshal.ReleaseComObject( _mailItem );
        if( _outlookApp != null ) Marshal.ReleaseComObject( _outlookApp );
      }
    }
  }
}
