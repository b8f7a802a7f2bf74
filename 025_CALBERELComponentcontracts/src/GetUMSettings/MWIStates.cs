namespace CALBEREL.Component.contracts.GetUMSettings
{
	/// <summary>
	/// The indicator target state passed to IControlMWI.In_SetMWI.
	/// </summary>
	public enum MWIStates
	{
		On,
		Off,
		// Raised by the Outlook add-in when a voicemail is opened or voicemails are selected in the preview.
		Voice,
		HasMailsPreselected
	}
}
