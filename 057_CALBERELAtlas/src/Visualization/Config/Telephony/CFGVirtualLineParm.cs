/*
 * Describes one virtual line: its Guid, the primary line that owns it, the real line or device
 * behind it, name and info texts, and flags for display, logout assignment, generic number use and
 * dynamic, any-device and conference lines. It also holds a PBX type and an owner open mode. The
 * collection class orders and numbers these objects through ChildIndex, with 0 for the primary
 * line. The Param constants hold the same field names that CreateVirtualLineParmObject passes to
 * GetParamInfo as literals.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[DataContract]
	public class CFGVirtualLineParm : ATVisualParamObject
	{
		/// <summary>
		/// Each value is a private field name, so renaming a field means changing the matching
		/// constant and those literals.
		/// </summary>
		public const string ParamName = "m_name";
		public const string ParamVirtualLineOwnerOpenModeList = "m_virtualLineOwnerOpenMode";
		public const string ParamLineInfo = "m_lineInfo";
		public const string ParamRealLineName = "m_realLineName";
		public const string ParamDisplayInTeamAssistent = "m_displayInTeamAssistent";
		public const string ParamAssingedUserAfterLogout = "m_assignedUserAfterLogout";

		#region private members data
		[DataMember]
		private string m_name;
		[DataMember]
		private string m_realLineName;
		[DataMember]
		private bool m_displayInTeamAssistent;
		[DataMember]
		private bool m_assignedUserAfterLogout;
		[DataMember]
		private ATGuid m_realLineguid; // = guid of a DN of a standalone device OR a LINE               
		[DataMember]
		private DateTime m_modifyTimeStamp;
		[DataMember]
		private ATGuid m_guid;
		[DataMember]
		private ATGuid m_lineOwnerGuid; // = the primary VirtualLine (child = 0)
		[DataMember]
		private Hashtable m_virtualLineOwnerOpenModeList;
		[DataMember]
		private int m_virtualLineOwnerOpenMode;
		[DataMember]
		private int m_childIndex;
		[DataMember]
		private bool m_isDynamicLine;
		[DataMember]
		private CALBEREL.Atlas.Telephony.Config.ATTPBXType m_pbxTypeFromLine;
		/// <summary>
		/// The initializer runs only on construction, not on DataContract deserialization, so the
		/// LineInfo getter's null check covers a deserialized null.
		/// </summary>
		[DataMember]
		private string m_lineInfo = "";
		[DataMember]
		private bool m_useGenericTelNumber;
		#endregion

		[DataContract]
		public enum CallNumberModes
		{
			[EnumMember]
			Fix,
			[EnumMember]
			ByLogin,
			[EnumMember]
			AfterNextLogin,
			[EnumMember]
			Workstation
		}

		/// <summary>
		/// Only the index and the any-device and conference flags are set. Guid, names and the
		/// owner list keep their defaults until assigned.
		/// </summary>
		public CFGVirtualLineParm(int a_childIndex)
		{
			m_childIndex = a_childIndex;
			IsAnyDeviceLine = false;
			IsConferenceLine = false;
		}

		/// <summary>
		/// The collection rewrites this when it renumbers; it never renumbers 0, the primary line.
		/// </summary>
		public int ChildIndex
		{
			get
			{
				return m_childIndex;
			}
			set
			{
				m_childIndex = value;
			}
		}

		public bool AssignedUserAfterLogout
		{
			get
			{
				return m_assignedUserAfterLogout;
			}
			set
			{
				m_assignedUserAfterLogout = value;
			}
		}

		public ATGuid LineOwnerGuid
		{
			get
			{
				return m_lineOwnerGuid;
			}
			set
			{
				m_lineOwnerGuid = value;
			}
		}

		public bool DisplayInTeamAssistent
		{
			get
			{
				return m_displayInTeamAssistent;
			}
			set
			{
				m_displayInTeamAssistent = value;
			}
		}

		public ATGuid Guid // VirtualLine Guid
		{
			get
			{
				return m_guid;
			}
			set
			{
				m_guid = value;
			}
		}

		public string RealLineName
		{
			get
			{
				return m_realLineName;
			}
			set
			{
				m_realLineName = value;
			}
		}

		public ATGuid RealLineGuid
		{
			get
			{
				return m_realLineguid;
			}
			set
			{
				m_realLineguid = value;
			}
		}

		public DateTime ModifyTimeStamp
		{
			get
			{
				return m_modifyTimeStamp;
			}
			set
			{
				m_modifyTimeStamp = value;
			}
		}

		public Hashtable VirtualLineOwnerOpenModeList
		{
			get
			{
				return m_virtualLineOwnerOpenModeList;
			}
			set
			{
				m_virtualLineOwnerOpenModeList = value;
			}
		}

		public int VirtualLineOwnerOpenMode
		{
			get
			{
				return m_virtualLineOwnerOpenMode;
			}
			set
			{
				m_virtualLineOwnerOpenMode = value;
			}
		}

		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}

		public string LineInfo
		{
			get
			{
				if (m_lineInfo != null)
				{
					return m_lineInfo;
				}
				else
				{
					return "";
				}
			}
			set
			{
				// A null value is ignored and the previous text kept, so LineInfo is cleared only
				// by assigning "".
				if (value != null)
				{
					m_lineInfo = value;
				}
			}
		}

		public bool UseGenericTelNumber
		{
			get
			{
				return m_useGenericTelNumber;
			}
			set
			{
				m_useGenericTelNumber = value;
			}
		}

		/// <summary>
		/// Any-device and conference lines keep their ChildIndex when the collection renumbers.
		/// </summary>
		[DataMember]
		public bool IsAnyDeviceLine { get; set; }

		[DataMember]
		public bool IsConferenceLine { get; set; }

		public bool IsDynamicLine
		{
			get
			{
				return m_isDynamicLine;
			}
			set
			{
				m_isDynamicLine = value;
			}
		}

		public CALBEREL.Atlas.Telephony.Config.ATTPBXType PbxTypeFromLine
		{
			get
			{
				return m_pbxTypeFromLine;
			}
			set
			{
				m_pbxTypeFromLine = value;
			}
		}

		/// <summary>
		/// Lists most settings, but not the line's own Guid, RealLineName, the timestamp or the
		/// dynamic, any-device and conference flags.
		/// </summary>
		public override string ToString()
		{
			return "RealLineGuid = [" + RealLineGuid + "], LineOwnerGuid = [" + LineOwnerGuid + "], ChildIndex = [" + ChildIndex + "], Name = [" + Name + "], LineInfo = [" + LineInfo + "], AssignedUserAfterLogout = [" + AssignedUserAfterLogout + "], DisplayInTeamAssistent = [" + DisplayInTeamAssistent + "], UseGenericTelNumber = [" + UseGenericTelNumber + "], VirtualLineOwnerOpenMode = [" + VirtualLineOwnerOpenMode + "]";
		}

		[OnDeserialized]
		private void OnDeserializedMethod(StreamingContext context)
		{
			// Marks the deserialized time as UTC without shifting it, e.g. 10:00 of unspecified
			// kind becomes 10:00 UTC.
			m_modifyTimeStamp = DateTime.SpecifyKind(m_modifyTimeStamp, DateTimeKind.Utc);
		}
	}
}
