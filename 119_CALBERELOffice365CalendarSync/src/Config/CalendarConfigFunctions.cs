/*
 * Static helpers for reading calendar sync configuration. XPath format strings and node and
 * attribute names locate the settings. The getAttribute and getValue overloads pull text from an
 * XPathNavigator and turn it into bool or int through convert, and appendNode builds XML text. The
 * path helpers build config file paths next to the executable, named after the running process, or
 * from an install directory read from the registry. Failures are reported through a false or null
 * return rather than an exception, and each out parameter is set before any early return.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.XPath;
using System.Text;

using Microsoft.Win32;

namespace CALBEREL.Office365.CalendarSync.Config
{
	/// <summary>
	/// Every member is protected or public static, so subclasses call the helpers without an
	/// instance. The protected constructor blocks construction from outside the class hierarchy.
	/// </summary>
	public class CalendarConfigFunctions
	{
		// default configuration
		public const string DefaultConfigFilename = "XPOffice365CalendarSync.config.xml";
		public const string DefaultConfigFilenameWithoutSuffix = "XPOffice365CalendarSync";
		/// <summary>
		/// The Format constants are XPath templates filled in by string.Format; for example,
		/// FormatCalendarSyncNode with NodeCalendarSyncTrace gives
		/// "//configuration/calendar_sync/trace".
		/// </summary>
		public const string FormatCalendarSyncNode = "//configuration/calendar_sync/{0}";

		public const string FormatCalendarSyncTraceNode = "//configuration/calendar_sync/trace/{0}";
		public const string FormatCalendarSyncTraceCalendarListingNode = "//configuration/calendar_sync/trace/calendar_listing/{0}";

		// watchdog
		public const string FormatCalendarWatchdogNode = "//configuration/calendar_sync/watchdog/{0}";
		public const string FormatRequestNode = "//request/{0}";
		public const string TypeNode = "type";

		// output
		public const string FormatCalendarSyncOutputNode = "//configuration/calendar_sync/output/{0}";
		public const string NodeCalendarSyncOutput = "output";
		public const string NodeCalendarSyncOutputUserPresence = "user_presence";
		public const string NodeCalendarSyncOutputXmlFile = "xml_file";

		public const string NodeCalendarSyncTrace = "trace";
		public const string NodeCalendarSyncMailboxList = "mailbox_list";
		public const string NodeCalendarSyncMailboxName = "name";
		public const string NodeCalendarSyncSerialization = "serialization";
		public const string NodeCalendarSyncDirectory = "dir";
		public const string NodeCalendarSyncSuffix = "suffix";
		public const string NodeCalendarSyncUser = "user";
		public const string NodeCalendarSyncGuid = "guid";
		public const string NodeCalendarSyncMail = "mail";
		public const string NodeCalendarSyncTimeout = "timeout";

		public const string AttrCalendarSyncUseInOutSubirectories = "UseInOut";
		public const string AttrCalendarSyncUseTemp = "UseTemp";
		public const string AttrCalendarSyncUseTemporary = "UseTemporary";
		public const string AttrCalendarSyncMailboxListing = "Listing";

		// XPTE CalendarSync node
		public const string NodeCalendarSyncTask = "calsync_task";
		public const string AttrCalendarSyncDayStartHour = "DayStartHour";
		public const string AttrCalendarSyncDayEndHour = "DayEndHour";
		public const string AttrCalendarSyncDayTimeout = "DayTimeout";
		public const string AttrCalendarSyncNightTimeout = "NightTimeout";
		public const string AttrCalendarSyncDayStart = "DayStart";
		public const string AttrCalendarSyncDayEnd = "DayEnd";
		public const string AttrCalendarSyncDay = "Day";
		public const string AttrCalendarSyncNight = "Night";
		public const string AttrCalendarSyncObject = "Object";
		public const string AttrCalendarSyncEnable = "Enable";
		public const string AttrCalendarSyncEnabled = "Enabled";
		public const string AttrCalendarSyncFlags = "Flags";

		protected CalendarConfigFunctions()
		{
		}

		/// <summary>
		/// Writes "&lt;node&gt;value&lt;/node&gt;" and then a line break; node "dir" with value
		/// "C:\x" gives "&lt;dir&gt;C:\x&lt;/dir&gt;", and a null value gives an empty element.
		/// sValue is appended verbatim, so it must already be valid XML text.
		/// </summary>
		protected static void appendNode(StringBuilder sb, string sNode, string sValue)
		{
			if (sb == null)
				return;

			if (sNode == null)
				return;

			string s;

			s = string.Format("<{0}>", sNode);
			sb.Append(s);

			if (sValue != null)
			{
				sb.Append(sValue);
			}

			s = string.Format("</{0}>", sNode);
			sb.AppendLine(s);
		}

		protected static bool getAttribute(XPathNavigator xNode, string s_attr, out bool bValue)
		{
			return getAttribute(xNode, s_attr, false, out bValue);
		}

		/// <summary>
		/// A missing or empty attribute returns false and leaves bDefault. Otherwise the result of
		/// convert decides, and bDefault is restored if that conversion fails.
		/// </summary>
		protected static bool getAttribute(XPathNavigator xNode, string s_attr, bool bDefault, out bool bValue)
		{
			bValue = bDefault;
			string sValue = null;

			if (!getAttribute(xNode, s_attr, out sValue)) return false;
			bool b = convert(sValue, out bValue);
			if (!b) bValue = bDefault;
			return b;
		}

		protected static bool getAttribute(XPathNavigator xNode, string s_attr, out int nValue)
		{
			return getAttribute(xNode, s_attr, 0, out nValue);
		}

		/// <summary>
		/// "0x10" yields 16 and true, while "abc" yields nDefault and false.
		/// </summary>
		protected static bool getAttribute(XPathNavigator xNode, string s_attr, int nDefault, out int nValue)
		{
			nValue = nDefault;
			string sValue = null;

			if (!getAttribute(xNode, s_attr, out sValue)) return false;
			bool b = convert(sValue, out nValue);
			if (!b) nValue = nDefault;
			return b;
		}

		protected static bool getAttribute(XPathNavigator xNode, string a_attr, out string sValue)
		{
			return getAttribute(xNode, a_attr, null, out sValue);
		}

		/// <summary>
		/// Returns true only for non-empty attribute text. sDefault stays in sValue only when the
		/// node or name is null or the read throws; otherwise sValue takes whatever GetAttribute
		/// returns.
		/// </summary>
		protected static bool getAttribute(XPathNavigator xNode, string a_attr, string sDefault, out string sValue)
		{
			sValue = sDefault;
			if (xNode == null)
				return false;

			if (a_attr == null)
				return false;

			bool b = false;

			try
			{
				sValue = xNode.GetAttribute(a_attr, "");
				if (!string.IsNullOrEmpty(sValue))
					b = true;
			}
			catch (Exception)
			{
				b = false;
			}

			return b;
		}

		protected static bool getValue(XPathNavigator xNode, out string sValue)
		{
			sValue = null;
			if (xNode == null)
				return false;

			bool b = false;

			try
			{
				sValue = xNode.Value;
				if (!string.IsNullOrEmpty(sValue))
					b = true;
			}
			catch (Exception)
			{
				b = false;
			}

			return b;
		}

		protected static bool getValue(XPathNavigator xNode, out int nValue)
		{
			nValue = 0;

			string sValue = null;
			if (!getValue(xNode, out sValue)) return false;

			return convert(sValue, out nValue);
		}

		/// <summary>
		/// The return value reflects only the integer conversion, so sValue can hold text even when
		/// false is returned.
		/// </summary>
		protected static bool getValue(XPathNavigator xNode, out string sValue, out int nValue)
		{
			nValue = 0;
			sValue = null;
			bool b;

			b = getValue(xNode, out sValue);
			if (!b) return false;

			return convert(sValue, out nValue);
		}

		// convert a number in decimal or hexadecimal format to an integer
		protected static bool convert(string sValue, out int nValue)
		{
			bool b = false;
			nValue = 0;

			if (string.IsNullOrEmpty(sValue))
				return false;

			// Only a lowercase "0x" prefix switches to base 16, and Convert.ToInt32 accepts that
			// prefix, so "0x1F" gives 31 while "0X1F" stays base 10 and fails. Overflow or a bad
			// digit lands in the catch and gives 0 and false.
			int nBase = 10;
			if (sValue.Length > 2 && sValue.StartsWith("0x"))
			{
				nBase = 16;
			}

			try
			{
				nValue = Convert.ToInt32(sValue, nBase);
				b = true;
			}
			catch
			{
				nValue = 0;
				b = false;
			}
			return b;
		}

		/// <summary>
		/// Returns true for every non-empty string. bValue becomes true only for "true" or "yes" in
		/// any letter case, so "no" or "1" give false with a true return.
		/// </summary>
		protected static bool convert(string sValue, out bool bValue)
		{
			bValue = false;
			if (string.IsNullOrEmpty(sValue))
				return false;

			if (string.Compare(sValue, "true", true) == 0)
			{
				bValue = true;
				return true;
			}

			if (string.Compare(sValue, "yes", true) == 0)
			{
				bValue = true;
			}

			return true;
		}

		/// <summary>
		/// The "0x" prefix is matched in any case and stripped before a hex parse in the invariant
		/// culture, so "0X10" gives 16 and "0xFFFFFFFF" gives -1. If the hex parse fails, the
		/// remaining text is tried as a current-culture decimal. If that also fails, nNumber keeps
		/// nDefault and false is returned.
		/// </summary>
		protected static bool toNumber(string sparse, int nDefault, out int nNumber)
		{
			nNumber = nDefault;

			if (sparse == null)
				return false;

			int n = 0;

			string sTemp;
			sTemp = sparse;

			if (sparse.Length > 2 && sparse.StartsWith("0x", StringComparison.CurrentCultureIgnoreCase))
			{
				sTemp = sparse.Substring(2);

				if (Int32.TryParse(sTemp, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out n))
				{
					nNumber = n;
					return true;
				}
			}

			if (Int32.TryParse(sTemp, out n))
			{
				nNumber = n;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Builds "&lt;base directory&gt;\&lt;process name&gt;.config.xml"; for example, process
		/// "CalSync" gives "...\CalSync.config.xml". With no process name, a_allowDefault chooses
		/// between the default file stem and a null result.
		/// </summary>
		protected static string createFullpathFromExecutable(bool a_allowDefault)
		{
			var fn = getCurrentProcessName();
			if (string.IsNullOrEmpty(fn))
			{
				// fallback to same name of the assembly
				if (a_allowDefault)
				{
					fn = DefaultConfigFilenameWithoutSuffix;
				}
				else
				{
					return null;
				}
			}
			return createFullpathFromExecutable(fn + ".config.xml");
		}

		protected static string getExecutableDirectory()
		{
			try
			{
				return System.AppDomain.CurrentDomain.BaseDirectory;
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// The finally block disposes the Process on every path, including the early return, and
		/// any exception yields a null name.
		/// </summary>
		protected static string getCurrentProcessName()
		{
			System.Diagnostics.Process p = null;

			string s_result_fn = null;

			try
			{
				p = System.Diagnostics.Process.GetCurrentProcess();
				if (p == null)
					return null;

				s_result_fn = p.ProcessName;
			}
			catch (Exception)
			{
				s_result_fn = null;
			}
			finally
			{
				disposeProcessSafe(ref p);
			}

			return s_result_fn;
		}

		/// <summary>
		/// The caller's variable is cleared before disposing, so it never holds a disposed Process;
		/// dispose errors are swallowed.
		/// </summary>
		protected static void disposeProcessSafe(ref System.Diagnostics.Process a_process)
		{
			var p = a_process;
			a_process = null;
			try
			{
				if (p != null)
					p.Dispose();
			}
			catch { }
		}

		protected static string createFullpathFromExecutable(string a_configFileName)
		{
			string s_result = getExecutableDirectory();
			if (string.IsNullOrEmpty(s_result)) return null;
			if (string.IsNullOrEmpty(a_configFileName)) return null;

			try
			{
				return System.IO.Path.Combine(s_result, a_configFileName);
			}
			catch { }

			return null;
		}

		/// <summary>
		/// Appends "Atlas.xml" to the install directory, adding a backslash unless it already ends
		/// in "\" or "/"; "C:\App" gives "C:\App\Atlas.xml". An empty directory returns null, with
		/// sError taken from the registry lookup. A directory under three characters is rejected.
		/// </summary>
		protected static string getAtlasConfigFileByRegistry(out string sError)
		{
			var sInstallDir = getInstallDirRegistryValue(out sError);
			if (string.IsNullOrEmpty(sInstallDir)) return null;

			// c:\temp\
			if (sInstallDir.Length < 3)
			{
				sError = "getAtlasConfigFile.InvalidConfigFile";
				return null;
			}

			var i = sInstallDir.Length - 1;

			StringBuilder sb = new StringBuilder();
			sb.Append(sInstallDir);

			if ('\\' != sInstallDir[i] && '/' != sInstallDir[i])
			{
				sb.Append('\\');
			}
			sb.Append("Atlas.xml");

			sError = null;

			return sb.ToString();
		}

		// Registry64 Registry32
		protected static string getInstallDirRegistryValue(out string sError)
		{
			// The 64-bit view is tried first, and the 32-bit view only when that gives empty text.
			// sError then comes from whichever attempt ran last.
			var s = getInstallDirRegistryValue(RegistryView.Registry64, out sError);
			if (!string.IsNullOrEmpty(s))
				return s;
			s = getInstallDirRegistryValue(RegistryView.Registry32, out sError);
			return s;
		}

		/// <summary>
		/// A missing subkey makes OpenSubKey return null, so the GetValue call throws and sError
		/// holds the exception text. A missing value yields "" with sError null.
		/// </summary>
		protected static string getInstallDirRegistryValue(RegistryView rview, out string sError)
		{
			sError = "getInstallDirRegistryValue.InvalidParam";
			string s = null;

			try
			{
				var hkey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, rview);
				s = (string)hkey.OpenSubKey(@"SOFTWARE\CALBEREL\XPhoneServer").GetValue("InstallDir", "");
				sError = null;
			}
			catch (Exception ex)
			{
				s = null;
				sError = ex.ToString();
			}

			return s;
		}


		/// <summary>
		/// The key is the lower-cased value and the stored value keeps its case, so "Room1" and
		/// "ROOM1" collide. Such a duplicate, like a null dictionary, makes Add throw and the
		/// method return false.
		/// </summary>
		protected static bool add(string a_value, Dictionary<string, string> a_dict)
		{
			if (string.IsNullOrEmpty(a_value))      return false;

			try
			{
				a_dict.Add(a_value.ToLower(), a_value);
				return true;
			}
			catch { }

			return false;
		}
	}
}
