using CALBEREL.Atlas;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Component.contracts.ControlCTI.ResolveSender;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CALBEREL.ControlCTI.XPhone.ResolveContact
{
	/// <summary>
	/// Mappt das Suchergebnis von VDir auf das Ergebnis der Komponente ResolveSender.
	/// </summary>
	internal class MapVdcContact2ResolvedContact
	{
		private const string LogPrefix = "ControlCTI.XPhone.ActDlgSearchRes2ResolvedCnt - ";

		#region Ereignisse

		/// <summary>
		/// Gibt eine Fehlermeldung aus.
		/// </summary>
		public event Action<string> Out_Log_Error;

		#endregion Ereignisse

		#region Felder

		/// <summary>
		/// Ergebnis der Suche im VDir.
		/// </summary>
		private VDCSearchResponse _searchResult;

		/// <summary>
		/// Der Auftrag zu dem die Kontaktsuche aufgerufen wurde.
		/// </summary>
		private Job _job;

		private string _fullName;

		/// <summary>
		/// Ordnet der Caption das mit Leerzeichen aufgefüllte _caption zu.
		/// </summary>
		private Dictionary<string, string> _caption_2_FormatedCaption;

		#endregion Felder

		#region Konstruktoren

		/// <summary>
		/// Initialisiert eine neue Instanz der <see cref="MapVdcContact2ResolvedContact"/> Klasse.
		/// </summary>
		/// <param name="a_result">Ergebnis der Suche im VDir.</param>
		/// <param name="a_fullName">Formatierter Name.</param>
		/// <param name="a_job">Der Auftrag zu dem die Kontaktsuche aufgerufen wurde.</param>
		private MapVdcContact2ResolvedContact(VDCSearchResponse a_result, string a_fullName, Job a_job) : this()
		{
			this._searchResult = a_result;
			this._fullName = a_fullName;
			this._job = a_job;
		}

		/// <summary>
		/// The public constructor builds the padded caption table once; In_Execute rebuilds it
		/// again before use.
		/// </summary>
		public MapVdcContact2ResolvedContact()
		{
			this._caption_2_FormatedCaption = new Dictionary<string, string>();

			var captions = new List<string>
			{
			  ResX.Name
			  ,ResX.Company 
			  ,ResX.Department 
			  ,ResX.PhoneOffice 
			  ,ResX.EMail  
			  ,ResX.ReceptionTime
			  ,ResX.FaxNumber
			  ,ResX.StationID
			  ,ResX.DocPages
			  ,ResX.Period
			};

			int longestCaptionLength = 0;
			captions.ForEach(x =>
			{
				if (longestCaptionLength < x.Length)
				{
					longestCaptionLength = x.Length;
				}
			});

			captions.ForEach(x =>
			{
				this._caption_2_FormatedCaption.Add(x, x.PadRight(longestCaptionLength));
			});
		}

		#endregion Konstruktoren

		#region Methoden

		/// <summary>
		/// Erstellt aus dem Suchergebnis im VDir den aufgelösten Kontakt.
		/// </summary>
		/// <param name="a_searchResult">Ergebnis der Suche im VDir.</param>
		/// <param name="a_job">Der Auftrag zu dem die Kontaktsuche aufgerufen wurde.</param>
		public ResolvedContact In_Execute(VDCSearchResponse a_searchResult, Job a_job)
		{
			// In_Execute overwrites the search result, job and name on every call, so one instance
			// can be reused but not shared between concurrent calls. Only the first contact of the
			// search result is mapped; an empty Contacts list makes First() throw, which the catch
			// below turns into a logged error and a null result.
			this._searchResult = a_searchResult;
			this._job = a_job;
			this._fullName = string.Empty;
			var result = new ResolvedContact();
			try
			{
				result.EntryId = a_job.EntryId;
				result.StoreId = a_job.StoreId;
				result.Vorname = a_searchResult.Contacts.First().FirstName == null ? "" : a_searchResult.Contacts.First().FirstName.GetValueOrDefault("", VDCStringDisplay.Default);
				result.Firma = a_searchResult.Contacts.First().Company == null ? "" : a_searchResult.Contacts.First().Company.GetValueOrDefault("", VDCStringDisplay.Default);
				result.Abteilung = a_searchResult.Contacts.First().Department == null ? "" : a_searchResult.Contacts.First().Department.GetValueOrDefault("", VDCStringDisplay.Default);
				result.EMail = a_searchResult.Contacts.First().EMail1 == null ? "" : a_searchResult.Contacts.First().EMail1.GetValueOrDefault().ToString();
				result.Rufnummer_Dienst = a_searchResult.Contacts.First().CnoCompany == null ? "" : a_searchResult.Contacts.First().CnoCompany.GetValueOrDefault().ToString();
				result.Nachname = a_searchResult.Contacts.First().Name == null ? "" : a_searchResult.Contacts.First().Name.GetValueOrDefault("", VDCStringDisplay.Default).ToString();

				result.FullName = this.Get_FullName();
				if (string.IsNullOrEmpty(result.FullName))
				{
					// A contact with no last name, first name, company or department yields no
					// record at all, so the caller gets null both for this case and for any
					// exception.
					return null;
				}

				// The subject builders read _fullName, so it must be set before Get_Subject runs.
				this._fullName = result.FullName;
				// The caption table is rebuilt per call so padding follows the current ResX
				// values; every caption looked up by the Add_2_Body methods must be in this list,
				// or the dictionary indexer throws and the whole record is lost.
				this._caption_2_FormatedCaption = new Dictionary<string, string>();

				var captions = new List<string>
				{
					ResX.Name
				  ,ResX.Company 
				  ,ResX.Department 
				  ,ResX.PhoneOffice 
				  ,ResX.EMail  
				  ,ResX.ReceptionTime
				  ,ResX.FaxNumber
				  ,ResX.StationID
				  ,ResX.DocPages
				  ,ResX.Period
				};

				// Captions are padded to the longest one so the values line up in one column; with
				// captions "Name" and "Company", "Name" becomes "Name   " (4 chars padded to 7).
				int longestCaptionLength = 0;
				captions.ForEach(x =>
				{
					if (longestCaptionLength < x.Length)
					{
						longestCaptionLength = x.Length;
					}
				});

				captions.ForEach(x =>
				{
					this._caption_2_FormatedCaption.Add(x, x.PadRight(longestCaptionLength));
				});

				// Body and subject both branch on _job.Kind and need the search result, the job
				// and the padded captions set above.
				result.Body = this.Get_Body();
				result.Subject = this.Get_Subject();

				return result;
			}
			catch (Exception ex)
			{
				// Out_Log_Error is invoked without a null check, so a subscriber must be attached
				// before In_Execute is called.
				this.Out_Log_Error(ex.ToString());
			}
			return null;
		}

		/// <summary>
		/// Generiert einen formatierten Namen über die im VDir verfügbaren Nachname, Vorname, Firma und Abteilung.
		/// </summary>
		/// <returns>Formatierter Name.</returns>
		internal string Get_FullName()
		{
			// Joins last name, first name, company and department with ", ", skipping empty parts,
			// so no leading or doubled commas appear; e.g. "Doe", "", "Acme", "" gives "Doe,
			// Acme".
			bool addComma = false;
			var output = new StringBuilder();

			Append(output, this._searchResult.Contacts.First().Name == null ? "" : this._searchResult.Contacts.First().Name.GetValueOrDefault("", VDCStringDisplay.Default), () => addComma, x => addComma = x);
			Append(output, this._searchResult.Contacts.First().FirstName == null ? "" : this._searchResult.Contacts.First().FirstName.GetValueOrDefault("", VDCStringDisplay.Default), () => addComma, x => addComma = x);
			Append(output, this._searchResult.Contacts.First().Company == null ? "" : this._searchResult.Contacts.First().Company.GetValueOrDefault("", VDCStringDisplay.Default), () => addComma, x => addComma = x);
			Append(output, this._searchResult.Contacts.First().Department == null ? "" : this._searchResult.Contacts.First().Department.GetValueOrDefault("", VDCStringDisplay.Default), () => addComma, x => addComma = x);
			return output.ToString();
		}

		private static void Append(StringBuilder a_output, string a_val, Func<bool> a_addCommaRequired, Action<bool> a_SetAddComma)
		{
			// Empty values neither append text nor switch on the comma flag, so the separator only
			// goes between two non-empty parts.
			if (string.IsNullOrEmpty(a_val)) return;

			if (a_addCommaRequired())
			{
				a_output.Append(", ");
			}
			a_output.Append(a_val);
			a_SetAddComma(true);
		}

		/// <summary>
		/// Erstellt den Body der E-Mail mit den von VDir abgefragten Daten.
		/// </summary>
		/// <returns>Der Body der E-Mail.</returns>
		private string Get_Body()
		{
			// Kind is matched case-sensitively; any other or null value falls back to the fax
			// layout.
			switch (this._job.Kind)
			{
				case "Fax":
					{
						return this.Get_Body_Fax();
					}
				case "Sms":
					{
						return this.Get_Body_Sms();
					}
				case "Voice":
					{
						return this.Get_Body_Voice();
					}
				default:
					{
						return this.Get_Body_Fax();
					}
			}
		}

		/// <summary>
		/// Erstellt den Body der E-Mail mit den von VDir abgefragten Daten. Spezifisch für Faxe.
		/// </summary>
		/// <returns>Der Body der E-Mail.</returns>
		internal string Get_Body_Fax()
		{
			// Doc pages come last and are appended without a line break, so the fax body ends
			// without a trailing newline.
			var result = new StringBuilder();
			this.Add_2_Body_Name(result);
			this.Add_2_Body_Company(result);
			this.Add_2_Body_Department(result);
			this.Add_2_Body_PhoneOffice(result);
			this.Add_2_Body_EMail(result);
			this.Add_2_Body_FaxNumber(result);
			this.Add_2_Body_StationId(result);
			this.Add_2_Body_ReceptionTime(result);
			this.Add_2_Body_DocPages(result);
			return result.ToString();
		}

		internal string Get_Body_Sms()
		{
			var result = new StringBuilder();
			this.Add_2_Body_Name(result);
			this.Add_2_Body_Company(result);
			this.Add_2_Body_PhoneOffice(result);
			this.Add_2_Body_EMail(result);
			this.Add_2_Body_ReceptionTime(result);
			return result.ToString();
		}

		internal string Get_Body_Voice()
		{
			var result = new StringBuilder();
			this.Add_2_Body_Name(result);
			this.Add_2_Body_Company(result);
			this.Add_2_Body_Department(result);
			this.Add_2_Body_PhoneOffice(result);
			this.Add_2_Body_EMail(result);
			// For voicemail the reception time stays on the same line so the period follows it
			// directly.
			this.Add_2_Body_ReceptionTime(result, false);
			this.Add_2_Body_Period(result);
			return result.ToString();
		}

		/// <summary>
		/// Fügt Vor- und Nachnamen an den Body der E-Mail an.
		/// </summary>
		/// <param name="a_body">Body der e-Mail.</param>
		private void Add_2_Body_Name(StringBuilder a_body)
		{
			// The leading empty line separates the block from whatever precedes the body.
			a_body.AppendLine();
			a_body.Append(this._caption_2_FormatedCaption[ResX.Name]);
			a_body.Append(this._searchResult.Contacts.First().FirstName == null ? "" : this._searchResult.Contacts.First().FirstName.GetValueOrDefault("", VDCStringDisplay.Default));
			// The space is written even when both name parts are empty.
			a_body.Append(" ");
			a_body.AppendLine(this._searchResult.Contacts.First().Name == null ? "" : this._searchResult.Contacts.First().Name.GetValueOrDefault("", VDCStringDisplay.Default));
		}

		/// <summary>
		/// Fügt die Firma an den Body der E-Mail an.
		/// </summary>
		/// <param name="a_body">Body der e-Mail.</param>
		private void Add_2_Body_Company(StringBuilder a_body)
		{
			a_body.Append(this._caption_2_FormatedCaption[ResX.Company]);
			a_body.AppendLine(this._searchResult.Contacts.First().Company == null ? "" : this._searchResult.Contacts.First().Company.GetValueOrDefault("", VDCStringDisplay.Default));
		}

		/// <summary>
		/// Fügt die Abteilung an den Body der E-Mail an.
		/// </summary>
		/// <param name="a_body">Body der e-Mail.</param>
		private void Add_2_Body_Department(StringBuilder a_body)
		{
			a_body.Append(this._caption_2_FormatedCaption[ResX.Department]);
			a_body.AppendLine(this._searchResult.Contacts.First().Department == null ? "" : this._searchResult.Contacts.First().Department.GetValueOrDefault("", VDCStringDisplay.Default));
		}

		/// <summary>
		/// Fügt die Telefonnummer an den Body der E-Mail an.
		/// </summary>
		/// <param name="a_body">Body der e-Mail.</param>
		private void Add_2_Body_PhoneOffice(StringBuilder a_body)
		{
			a_body.Append(this._caption_2_FormatedCaption[ResX.PhoneOffice]);
			// This extra space puts the phone number one column further right than the other
			// values.
			a_body.Append(" ");
			// Spaces are stripped from the phone number in the body, while Rufnummer_Dienst on the
			// record keeps them.
			a_body.AppendLine(this._searchResult.Contacts.First().CnoCompany == null ? "" : this._searchResult.Contacts.First().CnoCompany.GetValueOrDefault().ToString().Replace(" ", ""));
		}

		/// <summary>
		/// Fügt die E-Mail Adresse an den Body der E-Mail an.
		/// </summary>
		/// <param name="a_body">Body der e-Mail.</param>
		private void Add_2_Body_EMail(StringBuilder a_body)
		{
			a_body.Append(this._caption_2_FormatedCaption[ResX.EMail]);
			a_body.AppendLine(this._searchResult.Contacts.First().EMail1 == null ? "" : this._searchResult.Contacts.First().EMail1.GetValueOrDefault().ToString());
		}

		/// <summary>
		/// Fügt den Zeitpunkt an den Body der E-Mail an.
		/// </summary>
		/// <param name="a_body">Body der e-Mail.</param>
		private void Add_2_Body_ReceptionTime(StringBuilder a_body)
		{
			this.Add_2_Body_ReceptionTime(a_body, true);
		}

		/// <summary>
		/// Fügt den Zeitpunkt an den Body der E-Mail an oder fügt ihn mit Leerzeichen ab.
		/// </summary>
		/// <param name="a_body">Body der e-Mail.</param>
		/// <param name="a_appendLine">Wenn nicht wahr, wird hinter der Zeitpunkt ein Leerzeichen gefügt, ansonsten wird es mit <see cref="StringBuilder.AppendLine()"/> abgeschlossen.</param>
		private void Add_2_Body_ReceptionTime(StringBuilder a_body, bool a_appendLine)
		{
			a_body.Append(this._caption_2_FormatedCaption[ResX.ReceptionTime]);
			a_body.Append(ProcessDateTime.Format_LocalShortDate(this._job.Date, ex => this.Out_Log_Error($"{LogPrefix}To_Local_Short_Date '{this._job.Date}' Exception: {ex}")));
			// Date and time are separated by a space; the local-UTC difference, when present, is
			// followed by a space as well, so the line can end in trailing blanks.
			a_body.Append(" ");
			// With a_appendLine true the newline comes after the time but before the UTC
			// difference, so the difference starts the next line.
			if (a_appendLine)
			{
				a_body.AppendLine(ProcessDateTime.Format_LocalTime(this._job.Time, ex => this.Out_Log_Error($"{LogPrefix}To_Local_Time '{this._job.Time}' Exception: {ex}")));
			}
			else
			{
				a_body.Append(ProcessDateTime.Format_LocalTime(this._job.Time, ex => this.Out_Log_Error($"{LogPrefix}To_Local_Time '{this._job.Time}' Exception: {ex}")));
				a_body.Append(" ");
			}

			// Conversion errors are reported through Out_Log_Error via the callbacks rather than
			// thrown from here.
			var diffLocalUTC = ProcessDateTime.DifferenceLocalToUTC(this._job.Date, this._job.Time, ex => this.Out_Log_Error($"{LogPrefix}DifferenceLocalToUTC '{this._job.Date} {this._job.Time}' Exception: {ex}"));
			if (!string.IsNullOrEmpty(diffLocalUTC))
			{
				a_body.Append(diffLocalUTC);
				a_body.Append(" ");
			}
		}

		/// <summary>
		/// Fügt die aufrufende Rufnummer an den Body der E-Mail an.
		/// </summary>
		/// <param name="a_body">Body der e-Mail.</param>
		private void Add_2_Body_FaxNumber(StringBuilder a_body)
		{
			a_body.Append(this._caption_2_FormatedCaption[ResX.FaxNumber]);
			a_body.AppendLine(this._job.CallerNumber);
		}

		/// <summary>
		/// Fügt die Station-Id an den Body der E-Mail an.
		/// </summary>
		/// <param name="a_body">Body der e-Mail.</param>
		private void Add_2_Body_StationId(StringBuilder a_body)
		{
			a_body.Append(this._caption_2_FormatedCaption[ResX.StationID]);
			a_body.AppendLine(this._job.CallerId);
		}

		/// <summary>
		/// Fügt die Anzahl der Fax-Seiten an den Body der E-Mail an.
		/// </summary>
		/// <param name="a_body">Body der e-Mail.</param>
		private void Add_2_Body_DocPages(StringBuilder a_body)
		{
			a_body.Append(this._caption_2_FormatedCaption[ResX.DocPages]);
			a_body.Append(this._job.DocPages);
		}

		/// <summary>
		/// Fügt die Anrufdauer an den Body der E-Mail an.
		/// </summary>
		/// <param name="a_body">Body der e-Mail.</param>
		private void Add_2_Body_Period(StringBuilder a_body)
		{
			// The period caption is written unpadded, unlike the other captions, because it
			// follows the reception time on the same line.
			a_body.Append(ResX.Period);
			a_body.Append(" ");
			a_body.Append(ProcessDateTime.Format_Period(this._job.Period, ex => this.Out_Log_Error($"{LogPrefix}Format_Period '{this._job.Period}' Exception: {ex}")));
		}

		/// <summary>
		/// Erstellt das Subject der E-Mail mit den von VDir abgefragten Daten.
		/// </summary>
		/// <returns>Der Subject der E-Mail.</returns>
		private string Get_Subject()
		{
			switch (this._job.Kind)
			{
				case "Fax":
					{
						return this.Get_Subject_Fax();
					}
				case "Sms":
					{
						return this.Get_Subject_Sms();
					}
				case "Voice":
					{
						return this.Get_Subject_Voice();
					}
				default:
					{
						return this.Get_Subject_Fax();
					}
			}
		}

		/// <summary>
		/// Erstellt das Subject der E-Mail mit den von VDir abgefragten Daten. Spezifisch für Faxe.
		/// </summary>
		/// <returns>Der Subject der E-Mail.</returns>
		internal string Get_Subject_Fax()
		{
			var result = new StringBuilder();
			result.Append(ResX.Fax);
			result.Append(" ");
			result.Append(ResX.From);
			result.Append(" ");
			result.Append(this._fullName);
			result.Append(", ");
			// When caller number and station id normalise to the same value only the station id is
			// shown, to avoid listing the number twice; otherwise the station id, if present,
			// comes first, followed by the caller number.
			if (NormalizeNumber.In_Execute(this._job.CallerNumber) == NormalizeNumber.In_Execute(this._job.CallerId))
			{
				result.Append(this._job.CallerId);
			}
			else
			{
				if (!string.IsNullOrEmpty(this._job.CallerId))
				{
					result.Append(this._job.CallerId);
					result.Append(", ");
				}
				result.Append(this._job.CallerNumber);
			}
			// The bracketed kind tag is a fixed literal, unlike the localised ResX prefix at the
			// start of the subject.
			result.Append(" [Fax]");
			return result.ToString();
		}

		internal string Get_Subject_Voice()
		{
			var result = new StringBuilder();
			result.Append(ResX.Voicemail);
			result.Append(" ");
			result.Append(ResX.From);
			result.Append(" ");
			result.Append(this._fullName);
			result.Append(", ");
			result.Append(ResX.Tel);
			result.Append(" ");
			result.Append(this._job.CallerNumber);
			result.Append(" [Voice]");
			return result.ToString();
		}

		internal string Get_Subject_Sms()
		{
			var result = new StringBuilder();
			result.Append(ResX.SMS);
			result.Append(" ");
			result.Append(ResX.From);
			result.Append(" ");
			result.Append(this._fullName);
			result.Append(", ");
			result.Append(ResX.Tel);
			result.Append(" ");
			result.Append(this._job.CallerNumber);
			result.Append(" [Sms]");
			return result.ToString();
		}

		#endregion Methoden
	}
}
