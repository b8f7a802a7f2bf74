using System;
using System.Collections.Generic;
using System.Text;
using CALBEREL.Atlas.MessageStore.Extensions;

namespace CALBEREL.Atlas.MessageStore
{
  namespace MailTemplates
  {
    /// <summary>
    /// Bekannte Platzhalter / Mail Templates
    /// </summary>
    public class MailTemplateConsts
    {
      #region Bekannte Platzhalter / Mail Templates

      // Read-Only
      public const string Time = @"{Time}";
      /// <summary>
      /// Each group below lists alternative spellings of the same value; the bracketed XPCALL and
      /// XPANRUF forms sit beside the braced forms.
      /// </summary>
      public const string XPCALL_Time = @"[XPCALL_Time]";
      public const string XPANRUF_Zeit = @"[XPANRUF_Zeit]";

      // Read-Only
      public const string Date = @"{Date}";
      public const string XPCALL_Date = @"[XPCALL_Date]";
      public const string XPANRUF_Datum = @"[XPANRUF_Datum]";

      // Read-Only
      public const string XPCALL_Duration = @"[XPCALL_Duration]";
      public const string XPANRUF_Dauer = @"[XPANRUF_Dauer]";
      public const string CalledNumber = @"{CalledNumber}";
      public const string XPCALL_CalledParty = @"[XPCALL_CalledParty]";
      public const string XPCALL_Line = @"[XPCALL_Line]";

      // Read-Only
      public const string PartnerName = @"{PartnerName}";
      public const string XPCALL_Displayname = @"[XPCALL_Displayname]";

      // Read-Only
      public const string PartnerNumber = @"{PartnerNumber}";
      public const string XPANRUF_Rufnummer = @"[XPANRUF_Rufnummer]";
      public const string XPCALL_Callno = @"[XPCALL_Callno]";

      // Read-Only
      public const string Subject = @"{Subject}";
      public const string XPCALL_Forwarding = @"[XPCALL_Forwarding]";
      public const string XPANRUF_Weiterleitung = @"[XPANRUF_Weiterleitung]";

      // Read-Only
      public const string UserName = @"{UserName}";
      public const string LinkDescription = @"{LinkDescription}";

      // XPCALL_Note
      public const string XPCALL_Note = @"[XPCALL_Note]";
      public const string XPANRUF_Notiz = @"[XPANRUF_Notiz]";

      // XPCALL_Name
      public const string XPCALL_Name = @"[XPCALL_Name]";
      public const string XPANRUF_Name = @"[XPANRUF_Name]";
      public const string XPDB_Name = @"[XPDB_Name]";

      // XPCALL_Firstname
      public const string XPCALL_Firstname = @"[XPCALL_Firstname]";
      public const string XPANRUF_Vorname = @"[XPANRUF_Vorname]";
      public const string XPDB_Firstname = @"[XPDB_Firstname]";

      // XPDB_Title
      public const string XPDB_Title = @"[XPDB_Title]";

      // XPDB_Salutation
      public const string XPDB_Salutation = @"[XPDB_Salutation]";

      // XPDB_Company
      public const string XPDB_Company = @"[XPDB_Company]";
      public const string XPCALL_Company = @"[XPCALL_Company]";
      public const string XPANRUF_Firma = @"[XPANRUF_Firma]";
      public const string XPCALL_Company_Subject = @"[XPCALL_Company_Subject]";

      // XPDB_Company2
      public const string XPDB_Company2 = @"[XPDB_Company 2]";

      // XPDB_Department
      public const string XPDB_Department = @"[XPDB_Department]";
      public const string XPCALL_Department = @"[XPCALL_Department]";
      public const string XPANRUF_Abteilung = @"[XPANRUF_Abteilung]";

      // XPDB_Office_number
      public const string XPDB_Office_number = @"[XPDB_Office number]";

      // XPDB_Mobile_number
      public const string XPDB_Mobile_number = @"[XPDB_Mobile number]";

      // XPDB_Private_number
      public const string XPDB_Private_number = @"[XPDB_Private number]";

      // XPDB_Other_number1
      public const string XPDB_Other_number1 = @"[XPDB_Other number 1]";

      // XPDB_Fax
      public const string XPDB_Fax = @"[XPDB_Fax]";

      // XPDB_EMail
      public const string XPDB_EMail = @"[XPDB_E-Mail]";

      // XPCALL_AccountCode
      public const string XPCALL_AccountCode = @"[XPCALL_AccountCode]";

      // XPCALL_CustomerID
      public const string XPCALL_CustomerID = @"[XPCALL_CustomerID]";
      public const string XPDB_Customer_ID = @"[XPDB_Customer ID]";

      // XPDB_Website
      public const string XPDB_Website = @"[XPDB_Web site]";

      // XPDB_Street
      public const string XPDB_Street = @"[XPDB_Street]";

      // XPDB_Zip
      public const string XPDB_Zip = @"[XPDB_Zip]";

      // XPDB_City
      public const string XPDB_City = @"[XPDB_City]";

      // XPDB_Country
      public const string XPDB_Country = @"[XPDB_Country]";

      // XPDB_State
      public const string XPDB_State = @"[XPDB_State]";

      // XPDB_UserField1
      public const string XPDB_UserField1 = @"[XPDB_User Field 1]";

      // XPDB_UserField2
      public const string XPDB_UserField2 = @"[XPDB_User Field 2]";

      // XPDB_UserField3
      public const string XPDB_UserField3 = @"[XPDB_User Field 3]";

      // XPDB_UserField4
      public const string XPDB_UserField4 = @"[XPDB_User Field 4]";

      // Read-Only

      public const string RedirectionName = @"{RedirectionName}";
      public const string RedirectingNumber = @"{RedirectingNumber}";
      #endregion Bekannte Platzhalter / Mail Templates
    }

    #region Deklaration von MailTemplate

    /// <summary>
    /// Das MailTemplate bietet sich als Mailvorlage an mit einem Text sowie weiteren
    /// Platzhaltern.
    /// Auf Basis des Templates kann anhand einer Platzhalter-Dictionary eine MailItem-
    /// Mail erstellt werden mit gefüllten Platzhaltern.
    /// </summary>
    [Serializable]
    public class MailTemplate
    {
      public string Body { get; private set; }
      public string Subject { get; private set; }

      /// <summary>
      /// Initialisiert das Template
      /// </summary>
      /// <param name="a_body">der Text der MailNachricht (kann leer sein)</param>
      /// <param name="a_subject">Der Betreff der Nachricht (kann leer sein)</param>
      public MailTemplate( string a_body, string a_subject )
      {
        // Null becomes an empty string, so CreateMailItem can always build StringBuilders from
        // Body and Subject.
        Body = !string.IsNullOrEmpty( a_body ) ? a_body : string.Empty;
        Subject = !string.IsNullOrEmpty( a_subject ) ? a_subject : string.Empty;
      }

      /// <summary>
      /// Erstellt eine Mail in Textform anhand der im Template hinterlegten Elemente
      /// </summary>
      /// <param name="a_placeholderDict">Placeholder für das Template. Wenn NULL, findet keine Ersetzung
      /// der Text Platzhalter statt.</param>
      /// <returns>die erstellte Mail</returns>
      public MailItem CreateMailItem( IReadOnlyDictionary<string, string> a_placeholderDict )
      {
        // Erstelle Mailmessage anhand der Templateparameter
        MailItem mailMessage = new MailItem();

        // With a null dictionary, Subject and Body are copied unfilled.
        if (a_placeholderDict != null)
        {
          var sbSubject = new StringBuilder(Subject);
          var sbBody = new StringBuilder(Body);

          // Replacements run in dictionary order on text already substituted. A value that
          // contains a later key is replaced again.
          foreach (var pair in a_placeholderDict)
          {
            sbSubject.ReplaceIgnoreCase(pair.Key, pair.Value);
            sbBody.ReplaceIgnoreCase(pair.Key, pair.Value);
          }

          mailMessage.Subject = sbSubject.ToString();
          mailMessage.Body = sbBody.ToString();
        }
        else
        {
          mailMessage.Subject = Subject;
          mailMessage.Body = Body;
        }

        return mailMessage;
      }
    }
    #endregion Deklaration von MailTemplate
  }//MailTemplates
}
