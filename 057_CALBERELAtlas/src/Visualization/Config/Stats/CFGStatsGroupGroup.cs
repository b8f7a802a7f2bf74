using System.Data;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Stats
{
	/// <summary>
	/// Summary description for CFGStatsGroupGroup.
	/// </summary>
	[DataContract]
	public class CFGStatsGroupGroup : IExtensibleDataObject
	{
        #region <<Constructor>>

        /// <summary>
        /// Id is stored as given, with no GUID check here.
        /// </summary>
        public CFGStatsGroupGroup
			(string id, string name, string description, DataSet members)
		{
			Description = description;
			Id = id;
			// The DataSet is kept by reference and its HasChanges state travels with it.
			Members = members;
			Name = name;
		}

        #endregion

        #region <<Properties>>

        /// <summary>
        /// Gets or sets Description. 
        /// </summary>
        /// <value>The Description.</value>
		[DataMember]
		public string Description
		{
			get; 
			private set;
		}

		/// <summary>
		/// Gets or sets Id. 
		/// </summary>
		/// <value>The Id.</value>
		[DataMember]
		public string Id
        {
            get;
            private set;
        }

		/// <summary>
		/// Gets or sets Members. 
		/// </summary>
		/// <value>The Members.</value>
		[DataMember]
		public DataSet Members { get; set; }

		/// <summary>
		/// Gets or sets Name. 
		/// </summary>
		/// <value>The Name.</value>
        [DataMember]
		public string Name
        {
            get;
            private set;
        }
	
        #endregion

		#region <<IExtensibleDataObject Members>>

		/// <summary>
		/// Keeps unknown members from newer contract versions across a round trip.
		/// </summary>
		public ExtensionDataObject ExtensionData { get; set; }

		#endregion

		#region <<Common>>

		/// <summary>
		/// For test and debug.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Throws NullReferenceException when Members is null.
			return Members.HasChanges().ToString();
		}

		#endregion
    }
}
