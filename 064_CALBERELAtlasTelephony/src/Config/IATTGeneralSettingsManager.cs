/*
 * Exposes global telephony settings as properties: an auto-config switch, line format templates
 * for user master, user and public lines with lists of available templates, a CCG switch, and PBX
 * log folder and retention settings.
 */
using System.Collections;

namespace CALBEREL.Atlas.Telephony.Config;

//----------------------------------------------------------------------------
// IATTGeneralSettingsManager
//
// General settings manager interface
//----------------------------------------------------------------------------
public interface IATTGeneralSettingsManager
{
	//----------------------------------------------------------------------
	// special config
	//----------------------------------------------------------------------

	bool AutoConfig { get;set; }
	/// <summary>
	/// Get-only list of templates, separate from the settable single template strings below.
	/// </summary>
	ArrayList UserLineFormatTemplates { get; }
	ArrayList PublicLineFormatTemplates { get; }

	string UserMasterLineFormatTemplate { get; set; }

	string UserLineFormatTemplate { get;set; }

	string PublicLineFormatTemplate { get;set; }
	
	bool CCGEnabled { get; set; }

#region logging config

	/// <summary>
	/// Get-only default, next to the settable PBXLogFolder below.
	/// </summary>
	string DefaultPBXLogFolder { get;} 

	string PBXLogFolder { get;set; }

	int PBXLogAutoDeleteAfterDays { get; set; }

#endregion
}
