using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Stats
{
	/// <summary>
	/// Summary description for CFGStatsGroup.
	/// </summary>
	[DataContract]
	public class CFGStatsGroup: ATVisualParamObject
	{
		#region <<Constants>>

		/// <summary>
		/// Parameter names given to the change listener; they must match the member names.
		/// </summary>
		public const string ParamDescription = "Description";
		public const string ParamName = "Name";

        #endregion

        #region <<Constructor>>

        /// <summary>
        /// Starts with an empty group list; Id stays null until set.
        /// </summary>
        public CFGStatsGroup()
		{
			Description = null;
			Name = null;
			Groups = new List<CFGStatsGroupGroup>();
		}

		/// <summary>
		/// A null groups list is stored as given.
		/// </summary>
		public CFGStatsGroup(List<CFGStatsGroupGroup> groups)
		{
			Description = null;
			Name = null;
			Groups = groups;
		}

        #endregion

        #region <<Properties>>

        /// <summary>
        /// Null becomes empty and other values are trimmed.
        /// </summary>
        public string Description 
		{
			get
			{
				return description;
			}
			set
			{
				if (value == null)
				{
					description = string.Empty;
				}
				else
				{
					description = value.Trim();
				}
			}
		}
	
		/// <summary>
		/// Gets or sets Groups.
		/// </summary>
		/// <value>The Groups. </value>
		[DataMember]
		public List<CFGStatsGroupGroup> Groups { get; private set; }	

		/// <summary>
		/// Not set by either constructor, so Id stays null until assigned; invalid values become
		/// the empty GUID.
		/// </summary>
		public string Id
		{
			get
			{
				return id;
			}
			set
			{
                if (ATGuid.IsValidGuid(value))
				{
					id = value;
				}
				else
				{
					id = ATGuid.EmptyGuid().ToString();
				}
			}
		}

		/// <summary>
		/// Trimmed; ToString returns this value.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				if (value == null)
				{
					name = string.Empty;
				}
				else
				{
					name = value.Trim();
				}
			}
        }

        #endregion

        #region <<Common>>

        /// <summary>
        /// Adds a change listener to make size correct.
        /// </summary>
        public void AddChangeListener()
        {
            // "Groups" is a literal because there is no constant for it; Id is not watched.
            AddChangeListener(new ATVisualParamChangeListener(
                "CFGStatsGroupChanged",
                new[] {ParamDescription, ParamName, "Groups" }));
        }

        /// <summary>
        /// Gets the string parameter for logging
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Name;
        }

		#endregion

		/// <summary>
		/// Field for description. 
		/// </summary>
		[DataMember]
		private string description;

		/// <summary>
		/// Fields for id. 
		/// </summary>
		[DataMember]
		private string id;

		/// <summary>
		/// Fields for name. 
		/// </summary>
		[DataMember]
		private string name;
	}
}
