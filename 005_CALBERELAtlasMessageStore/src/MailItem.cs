using System;
using System.Collections.Specialized;

namespace CALBEREL.Atlas.MessageStore
{
  /// <summary>
  /// Ein MailItem repräsentiert eine E-Mail-Nachricht, die allerdings noch nicht
  /// versendet wurde.
  /// </summary>
  public class MailItem
  {
    /// <summary>
    /// Der Betreff / das Subject
    /// </summary>
    public string Subject
    {
      get { return m_subject; }
      // Null is stored as an empty string, so readers of Subject never see null.
      set { m_subject = value ?? string.Empty; }
    }

    /// <summary>
    /// Der Inhalt / Body
    /// </summary>
    public string Body
    {
      get { return m_body; }
      // Null becomes an empty string; IsHtmlBody and the MIME text part rely on Body never being
      // null.
      set { m_body = value ?? string.Empty; }
    }

    /// <summary>
    /// Der Absender
    /// </summary>
    public string From
    {
      get { return m_from; }
      // Null becomes an empty string, so the sender check in MailSenderHelper only has to test for
      // empty.
      set { m_from = value ?? string.Empty; }
    }

    /// <summary>
    /// Der angezeigte Name des Absenders
    /// </summary>
    public string FromDisplayName { get; set; }

    /// <summary>
    /// Die Empfänger
    /// </summary>
    public string To { get; set; }

    /// <summary>
    /// Die Kopien
    /// </summary>
    public string CC { get; set; }

    /// <summary>
    /// Die Blindkopien
    /// </summary>
    public string BCC { get; set; }

    /// <summary>
    /// Gibt an, ob der Nachrichtentext als HTML interpretiert werden soll.
    /// </summary>
    public bool IsHtmlBody
    {
      // Detection is a case-insensitive substring search for "<html" anywhere in the body, so a
      // plain-text body that merely mentions the tag is sent as HTML too.
      get { return !string.IsNullOrEmpty(Body) && Body.ToLower().Contains(@"<html"); }
    }

    /// <summary>
    /// Liefert die von der Nachricht verwendeten Header, die nicht zum SMTP-Standard gehören.
    /// Name/Value - Paare mit der dazugehörigen Information
    /// </summary>
    public StringDictionary Headers
    {
      get { return m_headers; }
    }

    /// <summary>
    /// Gibt an, ob die Nachricht zusätzliche Header-Informationen enthält, die nicht dem SMTP-Standard
    /// entsprechen
    /// </summary>
    public bool HasHeaders
    {
      get { return m_headers.Count > 0; }
    }

    /// <summary>
    /// Fügt einen Header zu der MailNachricht hinzu
    /// </summary>
    /// <param name="a_name">Der Name des Headers (z.B. X-UC-TEST). Darf nicht null oder leer sein</param>
    /// <param name="a_value">Der Wert des Headers (z.B. TestWert)</param>
    public void AddHeader(string a_name, string a_value)
    {
      if (string.IsNullOrEmpty(a_name))
        throw new ArgumentNullException(@"a_name");

      // An empty value is rejected as well, so every stored header has a non-empty value.
      if (string.IsNullOrEmpty(a_value))
        throw new ArgumentNullException(@"a_value");

      // Setting an existing name overwrites its value. StringDictionary compares keys
      // case-insensitively, so "X-Test" and "x-test" are the same header.
      m_headers[a_name] = a_value;
    }

    /// <summary>
    /// Die Pfade aller Dateien die als Attachment an die E-Mail angehängt werden sollen
    /// </summary>
    public StringCollection Attachments
    {
      get { return m_attachments; }
    }

    /// <summary>
    /// Gibt an, ob Dateiattachments vorhanden sind
    /// </summary>
    public bool HasAttachments
    {
      get { return m_attachments.Count > 0; }
    }

    /// <summary>
    /// fügt der Mailnachricht ein neues Attachment hinzu
    /// </summary>
    public void AddAttachment(string a_path)
    {
      if (string.IsNullOrEmpty(a_path))
        throw new ArgumentNullException(@"a_path");

      // Duplicate paths are skipped, so a file is attached only once; the comparison is exact and
      // case-sensitive.
      if (!m_attachments.Contains(a_path))
        m_attachments.Add(a_path);
    }

    /// <summary>
    /// Initialisiert die Felder
    /// </summary>
    public MailItem()
    {
    }

    private string m_subject = string.Empty;
    private string m_body = string.Empty;
    private string m_from = string.Empty;

    private StringDictionary m_headers =
      new StringDictionary();

    private StringCollection m_attachments =
      new StringCollection();
  } // MailItem
} // CALBEREL.Atlas.MessageStore
