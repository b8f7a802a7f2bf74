/*
 * Builds a CTI contact from the subject of the Outlook item in focus. In_Execute takes the subject
 * of the first selected item in the active explorer, or of the current item in the active
 * inspector, and hands it to Create_ContactCTI. That method parses a name, a company and a phone
 * number out of the text with plain index searches. Only the number is required, so a subject
 * without a usable number produces no callback. Tel_Token_Missing and Is_Number_Following locate
 * the phone token and check that a digit or '+' follows it. Errors are logged through
 * Out_Log_Error and swallowed, so callers only see a callback that never comes.
 */
using System.Linq;
using CALBEREL.Component.contracts.ControlCTI;
using CALBEREL.AddIn.Common;
using System.Text;
using System;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace AddinOutlookApp.CTI.CreateContacts
{
  internal class CreateContactsFromSubject
  {
    public const string LogPrefix = "AddinOutlookApp.CTI.CreateContactsFromSubject - ";
    const string Tel = "tel";
    const string PhoneNo = "phone no";
    /// <summary>
    /// Gap between the end of the phone token and the number, such as the '.' and the blank in
    /// 'Tel. 0711'.
    /// </summary>
    const int Blank_And_Dot_Length = 2;
    const int Not_Found = -1;
    /// <summary>
    /// Width of the one delimiter character that is skipped before a substring starts.
    /// </summary>
    const int Ignore_Symbol = 1;
    public event Action<string> Out_Log_Error;
    public event Action<string> Out_Log_Debug;

    //-------------------------------------------------------------------------
    public void In_Execute(GetAddressEntriesRequestSource a_requestSource, Action<ContactCTI> out_contact)
    {
      // The contact callback runs only if a subject was read and a number could be parsed;
      // otherwise nothing is reported.
      Get_Subject(a_requestSource, subject => { Create_ContactCTI(subject, out_contact); });
    }

    //-------------------------------------------------------------------------
    private void Get_Subject(GetAddressEntriesRequestSource a_requestSource, Action<string> out_subject)
    {
      Explorer olExplorer = null;
      Selection olSelectedItems = null;
      Inspector olInspector = null;

      string subject = string.Empty;
      try
      {
        if (a_requestSource == GetAddressEntriesRequestSource.Explorer)
        {
          olExplorer = AddinModule.CurrentInstance.OutlookApp.ActiveExplorer();
          if (olExplorer == null) return;

          olSelectedItems = olExplorer.Selection;
          if (olSelectedItems == null || olSelectedItems.Count == 0) return;

          // Outlook collections start at 1, so this is the first selected item; when several are
          // selected, only that one is examined.
          if (!Try_Get_Subject(olSelectedItems[1], out subject))
            return;
        }
        else // Inspector
        {
          olInspector = AddinModule.CurrentInstance.OutlookApp.ActiveInspector();
          if (olInspector == null) return;

          if (!Try_Get_Subject(olInspector.CurrentItem, out subject))
            return;
        }

        out_subject(subject);
      }
      catch (Exception ex)
      {
        Out_Log_Error?.Invoke(string.Format("{0}Get_Subject Exception: {1}", LogPrefix, ex));
      }
      finally
      {
        // This runs on the early returns too, so the references taken on either branch are handed
        // over for release on every path.
        ReleaseComObjectSafe.Execute(olExplorer, olInspector, olSelectedItems);
      }
    }

    //-------------------------------------------------------------------------
    private bool Try_Get_Subject(object a_obj, out string a_subject)
    {
      a_subject = String.Empty;
      bool found = false;
      MailItem mailItem = null;
      PostItem postItem = null;
      JournalItem journalItem = null;
      try
      { // In awaiting approval folder, post items (Posting to the contact folder) might be found...
        // Only mail, journal and post items with a non-null subject count; any other item type
        // leaves found false.
        if (null != (mailItem = a_obj as MailItem) && null != mailItem.Subject)
        {
          a_subject = mailItem.Subject;
          found = true;
        }
        else if (null != (journalItem = a_obj as JournalItem) && null != journalItem.Subject)
        {
          a_subject = journalItem.Subject;
          found = true;
        }
        else if (null != (postItem = a_obj as PostItem) && null != postItem.Subject)
        {
          a_subject = postItem.Subject;
          found = true;
        }
      }
      catch (Exception ex)
      {
        Out_Log_Error?.Invoke(string.Format("{0}Try_Get_Subject Exception: {1}", LogPrefix, ex));
      }
      finally
      {
        ReleaseComObjectSafe.Execute(mailItem, postItem, journalItem);
      }
      return found;
    }

    //-------------------------------------------------------------------------
    private void Create_ContactCTI(string a_subject, Action<ContactCTI> out_contactCTI)
    {
      try
      {
        string a_name = String.Empty;
        string a_company = string.Empty;
        string a_number = String.Empty;

        Try_Get_Name(a_subject, out a_name);
        Try_Get_Company(a_subject, out a_company);
        // Name and company keep their defaults when parsing fails, but a missing number ends the
        // method without calling out_contactCTI.
        if (!Try_Get_Number(a_subject, out a_number)) return;

        out_contactCTI(new ContactCTI { CNO10 = a_number, COMPANY = a_company, NAME = a_name });
      }
      catch (Exception ex)
      {
        Out_Log_Error?.Invoke(string.Format("{0} Create_ContactCTI Exception: {1}", LogPrefix, ex));
      }
    }

    //-----------------------------------------------------------------------------
    internal bool Try_Get_Name(string a_subject, out string a_name)
    {
      // Subjects ending in '[Voice]' take the voicemail path; all others are parsed as 'label:
      // name, company - Tel. number'.
      if (Is_Voice(a_subject))
        return Try_Get_Name_From_Voice(a_subject, out a_name);
      else
        return Try_Get_Name_Where_Subject_Ends_With_PhoneNr(a_subject, out a_name);
    }

    //-----------------------------------------------------------------------------
    private static bool Is_Voice(string a_subject)
    {
      return a_subject.EndsWith("[Voice]");
    }

    //-----------------------------------------------------------------------------
    internal bool Try_Get_Name_From_Voice(string a_subject, out string a_name)
    {
      // Starts with the generic caller text, so a failed parse still leaves a display name.
      a_name = ResX.Rbn_Menu_Dial_MenuItem_Anrufer;
      bool found = false;

      string voiceMail_From = ResX.Voicemail + " " + ResX.From;
      try
      {
        if (!a_subject.Contains(voiceMail_From)) return found;

        int pos = -1;
        string phoneToken = string.Empty;
        // Without a phone token followed by a number, the name is not parsed and the default
        // stays.
        if (Tel_Token_Missing(a_subject, out pos, out phoneToken)) return found;

        // Cuts as many characters as the prefix has from the start of the subject, so the prefix
        // is expected to open the subject.
        string len = a_subject.Substring(voiceMail_From.Length);
        // Starting one character in, this takes a length equal to the index of the first '[' and
        // splits that text at commas, so s[0] is the part before any comma.
        var s = len.Substring(Ignore_Symbol, len.IndexOf("[")).Split(',');
        if (s.Count() == 0) return found;
        // If the first piece starts with the token and its dot, for example 'tel.', there is no
        // caller name and the default is kept.
        if (s[0].ToLower().StartsWith(phoneToken + ".")) return found;

        a_name = s[0];
        found = true;
      }
      catch (Exception ex)
      {
        Out_Log_Error?.Invoke(string.Format("{0} Try_Get_Company_From_Voice Exception: {1}", LogPrefix, ex));
      }

      return found;
    }

    //-----------------------------------------------------------------------------
    private bool Try_Get_Name_Where_Subject_Ends_With_PhoneNr(string a_subject, out string a_name)
    {
      a_name = ResX.Rbn_Menu_Dial_MenuItem_Anrufer;
      bool found = false;

      // The name is the trimmed text between the first ':' and the first ','; 'Call: Smith, ACME -
      // Tel. 0711' gives 'Smith'.
      int pos = a_subject.IndexOf(":");
      if (Not_Found == pos) return found;

      int end_Pos = a_subject.IndexOf(",");
      // If the comma comes before the colon, the layout does not match and the default name is
      // kept.
      if (Not_Found == end_Pos
      || pos > end_Pos) return found;

      try
      {
        string name = a_subject.Substring(pos + Ignore_Symbol, end_Pos - (pos + Ignore_Symbol)).Trim();
        // An empty name still returns true, but a_name keeps the default caller text.
        if (name.Length > 0) a_name = name;
        found = true;
      }
      catch (Exception ex)
      {
        Out_Log_Error?.Invoke(string.Format("{0} Try_Get_Name_Where_Subject_Ends_With_PhoneNr Exception: {1}", LogPrefix, ex));
      }
      return found;
    }

    //-----------------------------------------------------------------------------
    internal bool Try_Get_Company(string a_subject, out string a_company)
    {
      a_company = string.Empty;
      bool found = false;
      // The company is the trimmed text between the first ',' and the first '-', which is 'ACME'
      // in the example above. A '-' before the comma, such as one in a hyphenated name, makes the
      // search fail.
      int begin = a_subject.IndexOf(",");
      if (Not_Found == begin) return found;

      int ende = a_subject.IndexOf("-");
      if (Not_Found == ende || begin > ende) return found;

      try
      {
        a_company = a_subject.Substring(begin + Ignore_Symbol, ende - (begin + Ignore_Symbol)).Trim();
        found = true;
      }
      catch (Exception ex)
      {
        Out_Log_Error?.Invoke(string.Format("{0} Try_Get_Company Exception: {1}", LogPrefix, ex));
      }
      return found;
    }

    //-----------------------------------------------------------------------------
    internal bool Try_Get_Number(string a_subject, out string a_number)
    {
      a_number = string.Empty;
      bool found = false;

      try
      {
        int pos = -1;
        string phoneToken = string.Empty;
        // Besides the check, this call supplies the token's position and which token matched, both
        // needed to find where the number starts.
        if (Tel_Token_Missing(a_subject, out pos, out phoneToken)) return found;

        // Skips the token, dot and blank, trims, then keeps leading digits and '+'. 'Tel. +49 711'
        // yields '+49', because the blank stops the scan.
        var number = a_subject.Substring(pos + phoneToken.Length + Blank_And_Dot_Length).Trim().TakeWhile(c =>
        {
          int i = -1; return int.TryParse(c.ToString(), out i) || c == '+';
        });
        if (number.Count() == 0) return found;

        StringBuilder strNumber = new StringBuilder();
        number.ToList().ForEach(c => strNumber.Append(c));

        a_number = strNumber.ToString();
        found = true;
      }
      catch (Exception ex)
      {
        Out_Log_Error?.Invoke(string.Format("{0} Try_Get_Number Exception: {1}", LogPrefix, ex));
      }
      return found;
    }

    //-----------------------------------------------------------------------------
    internal static bool Tel_Token_Missing(string a_subject, out int a_pos, out string a_tel_Token)
    {
      a_pos = Not_Found;
      string telToken = a_tel_Token = Tel;
      // Takes the last 'tel' in the lowercased subject, wherever it appears. It falls back to
      // 'phone no' only when no 'tel' exists at all; a 'tel' without a number after it does not
      // trigger the fallback.
      if (Not_Found == (a_pos = a_subject.ToLower().LastIndexOf(Tel)))
      {
        if (Not_Found == (a_pos = a_subject.ToLower().LastIndexOf(PhoneNo)))
          return true;
        telToken = PhoneNo;
        a_tel_Token = telToken;
      }
      // Reports the token as missing also when it exists but no digit or '+' follows it.
      return !Is_Number_Following(a_subject, telToken, a_pos);
    }

    //-----------------------------------------------------------------------------
    internal static bool Is_Number_Following(string a_subject, string a_telToken, int a_pos)
    {
      // In 'Tel. 0711' the token sits at 0; adding its length 3 and the gap 2 gives 5, the '0'. A
      // start past the end means nothing follows.
      int start = a_pos + a_telToken.Length + Blank_And_Dot_Length;
      if (start >= a_subject.Length) return false;
      string token = a_subject.Substring(start);

      // Text from '[' onward, such as the '[Voice]' trailer, is dropped before the test.
      int bracket = token.IndexOf('[');
      if (Not_Found != bracket)
        token = token.Substring(0, bracket);

      bool number_Following = false;
      int tmp = 0;
      bool first = true;
      // Only the first character is tested, because the flag turns off after one pass. It is not
      // trimmed, so a blank in that position means no number.
      token.ToList().ForEach(chr =>
      {
        if (first && (int.TryParse(chr.ToString(), out tmp) || chr == '+')) number_Following = true;
        first = false;
      });

      return number_Following;
    }
  }
}
