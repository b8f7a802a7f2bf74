using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.LDAP;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.IndexRepository
{
	/// <summary>
	/// Implementation of a custom IVDTransferStrategyFactory
	/// </summary>
	public class VDIndexTransferStrategyFactory : VDDefaultTransferStrategyFactory
	{
		/// <summary>
		/// One shared instance of each stateless strategy serves all factories and threads.
		/// </summary>
		static VDIndexTransferStrategyFactory()
		{
			Cno2HashcodeStrategy = new VDCno2HashcodeTransferStrategy();
			IndexStrategy = new VDIndexTransferStrategy();
			BinaryToBase64TransferStrategy = new VDBinaryToBase64TransferStrategy();
		}

		/// <summary>
		/// Singletone instance of VDCno2HashcodeTransferStrategy
		/// </summary>
		public static VDCno2HashcodeTransferStrategy Cno2HashcodeStrategy { get; private set; }

		/// <summary>
		/// Singletone instance of VDIndexTransferStrategy
		/// </summary>
		public static VDIndexTransferStrategy IndexStrategy { get; private set; }

		/// <summary>
		/// Signgletone instance of VDBinaryToBase64TransferStrategy
		/// </summary>
		public static VDBinaryToBase64TransferStrategy BinaryToBase64TransferStrategy { get; private set; }

		/// <summary>
		/// Handles the case, when no strategy for the given strategy type was found.
		///must not return null.
		/// </summary>
		/// <param name="a_settings">The <see cref="IVDTransferStrategySettings"/> of the entry that should be processed</param>
		/// <returns>A <see cref="IVDTransferStrategy"/> that handles the case of unknown strategy settings
		/// </returns>
		protected override IVDTransferStrategy OnUnknownStrategy(IVDTransferStrategySettings a_settings)
		{
			// Unknown settings fall back to the index strategy instead of null, as the base
			// contract requires.
			return IndexStrategy;
		}

		// *** IVDTransferStrategyFactory Members        
		/// <summary>Returns the transfer strategy for the given settings object. </summary>
		/// <param name="a_settings">The <see cref="IVDTransferStrategySettings"/></param>
		/// <returns>The transfer strategy</returns>
		public override IVDTransferStrategy GetStrategy(IVDTransferStrategySettings a_settings)
		{
			// Index-specific types are matched first; everything else falls through to the default
			// factory.
			switch (a_settings.StrategyType)
			{
				case VDCno2HashcodeTransferStrategySettings.StrategyType:
					return Cno2HashcodeStrategy;
				case VDIndexTransferStrategySettings.StrategyType:
					return IndexStrategy;
				case VDBinaryToBase64TransferStrategySettings.StrategyType:
					return BinaryToBase64TransferStrategy;
				default:
					break;
			}
			return base.GetStrategy(a_settings);
		}
	}

	#region VDIndexTransferStrategySettings
	/// <summary>
	/// Settings of the index transfer strategy.
	/// </summary>
	[Serializable()]
	public class VDIndexTransferStrategySettings : IVDTransferStrategySettings, ISerializable
	{
		private int m_version = 0;

		/// <summary>
		/// Create instance
		/// </summary>
		public VDIndexTransferStrategySettings()
		{
		}

		// Serializer implementation
		string IVDTransferStrategySettings.StrategyType { get { return StrategyType; } }
		public const string StrategyType = "VDIndexTransferStrategy";
		#region De/Serialization

		internal VDIndexTransferStrategySettings(SerializationInfo info, StreamingContext context)
		{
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
	/// Implements a strategy to design the index entries.
	/// </summary>
	public class VDIndexTransferStrategy : IVDTransferStrategy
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
				// Missing columns add an empty string, so each source column occupies one value
				// position.
				if (a_sourceVals.TryGetValue(c.ID, out sourceVal))
				{
					if (sourceVal.ValueCount > 0)
					{
						// Only the first value of a multi-valued attribute is indexed.
						string value = sourceVal.GetStringValue(0);
						// Values longer than 450 characters are cut to their first 450, except the
						// entryID and recordInfo columns, which are compared case-insensitively.
						// Example: a 600-character value keeps characters 0 to 449.
						if ((value.Length > 450) &&
							!c.ID.ToString().Equals("entryID", System.StringComparison.InvariantCultureIgnoreCase) &&
							!c.ID.ToString().Equals("recordInfo", System.StringComparison.InvariantCultureIgnoreCase)
						   )
						{
							a_destVal.AddValue(value.Substring(0, 450));
						}
						else
						{
							a_destVal.AddValue(value);
						}
					}
					else
					{
						a_destVal.AddValue(string.Empty);
					}
				}
				else
				{
					a_destVal.AddValue(string.Empty);
				}
			}
			return true;
		}
	}
}
