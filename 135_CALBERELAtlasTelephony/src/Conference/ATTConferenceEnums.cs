namespace CALBEREL.Atlas.Telephony.Conference
{
  /// <summary>
  /// How a conference room is created by a setup request (option of the request).
  /// </summary>
  internal enum enumConferenceCreateMode
  {
    Standalone,
  }

  /// <summary>
  /// What a setup request does with an existing room (option "SetupConferenceMode").
  /// </summary>
  internal enum enumSetupConferenceMode
  {
    SETUP_CONF_MODE_ADD_ONLY,
    SETUP_CONF_MODE_OUTCALL,
  }
}
