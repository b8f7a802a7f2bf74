/*
 * Holds the list of fax-to-print entries and the collection of fax printer names as data-contract
 * members. Only the fax-to-print list is passed to AddChangeListener.
 */
using System.Runtime.Serialization;

using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
	[DataContract]
	public class CFGUMSFaxToPrintSettings : ATVisualParamObject
	{
		#region ATVisualParamChange            --------------------------------------------------
		public const string ParamFaxToPrintList = "m_faxToPrintList";
		#endregion            -----------------------------------------------------------------

		#region ctor/dtor                      --------------------------------------------------
		public CFGUMSFaxToPrintSettings()
		{
		}
		#endregion             ----------------------------------------------------------------

		#region serialized class members       --------------------------------------------------
		/// <summary>
		/// Both fields stay null until they are set or deserialized, because the constructor does
		/// not assign them.
		/// </summary>
		[DataMember]
		private ATArrayList   m_faxToPrintList;

		[DataMember]
		private ATStringCollection m_faxPrinters;
		#endregion             ----------------------------------------------------------------

		#region public   properties(non-static)--------------------------------------------------
		public ATArrayList FaxToPrintList
		{
			get { return m_faxToPrintList; }
			set { m_faxToPrintList = value; }
		}

		/// <summary>
		/// This collection is not named in AddChangeListener, unlike FaxToPrintList.
		/// </summary>
		public ATStringCollection FaxPrinters
		{
			get { return m_faxPrinters; }
			set { m_faxPrinters = value; }
		}


		#endregion             ----------------------------------------------------------------
		
		#region public   methods(non-static)   --------------------------------------------------
		public void AddChangeListener()
		{
			// Registers the single name "m_faxToPrintList" under the class name.
			base.AddChangeListener(new ATVisualParamChangeListener("CFGUMSFaxToPrintSettings", new string[] { ParamFaxToPrintList }));
		}

		public override string ToString()
		{
			return CALBEREL.Atlas.Config.ResX.Ids_Settings;
		}
		#endregion             ----------------------------------------------------------------
	}
}
