using System.Runtime.Serialization;
using System.Collections.Generic;

using CALBEREL.Atlas.ExtensionMethods.String;

namespace CALBEREL.Atlas.Visualization.Config.User
{
	/// <summary>
	/// The reset routines for a user.
	/// </summary>
	[DataContract]
	public class CFGUserReset : ATVisualParamObject
	{
		#region <<Constants>>

		/// <summary>
		/// Constant for ContactList_Reload. 
		/// </summary>
		public const string ParamContactList_Reload = "ContactList_Reload";

		/// <summary>
		/// Constant for ContactList_Repair. 
		/// </summary>
		public const string ParamContactList_Repair = "ContactList_Repair";

		/// <summary>
		/// Constant for Security_Password. 
		/// </summary>
		public const string ParamSecurity_Password = "Security_Password";

		/// <summary>
		/// Constant for Security_Relationships. 
		/// </summary>
		public const string ParamSecurity_Relationships = "Security_Relationships";

		/// <summary>
		/// Constant for Security_VoicemailPin. 
		/// </summary>
		public const string ParamSecurity_VoicemailPin = "Security_VoicemailPin";

		/// <summary>
		/// Constant for Settings_ConnectClient.
		/// </summary>
		public const string ParamSettings_ConnectClient = "Settings_ConnectClient";

		/// <summary>
		/// Constant for Settings_Presence.
		/// </summary>
		public const string ParamSettings_Presence = "Settings_Presence";

		/// <summary>
		/// Constant for Users.
		/// </summary>
		public const string ParamUsers = "Users";

		#endregion

		#region <<Constructor>>

		/// <summary>
		/// Initializes a new instance of the <see cref="CFGUserReset"/> class.
		/// </summary>
		public CFGUserReset()
		{
			// The user list and the flags default to nothing to do; the server acts only on flags
			// set to true.
			ContactList_Reload = false;
			ContactList_Repair = false;
			Security_Password = false;
			Security_Relationships = false;
			Security_VoicemailPin = false;
			Settings_ConnectClient = false;
			Settings_Presence = false;
			// Goes through the setter, so Users starts as an empty list rather than null.
			Users = null;
			UsersExist = false;
		}

		#endregion

		#region <<Properties>>

		/// <summary>
		/// Gets or sets if the Contact List should be reloaded.
		/// </summary>
		/// <value>If the Contact List should be reloaded.</value>
		[DataMember]
		public bool ContactList_Reload { get; set; }

		/// <summary>
		/// Gets or sets if the Contact List should be repaired.
		/// </summary>
		/// <value>If the Contact List should be repaired.</value>
		[DataMember]
		public bool ContactList_Repair { get; set; }

		/// <summary>
		/// Gets or sets if the password should be reset.
		/// </summary>
		/// <value>If the password should be reset.</value>
		[DataMember]
		public bool Security_Password { get; set; }

		/// <summary>
		/// Gets or sets if the relationships should be reset.
		/// </summary>
		/// <value>If the relationships should be reset.</value>
		[DataMember]
		public bool Security_Relationships { get; set; }

		/// <summary>
		/// Gets or sets if the voice mail PIN should be reset.
		/// </summary>
		/// <value>If the voice mail PIN should be reset.</value>
		[DataMember]
		public bool Security_VoicemailPin { get; set; }

		/// <summary>
		/// Gets or sets if the connect client settings should be reset.
		/// </summary>
		/// <value>If the connect client settings should be reset.</value>
		[DataMember]
		public bool Settings_ConnectClient { get; set; }

		/// <summary>
		/// Gets or sets if the presence settings should be reset.
		/// </summary>
		/// <value>If the presence settings should be reset.</value>
		[DataMember]
		public bool Settings_Presence { get; set; }

		/// <summary>
		/// Gets or sets Users. 
		/// </summary>
		/// <value>The Users.</value>
		public List<CFGBaseDirectoryObject> Users 
		{ 
			// Deserialization sets the field directly, so a null list can arrive here despite the
			// setter.
			get 
			{
				return users;
			}
			set 
			{
				// Null is replaced by an empty list; a non-null list is kept by reference, not
				// copied.
				if (value == null) 
				{
					users = new List<CFGBaseDirectoryObject>();
				}
				else 
				{
					users = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets if users exist.
		/// </summary>
		/// <value>If users already exist.</value>
		[DataMember]
		public bool UsersExist { get; set; }

		#endregion

		#region <<Common>>

		/// <summary>
		/// Gets the string parameter for logging
		/// </summary>
		/// <returns></returns>
		/// <seealso cref="M:CALBEREL.Atlas.ATVisualParamObject.ToString()"/>
		public override string ToString()
		{
			// Checks null too, because a deserialized instance bypasses the setter.
			if (Users == null || Users.Count == 0) 
			{
				return string.Empty;
			}
			// Joins the user names for logging through the project Concat extension with both
			// arguments null.
			return Users.ConvertAll(u => u.Name).ToArray().Concat(null, null);
		}

		/// <summary>
		///  Fields for Users. 
		/// </summary>
		[DataMember]
		private List<CFGBaseDirectoryObject> users;

		#endregion
	}
}
