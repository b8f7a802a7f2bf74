using System.Runtime.Serialization;
using System.Collections.Generic;

using CALBEREL.Atlas.ExtensionMethods.String;
using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.User
{
	/// <summary>
	/// The move routines for a user.
	/// </summary>
	[DataContract]
	public class CFGUserMove : ATVisualParamObject
	{
		#region <<Constants>>

		/// <summary>
		/// Constant for DestinationId. 
		/// </summary>
		public const string ParamDestinationId = "DestinationId";

		/// <summary>
		/// Constant for Users. 
		/// </summary>
		public const string ParamUsers = "Users";

		#endregion

		#region <<Constructor>>

		/// <summary>
		/// Initializes a new instance of the <see cref="CFGUserMove"/> class.
		/// </summary>
		public CFGUserMove()
		{
			// The setter turns null into ATGuid.EmptyGuid, so the destination starts as the empty
			// id.
			DestinationId = null;
			Users = null;
		}

		#endregion

		#region <<Properties>>

		/// <summary>
		/// Gets or sets DestinationId. 
		/// </summary>
		/// <value>The DestinationId.</value>
		public string DestinationId
		{
			get
			{
				return destinationId;
			}
			set
			{
				// Any invalid value, including null, is replaced by the empty id instead of
				// throwing.
				if (ATGuid.IsValidGuid(value))
				{
					destinationId = value;
				}
				else
				{
					destinationId = ATGuid.EmptyGuid().ToString();
				}
			}
		}

		/// <summary>
		/// Gets or sets DestinationPath. 
		/// </summary>
		/// <value>The DestinationPath.</value>
		public string DestinationPath { get; set; }

		/// <summary>
		/// Gets or sets Users. 
		/// </summary>
		/// <value>The Users.</value>
		public List<CFGBaseDirectoryObject> Users 
		{ 
			get
			{
				return users;
			}
			set
			{
				// Null becomes an empty list; a given list is shared by reference.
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

        #endregion

		#region <<Common>>

		public override string ToString()
		{
			// Checks null because deserialization writes the field directly.
			if (Users == null || Users.Count == 0) 
			{
				return string.Empty;
			}
			// Gives the joined names, the localized "move to" text and DestinationPath; a received
			// instance has no path unless set afterwards.
			return Users.ConvertAll(u => u.Name).ToArray().Concat(null, null) + " " + ResX.Ids_CFGUserMoveTo + " " + DestinationPath;
		}

		/// <summary>
		/// Field for destinationId. 
		/// </summary>
		[DataMember]
		private string destinationId;

		/// <summary>
		///  Field for Users. 
		/// </summary>
		[DataMember]
		private List<CFGBaseDirectoryObject> users;
		
		#endregion
	}
}
