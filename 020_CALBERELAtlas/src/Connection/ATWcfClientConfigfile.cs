using System;
using System.IO;

namespace CALBEREL.Atlas.Connection
{
	/// <summary>
	/// Allows to change the client config file for WCF consumption.
	/// 
	/// Default filename is 'UcClientConnector.config'.
	/// </summary>
	public static class ATWcfClientConfigfile
	{
		//--Constants --------------------------------------------------------------------------
		#region Constants
		/// <summary>
		/// Standard name of the config file, where the client contract configuration 
		/// must be included (also for custom contracts).
		/// </summary>
		private const String DefaultClientConfigFilename = "UcClientConnector.config";
		#endregion	// Constants

		//--Static Attributes ------------------------------------------------------------------
		#region Static Attributes
		/// <summary>
		/// Currently set config file.
		/// </summary>
		private static String s_currentConfigFile = "";
		#endregion	// Static Attributes

		//--Constructing/Destructing -----------------------------------------------------------
		#region Constructing/Destructing
		/// <summary>
		/// Static constructor with default configuration file 'UcClientConnector.config'.
		/// </summary>
		static ATWcfClientConfigfile()
		{
			// The default is set in the static constructor, so GetConfigFile never returns the
			// empty initial value.
			SetConfigFile(DefaultClientConfigFilename);
		}
		#endregion	// Constructing/Destructing

		//--Methods ----------------------------------------------------------------------------
		#region Methods
		/// <summary>
		/// Sets the config file for contract preloading.
		/// 
		/// Must be called before resolving contracts etc. The given file must exist.
		/// </summary>
		public static void SetConfigFile(String a_configFile)
		{
			// Relative names resolve against the application base, not the current working
			// directory, e.g. a plain name lands next to the executable.
			if(Path.IsPathRooted(a_configFile))
			{
				s_currentConfigFile = a_configFile;
			}
			else
			{
				s_currentConfigFile = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, a_configFile);
			}
		}
		/// <summary>
		/// Returns the full config file name, if the currently set config file exists,
		/// otherwise an empty string is returned.
		/// </summary>
		public static String GetConfigFileIfExists()
		{
			// Existence is checked on each call, so a file added or removed later is seen.
			String cfg = GetConfigFile();
			if(!File.Exists(cfg))
			{
				return String.Empty;
			}
			return cfg;
		}
		/// <summary>
		/// Returns the full config file name.
		/// </summary>
		public static String GetConfigFile()
		{
			return s_currentConfigFile;
		}
		#endregion	// Methods
	}
}
