/*
 * Holds one adapter's stored settings: identity, name, access list, dial-parameter reference,
 * cache, ranking fields, a string-keyed configuration collection, a dictionary of mappings and a
 * SerialData string that carries one arbitrary object. The class is serializable, but the mapping
 * dictionary is kept out of the normal field graph. OnSerializing packs it into a BinaryFormatter
 * byte array, and OnDeserialized unpacks it or falls back to an empty dictionary. Configuration is
 * reached only through the Get/Set/Delete methods and ConfigStringCollection, which round-trips
 * through Helper's '<key>:<value>' string form. Clone builds a new instance and clones access
 * entries, mappings and cache instead of sharing them.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Serialisation;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Security;
using CALBEREL.Atlas.VDir.Adapter.MAPI;

namespace CALBEREL.Atlas.VDir.Adapter
{
	[Serializable]
	[KnownType(typeof(VDAccessControlEntry))]
	public class VDAdapterSerial : ICloneable
	{
		/// <summary>
		/// Left out of default field serialization; its contents travel through m_MappingSerial,
		/// which the two serialization callbacks fill and drain.
		/// </summary>
		[NonSerialized]
		private Dictionary<string, VDMapping> m_Mapping;

		public VDAdapterSerial()
		{
			Guid = ATGuid.NewGuid();
			// The default Name is today's date as ddMMyyyy followed by the whole seconds elapsed
			// since a fixed reference date, so instances created within the same second get
			// identical names.
			DateTime refDate = new DateTime(2001, 01, 01);
			DateTime currentDate = DateTime.Now;
			TimeSpan difference = currentDate.Subtract(refDate);

			Name = String.Format("{0}{1}",
				currentDate.ToString("ddMMyyyy"),
				(int)difference.TotalSeconds);

			Description = String.Empty;
			AdapterType = String.Empty;
			SerialData = String.Empty;

			Config = new NameValueCollection();

			Acl = VDAccessControlList.EveryoneReadOnly;
			DialParamGuid = ATGuid.EmptyGuid();

			Autostart = true;
			Mapping = new Dictionary<string, VDMapping>();
			Cache = new VDAdapterCache();

			Classification = "common";
			Priority = 300;
			UseFuzzySearch = true;
			DisplayName = String.Empty;
		}

		public ATGuid Guid { get; set; }

		public string Name { get; set; }
		public string Description { get; set; }
		public string AdapterType { get; set; }
		internal string SerialData { get; set; }

		/// <summary>
		/// Private so callers go through the accessor methods, which reject empty names and values
		/// on write and hand out copies on bulk read.
		/// </summary>
		private NameValueCollection Config { get; set; }

		public VDAccessControlList Acl { get; set; }
		public ATGuid DialParamGuid { get; set; }

		public bool Autostart { get; set; }

		public VDAdapterCache Cache { get; set; }

		public String Classification { get; set; }
		public int Priority { get; set; }
		public bool UseFuzzySearch { get; set; }
		public String DisplayName { get; set; }

		public Dictionary<string, VDMapping> Mapping
		{
			get { return m_Mapping; }
			set { m_Mapping = value; }
		}

		/// <summary>
		/// Carries the mapping dictionary's bytes across serialization; as an auto-property its
		/// backing field is serialized, unlike m_Mapping.
		/// </summary>
		private byte[] m_MappingSerial { get; set; }

		public string IconIndex
		{
			// Reads from a copy of the configuration and yields null when no IconIndex key is
			// present; the setter throws ArgumentException for a null or empty value.
			get { return GetConfigValues().Get("IconIndex"); }
			set { SetConfigValue("IconIndex", value); }
		}

		#region Serialisation
		[OnSerializing]
		private void OnSerializing(StreamingContext a_sc)
		{
			// Runs before the formatter writes this object's fields, so the bytes stored here
			// become part of the same payload.
			MemoryStream stream = new MemoryStream();
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Serialize(stream, m_Mapping);
			stream.Flush();

			m_MappingSerial = stream.ToArray();
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext a_sc)
		{
			// Null or empty bytes mean no mapping was stored, and control goes straight to the
			// empty-dictionary fallback.
			if ((m_MappingSerial != null) && (m_MappingSerial.Length > 0))
			{
				MemoryStream stream = new MemoryStream(m_MappingSerial);
				BinaryFormatter formatter = new BinaryFormatter();
				// The binder decides which types the stored type names resolve to while the
				// mapping is rebuilt.
				formatter.Binder = new MAPI33ReplacementSerializationBinder();
				try
				{
					Mapping = formatter.Deserialize(stream) as Dictionary<string, VDMapping>;
					// Cleared once restored so the byte copy is not kept alongside the live
					// dictionary.
					m_MappingSerial = null;
				}
				catch (Exception)
				{
					throw;
				}
			}

			// Also covers a payload of another type, because the as-cast then yields null.
			if (Mapping == null)
			{
				Mapping = new Dictionary<string, VDMapping>();
			}
		}
		#endregion

		#region (De)serialize
		public object Deserialize()
		{
			// SerialData holds one object serialized to a string with the persistence context;
			// Serialize writes it and this method turns it back into an object.
			if (SerialData == null)
			{
				return null;
			}
			return ATSerialisationServices.FromBinaryString(SerialData, new StreamingContext(StreamingContextStates.Persistence));
		}

		public void Serialize(object a_obj)
		{
			if (a_obj == null)
			{
				SerialData = null;
			}
			SerialData = ATSerialisationServices.ToBinaryString(a_obj, new StreamingContext(StreamingContextStates.Persistence));
		}
		#endregion

		#region Adapter configuration handling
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
			// Clamps instead of rejecting. With min 1 and max 100, a stored 250 returns 100, a
			// stored 0 returns 1, and a non-numeric value returns the default.
			return Math.Min(a_max, Math.Max(a_min, ret));
		}

		public NameValueCollection GetConfigValues()
		{
			// Returns a copy, so callers can edit the result without changing this adapter's
			// configuration.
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
			// Set replaces any existing value under the same key instead of adding a second one.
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
				return VDir.Helper.ConvertToStringCollection(Config);
			}

			set
			{
				Config = VDir.Helper.ConvertToNameValueCollection(value);
			}
		}
		#endregion

		#region ICloneable Members
		object ICloneable.Clone()
		{
			// The constructor gives the new instance a fresh Guid, Name and default access list;
			// each of these is overwritten or cleared below so the clone matches the source.
			VDAdapterSerial toRet = new VDAdapterSerial();
			toRet.Guid = Guid;
			toRet.Name = Name;
			toRet.Description = Description;
			toRet.AdapterType = AdapterType;
			toRet.SerialData = SerialData;
			foreach (string k in Config.Keys)
			{
				toRet.SetConfigValue(k, Config[k]);
			}

			//perform deep copy.
			toRet.Acl.Clear();
			// Each entry is rebuilt by formatting it as a string and parsing it back, so the clone
			// holds its own entry objects.
			for (int iAce = 0; iAce < Acl.Count; iAce++)
			{
				VDAccessControlEntry acl = VDAccessControlEntry.Parse(Acl[iAce].ToString());
				toRet.Acl.Add(acl);
			}
			toRet.DialParamGuid = DialParamGuid;

			toRet.Autostart = Autostart;
			// Each mapping value is cloned, so editing a mapping on the clone leaves the source
			// unchanged.
			foreach (string k in this.Mapping.Keys)
			{
				toRet.Mapping.Add(k, this.Mapping[k].Clone());
			}

			toRet.Cache = Cache.Clone();
			toRet.Classification = Classification;
			toRet.Priority = Priority;
			toRet.UseFuzzySearch = UseFuzzySearch;
			toRet.DisplayName = DisplayName;

			return toRet;
		}

		public VDAdapterSerial Clone()
		{
			return (this as ICloneable).Clone() as VDAdapterSerial;
		}
		#endregion
	}
}
