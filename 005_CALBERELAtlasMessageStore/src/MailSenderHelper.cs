using System;
using System.Text;
using LumiSoft.Net;
using LumiSoft.Net.Mail;
using LumiSoft.Net.MIME;

namespace CALBEREL.Atlas.MessageStore
{
  /// <summary>
  /// Hilfsklasse zum Senden von Mails
  /// </summary>
  public class MailSenderHelper
  {
    /// <summary>
    /// Erstellt aus einer MailItem eine Mail_Message. Die Mail_Message
    /// kann zum Versand verwendet werden.
    /// </summary>
    /// <param name="a_mailItem">Das MailItem</param>
    /// <returns></returns>
    public static Mail_Message CreateMailMessageFromMailItem(MailItem a_mailItem)
    {
      Mail_Message message = new Mail_Message();

      // Generell hinzuzufügende Header
      if (a_mailItem.Headers != null)
      {
        foreach (System.Collections.DictionaryEntry header in a_mailItem.Headers)
        {
          // Custom headers go in before From, To and Subject, in the order the dictionary
          // enumerates them, which is not insertion order.
          message.Header.Add(new MIME_h_Unstructured((string)header.Key, (string)header.Value));
        }
      }

      // Build From
      if (!string.IsNullOrEmpty(a_mailItem.From))
      {
        // Wenn ein From Display Name übergeben wurde, setze dies statt des Head Values
        message.From = new Mail_t_MailboxList()
        {
          new Mail_t_Mailbox(string.IsNullOrEmpty(a_mailItem.FromDisplayName) ? string.Empty : a_mailItem.FromDisplayName,
            a_mailItem.From)
        };
      }

      // Build To
      if (!string.IsNullOrEmpty(a_mailItem.To))
      {
        Mail_t_AddressList toList = new Mail_t_AddressList();
        // Both ';' and ',' separate recipients, and empty entries are dropped, so "a@x;;b@x,"
        // gives two mailboxes. Entries are not trimmed, so spaces after a separator stay part of
        // the address.
        foreach (string recipient in a_mailItem.To.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
          toList.Add(new Mail_t_Mailbox(string.Empty, recipient));
        }

        message.To = toList;
      }

      // Build BCC
      if (!string.IsNullOrEmpty(a_mailItem.BCC))
      {
        Mail_t_AddressList bccList = new Mail_t_AddressList();
        foreach (var recipient in a_mailItem.BCC.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
          bccList.Add(new Mail_t_Mailbox(string.Empty, recipient));
        }

        message.Bcc = bccList;
      }

      // Build CC
      if (!string.IsNullOrEmpty(a_mailItem.CC))
      {
        Mail_t_AddressList ccList = new Mail_t_AddressList();
        foreach (var recipient in a_mailItem.CC.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
          ccList.Add(new Mail_t_Mailbox(string.Empty, recipient));
        }

        message.Cc = ccList;
      }

      // Subject
      message.Subject = MIME_Encoding_EncodedWord.EncodeS(MIME_EncodedWordEncoding.Q, Encoding.UTF8, false, a_mailItem.Subject);

      // Without attachments the body is a single text part. With attachments it becomes
      // multipart/mixed, with the text as the first part.
      if (!a_mailItem.HasAttachments)
      {
        // Build message text
        MIME_b_Text bodyText = new MIME_b_Text(a_mailItem.IsHtmlBody ? MIME_MediaTypes.Text.html : MIME_MediaTypes.Text.plain);
        message.Body = bodyText;
        bodyText.SetText(MIME_TransferEncodings.QuotedPrintable, Encoding.UTF8, a_mailItem.Body);
      }
      // If attachments exists we need to use mutlipart/mixed
      else
      {
        // Create multipart/mixed message
        MIME_b_MultipartMixed multiPartMixed = new MIME_b_MultipartMixed(new MIME_h_ContentType(MIME_MediaTypes.Multipart.mixed) { Param_Boundary = Guid.NewGuid().ToString().Replace('-', '.') });
        message.Body = multiPartMixed;
        // Add message text part
        MIME_Entity entity_text = new MIME_Entity();
        MIME_b_Text text = new MIME_b_Text(a_mailItem.IsHtmlBody ? MIME_MediaTypes.Text.html : MIME_MediaTypes.Text.plain);
        entity_text.Body = text;
        text.SetText(MIME_TransferEncodings.QuotedPrintable, Encoding.UTF8, a_mailItem.Body);
        // The text part must be added before the attachments so that mail clients show it as the
        // message body.
        multiPartMixed.BodyParts.Add(entity_text);

        // Attach files
        foreach (var attachment in a_mailItem.Attachments)
        {
          multiPartMixed.BodyParts.Add(MIME_Message.CreateAttachment(attachment));
        }

      }

      return message;
    }
  }
}
