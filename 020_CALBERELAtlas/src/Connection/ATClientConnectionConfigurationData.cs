/*
 * Carries the four client connection settings as a data contract, together with constructor
 * defaults, clamping rules and a loader from the registry. ReadFromRegistry builds an instance
 * from registry values without clamping them. ValidateAndCorrect is the separate step that raises
 * values that are too small to their floors.
 */
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Connection
{
	/// <summary>
	/// IExtensibleDataObject keeps unknown data members in ExtensionData, so a round trip through a
	/// newer contract does not drop them.
	/// </summary>
	[DataContract]
	public class ATClientConnectionConfigurationData : IExtensibleDataObject
	{
		[DataMember]
		public int KeepAliveTimerIntervalMinInSec { get; set; }

		[DataMember]
		public int KeepAliveTimerIntervalMaxInSec { get; set; }

		[DataMember]
		public int DataTransferMaxParallelTransfers { get; set; }

		[DataMember]
		public int DataTransferIdleSessionTimeoutInSec { get; set; }

		public ATClientConnectionConfigurationData()
		{
			//default initialization of configuration values
			KeepAliveTimerIntervalMinInSec = 20;
			KeepAliveTimerIntervalMaxInSec = 40;
			DataTransferMaxParallelTransfers = 2;
			DataTransferIdleSessionTimeoutInSec = 60;
		}

		public void ValidateAndCorrect()
		{
			// Values at or below a floor are raised to it, so a minimum of 5 becomes 10 and a
			// maximum of 25 becomes 30; values above the floor stay untouched.
			if (KeepAliveTimerIntervalMinInSec <= 10)
				KeepAliveTimerIntervalMinInSec = 10;

			if (KeepAliveTimerIntervalMaxInSec <= 30)
				KeepAliveTimerIntervalMaxInSec = 30;

			// At least one parallel transfer and a one-second idle timeout are kept, so zero or
			// negative values become 1.
			if (DataTransferMaxParallelTransfers < 1)
				DataTransferMaxParallelTransfers = 1;

			if (DataTransferIdleSessionTimeoutInSec < 1)
				DataTransferIdleSessionTimeoutInSec = 1;
		}

		public static ATClientConnectionConfigurationData ReadFromRegistry()
		{
			// Each registry lookup is given the same fallback value as the parameterless
			// constructor uses, so missing entries produce the defaults 20, 40, 2 and 60.
			var configurationData = new ATClientConnectionConfigurationData
			{
				//allgemeine Konfigurationsdaten aus der Registry lesen.
				KeepAliveTimerIntervalMinInSec =
					ATRegistryHelper.ReadFirstCurrentUserThenLocalMachine("Software\\CALBEREL\\ClientConnectionConfig\\",
																		   "KeepAliveTimerIntervalMinInSec", 20,
																		   ATClientConnectionDefines.RegistryView),
				KeepAliveTimerIntervalMaxInSec =
					ATRegistryHelper.ReadFirstCurrentUserThenLocalMachine("Software\\CALBEREL\\ClientConnectionConfig\\",
																		   "KeepAliveTimerIntervalMaxInSec", 40,
																		   ATClientConnectionDefines.RegistryView),
				DataTransferMaxParallelTransfers =
					ATRegistryHelper.ReadFirstCurrentUserThenLocalMachine("Software\\CALBEREL\\ClientConnectionConfig\\",
																		   "DataTransferMaxParallelTransfers", 2,
																		   ATClientConnectionDefines.RegistryView),
				DataTransferIdleSessionTimeoutInSec =
					ATRegistryHelper.ReadFirstCurrentUserThenLocalMachine("Software\\CALBEREL\\ClientConnectionConfig\\",
																		   "DataTransferIdleSessionTimeoutInSec", 60,
																		   ATClientConnectionDefines.RegistryView)
			};
			return configurationData;
		}

		public ExtensionDataObject ExtensionData { get; set; }
	}
}
