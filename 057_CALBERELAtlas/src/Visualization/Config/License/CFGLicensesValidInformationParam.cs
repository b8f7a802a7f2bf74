/*
 * Serializable bundle of license validity data for display: groups with license errors keyed by
 * ATGuid, the first invalid day, a DataSet of validity rows, and package info and warning texts.
 * It also holds the Up2Date validity and its date, VDir warnings and the HasWebApiMcpLicence flag.
 * Instances are filled once by a constructor, and every property setter is private. The two texts
 * and the VDir map normalize their input but are serialized through their backing fields, so that
 * normalization happens only when a constructor sets them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;


namespace CALBEREL.Atlas.Visualization.Config.License
{
  [DataContract]
  public class CFGLicensesValidInformationParam : ATVisualParamObject
  {
    #region variables
    /// <summary>
    /// These fields, not their properties, are the DataMembers. Deserialization writes them
    /// directly and does not pass through the setters' empty-string and empty-dictionary
    /// substitution.
    /// </summary>
    [DataMember] private string licensePackageInfoText;
    [DataMember] private string licensePackageWarningText;
    [DataMember] private Dictionary<string, string> vdirLicenseWarnings;
    #endregion

    #region constructors
    /// <summary>
    /// Sets nothing, so an instance made here has null texts, maps and DataSet.
    /// </summary>
    private CFGLicensesValidInformationParam()
    {
    }

    public CFGLicensesValidInformationParam(Dictionary<ATGuid, string> configGroupsWithLicenseErrors)
    {
      // A null map is replaced by an empty one, so ConfigGroupsWithLicenseErrors is non-null after
      // either constructor.
      ConfigGroupsWithLicenseErrors = (null == configGroupsWithLicenseErrors) ? new Dictionary<ATGuid, string>() : configGroupsWithLicenseErrors;

      // This overload means no validity data: day 0, no DataSet, empty texts through the setters,
      // Up2DateOptions.Available with no date, and an empty VDir map. HasWebApiMcpLicence stays
      // false.
      DayFirstLicenseInvalid = 0;
      LicensesValidInformation = null;

      LicensePackageInfoText = null;
      LicensePackageWarningText = null;

      Up2DateValidity = Up2DateOptions.Available;
      Up2DateValidityDate = null;

      VDirLicenseWarnings = null;
    }

    public CFGLicensesValidInformationParam(Dictionary<ATGuid, string> configGroupsWithLicenseErrors,
                                            int dayFirstLicenseInvalid,
                                            DataSet licensesValidInformation,
                                            string licensePackageInfoText,
                                            string licensePackageWarningText,
                                            Up2DateOptions up2DateValidity,
                                            DateTime? up2DateValidityDate,
                                            Dictionary<string, string> vdirLicenseWarnings,
                                            bool hasWebApiMcpLicence)
    {
      ConfigGroupsWithLicenseErrors = (null == configGroupsWithLicenseErrors) ? new Dictionary<ATGuid, string>() : configGroupsWithLicenseErrors;

      DayFirstLicenseInvalid = dayFirstLicenseInvalid;
      LicensesValidInformation = licensesValidInformation;

      LicensePackageInfoText = licensePackageInfoText;
      LicensePackageWarningText = licensePackageWarningText;

      Up2DateValidity = up2DateValidity;
      Up2DateValidityDate = up2DateValidityDate;

      VDirLicenseWarnings = vdirLicenseWarnings;

      HasWebApiMcpLicence = hasWebApiMcpLicence;
    }
    #endregion

    #region properties
    [DataMember]
    public Dictionary<ATGuid, string> ConfigGroupsWithLicenseErrors { get; private set; }

    [DataMember]
    public int DayFirstLicenseInvalid { get; private set; }

    public string LicensePackageInfoText
    {
      get
      {
        return                         licensePackageInfoText;
      }

      private set
      {
        // Null or whitespace becomes string.Empty, so a constructed instance returns "" here
        // rather than null.
        if (string.IsNullOrWhiteSpace(value))
        {
                                       licensePackageInfoText = string.Empty;
          return;
        }

                                       licensePackageInfoText = value;
      }
    }

    public string LicensePackageWarningText
    {
      get
      {
        return                         licensePackageWarningText;
      }

      private set
      {
        if (string.IsNullOrWhiteSpace(value))
        {
                                       licensePackageWarningText = string.Empty;
          return;
        }

                                       licensePackageWarningText = value;
      }
    }

    [DataMember]
    public DataSet LicensesValidInformation { get; private set; }

    [DataMember]
    public Up2DateOptions Up2DateValidity { get; private set; }

    [DataMember]
    public DateTime? Up2DateValidityDate { get; private set; }

    [DataMember]
    public bool HasWebApiMcpLicence { get; private set; }

    public Dictionary<string, string> VDirLicenseWarnings
    {
      get
      {
                                       return vdirLicenseWarnings;
      }
      private set
      {
        // Null becomes a new empty dictionary. A non-null argument is stored as the same
        // reference, so later changes the caller makes to it show up here.
        if (null == value)
        {
                                       vdirLicenseWarnings = new Dictionary<string, string>();
          return;
        }

                                       vdirLicenseWarnings = value;
      }
    }
    #endregion

    #region methods
    public override string ToString()
    {
      return                           "CFGLicensesValidInformationParam";
    }
    #endregion
  }
}
