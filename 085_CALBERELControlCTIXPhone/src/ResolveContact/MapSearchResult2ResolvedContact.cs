/*
 * Builds the ResolvedContact for a job once its caller has been found by a contact search.
 * In_Execute stores the search result and job in fields and fills the contact fields. When a full
 * name can be built, it also adds a body and a subject whose layout depends on the job Kind (Fax,
 * Sms, Voice; anything else gets the Fax layout). The body and subject helpers read the stored
 * fields, so they need In_Execute or the unit-test factory to have set them. The result is raised
 * from a finally block, so it is sent even when incomplete.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CALBEREL.Component.contracts.ControlCTI.ActionDlg;
using CALBEREL.Component.contracts.ControlCTI.ResolveSender;

namespace CALBEREL.ControlCTI.XPhone.ResolveContact
{
  internal class MapSearchResult2ResolvedContact
  {
    internal static MapSearchResult2ResolvedContact Create_4_UnitTest(ActionDlgSearchResult a_result, string a_fullName, Job a_job) { return new MapSearchResult2ResolvedContact(a_result, a_fullName, a_job); }
    /// <summary>
    /// Chains to the public constructor so the caption table exists before the test state is
    /// injected.
    /// </summary>
    private MapSearchResult2ResolvedContact(ActionDlgSearchResult a_result, string a_fullName, Job a_job) : this() { _searchResult = a_result; _fullName = a_fullName; _job = a_job; }

    #region Constructor

    public MapSearchResult2ResolvedContact()
    {
      _caption_2_FormatedCaption = new Dictionary<string, string>();
      var allCaptions = new List<string>()
      {
        ResX.Name,
        ResX.Company,
        ResX.Department,
        ResX.PhoneOffice,
        ResX.EMail,
        ResX.ReceptionTime,
        ResX.FaxNumber,
        ResX.StationID,
        ResX.DocPages,
        ResX.Period,
      };

      // Pads every caption to the length of the longest one so values line up in the body. For
      // example, with captions of 4 and 7 characters, the shorter one becomes its 4 characters
      // plus three spaces.
      int maxCaptionLength = 0;
      allCaptions.ForEach(x => { if (maxCaptionLength < x.Length) { maxCaptionLength = x.Length; } });
      // Keys are the unpadded captions; Dictionary.Add throws ArgumentException if two resource
      // captions are equal.
      allCaptions.ForEach(x => { _caption_2_FormatedCaption.Add(x, x.PadRight(maxCaptionLength)); });
    }

    #endregion

    #region Events

    public event Action<ResolvedContact> Out_ResolvedContact;
    public event Action<string> Out_Log_Error;

    #endregion

    #region Data

    private const string LogPrefix = "ControlCTI.XPhone.ActDlgSearchRes2ResolvedCnt - ";
    private ActionDlgSearchResult _searchResult;
    private Job _job;
    private string _fullName;
    private readonly Dictionary<string, string> _caption_2_FormatedCaption;

    #endregion

    
    #region In_...

    public void In_Execute(ActionDlgSearchResult a_searchResult, Job a_job)
    {
      _searchResult = a_searchResult;
      _job = a_job;
      _fullName = string.Empty;
      ResolvedContact resolvedContact = new ResolvedContact();

      // The finally block raises Out_ResolvedContact even when a step throws; the exception then
      // still propagates to the caller.
      try
      {
        resolvedContact.EntryId = a_job.EntryId;
        resolvedContact.StoreId = a_job.StoreId;
        resolvedContact.Vorname = a_searchResult.Contact.XPDB_Vorname;
        resolvedContact.Firma = a_searchResult.Contact.XPDB_Firma;
        resolvedContact.Abteilung = a_searchResult.Contact.XPDB_Abteilung;
        resolvedContact.EMail = a_searchResult.Contact.XPDB_EMail;
        resolvedContact.Rufnummer_Dienst = a_searchResult.Contact.XPDB_Rufnummer_Dienst;
        resolvedContact.FullName = Get_FullName();
        // Without any name part, Body and Subject stay at their defaults, but the finally block
        // still raises the partial contact.
        if (string.IsNullOrEmpty(resolvedContact.FullName)) { return; }

        // Must be set before Get_Subject, which reads _fullName.
        _fullName = resolvedContact.FullName;
        resolvedContact.Body = Get_Body();
        resolvedContact.Subject = Get_Subject();
      }
      finally { Out_ResolvedContact(resolvedContact); }
    }

    #endregion

    #region Get_FullName

    /// <summary>
    /// Joins the non-empty parts Name, Vorname, Firma and Abteilung with ", ". The lambdas share
    /// the local addComma, so a separator precedes every part after the first one written. Example:
    /// Name "A", an empty Vorname and Firma "B" give "A, B"; if all parts are empty the result is
    /// an empty string.
    /// </summary>
    internal string Get_FullName()
    {
      bool addComma = false;
      StringBuilder fullName = new StringBuilder();
      Append(fullName, _searchResult.Contact.XPDB_Name, () => { return addComma; }, x => { addComma = x; });
      Append(fullName, _searchResult.Contact.XPDB_Vorname, () => { return addComma; }, x => { addComma = x; });
      Append(fullName, _searchResult.Contact.XPDB_Firma, () => { return addComma; }, x => { addComma = x; });
      Append(fullName, _searchResult.Contact.XPDB_Abteilung, () => { return addComma; }, x => { addComma = x; });
      return fullName.ToString();
    }

    #region Append

    /// <summary>
    /// Skips null or empty values without touching the comma flag, so gaps produce no doubled
    /// separators.
    /// </summary>
    private static void Append(StringBuilder a_output, string a_val, Func<bool> a_addCommaRequired, Action<bool> a_SetAddComma)
    {
      if (string.IsNullOrEmpty(a_val)) { return; }
      if (a_addCommaRequired()) { a_output.Append(", "); }
      a_output.Append(a_val);
      a_SetAddComma(true);
    }

    #endregion

    #endregion

    #region Get_Body

    private string Get_Body()
    {
      switch (_job.Kind)
      {
        case "Fax": return Get_Body_Fax();
        case "Sms": return Get_Body_Sms();
        case "Voice": return Get_Body_Voice();
        // Any Kind other than the three known values, including an empty one, gets the fax layout.
        default: return Get_Body_Fax();
      }
    }

    #region Get_Body...

    /// <summary>
    /// Each section ends with a line break except the final page count, so the fax body has no
    /// trailing newline.
    /// </summary>
    internal string Get_Body_Fax()
    {
      StringBuilder body = new StringBuilder();

      Add_2_Body_Name(body);
      Add_2_Body_Company(body);
      Add_2_Body_Department(body);
      Add_2_Body_PhoneOffice(body);
      Add_2_Body_EMail(body);
      Add_2_Body_FaxNumber(body);
      Add_2_Body_StationId(body);
      Add_2_Body_ReceptionTime(body);
      Add_2_Body_DocPages(body);
      return body.ToString();
    }


    internal string Get_Body_Sms()
    {
      StringBuilder body = new StringBuilder();

      Add_2_Body_Name(body);
      Add_2_Body_Company(body);
      Add_2_Body_PhoneOffice(body);
      Add_2_Body_EMail(body);
      Add_2_Body_ReceptionTime(body);
      return body.ToString();
    }

    /// <summary>
    /// Reception time is written without a line break so the period follows on the same line.
    /// </summary>
    internal string Get_Body_Voice()
    {
      StringBuilder body = new StringBuilder();

      Add_2_Body_Name(body);
      Add_2_Body_Company(body);
      Add_2_Body_Department(body);
      Add_2_Body_PhoneOffice(body);
      Add_2_Body_EMail(body);
      Add_2_Body_ReceptionTime(body, false);
      Add_2_Body_Period(body);
      return body.ToString();
    }

    private void Add_2_Body_Name(StringBuilder a_body)
    {
      // Every body starts with an empty line because this section is called first in each layout.
      a_body.AppendLine();
      a_body.Append(_caption_2_FormatedCaption[ResX.Name]);
      a_body.Append(_searchResult.Contact.XPDB_Vorname);
      a_body.Append(" ");
      a_body.AppendLine(_searchResult.Contact.XPDB_Name);
    }

    private void Add_2_Body_Company(StringBuilder a_body)
    {
      a_body.Append(_caption_2_FormatedCaption[ResX.Company]);
      a_body.AppendLine(_searchResult.Contact.XPDB_Firma);
    }

    private void Add_2_Body_Department(StringBuilder a_body)
    {
      a_body.Append(_caption_2_FormatedCaption[ResX.Department]);
      a_body.AppendLine(_searchResult.Contact.XPDB_Abteilung);
    }

    private void Add_2_Body_PhoneOffice(StringBuilder a_body)
    {
      a_body.Append(_caption_2_FormatedCaption[ResX.PhoneOffice]);
      a_body.Append(" tel:");
      // Spaces are stripped from the office number after the " tel:" prefix; for example, "12 34"
      // becomes " tel:1234". A null number throws here.
      a_body.AppendLine(_searchResult.Contact.XPDB_Rufnummer_Dienst.Replace(" ", string.Empty));
    }

    private void Add_2_Body_EMail(StringBuilder a_body)
    {
      a_body.Append(_caption_2_FormatedCaption[ResX.EMail]);
      a_body.AppendLine(_searchResult.Contact.XPDB_EMail);
    }

    private void Add_2_Body_ReceptionTime(StringBuilder a_body)
    {
      Add_2_Body_ReceptionTime(a_body, true);
    }

    /// <summary>
    /// With a_appendLine false, the time is followed by a space instead of a newline. Date and time
    /// are formatted by ProcessDateTime, and any formatting exceptions are logged through
    /// Out_Log_Error.
    /// </summary>
    private void Add_2_Body_ReceptionTime(StringBuilder a_body, bool a_appendLine)
    {
      a_body.Append(_caption_2_FormatedCaption[ResX.ReceptionTime]);
      a_body.Append(ProcessDateTime.Format_LocalShortDate(_job.Date, ex => { Out_Log_Error($"{LogPrefix}To_Local_Short_Date '{_job.Date}' Exception: {ex}"); }));
      a_body.Append(" ");
      if (a_appendLine) { a_body.AppendLine(ProcessDateTime.Format_LocalTime(_job.Time, ex => { Out_Log_Error($"{LogPrefix}To_Local_Time '{_job.Time}' Exception: {ex}"); })); }
      else { a_body.Append(ProcessDateTime.Format_LocalTime(_job.Time, ex => { Out_Log_Error($"{LogPrefix}To_Local_Time '{_job.Time}' Exception: {ex}"); })); a_body.Append(" "); }
    }

    private void Add_2_Body_FaxNumber(StringBuilder a_body)
    {
      a_body.Append(_caption_2_FormatedCaption[ResX.FaxNumber]);
      a_body.AppendLine(_job.CallerNumber);
    }

    private void Add_2_Body_StationId(StringBuilder a_body)
    {
      a_body.Append(_caption_2_FormatedCaption[ResX.StationID]);
      a_body.AppendLine(_job.CallerId);
    }

    private void Add_2_Body_DocPages(StringBuilder a_body)
    {
      a_body.Append(_caption_2_FormatedCaption[ResX.DocPages]);
      a_body.Append(_job.DocPages);
    }

    private void Add_2_Body_Period(StringBuilder a_body)
    {
      // The raw, unpadded caption is used here, as it continues the reception-time line.
      a_body.Append(ResX.Period);
      a_body.Append(ProcessDateTime.Format_Period(_job.Period, ex => { Out_Log_Error($"{LogPrefix}Format_Period '{_job.Period}' Exception: {ex}"); }));
    }

    #endregion

    #endregion

    #region Get_Subject

    private string Get_Subject()
    {
      switch (_job.Kind)
      {
        case "Fax": return Get_Subject_Fax();
        case "Sms": return Get_Subject_Sms();
        case "Voice": return Get_Subject_Voice();
        default: return Get_Subject_Fax();
      }
    }

    #region Get_Subject...

    /// <summary>
    /// When the normalized CallerNumber and CallerId match, only CallerId is shown. Otherwise
    /// CallerId (if non-empty) and CallerNumber both appear. Example: CallerId "X" and a number
    /// that normalizes differently give "..., X, &lt;number&gt; [Fax]"; an empty CallerId gives
    /// just the number.
    /// </summary>
    internal string Get_Subject_Fax()
    {
      StringBuilder subject = new StringBuilder();

      subject.Append(ResX.Fax);
      subject.Append(" ");
      subject.Append(ResX.From);
      subject.Append(" ");
      subject.Append(_fullName);
      subject.Append(", ");
      if (NormalizeNumber.In_Execute(_job.CallerNumber) == NormalizeNumber.In_Execute(_job.CallerId)) { subject.Append(_job.CallerId); }
      else
      {
        if (!string.IsNullOrEmpty(_job.CallerId))
        {
          subject.Append(_job.CallerId);
          subject.Append(", ");
        }

        subject.Append(_job.CallerNumber);
      }

      subject.Append(" [Fax]");
      return subject.ToString();
    }

    /// <summary>
    /// Voice and Sms subjects differ only in the leading caption and the bracketed tag; neither
    /// uses CallerId.
    /// </summary>
    internal string Get_Subject_Voice()
    {
      StringBuilder subject = new StringBuilder();

      subject.Append(ResX.Voicemail);
      subject.Append(" ");
      subject.Append(ResX.From);
      subject.Append(" ");
      subject.Append(_fullName);
      subject.Append(", ");
      subject.Append(ResX.Tel);
      subject.Append(" ");
      subject.Append(_job.CallerNumber);
      subject.Append(" [Voice]");
      return subject.ToString();
    }

    internal string Get_Subject_Sms()
    {
      StringBuilder subject = new StringBuilder();

      subject.Append(ResX.SMS);
      subject.Append(" ");
      subject.Append(ResX.From);
      subject.Append(" ");
      subject.Append(_fullName);
      subject.Append(", ");
      subject.Append(ResX.Tel);
      subject.Append(" ");
      subject.Append(_job.CallerNumber);
      subject.Append(" [Sms]");
      return subject.ToString();
    }

    #endregion

    #endregion
  }
}
