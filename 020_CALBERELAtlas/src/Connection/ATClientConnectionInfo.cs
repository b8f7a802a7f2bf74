/*
 * Describes the client machine and process to the server as a serializable data contract. Every
 * value except ClientInfo is captured once, when the object is constructed, from the environment
 * and helper classes, so later changes on the machine are not reflected. The parameterless
 * constructor chains to the other one with a null client info, so both paths fill the same fields.
 * Setters stay public so the values can also be overwritten after construction.
 */
using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.License;

namespace CALBEREL.Atlas.Connection
{
	/// <summary>
	/// Contains information about the client
	/// </summary>
	[DataContract]
	public class ATClientConnectionInfo : IExtensibleDataObject
	{
		/// <summary>
		/// Create client info
		/// </summary>
		public ATClientConnectionInfo()
			: this(null)
		{
		}

		/// <summary>
		/// Create client info
		/// </summary>
		public ATClientConnectionInfo(ATClientInfo a_clientInfo)
		{
			ComputerName = Environment.MachineName;
			ConsoleIdentification = ATSystemInfo.GetConsoleIdentification();
			IsTerminalServerSession = ATSystemInfo.IsTerminalServerSession;
			Is64BitProcess = ATSystemInfo.Is64BitProcess;
			Is64BitOperatingSystem = ATSystemInfo.Is64BitOperatingSystem;
			OperatingSystem osVer = Environment.OSVersion;
			OSVersionPlatformID = osVer.Platform;
			// Version.ToString(4) writes all four parts as major.minor.build.revision, for example
			// 1.2.3.4.
			OSVersionVersionString = osVer.Version.ToString(4);
			LicenseVersionDate = ATVersionDateResolver.GetCurrentBuildDate();
			ApplicationName = ATSystemInfo.GetApplicationName();
			ApplicationVersion = ATSystemInfo.GetApplicationVersion();
			AtlasFileVersion = ATAssemblyInfo.FileVersion;
			// This stays null when the parameterless constructor is used.
			ClientInfo = a_clientInfo;
		}

		/// <summary>
		/// Name of the computer.
		/// </summary>
		[DataMember]
		public string ComputerName { get; set; }

		[DataMember]
		public string ConsoleIdentification { get; set; }

		[DataMember]
		public bool IsTerminalServerSession { get; set; }

		[DataMember]
		public bool Is64BitProcess { get; set; }

		[DataMember]
		public bool Is64BitOperatingSystem { get; set; }

		[DataMember]
		public PlatformID OSVersionPlatformID { get; set; }

		[DataMember]
		public string OSVersionVersionString { get; set; }

		[DataMember]
		public DateTime LicenseVersionDate { get; set; }

		[DataMember]
		public string ApplicationName { get; set; }

		[DataMember]
		public string ApplicationVersion { get; set; }

		/// <summary>
		/// Dateiversion des ATLAS
		/// </summary>
		[DataMember]
		public string AtlasFileVersion { get; set; }

		/// <summary>
		/// Gets or Sets the client info
		/// </summary>
		[DataMember]
		public ATClientInfo ClientInfo { get; set; }

		/// <summary>
		/// Implementation des Interface.
		/// </summary>
		public ExtensionDataObject ExtensionData { get; set; }
	}
}
