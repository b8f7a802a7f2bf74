/*
 * Holds one endpoint's stored settings: identity, type, dial-parameter reference, phone number
 * format, size limit, a string-keyed configuration collection, a dictionary of mappings and a
 * SerialData string for one arbitrary object. The mapping dictionary is left out of default field
 * serialization. It travels as a BinaryFormatter byte array that OnSerializing fills and
 * OnDeserialized decodes. Exceptions in either callback are caught and discarded, and a missing
 * mapping becomes an empty dictionary. TimeLimit lives in the configuration collection as a
 * string, while SizeLimit is an ordinary property.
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


namespace CALBEREL.Atlas.VDir.Endpoint
{
	[Serializable]
	public class VDEndpointSerial : ICloneable
	{
		[NonSerialized]
		private Dictionary<string, VDMapping> m_Mapping;

		public VDEndpointSerial()
		{
			InitWithDefaultValues();
		}

		/// <summary>
		/// Sets the starting values for the constructor; PhoneNumberFormat is not assigned and
		/// keeps its type default.
		/// </summary>
		private void InitWithDefaultValues()
		{
			Guid = ATGuid.NewGuid();
			Name = string.Empty;
			Description = string.Empty;
			EndpointType = string.Empty;
			SerialData = string.Empty;

			Config = new NameValueCollection();

			DialParamGuid = ATGuid.EmptyGuid();

			Autostart = true;
			SizeLimit = 100;
			Mapping = new Dictionary<string, VDMapping>();
		}

		public ATGuid Guid { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string EndpointType { get; set; }
		internal string SerialData { get; set; }

		private NameValueCollection Config { get; set; }

		public ATGuid DialParamGuid { get; set; }
		public VDPhoneNumberFormat PhoneNumberFormat { get; set; }

		public bool Autostart { get; set; }

		public Dictionary<string, VDMapping> Mapping
		{
			get { return m_Mapping; }
			set { m_Mapping = value; }
		}

		/// <summary>
		/// Serializable holder for the mapping bytes, filled just before serialization and read
		/// back just after deserialization.
		/// </summary>
		private byte[] m_MappingSerial { get; set; }
		public int SizeLimit { get; set; }

		public int TimeLimit
		{
			get
			{
				int timeLimit;
				// Parses from a copy of the configuration, so an absent or non-numeric value such
				// as 'abc' reads as 0.
				if (int.TryParse(GetConfigValues().Get("TimeLimit"), out timeLimit))
				{
					return timeLimit;
				}
				return 0;
			}

			set
			{
				// Stored as the integer's string form, which is never empty, so this setter never
				// trips the empty-value check in SetConfigValue.
				SetConfigValue("TimeLimit", value.ToString());
			}
		}

		#region Serialisation
		[OnSerializing]
		private void OnSerializing(StreamingContext a_sc)
		{
			try
			{
				MemoryStream stream = new MemoryStream();
				BinaryFormatter formatter = new BinaryFormatter();
				// If serializing the mapping throws, the exception is swallowed and
				// m_MappingSerial keeps whatever value it had before.
				formatter.Serialize(stream, m_Mapping);
				stream.Flush();

				m_MappingSerial = stream.ToArray();
			}
			catch (Exception)
			{
			}
		}


		[OnDeserialized]
		private void OnDeserialized(StreamingContext a_sc)
		{
			try
			{
				if ((m_MappingSerial != null) && (m_MappingSerial.Length > 0))
				{
					MemoryStream stream = new MemoryStream(m_MappingSerial);
					BinaryFormatter formatter = new BinaryFormatter();
					// A payload of another type becomes null through the as-cast, and any
					// exception is discarded. Both cases end in the empty-dictionary fallback
					// below, since the formatter leaves the non-serialized field null.
					Mapping = formatter.Deserialize(stream) as Dictionary<string, VDMapping>;
				}
			}
			catch (Exception)
			{
			}

			if (Mapping == null)
			{
				Mapping = new Dictionary<string, VDMapping>();
			}
		}
		#endregion

		#region (De)serialize
		public object Deserialize()
		{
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

		#region Endpoint configuration handling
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
			// An empty stored value counts as absent and returns the default without a parse
			// attempt.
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
			// For example, with min 1 and max 10, a stored 50 returns 10 and a stored -3 returns
			// 1.
			return Math.Min(a_max, Math.Max(a_min, ret));
		}

		public NameValueCollection GetConfigValues()
		{
			// Returns a copy, so edits to the result do not reach this endpoint's configuration.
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
		#endregion

		#region ICloneable Members
		object ICloneable.Clone()
		{
			// The constructor gives the new instance its own Guid, empty configuration and empty
			// mapping; the Guid is overwritten next so the clone has the same identity.
			VDEndpointSerial toRet = new VDEndpointSerial();
			toRet.Guid = Guid;
			toRet.Name = Name;
			toRet.Description = Description;
			toRet.EndpointType = EndpointType;
			toRet.SerialData = SerialData;
			toRet.DialParamGuid = DialParamGuid;
			toRet.PhoneNumberFormat = PhoneNumberFormat;
			toRet.Autostart = Autostart;
			toRet.SizeLimit = SizeLimit;

			foreach (string k in Config.Keys)
			{
				// Goes through SetConfigValue, which throws on empty values. Config only receives
				// values through that check or through Helper's parser, and both keep empties out.
				toRet.SetConfigValue(k, Config[k]);
			}
			foreach (string k in Mapping.Keys)
			{
				// Each mapping value is cloned instead of shared between the two endpoints.
				toRet.Mapping.Add(k, Mapping[k].Clone());
			}

			return toRet;
		}

		public VDEndpointSerial Clone()
		{
			return (this as ICloneable).Clone() as VDEndpointSerial;
		}
		#endregion
	}
}
