/*
 * Carries the client-side directory configuration: delegates for formatting and hashing display
 * numbers, stripping dial prefixes and reading the country code, plus an Outlook contacts folder
 * flag. The constructor rejects a null delegate with ArgumentNullException, so after construction
 * all five are present. The admin config is the only optional part and can be set later.
 */
using System;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.Atlas.VDir.DirectorySearchClient
{
  public class VDClientConfig : VDCConfig
  {
    public Func<string, string> DisplayToHashCode { get; private set; }

    public Func<string, Tuple<string, string, string>> DisplayToDialable { get; private set; }

    public Func<string, enumCallNumberFormat, string> DisplayToDisplayFmt { get; private set; }

    public Func<string, bool, string> AutoStripExtDialPrefix { get; private set; }

    /// <summary>
    /// CountryCode is a delegate, so the code is read at each call rather than fixed when the
    /// config is built.
    /// </summary>
    public Func<string> CountryCode { get; private set; }

    public bool IsConnectToOutlookDefaultContactsFolder { get; private set; }

    /// <summary>
    /// Null until set from outside, unlike the delegates, so readers must allow for null.
    /// </summary>
    private IVDClientProcessConfig _vdirAdminConfig = null;

    public IVDClientProcessConfig VDirAdminConfig { get => _vdirAdminConfig; set => _vdirAdminConfig = value; }

    /// <summary>
    /// Each delegate is checked in order, and the first null one throws before any property is
    /// assigned.
    /// </summary>
    public VDClientConfig(VDCProvider a_provider, ATGuid a_id, string a_name, Func<string, string> a_displayToHashCode, Func<string, Tuple<string, string, string>> a_displayToDialable, Func<string, enumCallNumberFormat, string> a_displayToDisplayFmt, Func<string, bool, string> a_autoStripExtDialPrefix, Func<string> a_countryCode, bool a_isConnectToOutlookDefaultContactsFolder) : base(a_provider, a_id, a_name)
    {
      if (a_displayToHashCode == null)
      {
        throw new ArgumentNullException("Parameter 'DisplayToHashCode' is null");
      }

      if (a_displayToDialable == null)
      {
        throw new ArgumentNullException("Parameter 'DisplayToDialable' is null");
      }

      if (a_displayToDisplayFmt == null)
      {
        throw new ArgumentNullException("Parameter 'DisplayToDisplayFmt' is null");
      }

      if (a_autoStripExtDialPrefix == null)
      {
        throw new ArgumentNullException("Parameter 'AutostripExtDialPrefix' is null");
      }

      if (a_countryCode == null)
      {
        throw new ArgumentNullException("Parameter 'a_countryCode' is null");
      }

      DisplayToHashCode = a_displayToHashCode;
      DisplayToDialable = a_displayToDialable;
      DisplayToDisplayFmt = a_displayToDisplayFmt;
      AutoStripExtDialPrefix = a_autoStripExtDialPrefix;
      CountryCode = a_countryCode;
      IsConnectToOutlookDefaultContactsFolder = a_isConnectToOutlookDefaultContactsFolder;
    }
  }
}
