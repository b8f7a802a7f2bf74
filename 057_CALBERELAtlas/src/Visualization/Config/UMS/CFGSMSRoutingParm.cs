using System;
using System.Runtime.Serialization;
using System.Data;
using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
	/// <summary>
	/// Parametrierung der SMS-Routing-Tabelle vom UMS
	/// </summary>
	[DataContract]
	public class CFGSMSRoutingParm
		: ATVisualParamObject
	{
		#region enums

		public const string ParamStandardGateway					="m_standardGateway";

		/// <summary>
		/// Receiver number and gateway name are read by column position, so the "Routing" table
		/// must keep these columns at positions 4 and 5.
		/// </summary>
		private const int ColumnReceiverNumber						= 4;
		private const int ColumnGatewayName							= 5;

		#endregion //enums

		#region member

		[DataMember]
		private string												m_standardGateway;
		[DataMember]
		private DataSet												m_routingList;
		[DataMember]
		private DateTime											m_modifyTimeStamp;
		[DataMember]
		private DataSet												m_completeGatewayList = new DataSet();

		#endregion //member

		#region c'tor/d'tor

		public CFGSMSRoutingParm(System.DateTime a_modifyTimeStamp)
		{
			m_modifyTimeStamp = a_modifyTimeStamp;
		}
		#endregion //c'tor/d'tor

		#region public interface

		/// <summary>
		/// Standard-Gateway
		/// </summary>
		public string StandardGateway{
			get{
				return m_standardGateway;
			}
			set{
				m_standardGateway = value;
			}
		}
		/// <summary>
		/// Liste der Gateways, die im Routing eingebunden sind.
		/// Die zugehörigen Daten sind als DataSet in der Tabelle des DataSets 'm_completeGatewayList"
		/// als 'GatewayName' und 'Guid' enthalten
		/// </summary>
		public DataSet UsedGatewayList{
			get{
				DataSet f_dsRoutingGateways = new DataSet();
				f_dsRoutingGateways.Tables.Add(new DataTable("Gateways"));
				f_dsRoutingGateways.Tables["Gateways"].Columns.Add(new DataColumn("Guid",typeof(string)));
				f_dsRoutingGateways.Tables["Gateways"].Columns.Add(new DataColumn("GatewayName",typeof(string)));
				// Yields one row per routing entry, so a gateway used by several entries appears
				// several times; throws if RoutingList is null or has no "Routing" table.
				foreach (DataRow f_dr in this.m_routingList.Tables["Routing"].Rows)
				{
					DataRow f_nrow = f_dsRoutingGateways.Tables["Gateways"].NewRow();
                    f_nrow["Guid"] = f_dr["ParentID"].ToString();
                    f_nrow["GatewayName"] = f_dr[ColumnGatewayName].ToString();
					f_dsRoutingGateways.Tables["Gateways"].Rows.Add(f_nrow);
				}
				return f_dsRoutingGateways;
			}
		}
		/// <summary>
		/// Liste mit Gateway Guid/Name 
		/// UMS-MV-Gateways können zusätzl eingebunden werden
		/// </summary>
		public DataSet CompleteGatewayList{
			get{
				return m_completeGatewayList;
			}
			set{
				m_completeGatewayList = value;
			}
		}
		/// <summary>
		/// Routing-Eintrag
		/// </summary>
		public DataSet RoutingList{
			get{
				return m_routingList;
			}
			set{
				m_routingList = value;
			}
		}
		/// <summary>
		/// VisualParam. für einen Routing-Eintrag löschen
		/// </summary>
		/// <param name="a_objectID">ObjektID des zu löschenden Eintrag</param>
		public void RemoveRoutingEntryParm(ATGuid a_objectID){
			// The Guid text is inserted into the filter unescaped; only the first match is
			// removed, and a missing entry is ignored.
			DataRow[] f_rows = m_routingList.Tables["Routing"].Select("ObjectID='" + a_objectID.ToString() + "'");
			
			if (f_rows.Length >0)
			{
				m_routingList.Tables["Routing"].Rows.Remove(f_rows[0]);
			}
		}
		/// <summary>
		/// Einen bestimmten Routing-Entry Parameter liefern
		/// </summary>
		public CFGSMSRoutingEntryParm GetRoutingEntryParm(ATGuid a_objectID)
		{
			DataRow[] f_rows = m_routingList.Tables["Routing"].Select("ObjectID='" + a_objectID.ToString() + "'");
			
			if (f_rows.Length >0)
			{
				// The entry shares the complete gateway list by reference instead of a copy.
				return new CFGSMSRoutingEntryParm(new ATGuid(f_rows[0]["ObjectID"].ToString()),
					f_rows[0][ColumnReceiverNumber].ToString(),
					new ATGuid(f_rows[0]["ParentID"].ToString()),
					this.m_completeGatewayList);
			}
			return null;
		}

		public CFGSMSRoutingEntryParm GetNewRoutingEntryParm()
		{
			// Empty Guids make SetRoutingEntryParm treat the result as a new row.
			return (new CFGSMSRoutingEntryParm(ATGuid.EmptyGuid(), "", ATGuid.EmptyGuid(), this.m_completeGatewayList));
		}
		
		/// <summary>
		/// Den Index eines Eintrag ändern.
		/// Wenn der neue Index an bereits existierten Datensatz existiert, 
		/// wird der alte Index dem existierten Datensatz zugewiesen 
		/// dann wird der neue Index dem gesondert Datensatz zugewiesen.
		/// </summary>
		/// <param name="a_entryGuid">Der zu ändernder Eintrag</param>
		/// <param name="a_oldIndex">der alte Index des Eintrags</param>
		/// <param name="a_newIndex">der neue Index des Eintrags</param>
		public void ChangeIndexOfRoutingEntry(ATGuid a_entryGuid, int a_oldIndex, int a_newIndex){
			// Swaps indices: the row holding a_newIndex gets a_oldIndex. Example: moving an entry
			// from 1 to 3 gives the former holder of 3 the index 1.
			bool f_goToDown = a_newIndex>a_oldIndex;
			DataRow[] f_rows = m_routingList.Tables["Routing"].Select("ObjectID='" + a_entryGuid.ToString() + "'");
			// Negative targets and unknown entries leave the table unchanged.
			if (f_rows.Length >0 && a_newIndex >= 0){
				if (a_newIndex < m_routingList.Tables["Routing"].Rows.Count){
					foreach (DataRow f_row in m_routingList.Tables["Routing"].Rows){
						int f_indexInTable = Convert.ToInt32(f_row["Index"].ToString());
						if (f_indexInTable == a_newIndex){
							// a_oldIndex is taken from the caller, not read from the entry's row,
							// so it must match that row.
							f_row["Index"] = a_oldIndex;
							this.SetIndexForEntry(a_entryGuid, a_newIndex);
							break;
						}
					}
				}
				else{
					// An index past the end is clamped to the last position, Rows.Count - 1,
					// without reassigning whichever row already holds it.
					this.SetIndexForEntry(a_entryGuid, m_routingList.Tables["Routing"].Rows.Count -1);
				}
			}
		}
		#endregion //public interface

		#region private interface

		/// <summary>
		/// Den Index eines Eintrag  setzen.
		/// </summary>
		/// <param name="a_guid">Object-GUID des Eintrags</param>
		/// <param name="a_index">Der Index des Eintrags</param>
		private void SetIndexForEntry(ATGuid a_guid, int a_index)
		{
			DataRow[] f_rows = m_routingList.Tables["Routing"].Select("ObjectID='" + a_guid.ToString() + "'");
			if (f_rows.Length >0)
			{
				f_rows[0]["Index"] = a_index;
			}
		}
		#endregion //private interface
		#region visual param

		/// <summary>
		/// CFGSMSRoutingEntryParm aendern
		/// </summary>
		/// <returns>Index des neuen Eintrags</returns>
		public int SetRoutingEntryParm(CFGSMSRoutingEntryParm a_routingEntry)
		{
			if (a_routingEntry.ObjectGuid == ATGuid.EmptyGuid())
			{ // neuer Eintrag
				// The returned index equals the row count before adding, which is the same value
				// written to "Index" below.
				int f_index = m_routingList.Tables["Routing"].Rows.Count;
				//Neuer Eintrag
				DataRow f_newrow = m_routingList.Tables["Routing"].NewRow();
				f_newrow["Selected"] = false;
				f_newrow["ObjectID"] =  ATGuid.NewGuid().ToString();
				f_newrow["ParentID"] =  a_routingEntry.SmsGateway;
				f_newrow["ObjectType"] = "SMSGatewayRoutingInfo";
                // Index ist immer der nächste freie Index
                f_newrow["Index"] = m_routingList.Tables["Routing"].Rows.Count;
				f_newrow[ColumnReceiverNumber] = a_routingEntry.SmsReceiverNumber;
				string f_gatewayName ="";

				// Quotes in the gateway text are doubled so the Select filter stays valid; an
				// unknown gateway leaves the name empty.
				DataRow[] f_rows = this.m_completeGatewayList.Tables[0].Select("Guid ='" + a_routingEntry.SmsGateway.ToString().Replace("'", "''") + "'");
				if (f_rows.Length >0)
				{
					f_gatewayName = f_rows[0]["GatewayName"].ToString();
				}
				f_newrow[ColumnGatewayName] = f_gatewayName;
				m_routingList.Tables["Routing"].Rows.Add(f_newrow);
				return f_index;
			}
			else{
				DataRow[] f_rows = m_routingList.Tables["Routing"].Select("ObjectID='" + a_routingEntry.ObjectGuid.ToString() + "'");
				if (f_rows.Length >0)
				{
                    f_rows[0][ColumnReceiverNumber] = a_routingEntry.SmsReceiverNumber;

                    string f_gatewayName = "";

                    DataRow[] f_rows2 = this.m_completeGatewayList.Tables[0].Select("Guid ='" + a_routingEntry.SmsGateway.ToString().Replace("'", "''") + "'");
                    if (f_rows2.Length > 0)
                    {
                        f_gatewayName = f_rows2[0]["GatewayName"].ToString();
                    }

                    f_rows[0][ColumnGatewayName] = f_gatewayName;
                    f_rows[0]["ParentID"] = a_routingEntry.SmsGateway;
				}
			}
			// Updates always return 0, even for an entry whose Guid was not found, so the return
			// value is only meaningful for new entries.
			return 0;

		}
		#endregion  //visual param

		/// <summary>
		/// Callback for Deserialization
		/// Kennzeichnet das Attribut 'm_modifyTimeStamp' als UTC
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserializedMethod( System.Runtime.Serialization.StreamingContext context )
		{
			// Relabels the deserialized time as UTC without shifting its value.
			m_modifyTimeStamp = System.DateTime.SpecifyKind( m_modifyTimeStamp, System.DateTimeKind.Utc );
		}

		new public void AddChangeListener()
		{
			// "RoutingList" is a property name, so the routing table is tracked as one value
			// rather than per row.
			base.AddChangeListener(new ATVisualParamChangeListener("CFGSMSRoutingParm",
				new string[] {ParamStandardGateway, "RoutingList"}));
		}

		public override string ToString()
		{
			return CALBEREL.Atlas.Config.ResX.Ids_Settings;
		}
	}
}
