using System;
using System.Security.Permissions;
using Microsoft.Win32;

namespace CALBEREL.Atlas.OS
{
	/// <summary>COM Assembly Information.</summary>
	/// <remarks>Util class which exposes static methods to read the registration of COM components from the registry.</remarks>
	public class COMObjectInfo
	{
		#region Public interface .......................................................

		/// <summary>Gets the path of COM component DLL from CLSID.</summary>
		/// <param name="classID">The component identification.</param>
		/// <param name="a_logger">The logger.</param>
		/// <returns>The path of the COM DLL.</returns>
		public static string GetDLLPathFromClassID(string classID, Log.IATLog a_logger = null)
		{
			// A null logger is replaced by the verifier, so later logging calls need no null
			// checks.
			Log.IATLog logger = Log.ATLogVerifier.Verify(a_logger);

			if (string.IsNullOrEmpty(classID))
			{
				return null;
			}

			// Registry path shape: \CLSID\{classID}\InProcServer32\ under HKEY_CLASSES_ROOT.
			string regPath = @"\CLSID\" + classID + @"\InProcServer32\";

			return getDefaultRegistryValue(regPath, logger);
		}


		/// <summary>Gets the path of 32-bit COM component EXE from CLSID.</summary>
		/// <param name="classID">The component identification.</param>
		/// <param name="a_logger">The logger.</param>
		/// <returns>The path of the 32bit COM EXE.</returns>
		public static string Get32BitEXEPathFromClassID(string classID, Log.IATLog a_logger = null)
		{
			Log.IATLog logger = Log.ATLogVerifier.Verify(a_logger);

			if (string.IsNullOrEmpty(classID))
			{
				return null;
			}

			string regPath = @"\CLSID\" + classID + @"\LocalServer32\";

			// Reads only the 32-bit view, with no fallback to the 64-bit view.
			return getDefaultRegistryValue(RegistryView.Registry32, regPath, logger);
		}

		/// <summary>Gets the path of COM component EXE from CLSID.</summary>
		/// <param name="classID">The component identification.</param>
		/// <param name="a_logger">The logger.</param>
		/// <returns>The path of the COM EXE.</returns>
		/// <seealso cref="Get32BitEXEPathFromClassID"/>
		public static string GetEXEPathFromClassID(string classID, Log.IATLog a_logger = null)
		{
			Log.IATLog logger = Log.ATLogVerifier.Verify(a_logger);

			if (string.IsNullOrEmpty(classID))
			{
				return null;
			}

			string regPath = @"CLSID\" + classID + @"\LocalServer32\";

			return getDefaultRegistryValue(regPath, logger);
		}

		/// <summary>Gets assembly class id from progID.</summary>
		/// <param name="progID">The component progID.</param>
		/// <param name="a_logger">The logger.</param>
		/// <returns>The class ID.</returns>
		public static string GetClassIDFromProgID(string progID, Log.IATLog a_logger = null)
		{
			Log.IATLog logger = Log.ATLogVerifier.Verify(a_logger);

			// A null progID gives the path "\CLSID\", which is not checked here.
			string regPath = progID + @"\CLSID\";

			return getDefaultRegistryValue(regPath, logger);
		}//end of GetClassIDFromProgID


		/// <summary>Gets the path of COM component DLL from ProgID.</summary>
		/// <param name="progID">The component identification.</param>
		/// <param name="a_logger">The logger.</param>
		/// <returns>The path of the COM DLL.</returns>
		public static string GetDLLPathFromProgID(string progID, Log.IATLog a_logger = null)
		{
			Log.IATLog logger = Log.ATLogVerifier.Verify(a_logger);

			string classId = GetClassIDFromProgID(progID, logger);
			string retval = GetDLLPathFromClassID(classId, logger);

			// Null and empty both become "", so callers see one value for not found.
			if (string.IsNullOrEmpty(retval))
			{
				return "";
			}

			return retval;
		}//end of GetDLLPathFromProgID


		/// <summary>Gets the Class ID of a COM object from ProgID.</summary>
		/// <remarks>Force Windows to get class ID from 32bit registry.</remarks>
		/// <param name="progID">The component identification.</param>
		/// <param name="a_logger">The logger.</param>
		/// <returns>The class ID.</returns>
		public static string Get32BitClassIdFromProgID(string progID, Log.IATLog a_logger = null)
		{
			Log.IATLog logger = Log.ATLogVerifier.Verify(a_logger);

			string regPath = progID + @"\CLSID\";

			return getDefaultRegistryValue(RegistryView.Registry32, regPath, logger);
		}//end of Get32BitClassIdFromProgID


		/// <summary>Gets the path of 32-bit COM component EXE from ProgID.</summary>
		/// <remarks>Force Windows to get file path of 32bit COM from 32bit registry.</remarks>
		/// <param name="progID">The component identification.</param>
		/// <param name="a_logger">The logger.</param>
		/// <returns>The path of the 32bit COM EXE.</returns>
		public static string Get32BitEXEPathFromProgID(string progID, Log.IATLog a_logger = null)
		{
			Log.IATLog logger = Log.ATLogVerifier.Verify(a_logger);

			string classId = Get32BitClassIdFromProgID(progID, logger);
			string retval = Get32BitEXEPathFromClassID(classId, logger);

			if (string.IsNullOrEmpty(retval))
			{
				return "";
			}

			return retval;
		}//end of Get32BitEXEPathFromProgID


		/// <summary>Gets the path of COM component EXE from ProgID.</summary>
		/// <param name="progID">The component identification.</param>
		/// <param name="a_logger">The logger.</param>
		/// <returns>The path of the COM EXE.</returns>
		/// <seealso cref="Get32BitEXEPathFromProgID"/>
		public static string GetEXEPathFromProgID(string progID, Log.IATLog a_logger = null)
		{
			Log.IATLog logger = Log.ATLogVerifier.Verify(a_logger);

			string classId = GetClassIDFromProgID(progID, logger);
			string retval = GetEXEPathFromClassID(classId, logger);

			if (string.IsNullOrEmpty(retval))
			{
				return "";
			}

			return retval;
		}//end of GetEXEPathFromProgID



		/// <summary>Gets sub key of a COM object from ProgID</summary>
		/// <param name="progID">The component identification.</param>
		/// <param name="subKey">Subkey name</param>
		/// <param name="a_logger">The logger.</param>
		/// <returns>Value of registry</returns>
		public static string Get32BitSubKeyValueFromProgID(string progID, string subKey, Log.IATLog a_logger = null)
		{
			Log.IATLog logger = Log.ATLogVerifier.Verify(a_logger);

			if (string.IsNullOrEmpty(subKey))
			{
				logger.WARNING("Get32BitSubKeyValueFromProgID() subkey==null.");
				return null;
			}

			// For subKey "Version" the path becomes "{progID}\Version\".
			string regPath = progID + string.Format(@"\{0}\", subKey);

			return getDefaultRegistryValue(RegistryView.Registry32, regPath, logger);
		}


		/// <summary>Gets sub key of a COM object from ProgID</summary>
		/// <param name="progID">The component identification.</param>
		/// <param name="subKey">Subkey name</param>
		/// <param name="a_logger">The logger.</param>
		/// <returns>Value of registry</returns>
		public static string GetSubKeyValueFromProgID(string progID, string subKey, Log.IATLog a_logger = null)
		{
			Log.IATLog logger = Log.ATLogVerifier.Verify(a_logger);

			if (string.IsNullOrEmpty(subKey))
			{
				logger.WARNING("GetSubKeyValueFromProgID() subkey==null.");
				return null;
			}

			string regPath = progID + string.Format(@"\{0}\", subKey);

			return getDefaultRegistryValue(regPath, logger);
		}


		#endregion

		#region Protected implementation ...............................................

		/// <summary>Get default registry value, falling back to the other registry view on 64bit systems.</summary>
		/// <param name="regPath">registry path</param>
		/// <param name="a_logger">The logger.</param>
		/// <returns>the default value</returns>
		protected static string getDefaultRegistryValue(string regPath, Log.IATLog a_logger)
		{
			Log.IATLog logger = Log.ATLogVerifier.Verify(a_logger);
			// The default view is tried first; a non-empty value is returned at once.
			string retval = getDefaultRegistryValue(RegistryView.Default, regPath, logger);

			if (!string.IsNullOrEmpty(retval))
			{
				return retval;
			}

			// A 32-bit OS has only one view, so there is nothing to fall back to.
			bool is64 = Environment.Is64BitOperatingSystem;

			if (!is64)
			{
				return retval;
			}

			RegistryView rv = RegistryView.Default;

			// The fallback reads the view opposite to the process bitness, so both views get tried
			// once.
			if (Environment.Is64BitProcess)
			{
				rv = RegistryView.Registry32;
			}
			else
			{
				rv = RegistryView.Registry64;
			}

			retval = getDefaultRegistryValue(rv, regPath, logger);

			return retval;
		}//end of getDefaultRegistryValue


		/// <summary>Get default registry value.</summary>
		/// <param name="regView">Architecture to read - 32 bit or 64 bit</param>
		/// <param name="regPath">sub path - e.g. CLSID/.....</param>
		/// <param name="a_logger">The logger.</param>
		/// <returns>The default value, or an empty string if it could not be read.</returns>
		protected static string getDefaultRegistryValue(RegistryView regView, string regPath, Log.IATLog a_logger)
		{
			Log.IATLog logger = Log.ATLogVerifier.Verify(a_logger);

			try
			{
				// The demand throws a SecurityException when read access is not granted; that is
				// logged and turns into "".
				RegistryPermission permission
					= new RegistryPermission(RegistryPermissionAccess.Read, @"HKEY_CLASSES_ROOT\" + regPath);
				permission.Demand();

				using (var registryBaseKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, regView))
				{
					if (registryBaseKey != null)
					{
						using (var registryKey = registryBaseKey.OpenSubKey(regPath))
						{
							if (registryKey != null)
							{
								// Reads the unnamed default value; a value of another type than
								// string makes the cast throw, which is logged.
								string val = (string) registryKey.GetValue("");

								// This can be null when the key exists but has no default value.
								return val;
							}
						}
					}
				}
			}
			catch (Exception se)
			{
				logger.ERROR(se);
			}

			// An absent key gives "", not null.
			return "";
		}//end of getDefaultRegistryValue
		#endregion
	}//end of class COMObjectInfo
}//end of namespace CALBEREL.Atlas.OS
