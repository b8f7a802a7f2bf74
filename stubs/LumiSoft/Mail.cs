// Stand-in for LumiSoft.Net's mail classes (library not served): the message, mailbox and address
// lists that 005 (MailSenderHelper) and 127 (UMSMailMessage) use. ToByte hands the message on to
// MimeKit, which writes it as MIME text.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LumiSoft.Net.MIME;
using MimeKit;
using MimeKit.Utils;

namespace LumiSoft.Net.Mail
{
    /// <summary>An address of a mail header (base of a mailbox).</summary>
    public abstract class Mail_t_Address
    {
        internal abstract InternetAddress ToInternetAddress();
    }

    /// <summary>A single mailbox: display name and address.</summary>
    public class Mail_t_Mailbox : Mail_t_Address
    {
        private readonly string m_displayName;
        private readonly string m_address;

        public Mail_t_Mailbox(string displayName, string address)
        {
            m_displayName = displayName;
            m_address = address;
        }

        internal override InternetAddress ToInternetAddress()
        {
            // Blanks around the address are only folding white space of the header field, which
            // MimeKit does not take as part of an address.
            return new MailboxAddress(m_displayName, m_address.Trim());
        }
    }

    public class Mail_t_MailboxList : List<Mail_t_Mailbox>
    {
    }

    public class Mail_t_AddressList : List<Mail_t_Address>
    {
    }

    /// <summary>A mail message (RFC 5322) with header fields and a MIME body.</summary>
    public class Mail_Message : MIME_Message
    {
        public MIME_h_Collection Header { get; } = new MIME_h_Collection();
        public Mail_t_MailboxList From { get; set; }
        public Mail_t_AddressList To { get; set; }
        public Mail_t_AddressList Cc { get; set; }
        public Mail_t_AddressList Bcc { get; set; }

        /// <summary>Subject as it goes into the header, e.g. already as encoded words.</summary>
        public string Subject { get; set; }

        /// <summary>
        /// Writes the message as MIME bytes. MimeKit encodes header words and parameters itself
        /// (UTF-8), so the two arguments choose nothing here.
        /// </summary>
        public byte[] ToByte(MIME_Encoding_EncodedWord headerWordEncoder, Encoding headerParmetersCharset)
        {
            var message = new MimeMessage();
            foreach (MIME_h field in Header)
                message.Headers.Add(field.Name, field.Value);
            AddAll(message.From, From);
            AddAll(message.To, To);
            AddAll(message.Cc, Cc);
            AddAll(message.Bcc, Bcc);
            if (Subject != null)
                message.Subject = Rfc2047.DecodeText(Encoding.UTF8.GetBytes(Subject));
            message.Body = Body?.Entity;

            using (var stream = new MemoryStream())
            {
                message.WriteTo(stream);
                return stream.ToArray();
            }
        }

        private static void AddAll(InternetAddressList a_target, IEnumerable<Mail_t_Address> a_addresses)
        {
            if (a_addresses != null)
                a_target.AddRange(a_addresses.Select(a => a.ToInternetAddress()));
        }
    }
}
