/*
 * Carries the trace options as serialized fields: enable flag, level, directory, e-mail alert flag
 * and address, a CDR enable flag, and a CDR hour and minute, plus an extended DataSet and its
 * modified flag. The properties pass values straight through without checks. The constructor sets
 * only IsExternalMailServerEnabled, so the other strings start as null and the other flags as
 * false.
 */
using System.Runtime.Serialization;
using System.Data;

using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
	[DataContract(Namespace=ATConstants.TargetNameSpaceConfig)]
	public class CFGUMSTraceSettings : ATVisualParamObject, IATVisualParamObjectExtendedSettings
	{
		/// <summary>
		/// Each constant equals a backing field name; m_traceDirectory has no constant.
		/// </summary>
		public const string ParamTraceEnabled = "m_traceEnabled";
		public const string ParamTraceLevel = "m_traceLevel";
		public const string ParamTraceEmailAlert = "m_traceEmailAlert";
		public const string ParamTraceEmailTo = "m_traceEmailTo";
		public const string ParamTraceCdrEnabled = "m_traceCdrEnabled";
		public const string ParamTraceCdrHour = "m_traceCdrHour";
		public const string ParamTraceCdrMinute = "m_traceCdrMinute";

		[DataMember]
		private bool m_traceEnabled;

		[DataMember]
		private string m_traceLevel;

		[DataMember]
		private string m_traceDirectory;

		[DataMember]
		private bool m_traceEmailAlert;

		[DataMember]
		private string m_traceEmailTo;

		[DataMember]
		private bool m_traceCdrEnabled;

		[DataMember]
		private string m_traceCdrHour;

		[DataMember]
		private string m_traceCdrMinute;



		public CFGUMSTraceSettings()
			: base()
		{
			// This sets the external mail server flag to false explicitly; the trace fields keep
			// their type defaults.
			IsExternalMailServerEnabled = false;
		}



		[DataMember]
		public bool IsExternalMailServerEnabled
		{
			get;
			set;
		}

		public bool TraceEnabled
		{
			get
			{
				return m_traceEnabled;
			}
			set
			{
				m_traceEnabled = value;
			}
		}

		public string TraceLevel
		{
			get
			{
				return m_traceLevel;
			}
			set
			{
				m_traceLevel = value;
			}
		}

		public string TraceDirectory
		{
			get
			{
				return m_traceDirectory;
			}
			set
			{
				m_traceDirectory = value;
			}
		}

		public bool TraceEmailAlert
		{
			get
			{
				return m_traceEmailAlert;
			}
			set
			{
				m_traceEmailAlert = value;
			}
		}

		public string TraceEmailTo
		{
			get
			{
				return m_traceEmailTo;
			}
			set
			{
				m_traceEmailTo = value;
			}
		}

		public bool TraceCdrEnabled
		{
			get
			{
				return m_traceCdrEnabled;
			}
			set
			{
				m_traceCdrEnabled = value;
			}
		}

		/// <summary>
		/// Hour and minute are stored as strings with no range or format check, so "25" or "x" is
		/// kept exactly as given.
		/// </summary>
		public string TraceCdrHour
		{
			get
			{
				return m_traceCdrHour;
			}
			set
			{
				m_traceCdrHour = value;
			}
		}

		public string TraceCdrMinute
		{
			get
			{
				return m_traceCdrMinute;
			}
			set
			{
				m_traceCdrMinute = value;
			}
		}

		/// <summary>
		/// Tagged with the DataSet change formatter, the same pairing with ExtendedSettingsModified
		/// as in the SMS settings.
		/// </summary>
		[DataMember]
		[ATVisualParamChangeFormatter(ATVisualParamChangeFormatterTypes.DataSet)]
		public DataSet ExtendedSettings
		{
			get;
			set;
		}

		[DataMember]
		public bool ExtendedSettingsModified
		{
			get;
			set;
		}



		public override string ToString()
		{
			return "CFGUMSTraceSettings";
		}
	}
}
