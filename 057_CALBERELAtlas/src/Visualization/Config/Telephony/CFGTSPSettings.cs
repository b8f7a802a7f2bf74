/*
 * Holds telephony service provider settings: a deactivation flag, a user name, a password with its
 * confirmation and the password complexity that applies. The parameterless constructor is private,
 * so code must state a complexity, while DataContract deserialization does not call it.
 * Credentials are serialized through the private fields. The constants name the parameters that
 * AddChangeListener registers.
 */
using System.Runtime.Serialization;
using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[DataContract]
	public class CFGTSPSettings : ATVisualParamObject
	{
		#region private members data

		[DataMember]
		private string password;

		[DataMember]
		private string passwordConfirm;

		[DataMember]
		private string username;
		#endregion

		public const string ParamDeactivated = "Deactivated";
		public const string ParamUsername = "Username";
		public const string ParamPassword = "Password";
		public const string ParamPasswordConfirm = "PasswordConfirm";

		private CFGTSPSettings()
		{
			Deactivated = false;
			Password = null;
			PasswordConfirm = null;
			RequiredPasswordComplexity = ATUserPasswordComplexity.None;
			Username = null;
		}

		public CFGTSPSettings(ATUserPasswordComplexity requiredPasswordComplexity) : this()
		{
			RequiredPasswordComplexity = requiredPasswordComplexity;
		}

		[DataMember]
		public bool Deactivated { get; set; }

		public string Password
		{
			get => password;
			set
			{
				// Null becomes an empty string. Any other password is stored as given with its
				// spaces, unlike Username, which is trimmed.
				if (value == null)
				{
					password = string.Empty;
				}
				else
				{
					password = value;
				}
			}
		}

		public string PasswordConfirm
		{
			get => passwordConfirm;
			set
			{
				if (value == null)
				{
					passwordConfirm = string.Empty;
				}
				else
				{
					passwordConfirm = value;
				}
			}
		}

		[DataMember]
		public ATUserPasswordComplexity RequiredPasswordComplexity { get; private set; }

		public string Username
		{
			get => username;
			set
			{
				// Null becomes an empty string and any other value is trimmed, e.g. " admin " is
				// stored as "admin".
				if (value == null)
				{
					username = string.Empty;
				}
				else
				{
					username = value.Trim();
				}
			}
		}

		public void AddChangeListener()
		{
			// Registers with the base class one listener named after this class for the
			// Deactivated, Password and Username parameters.
			base.AddChangeListener(new ATVisualParamChangeListener(nameof(CFGTSPSettings), new string[]
			{
				ParamDeactivated,
				ParamPassword,
				ParamUsername
			}));
		}

		public override string ToString()
		{
			// Returns a localized resource text rather than any of the settings.
			return CALBEREL.Atlas.Config.ResX.Ids_Settings;
		}
	}
}
