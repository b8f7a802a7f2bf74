using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.User
{
	/// <summary>
	/// Summary description for CFGUserCredentialsChanged.
	/// </summary>
	[DataContract]
	public class CFGUserCredentialsChanged: ATVisualParamObject
	{
		#region <<Constructor>>

		/// <summary>
		/// The setters turn the null values into empty strings.
		/// </summary>
		public CFGUserCredentialsChanged()
		{
			Changed = false;
			Password = null;
			UserId = null;
			Username = null;
		}

		/// <summary>
		/// Chains to the default constructor so Changed is false before the credentials are set.
		/// </summary>
		public CFGUserCredentialsChanged(string userId, string username, string password) : this()
		{
			Password = password;
			UserId = userId;
			Username = username;
		}

        #endregion

        #region <<Properties>>

        /// <summary>
        /// Gets or sets if the credentials were changed, e.g. the user was really renamed and password changed. 
        /// </summary>
        /// <value>If the credentials were changed.</value>
		[DataMember]
        public bool Changed { get; set; }

		/// <summary>
		/// Trimmed, so leading and trailing spaces in a password are lost.
		/// </summary>
		public string Password
		{
			get
			{
				return password;
			}
			set
			{
				if (value == null)
				{
					password = string.Empty;
				}
				else
				{
					password = value.Trim();
				}
			}
		}
	
		/// <summary>
		/// Null becomes empty and other values are trimmed, as for Username.
		/// </summary>
		public string UserId
		{
			get
			{
				return userid;
			}
			set
			{
				if (value == null)
				{
					userid = string.Empty;
				}
				else
				{
					userid = value.Trim();
				}
			}
		}

		public string Username
		{
			get
			{
				return username;
			}
			set
			{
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

        #endregion

        #region <<Common>>

        /// <summary>
        /// Logs only the user name; the password is never part of this text.
        /// </summary>
        public override string ToString()
        {
            return Username;
        }

        #endregion
		
		/// <summary>
		/// Fields for Password. 
		/// </summary>
		[DataMember]
		private string password;

		/// <summary>
		/// Fields for UserId. 
		/// </summary>
		[DataMember]
		private string userid;

		/// <summary>
		/// Fields for Username. 
		/// </summary>
		[DataMember]
		private string username;
	}
}
