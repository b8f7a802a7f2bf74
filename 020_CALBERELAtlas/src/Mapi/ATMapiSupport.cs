using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.OS;
using System.Text.RegularExpressions;

namespace CALBEREL.Atlas.Mapi
	{

	/// <summary>
	/// Class ATMapiSupport
	/// </summary>
	public class ATMapiSupport
		{
    /// <summary>
    /// ProgId and the CurVer subkey are used to look up the Outlook registration in the registry.
    /// </summary>
    public const string OutlookProgId = "Outlook.Application";
    public const string OutlookCurrentVersion = "CurVer";

		/// <summary>
		/// Ermittlung, ob die verwendete 32-Bit|64-Bit-Outlook-Version installiert wurde
		/// </summary>
    /// <param name="a_logger">Protokoll</param>
    public static PEType GetOutlookBinaryTypeInstalled(IATLog a_logger = null)
      {
      PEType pet;
      queryMapiSupportEx(out pet, a_logger);
      return pet;
      }

    public static int GetOutlookVersionInstalled(IATLog a_logger = null)
      {
      return getOutlookVersion(a_logger);
      }

    protected static ATMapiSupportType getSupportType(PEType peType)
      {
      // Any PE type other than x64, i386 or Unknown maps to NotSupported.
      if(PEType.x64 == peType)
        {
        return ATMapiSupportType.OutlookX64;
        }
      else if(PEType.i386 == peType)
        {
        return ATMapiSupportType.Outlook;
        }
      else if(PEType.Unknown == peType)
        {
        return ATMapiSupportType.Undefined;
        }
      return ATMapiSupportType.NotSupported;
      }

    /// <summary>
    /// Ermittelt den Support für MAPI-32|64-Bit.
    /// Die Funktion geht davon aus, dass die registerabhängigen bzw. verbindundungsabhängigen Rechten bereits gesetzt sind.
    /// (COMServerInfo.TryGainComRightEx)
    /// Bzw. auch, dass der aktuelle Account alle Rechte innehat.
    /// </summary>
    /// <param name="a_pet">Infos über den ausführbaren Code</param>
    /// <param name="a_logger">Protokoll</param>
    /// <returns>
    /// Wenn verwendbar => SUCCESS
    /// </returns>
    protected static MapiSupportError query32BitMapiSupport(out PEType a_pet, IATLog a_logger) {
      var log = ATLogVerifier.Verify(a_logger);
      a_pet = PEType.Unknown;
      MapiSupportError err = MapiSupportError.Undefined;

      PEType pet = PEInspector.Get32BitEXETypeByProgId(OutlookProgId, log);
      a_pet = pet;
      if(PEType.i386 == pet) {
        err = MapiSupportError.Ok;
      }
      else {
        err = MapiSupportError.Fail;
      }
      log.TRACE($"query32BitMapiSupportEx() result=={err}");
      return err;
      }

    /// <summary>
    /// Ermittelt den Support für MAPI-32|64-Bit.
    /// Die Funktion geht davon aus, dass die registerabhängigen bzw. verbindundungsabhängigen Rechten bereits gesetzt sind.
    /// (COMServerInfo.TryGainComRightEx)
    /// Bzw. auch, dass der aktuelle Account alle Rechte innehat.
    /// </summary>
    /// <param name="a_pet">Infos über den ausführbaren Code</param>
    /// <param name="a_logger">Protokoll</param>
    /// <returns>
    /// Wenn verwendbar => SUCCESS
    /// </returns>
    protected static MapiSupportError queryMapiSupportEx(out PEType a_pet, IATLog a_logger) {
      var log = ATLogVerifier.Verify(a_logger);
      a_pet = PEType.Unknown;
      MapiSupportError err = MapiSupportError.Undefined;
      
      PEType pet = PEInspector.GetEXETypeByProgId(ATMapiSupport.OutlookProgId, log);
      a_pet = pet;
      // 64-bit Outlook is reported as NotSupported, apart from Fail, so callers can tell it from a
      // failed lookup.
      switch(pet) {
        case PEType.i386:
          err = MapiSupportError.Ok;
          break;
        case PEType.x64:
          err = MapiSupportError.NotSupported;
          break;
        default:
          err = MapiSupportError.Fail;
          break;
        }
      log.TRACE($"queryMapiSupportEx() result=={err}");
      return err;
      }

    /// <summary>
    /// Same parsing as getOutlookVersion, but it reads the 32-bit registry view.
    /// </summary>
    protected static int get32BitOutlookVersion(IATLog a_logger) {
      var log = ATLogVerifier.Verify(a_logger);

      string val = COMObjectInfo.Get32BitSubKeyValueFromProgID(OutlookProgId, OutlookCurrentVersion, log);
      if (val == null) {
        return 0;
      }

      // The CurVer value is split on non-digits and the first number is returned. For example,
      // "Outlook.Application.16" gives 16. A missing value or no digits gives 0.
      var arr = Regex.Split(val, @"\D+");
      if(arr == null) {
        return 0;
      }

      foreach (var item in arr) {
        if(!string.IsNullOrEmpty(item)) {
          int num;
          if(int.TryParse(item, out num)) {
            return num;
          }
        }
      }

      return 0;
      }  

    protected static int getOutlookVersion(IATLog a_logger)
      {
      var log = ATLogVerifier.Verify(a_logger);

      // Returns 0 when there is no CurVer value or it contains no digits. A version number too
      // large for int is skipped.
      string val = COMObjectInfo.GetSubKeyValueFromProgID(OutlookProgId, OutlookCurrentVersion, log);
      if(val == null)
        {
        return 0;
        }

      var arr = Regex.Split(val, @"\D+");
      if(arr == null)
        {
        return 0;
        }

      foreach(var item in arr)
        {
        if(!string.IsNullOrEmpty(item))
          {
          int num;
          if(int.TryParse(item, out num))
            {
            return num;
            }
          }
        }

      return 0;
      }
    }
	}
