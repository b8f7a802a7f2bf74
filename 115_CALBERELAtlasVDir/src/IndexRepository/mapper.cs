using System;
using System.Data;
using System.Drawing.Imaging;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Cryptography;
using System.ServiceModel;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ExternalProcess;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.IndexRepository;
using CALBEREL.Atlas.VDir.IndexRepository.Lucene;
using CALBEREL.Atlas.VDir.IndexRepository.MsSql;
using CALBEREL.Atlas.VDir.LDAP;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.IndexRepository
{
	#region VDBinaryToBase64TransferStrategySettings
	/// <summary>
	/// Holds only a serialization version; the strategy it selects needs no options.
	/// </summary>
	[Serializable]
	public class VDBinaryToBase64TransferStrategySettings : IVDTransferStrategySettings, ISerializable
	{
		private int m_version = 0;

		public VDBinaryToBase64TransferStrategySettings()
		{ }

		// Serializer implementation
		string IVDTransferStrategySettings.StrategyType { get { return StrategyType; } }
		public const string StrategyType = "VDBinaryToBase64TransferStrategy";
		#region De/Serialization

		internal VDBinaryToBase64TransferStrategySettings(SerializationInfo info, StreamingContext context)
		{
			// The "v" key must match what GetObjectData writes.
			m_version = info.GetInt32("v");
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("v", m_version);
		}
		#endregion
	}
	#endregion

	/// <summary>
	/// Implements a strategy to convert binary values to base64 strings.
	/// </summary>
	public class VDBinaryToBase64TransferStrategy : IVDTransferStrategy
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
			a_destVal.Column = a_mappingEntry.Destination;
			IVDValue sourceVal;
			foreach (IVDColumn c in a_mappingEntry.Source)
			{
				if (a_sourceVals.TryGetValue(c.ID, out sourceVal))
				{
					// Every value of a multi-valued attribute is encoded, unlike the index
					// strategy, which takes only the first.
					for (int i = 0; i < sourceVal.ValueCount; i++)
					{
						Byte[] value = sourceVal.GetByteValue(i);
						// Null byte values and missing source columns add nothing, so the
						// destination can end up with no values.
						if (value != null)
						{
							// Example: the bytes 0x01 0x02 0x03 become "AQID".
							string b64 = Convert.ToBase64String(value);
							a_destVal.AddValue(b64);
						}
					}
				}
			}
			return true;
		}
	}

	internal static class VDIndexRepositoryFactory
	{
		/// <summary>
		/// Only "Lucene" as an exact, case-sensitive match selects the Lucene store; any other
		/// engine name gets the SQL store.
		/// </summary>
		public static IVDIndexRepositoryBase CreateIndexRepository(string a_indexStrategyType, string a_fullTextEngineType)
		{
			switch (a_indexStrategyType)
			{
				case "CyclicScan":
					if (a_fullTextEngineType == "Lucene")
					{
						return new VDIndexRepositoryLuceneCS();
					}
					return new VDIndexRepositoryMsSqlCS();
				case "CyclicScanWithReplication":
					if (a_fullTextEngineType == "Lucene")
					{
						return new VDIndexRepositoryLuceneCSR();
					}
					return new VDIndexRepositoryMsSqlCSR();
				case "CyclicScanForPrivateAddressbook":
					if (a_fullTextEngineType == "Lucene")
					{
						return new VDIndexRepositoryLuceneCSPA();
					}
					return new VDIndexRepositoryMsSqlCSPA();
				case "DeltaQueryUserIndependentReplication":
					if (a_fullTextEngineType == "Lucene")
					{
						return new VDIndexRepositoryLuceneDeltaQueryUserIndependentReplication();
					}
					// Delta-query replication has only a Lucene store; any other engine, or an
					// unknown strategy type, returns null.
					break;
			}
			return null;
		}
	}
}
