/*
 * Serializable row of license user data: product, owner, department, expiry date and a TAPI line
 * flag. Values are set only by the constructors. Compare orders two rows by the column and
 * direction in the first entry of the paging sort infos, and Clone copies the five data members
 * into a new instance. Unknown members met during deserialization are kept in ExtensionData.
 */
using System;
using System.Runtime.Serialization;

using CALBEREL.Atlas;


namespace CALBEREL.Atlas.Visualization.Config.License
{
  [DataContract]
  public class CFGLicenseUserInfo : IATVisualResourceExtDatas, IExtensibleDataObject
  {
    #region fields
    /// <summary>
    /// Column names Compare accepts as sort keys; any other name in the first sort info makes
    /// Compare return 0.
    /// </summary>
    public const string Column_LICENSEOWNER = "LicenseOwner";
    public const string Column_LICENSEOWNERDEPARTMENT = "LicenseOwnerDepartment";
    public const string Column_PRODUCT = "ProductName";
    #endregion

    #region constructors
    /// <summary>
    /// Department starts as an empty string here; the five-argument overload chains to this one and
    /// then overwrites it.
    /// </summary>
    public CFGLicenseUserInfo(string productName,
                              string licenseOwner,
                              DateTime validUntil,
                              bool isTapiLineLicense)
    {
      IsTapiLineLicense = isTapiLineLicense;
      LicenseOwner = licenseOwner;
      LicenseOwnerDepartment = string.Empty;
      ProductName = productName;
      ValidUntil = validUntil;
    }

    public CFGLicenseUserInfo(string productName,
                              string licenseOwner,
                              string licenseOwnerDepartment,
                              DateTime validUntil,
                              bool isTapiLineLicense) : this(productName, licenseOwner, validUntil, isTapiLineLicense)
    {
      LicenseOwnerDepartment = licenseOwnerDepartment;
    }
    #endregion

    #region properties
    public ExtensionDataObject ExtensionData { get; set; }

    [DataMember]
    public bool IsTapiLineLicense { get; private set; }

    [DataMember]
    public string LicenseOwner { get; private set; }

    [DataMember]
    public string LicenseOwnerDepartment { get; private set; }

    [DataMember]
    public string ProductName { get; private set; }

    [DataMember]
    public DateTime ValidUntil { get; private set; }
    #endregion

    #region event handler
    [OnDeserialized]
    void OnDeserializedMethod(StreamingContext context)
    {
      // SpecifyKind only relabels the value as UTC without shifting its ticks, so the clock
      // reading received is kept as is. Constructed instances keep whatever kind the caller
      // passed.
      ValidUntil = DateTime.SpecifyKind(ValidUntil, DateTimeKind.Utc);
    }
    #endregion

    #region methods
    public object Clone()
    {
      // ExtensionData is not passed on, so the clone starts without any.
      return new CFGLicenseUserInfo(ProductName, LicenseOwner, LicenseOwnerDepartment, ValidUntil, IsTapiLineLicense);
    }

    /// <summary>
    /// Builds one concatenated key per object so that ties on the first field are broken by the
    /// next. For example, sorting by owner compares "BauerFax" with "BauerVoice". Ascending
    /// compares this object's key with x's, descending the reverse. If x is null, both keys stay
    /// empty and the result is 0.
    /// </summary>
    public int Compare(object x, ATVisualPagingColumnSortingInfos a_sortInfo, string a_xUniqueStr, string a_yUniqueStr)
    {
      CFGLicenseUserInfo xInfo = x as CFGLicenseUserInfo;
      string compareString = string.Empty;
      string curObjString = string.Empty;
      if (x != null)
      {
        switch (a_sortInfo[0].ColumnName)
        {
          case Column_LICENSEOWNER:
            curObjString = xInfo.LicenseOwner + xInfo.ProductName;
            compareString = this.LicenseOwner + this.ProductName;
            break;

          case Column_LICENSEOWNERDEPARTMENT:
            curObjString = xInfo.LicenseOwnerDepartment + xInfo.LicenseOwner + xInfo.ProductName;
            compareString = this.LicenseOwnerDepartment + this.LicenseOwner + this.ProductName;
            break;

          case Column_PRODUCT:
            curObjString = xInfo.ProductName + xInfo.LicenseOwner;
            compareString = this.ProductName+ this.LicenseOwner;
            break;

          default:
            return 0;
        }
      }

      int result = 0;
      if (a_sortInfo[0].OrderDirection == ATVisualPagingColumnSortingInfo.EnumOrderDirection.Ascending)
        result = compareString.CompareTo(curObjString);
      else
        result = curObjString.CompareTo(compareString);
      
      return result;
    }
    #endregion
  }
}
