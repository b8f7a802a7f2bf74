using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.LDAP;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.Telephony;

namespace CALBEREL.Atlas.VDir.IndexRepository
{
	#region VDCno2HashcodeTransferStrategySettings
	/// <summary>
	/// Specifies the settings of the cno to hash code transfer strategy
	/// </summary>
	[Serializable]
	public class VDCno2HashcodeTransferStrategySettings : IVDTransferStrategySettings, ISerializable
	{
		private int m_version = 0;

		/// <summary>
		/// Create instance
		/// </summary>
		public VDCno2HashcodeTransferStrategySettings()
		{
			// By default the settings hold the empty guid, as text.
			this.DialParamGuid = ATGuid.EmptyGuid().ToString();
		}

		/// <summary>
		/// Create instance
		/// </summary>
		/// <param name="a_dialParam">Dial parameter guid</param>
		public VDCno2HashcodeTransferStrategySettings(ATGuid a_dialParam)
		{
			this.DialParamGuid = a_dialParam.ToString();
		}

		/// <summary>
		/// Get or Set the dial parameter guid
		/// </summary>
		public string DialParamGuid
		{
			get;
			set;
		}

		// Serializer implementation
		string IVDTransferStrategySettings.StrategyType { get { return StrategyType; } }
		public const string StrategyType = "Cno2Hashcode";
		#region De/Serialization

		internal VDCno2HashcodeTransferStrategySettings(SerializationInfo info, StreamingContext context)
		{
			m_version = info.GetInt32("v");
			// The dial parameter guid is stored as a string under "dpg" and parsed again on every
			// transfer.
			this.DialParamGuid = info.GetString("dpg");
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("v", m_version);
			info.AddValue("dpg", this.DialParamGuid);
		}
		#endregion
	}
	#endregion

	/// <summary>
	/// Implements a strategy to resolve a hash code from a cno value. If no match is found, the cno is used.
	/// </summary>
	public class VDCno2HashcodeTransferStrategy : IVDTransferStrategy
	{
		/// <summary>
		/// Transfer source values to destination
		/// </summary>
		/// <param name="a_sourceVals">Source values</param>
		/// <param name="a_mappingEntry">Mapping entry</param>
		/// <param name="a_recordNo">Record no</param>
		/// <param name="a_skipOnMissingSource">Flags if entry should be skipped when a source column does not exist</param>		
		/// <param name="a_param">Further parameter</param>
		/// <param name="a_destVal">IVDValue instance to write values to</param>
		/// <param name="a_moreValuesAvailable">Flags if more IVDValue instances are already available for a_destVal.Column</param>
		/// <param name="a_addPostRecordProzessing">Delegate to add postRecordProcessing to transferer</param>
		/// <returns>True if transfer was successfull, false otherwise</returns>
		public bool Transfer(IVDRecord a_sourceVals, VDMappingEntry a_mappingEntry, int a_recordNo, bool a_skipOnMissingSource,
			object a_param, IVDValue a_destVal, ref bool a_moreValuesAvailable, AddPostRecordProzessing a_addPostRecordProzessing)
		{
			// Throws InvalidCastException if the entry carries settings of another type.
			VDCno2HashcodeTransferStrategySettings settings = (VDCno2HashcodeTransferStrategySettings)a_mappingEntry.TransferStrategySettings;
			a_destVal.Column = a_mappingEntry.Destination;
			IVDValue sourceVal;
			foreach (IVDColumn c in a_mappingEntry.Source)
			{
				if (a_sourceVals.TryGetValue(c.ID, out sourceVal))
				{
					// Only the first value is converted; a present but empty attribute adds
					// nothing.
					if (sourceVal.ValueCount > 0)
					{
						string result = VDTelephonyServices.Cno2HashcodeReverted(new ATGuid(settings.DialParamGuid), sourceVal.GetStringValue(0));
						a_destVal.AddValue(result);
					}
				}
				else
				{
					// A missing source column still adds an empty string, which keeps the value
					// positions aligned with the source columns.
					a_destVal.AddValue(string.Empty);
				}
			}
			return true;
		}
	}
}
