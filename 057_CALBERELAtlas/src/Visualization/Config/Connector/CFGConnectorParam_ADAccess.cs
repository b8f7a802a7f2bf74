using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.AD;

namespace CALBEREL.Atlas.Visualization.Config.Connector
{
	
	/// <summary>
	/// This class describes the properties that forms the definition of a connector parameter of type AD access.
	/// </summary>
	[DataContract]
	public class CFGConnectorParam_ADAccess : IExtensibleDataObject
	{
		[DataMember]
		private string binding;

		[DataMember]
		private string domainName;

		[DataMember]
		private string password;

		[DataMember]
		private string username;

		/// <summary>
		/// Initializes a new instance of the <see cref="CFGConnectorParam_ADAccess"/> class.
		/// </summary>
		public CFGConnectorParam_ADAccess(string domainName)
		{
			Binding = domainName;
			AccessType = ATADAccessTypes.SpecificDomain;
            DomainName = domainName;
			// Null is stored as an empty string; unlike the other strings the password is not
			// trimmed, so leading or trailing spaces stay in it.
			Password = null;
			Username = null;
		}


        /// <summary>
        /// Gets or sets the access type.
        /// </summary>
        /// <value>
        /// The access type.
        /// </value>
        [DataMember]
		public ATADAccessTypes AccessType { get; set; }


		/// <summary>
		/// Gets or sets the Binding string.
		/// </summary>
		/// <value>
		/// The Binding string.
		/// </value>
		public string Binding
		{
			get { return this.binding; }
            set { this.binding = (value ?? string.Empty).Trim(); }
		}

		/// <summary>
		/// Gets or sets the name of the domain.
		/// </summary>
		/// <value>
		/// The name of the domain.
		/// </value>
		public string DomainName
		{
			get { return this.domainName; }
            // Private setter: the domain name is fixed at construction and only trimmed there.
            private set { this.domainName = (value ?? string.Empty).Trim(); }
		}


        /// <summary>
        /// Gets or sets the extension data.
        /// </summary>
        /// <value>
        /// The extension data.
        /// </value>
        public ExtensionDataObject ExtensionData { get; set; }

		/// <summary>
		/// Gets or sets the password.
		/// </summary>
		/// <value>
		/// The password.
		/// </value>
		public string Password
		{
			get { return this.password; }
            set { this.password = value ?? string.Empty; }
		}


        /// <summary>
		/// Return the converted <see cref="AccessType"/> property into a path string prefix for accessing the directory.
		/// </summary>
		/// <value>A path string of <see cref="string.Empty"/>, <c>LDAP://Binding</c>, <c>GC://</c> or <c>GC://Binding</c>.</value>
		public string PathPrefix
		{
            get
            {
                switch (this.AccessType)
                {
                    case ATADAccessTypes.SpecificDomain:
                    case ATADAccessTypes.SpecificDomainController:
                    case ATADAccessTypes.AutomaticDomain:
                        return "LDAP://" + this.Binding;

                    case ATADAccessTypes.AutomaticGlobalCatalogServer:
                        return "GC://";

                    case ATADAccessTypes.SpecificGlobalCatalogServer:
                        return "GC://" + this.Binding;

                    default:
                        return string.Empty;
                }
            }
		}

		/// <summary>
		/// Gets or sets the username.
		/// </summary>
		/// <value>
		/// The username.
		/// </value>
		public string Username
		{
			get { return this.username; }
            set { this.username = (value ?? string.Empty).Trim(); }
		}



		/// <summary>
		/// Shows the content of the instance as a readable string.
		/// </summary>
		/// <returns>The content as a readable string.</returns>
		public override string ToString()
		{
			// The password is masked: an empty one prints "NULL", any other prints "***".
			return "AccessType = " + this.AccessType +
				", Bidning = " + this.Binding +
				", Username = " + this.Username +
				", Password = " + (string.IsNullOrEmpty(Password) ? "NULL" : "***");
		}
	}
}
