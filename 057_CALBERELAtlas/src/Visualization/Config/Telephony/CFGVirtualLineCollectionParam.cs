using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[DataContract]
	public class CFGVirtualLineCollectionParam : ATVisualParamObject
	{
		#region private members data
		/// <summary>
		/// Backing table for the DataSet property; its rows are thrown away and rebuilt on every
		/// read.
		/// </summary>
		[DataMember]
		private DataSet m_dsLine;
		[DataMember]
		private Hashtable m_removeLines;
		[DataMember]
		private ListDictionary m_virtualLines;
		[DataMember]
		private bool m_dynamicPrimaryLine;
		[DataMember]
		private bool m_primaryLineChooseOverList;
		[DataMember]
		private bool m_primaryLineNumberChanged;
		[DataMember]
		private em_PrimaryLineNumberSource m_primaryLineNumberSource;
		[DataMember]
		private bool m_syncUserNumber;
		#endregion

		/// <summary>
		/// Keeps the passed dictionary itself, not a copy, so later edits here, including Clear,
		/// also change the caller's dictionary.
		/// </summary>
		public CFGVirtualLineCollectionParam(ListDictionary a_virtualLines, bool a_containsAnyDeviceStandaloneAsPrimaryLine = false)
		{
			m_virtualLines = a_virtualLines;
			m_removeLines = new Hashtable();
			ContainsAnyDeviceStandaloneAsPrimaryLine = a_containsAnyDeviceStandaloneAsPrimaryLine;

			m_dsLine = new DataSet();
			DataTable dtTree = null;
			dtTree = m_dsLine.Tables.Add();
			dtTree.Columns.Add(new DataColumn("Selected", typeof(bool)));
			dtTree.Columns.Add(new DataColumn("ObjectID", typeof(string)));
			dtTree.Columns.Add(new DataColumn("ParentID", typeof(string)));
			dtTree.Columns.Add(new DataColumn("ObjectType", typeof(string)));
			dtTree.Columns.Add(new DataColumn("LineName", typeof(string)));
			dtTree.Columns.Add(new DataColumn("LineInfo", typeof(string)));
			dtTree.Columns.Add(new DataColumn("LineInfoFormatted", typeof(string)));
			dtTree.Columns.Add(new DataColumn("RealLineName", typeof(string)));
			dtTree.Columns.Add(new DataColumn("DisplayInTeamAssistent", typeof(bool)));
		}

		[DataMember]
		public bool ContainsAnyDeviceStandaloneAsPrimaryLine { get; set; }

		public DataSet DataSet
		{
			get
			{
				// Rows are cleared first, so edits made to a returned table are lost on the next
				// read. The new rows follow ascending ChildIndex.
				m_dsLine.Tables[0].Rows.Clear();
				foreach (CFGVirtualLineParm vl in m_virtualLines.Values.Cast<CFGVirtualLineParm>().OrderBy(v => v.ChildIndex))
				{
					if (vl.ChildIndex > 0)
					{ // nur VirtualLines > 0, da VirtualLine 0 die eigentliche Leitung ist
						DataRow drNew = m_dsLine.Tables[0].NewRow();
						drNew["Selected"] = false;
						drNew["ObjectID"] = vl.Guid.ToString();
						drNew["ParentID"] = vl.LineOwnerGuid.ToString();
						drNew["ObjectType"] = "Type.VirtualLine";
						drNew["LineName"] = vl.Name;
						drNew["LineInfo"] = vl.LineInfo;
						// Conference lines show "---" in the formatted column, while LineInfo
						// keeps the raw value.
						drNew["LineInfoFormatted"] = vl.IsConferenceLine ? "---" : vl.LineInfo;
						drNew["RealLineName"] = vl.RealLineName;
						drNew["DisplayInTeamAssistent"] = vl.DisplayInTeamAssistent;
						m_dsLine.Tables[0].Rows.Add(drNew);
					}
				}
				return m_dsLine;
			}
		}

		public bool DynamicPrimaryLine
		{
			get
			{
				return m_dynamicPrimaryLine;
			}

			set
			{
				m_dynamicPrimaryLine = value;
			}
		}

		public bool PrimaryLineChooseOverList
		{
			get
			{
				return m_primaryLineChooseOverList;
			}

			set
			{
				m_primaryLineChooseOverList = value;
			}
		}

		public bool PrimaryLineNumberChanged
		{
			get
			{
				return m_primaryLineNumberChanged;
			}

			set
			{
				m_primaryLineNumberChanged = value;
			}
		}

		public em_PrimaryLineNumberSource PrimaryLineNumberSource
		{
			get
			{
				return m_primaryLineNumberSource;
			}

			set
			{
				m_primaryLineNumberSource = value;
			}
		}

		public Hashtable RemovedLines
		{
			get
			{
				return m_removeLines;
			}

			set
			{
				m_removeLines = value;
			}
		}

		public bool SyncUserNumber
		{
			get
			{
				return m_syncUserNumber;
			}

			set
			{
				m_syncUserNumber = value;
			}
		}

		public ListDictionary VirtualLines
		{
			get
			{
				return m_virtualLines;
			}
		}

		/// <summary>
		/// First drops any earlier removed entries. Then every active line is entered by Guid and
		/// the active dictionary is emptied, so afterwards the removed set holds exactly the lines
		/// active before the call.
		/// </summary>
		public void Clear()
		{
			m_removeLines.Clear();
			foreach (CFGVirtualLineParm vl in m_virtualLines.Values)
			{
				// Erstelle VirtaulLines in RemoveLines, um sie bei evtl. 
				// zurücksetzen im KommServer richtig zurückmappen zu können
				m_removeLines[vl.Guid] = vl;
			}
			m_virtualLines.Clear();
		}

		[DataContract]
		public enum em_PrimaryLineNumberSource
		{
			[EnumMember]
			GENERIC,
			[EnumMember]
			OTHER
		}

		/// <summary>
		/// Builds a new line for the given index but does not add it. Six parameter infos are
		/// copied from the primary line by field name. Without a primary line,
		/// GetPrimaryVirtualLine returns null and the first copy throws NullReferenceException. The
		/// new line has no Guid set, and SetVirtualLine assigns one when the Guid is not found in
		/// the collection.
		/// </summary>
		public CFGVirtualLineParm CreateVirtualLineParmObject(int a_childIndex)
		{
			CFGVirtualLineParm vlpOld = GetPrimaryVirtualLine();
			CFGVirtualLineParm vlpNew = new CFGVirtualLineParm(a_childIndex);
			vlpNew.SetParameterInfo(vlpOld.GetParamInfo("m_name"));
			vlpNew.SetParameterInfo(vlpOld.GetParamInfo("m_assignedUserAfterLogout"));
			vlpNew.SetParameterInfo(vlpOld.GetParamInfo("m_displayInTeamAssistent"));
			vlpNew.SetParameterInfo(vlpOld.GetParamInfo("m_lineInfo"));
			vlpNew.SetParameterInfo(vlpOld.GetParamInfo("m_virtualLineOwnerOpenMode"));
			vlpNew.SetParameterInfo(vlpOld.GetParamInfo("m_realLineName"));
			return vlpNew;
		}

		/// <summary>
		/// Returns the first line in dictionary order whose ChildIndex is 0, or null if there is
		/// none.
		/// </summary>
		public CFGVirtualLineParm GetPrimaryVirtualLine()
		{
			foreach (CFGVirtualLineParm vl in m_virtualLines.Values)
			{
				if (vl.ChildIndex == 0)
				{
					return vl;
				}
			}
			return null;
		}

		public CFGVirtualLineParm GetVirtualLine(ATGuid a_guid)
		{
			// Direct key lookup, unlike the other methods, which scan the values and compare Guids
			// with ==.
			if (m_virtualLines.Contains(a_guid))
			{
				return (CFGVirtualLineParm)m_virtualLines[a_guid];
			}
			return null;
		}

		/// <summary>
		/// dragFrom and dragTo are positions in the list without the primary line. Both are checked
		/// against the full count, then any position at or after the primary line is shifted by
		/// one. Example: for order A, P (primary), B, C with dragFrom 2 and dragTo 0, the primary
		/// is at 1, so dragFrom becomes 3. C is taken out and put at 0, giving C, A, P, B, and
		/// renumbering sets C = 1, A = 2 and B = 3.
		/// </summary>
		public void MoveVirtualLine(int dragFrom, int dragTo)
		{
			if (dragFrom >= 0 && dragFrom < m_virtualLines.Count && dragTo >= 0 && dragTo < m_virtualLines.Count && dragTo != dragFrom)
			{
				ArrayList alVL = new ArrayList(m_virtualLines.Values);
				int pos = 0;
				for (pos = 0; pos < m_virtualLines.Count; pos++)
				{
					if (((CFGVirtualLineParm)alVL[pos]).ChildIndex.Equals(0))
					{
						break;
					}
				}
				// If no primary line exists, pos ends at the count and nothing shifts.
				if (dragFrom >= pos)
				{
					dragFrom++;
				}
				if (dragTo >= pos)
				{
					dragTo++;
				}
				// A shifted position can reach the count, e.g. dragFrom 3 with four lines and the
				// primary before it becomes 4, and then nothing moves.
				if (dragFrom >= alVL.Count || dragTo >= alVL.Count)
				{
					return;
				}
				CFGVirtualLineParm vlp = (CFGVirtualLineParm)alVL[dragFrom];
				alVL.RemoveAt(dragFrom);
				alVL.Insert(dragTo, vlp);

				// The dictionary is refilled in the new list order, which later renumbering and
				// GetPrimaryVirtualLine see. Primary, any-device and conference lines keep their
				// ChildIndex; all others get 1, 2, 3 in list order.
				m_virtualLines.Clear();
				pos = 0;
				foreach (CFGVirtualLineParm vl in alVL)
				{
					if (!vl.ChildIndex.Equals(0) && !vl.IsAnyDeviceLine && !vl.IsConferenceLine)
					{
						vl.ChildIndex = ++pos;
					}

					m_virtualLines.Add(vl.Guid, vl);
				}
			}
		}

		public void RemoveVirtualLine(ATGuid a_guid)
		{
			CFGVirtualLineParm vlp = null;
			foreach (CFGVirtualLineParm vl in m_virtualLines.Values)
			{
				if (vl.Guid == a_guid)
				{
					vlp = vl;
				}
			}
			if (vlp != null)
			{
				if (!m_removeLines.ContainsKey(vlp.Guid))
				{
					m_removeLines.Add(vlp.Guid, vlp);
				}
				if (vlp.ChildIndex > 0)
				{
					m_virtualLines.Remove(vlp.Guid);
				}
				int pos = 0;
				foreach (CFGVirtualLineParm vl in m_virtualLines.Values)
				{
					if (!vl.ChildIndex.Equals(0) && !vl.IsAnyDeviceLine && !vl.IsConferenceLine)
					{
						vl.ChildIndex = ++pos;
					}
				}
			}
		}

		/// <summary>
		/// Matches by Guid with ==. A line whose Guid is not in the collection always gets a new
		/// Guid before it is added, so the object passed in is changed. A found line with the empty
		/// Guid replaces the entry keyed by the empty Guid under a new Guid. Any other found line
		/// replaces the stored value under its key.
		/// </summary>
		public void SetVirtualLine(CFGVirtualLineParm a_param)
		{
			bool found = false;
			foreach (CFGVirtualLineParm vl in m_virtualLines.Values)
			{
				if (vl.Guid == a_param.Guid)
				{
					found = true;
				}
			}

			if (!found)
			{
				a_param.Guid = ATGuid.NewGuid();
				m_virtualLines.Add(a_param.Guid, a_param);
			}
			else if (a_param.Guid == ATGuid.EmptyGuid())
			{
				m_virtualLines.Remove(ATGuid.EmptyGuid());
				a_param.Guid = ATGuid.NewGuid();
				m_virtualLines.Add(a_param.Guid, a_param);
			}
			else
			{
				m_virtualLines[a_param.Guid] = a_param;
			}
			// Uses the Guid after any reassignment, so it removes an entry only when that Guid was
			// kept.
			m_removeLines.Remove(a_param.Guid);
		}

		public override string ToString()
		{
			// Joins each line's ToString with "; " in dictionary order.
			return string.Join("; ", m_virtualLines.Values.Cast<CFGVirtualLineParm>().Select(v => v.ToString()));
		}
	}
}
