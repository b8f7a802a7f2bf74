/*
 * Holds the directory-wide settings: a Guid, a Name and a string-keyed configuration collection.
 * Typed properties for thread count and extension-number settings, and a grouped tenant and app
 * configuration, are all stored as strings in that collection. Helper converts between such a
 * collection and a list of '<key>:<value>' strings, which VDDirectorySerial, VDAdapterSerial and
 * VDEndpointSerial use for ConfigStringCollection. Each constructor seeds the collection with
 * default values before applying its argument. Typed getters parse on every read and fall back to
 * defaults when a value is absent or cannot be parsed.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.Serialization.Formatters.Binary;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Serialisation;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir
{
	static class Helper
	{
		internal static NameValueCollection ConvertToNameValueCollection(StringCollection a_configValues)
		{
			NameValueCollection config = new NameValueCollection();
			// A null or empty list yields an empty collection, never null.
			if ((a_configValues == null) || (a_configValues.Count == 0))
			{
				return config;
			}

			foreach (string s in a_configValues)
			{
				// Entries with no colon, or with a colon as the first character, are skipped.
				if (s.IndexOf(":") < 1)
				{
					continue;
				}
				// Splits at the first colon only, so a value may itself contain colons. For
				// example, '<url>:<a:b>' gives key 'url' and value 'a:b' once the first and last
				// characters of each part are dropped.
				string[] splitted = s.Split(new char[] { ':' }, 2);
				string key = splitted[0].Substring(1, splitted[0].Length - 2); //erase '<' and '>'
				string val = splitted[1].Substring(1, splitted[1].Length - 2); //erase '<' and '>'
				// Empty keys or values are dropped, matching SetConfigValue, which rejects them.
				if ((String.IsNullOrEmpty(key)) || (String.IsNullOrEmpty(val)))
				{
					continue;
				}
				config.Set(key, val);
			}
			return config;
		}

		internal static StringCollection ConvertToStringCollection(NameValueCollection a_config)
		{
			StringCollection c = new StringCollection();
			foreach (string k in a_config.Keys)
			{
				// Produces the form the parser above expects; for example, key Port with value 389
				// becomes '<Port>:<389>'.
				c.Add("<" + k + ">:<" + a_config[k] + ">");
			}
			return c;
		}
	}

	[Serializable]
	public class VDDirectorySerial : ICloneable
	{
		/// <summary>
		/// JobManagerThreadCount reads these on every access, so assigning new values changes its
		/// clamp range and default.
		/// </summary>
		public static int JobManagerThreadCount_Min = 1;
		public static int JobManagerThreadCount_Max = 100;
		public static int JobManagerThreadCount_Default = 5;

		public static int FNSExtNrMin_Default = 2;
		public static int FNSExtNrMax_Default = 5;
		public static string FNSExtSwitchBoard_Default = "0";

		public VDDirectorySerial(ATGuid a_guid)
		{
			InitWithDefaultValues();
			Guid = a_guid;
		}

		public VDDirectorySerial(string a_name)
		{
			InitWithDefaultValues();
			Name = a_name;
		}

		private void InitWithDefaultValues()
		{
			// Created first because the property setters called below write into it.
			Config = new NameValueCollection();
			Guid = ATGuid.NewGuid();
			Name = string.Empty;

			JobManagerThreadCount = JobManagerThreadCount_Default;

			FNSExtNrMin = FNSExtNrMin_Default;
			FNSExtNrMax = FNSExtNrMax_Default;
			FNSExtSwitchBoard = FNSExtSwitchBoard_Default;
		}

		public ATGuid Guid { get; set; }
		public string Name { get; set; }
		private NameValueCollection Config { get; set; }

		public int JobManagerThreadCount
		{
			// Clamped with the current static bounds, so with the initial values 1, 100 and 5 a
			// stored '0' reads as 1 and a missing value reads as 5.
			get { return GetConfigValue("JobManagerThreadCount", JobManagerThreadCount_Min, JobManagerThreadCount_Max, JobManagerThreadCount_Default); }
			private set { SetConfigValue("JobManagerThreadCount", value.ToString()); }
		}

		public int FNSExtNrMin
		{
			// Not clamped: any integer passes through, and an absent, empty or non-numeric value
			// reads as the default.
			get { return GetConfigValue("fnsExtNrMin", FNSExtNrMin_Default); }
			private set { SetConfigValue("fnsExtNrMin", value.ToString()); }
		}

		public int FNSExtNrMax
		{
			get { return GetConfigValue("fnsExtNrMax", FNSExtNrMax_Default); }
			private set { SetConfigValue("fnsExtNrMax", value.ToString()); }
		}

		public string FNSExtSwitchBoard
		{
			get { return GetConfigValue("fnsExtSwitchBoard", FNSExtSwitchBoard_Default); }
			private set { SetConfigValue("fnsExtSwitchBoard", value); }
		}

		public string GetConfigValue(string a_paramName)
		{
			return Config[a_paramName];
		}

		public string GetConfigValue(string a_paramName, string a_default)
		{
			string val = GetConfigValue(a_paramName);
			if (val == null)
			{
				return a_default;
			}
			return val;
		}

		public int GetConfigValue(string a_paramName, int a_default)
		{
			string val = GetConfigValue(a_paramName);
			if (string.IsNullOrEmpty(val))
			{
				return a_default;
			}
			int ret;
			if (!int.TryParse(val, out ret))
			{
				return a_default;
			}
			return ret;
		}

		public int GetConfigValue(string a_paramName, int a_min, int a_max, int a_default)
		{
			string val = GetConfigValue(a_paramName);
			if (val == null)
			{
				return a_default;
			}
			int ret;
			if (!int.TryParse(val, out ret))
			{
				return a_default;
			}
			return Math.Min(a_max, Math.Max(a_min, ret));
		}

		public NameValueCollection GetConfigValues()
		{
			NameValueCollection nvc = new NameValueCollection();
			foreach (string k in Config.Keys)
			{
				nvc[k] = Config[k];
			}
			return nvc;
		}

		public void SetConfigValue(string a_paramName, string a_paramValue)
		{
			if ((string.IsNullOrEmpty(a_paramName)) || (string.IsNullOrEmpty(a_paramValue)))
			{
				throw new System.ArgumentException();
			}
			Config.Set(a_paramName, a_paramValue);
		}

		public void DeleteConfigValue(string a_paramName)
		{
			Config.Remove(a_paramName);
		}

		public StringCollection ConfigStringCollection
		{
			get
			{
				return Helper.ConvertToStringCollection(Config);
			}

			set
			{
				Config = Helper.ConvertToNameValueCollection(value);
			}
		}

		public VDM365AppConfig GetM365Config()
		{
			// Missing keys come back as empty strings, so the returned object is built even when
			// nothing was stored.
			string m365TenantId = GetConfigValue("m365TenantId", string.Empty);
			string m365AppId = GetConfigValue("m365AppId", string.Empty);
			string m365AppSecret = GetConfigValue("m365AppSecret", string.Empty);
			string m365AppObjectId = GetConfigValue("m365AppObjectId", string.Empty);
			string m365AppDomainName = GetConfigValue("m365AppDomainName", string.Empty);

			return new VDM365AppConfig(m365TenantId, m365AppId, m365AppSecret, m365AppObjectId, m365AppDomainName);
		}

		public void SetM365Config(VDM365AppConfig config)
		{
			// Each call throws ArgumentException for a null or empty field, and values written by
			// earlier calls stay in place.
			SetConfigValue("m365TenantId", config.TenantId);
			SetConfigValue("m365AppId", config.AppId);
			SetConfigValue("m365AppSecret", config.AppSecret);
			SetConfigValue("m365AppObjectId", config.AppObjectId);
			SetConfigValue("m365AppDomainName", config.DomainName);
		}

		#region ICloneable Members
		object ICloneable.Clone()
		{
			// The name-taking constructor seeds default values and a new Guid. The Guid is then
			// replaced, and each source key overwrites the matching default.
			VDDirectorySerial toRet = new VDDirectorySerial(this.Name);
			toRet.Guid = Guid;

			foreach (string k in Config.Keys)
			{
				toRet.SetConfigValue(k, Config[k]);
			}

			return toRet;
		}

		public VDDirectorySerial Clone()
		{
			return (this as ICloneable).Clone() as VDDirectorySerial;
		}
		#endregion
	}
}
