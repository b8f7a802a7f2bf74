/*
 * Holds one presence profile of a presence template as a serializable view model: its identity and
 * flags, the appointment status it maps to, and its call forwarding settings, plus lookup tables
 * for the UI. The constructors chain from the parameterless one, which seeds defaults through the
 * property setters, through the mask-and-tables one, to the full one, so every string passes the
 * setters' null and trimming rules. The five number-template flags act as a radio group: setting
 * one true clears the other four. AppointmentStatusIcon, CallForwarding and Info are derived for
 * display from stored values and the m_texts table of localized strings, and their setters discard
 * input.
 */
using System;
using System.CodeDom;
using System.Runtime.Serialization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using System.Collections.Specialized;

namespace CALBEREL.Atlas.Visualization.Config.Template
{
	/// <summary>
	/// The CFGTemplatePresencePresenceProfile class.
	/// </summary>
	[DataContract]
	public class CFGTemplatePresencePresenceProfile : ATVisualParamObject
	{
		/////////////////////////////////////////////////////////////////////
		// Constants definitions                                           //
		/////////////////////////////////////////////////////////////////////

		#region CFGTemplatePresencePresenceProfile Constants

		public const string ParamAppointmentStatusGuid = "AppointmentStatusGuid";
		public const string ParamAppointmentStatusName = "AppointmentStatusName";
		public const string ParamCallForwardingDefaultsMode = "CallForwardingDefaultsMode";
		public const string ParamCallForwardingNumber = "CallForwardingNumber";
		public const string ParamCallForwardingNumberTemplateMobile = "CallForwardingNumberTemplateMobile";
		public const string ParamCallForwardingNumberTemplateOff = "CallForwardingNumberTemplateOff";
		public const string ParamCallForwardingNumberTemplatePrivate = "CallForwardingNumberTemplatePrivate";
		public const string ParamCallForwardingNumberTemplateVoicemailCompany = "CallForwardingNumberTemplateVoicemailCompany";
		public const string ParamCallForwardingNumberTemplateVoicemailPrivate = "CallForwardingNumberTemplateVoicemailPrivate";
		public const string ParamCallForwardingType = "CallForwardingType";
		
		public const string ParamActive = "Active";
		
		public const string ParamName = "Name";
		public const string ParamReadOnly = "ReadOnly";
		public const string ParamTeamStatusText = "TeamStatusText";


		#endregion CFGTemplatePresencePresenceProfile Constants


		/////////////////////////////////////////////////////////////////////
		// Constructors                                                    //
		/////////////////////////////////////////////////////////////////////

		#region Public CFGTemplatePresencePresenceProfile Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CFGTemplatePresencePresenceProfile"/> class.
		/// </summary>
		public CFGTemplatePresencePresenceProfile()
		{
			// m_texts is the table of localized strings that CallForwarding reads by key; an empty
			// ListDictionary returns null for every missing key instead of throwing, so the getter
			// still runs on a bare instance.
			m_texts = new ListDictionary();
			// Assigning through the properties rather than the fields applies their null rules
			// here: Id, Name, AppointmentStatusIconId, AppointmentStatusName, CallForwardingNumber
			// and TeamStatusText become "", AppointmentStatusGuid becomes the text of
			// ATGuid.EmptyGuid(), and CallForwardingType becomes "no_change".
			this.Id = null;
			this.Name = null;
			this.Active = true;
			this.Default = false;
			this.ReadOnly = false;
			this.ReadOnlyMask = 0;
			this.AppointmentStatusGuid = null;
			this.AppointmentStatusIconId = null;
			this.AppointmentStatusIndex = 0;
			this.AppointmentStatusName = null;
			this.CallForwardingDefaultsMode = CFGTemplatePresence.DefaultsModes.OnReadOnly;
			// The CallForwarding setter discards its value, so this line stores nothing; the
			// property is always computed on read.
			this.CallForwarding = null;
			this.CallForwardingNumber = null;
			this.CallForwardingNumberTemplateMobile = false;
			// With Off true, CallForwarding fills its forward text with CallForwardingNumber
			// itself rather than with a template text; the later false assignments leave it set
			// because only a true value clears the other flags.
			this.CallForwardingNumberTemplateOff = true;
			this.CallForwardingNumberTemplatePrivate = false;
			this.CallForwardingNumberTemplateVoicemailCompany = false;
			this.CallForwardingNumberTemplateVoicemailPrivate = false;
			this.CallForwardingType = null;
			this.DefaultsModesList = new ListDictionary();
			this.ForwardingTypes = new ListDictionary();
			this.PresenceStatus = new ListDictionary();
			this.TeamStatusText = null;
		}

		/// <summary>
		/// Runs the parameterless constructor first, then replaces its tables: a null
		/// a_defaultsModesList or a_texts falls back to a new empty ListDictionary, otherwise the
		/// caller's instance is stored by reference, so later changes by the caller show up here.
		/// </summary>
		public CFGTemplatePresencePresenceProfile(uint a_readOnlyMask, ListDictionary a_defaultsModesList, ListDictionary a_texts)
			: this()
		{
			// init public properties			
			if (a_defaultsModesList == null)
			{
				this.DefaultsModesList = new ListDictionary();
			}
			else
			{
				this.DefaultsModesList = a_defaultsModesList;
			}
			if (a_texts == null)
			{
				m_texts = new ListDictionary();
			}
			else
			{
				m_texts = a_texts;
			}
			// The mask is stored as given, with no range check; it is applied after the defaults
			// so it overrides the 0 set there.
			this.ReadOnlyMask = a_readOnlyMask;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CFGTemplatePresencePresenceProfile"/> class.
		/// </summary>
		/// <param name="a_id">The id.</param>
		/// <param name="a_name">The name.</param>
		/// <param name="a_active">if set to <c>true</c> [a_active].</param>
		/// <param name="a_default">if set to <c>true</c> [a_default].</param>
		/// <param name="a_readOnly">if set to <c>true</c> [a_read only].</param>
		/// <param name="a_readOnlyMask">The a_read only mask.</param>
		/// <param name="a_appointmentStatusGuid">The a_appointment status GUID.</param>
		/// <param name="a_appointmentStatusIconId">The a_appointment status icon id.</param>
		/// <param name="a_appointmentStatusIndex">Index of the a_appointment status.</param>
		/// <param name="a_appointmentStatusName">Name of the a_appointment status.</param>
		/// <param name="a_callForwardingDefaultsMode">The calling forwarding defaults mode.</param>
		/// <param name="a_callForwarding">a_callForwarding.</param>
		/// <param name="a_callForwardingNumber">A call forwarding number.</param>
		/// <param name="a_callForwardingNumberTemplateMobile">if set to <c>true</c> [Mobile call forwarding].</param>
		/// <param name="a_callForwardingNumberTemplateOff">if set to <c>true</c> [Call forwarding to the given number].</param>
		/// <param name="a_callForwardingNumberTemplatePrivate">if set to <c>true</c> [Private call forwarding].</param>
		/// <param name="a_callForwardingNumberTemplateVoicemailCompany">if set to <c>true</c> [Voicemail company call forwarding].</param>
		/// <param name="a_callForwardingNumberTemplateVoicemailPrivate">if set to <c>true</c> [Voicemail private call forwarding].</param>
		/// <param name="a_callForwardingType">The a_call forwarding type.</param>
		/// <param name="a_teamStatusText">The a_team status text.</param>
		/// <param name="a_defaultsModesList">The a_defaults modes list.</param>
		/// <param name="a_texts">The a_texts.</param>
		public CFGTemplatePresencePresenceProfile(
			string a_id,
			string a_name,
			bool a_active,
			bool a_default,
			bool a_readOnly,
			uint a_readOnlyMask,
			string a_appointmentStatusGuid,
			string a_appointmentStatusIconId,
			int a_appointmentStatusIndex,
			string a_appointmentStatusName,
			CFGTemplatePresence.DefaultsModes a_callForwardingDefaultsMode,
			string a_callForwarding,
			string a_callForwardingNumber,
			bool a_callForwardingNumberTemplateMobile,
			bool a_callForwardingNumberTemplateOff,
			bool a_callForwardingNumberTemplatePrivate,
			bool a_callForwardingNumberTemplateVoicemailCompany,
			bool a_callForwardingNumberTemplateVoicemailPrivate,
			string a_callForwardingType,
			string a_teamStatusText,
			ListDictionary a_defaultsModesList,
			ListDictionary a_texts
			)
			: this(a_readOnlyMask, a_defaultsModesList, a_texts)
		{
			// init public properties			
			this.Id = a_id;
			// Each value passes its setter, so nulls become defaults and strings are trimmed. The
			// five template flags are assigned in this order and each true clears the others, so
			// the last true one wins: passing Mobile true and Off true leaves only Off set,
			// because the Off assignment runs after Mobile and clears it.
			this.Name = a_name;
			this.Active = a_active;
			this.Default = a_default;
			this.ReadOnly = a_readOnly;
			this.AppointmentStatusGuid = a_appointmentStatusGuid;
			this.AppointmentStatusIconId = a_appointmentStatusIconId;
			this.AppointmentStatusIndex = a_appointmentStatusIndex;
			this.AppointmentStatusName = a_appointmentStatusName;
			this.CallForwardingDefaultsMode = a_callForwardingDefaultsMode;
			this.CallForwarding = a_callForwarding;
			this.CallForwardingNumber = a_callForwardingNumber;
			this.CallForwardingNumberTemplateMobile = a_callForwardingNumberTemplateMobile;
			this.CallForwardingNumberTemplateOff = a_callForwardingNumberTemplateOff;
			this.CallForwardingNumberTemplatePrivate = a_callForwardingNumberTemplatePrivate;
			this.CallForwardingNumberTemplateVoicemailCompany = a_callForwardingNumberTemplateVoicemailCompany;
			this.CallForwardingNumberTemplateVoicemailPrivate = a_callForwardingNumberTemplateVoicemailPrivate;
			this.CallForwardingType = a_callForwardingType;
			this.TeamStatusText = a_teamStatusText;
		} 

		#endregion Public CFGTemplatePresencePresenceProfile Constructors

		/////////////////////////////////////////////////////////////////////
		// Database Fields                                                 //
		/////////////////////////////////////////////////////////////////////

		#region Private CFGTemplatePresencePresenceProfile Fields

		[DataMember]
		private string m_appointmentStatusGuid;
		[DataMember]
		private string m_appointmentStatusIconId;
		[DataMember]
		private string m_appointmentStatusName;
		[DataMember]
		private string m_callForwardingNumber;
		[DataMember]
		private bool m_callForwardingNumberTemplateMobile;
		[DataMember]
		private bool m_callForwardingNumberTemplateOff;
		[DataMember]
		private bool m_callForwardingNumberTemplatePrivate;
		[DataMember]
		private bool m_callForwardingNumberTemplateVoicemailCompany;
		[DataMember]
		private bool m_callForwardingNumberTemplateVoicemailPrivate;
		[DataMember]
		private string m_callForwardingType;
		[DataMember]
		private string m_id;
		[DataMember]
		private string m_name;
		[DataMember]
		private string m_teamStatusText;
		/// <summary>
		/// Holds keys such as "Ids_PresenceProfileTemplatesRedirectAll" mapped to display strings;
		/// its values are cast to string on read, so it must hold strings.
		/// </summary>
		[DataMember]
		private ListDictionary m_texts;

		#endregion Private CFGTemplatePresencePresenceProfile Fields


		/////////////////////////////////////////////////////////////////////
		// Virtual Fields                                                  //
		/////////////////////////////////////////////////////////////////////

		#region Public CFGTemplatePresencePresenceProfile Properties

		[DataMember]
		public bool Active { get; set; }

		/// <summary>
		/// After any assignment the field is never null: null becomes the text form of
		/// ATGuid.EmptyGuid(), any other value is trimmed, so " abc " is stored as "abc".
		/// </summary>
		public string AppointmentStatusGuid
		{
			get { return m_appointmentStatusGuid; }
			set
			{
				if (value == null)
				{
					m_appointmentStatusGuid = ATGuid.EmptyGuid().ToString();
				}
				else
				{
					m_appointmentStatusGuid = value.Trim();
				}
			}
		}

		/// <summary>
		/// Builds an HTML img tag. Because the AppointmentStatusIconId setter turns null into "",
		/// an unset id takes the placeholder branch. Otherwise the file name is built from the id,
		/// e.g. id "3" and name "Busy" give src "graphics/presencestatus_icon3.png" with alt
		/// "Busy"; both values are HTML-encoded so quotes or angle brackets in them cannot end the
		/// attribute.
		/// </summary>
		public string AppointmentStatusIcon
		{
			get
			{
				if (this.AppointmentStatusIconId == "")
				{
					return "<img src=\"graphics/presencestatus_dummy.gif\" alt=\"\" border=\"0\" />";
				}
				else
				{
					return "<img src=\"graphics/presencestatus_icon" + System.Net.WebUtility.HtmlEncode(m_appointmentStatusIconId) + ".png\" alt=\"" + System.Net.WebUtility.HtmlEncode(m_appointmentStatusName) + "\" border=\"0\" />";
				}
			}
			// The icon is derived from the id and name, so any assigned value is ignored.
			set { }
		}

		public string AppointmentStatusIconId
		{
			get { return m_appointmentStatusIconId; }
			set
			{
				if (value == null)
				{
					m_appointmentStatusIconId = "";
				}
				else
				{
					m_appointmentStatusIconId = value.Trim();
				}
			}
		}

		[DataMember]
		public int AppointmentStatusIndex { get; set; }

		public string AppointmentStatusName
		{
			get { return m_appointmentStatusName; }
			set
			{
				if (value == null)
				{
					m_appointmentStatusName = "";
				}
				else
				{
					m_appointmentStatusName = value.Trim();
				}
			}
		}

		/// <summary>
		/// Derives the forwarding text from CallForwardingType and the template flags. It starts
		/// with the no-change text; "busy", "no_change" and "off" map straight to their own texts,
		/// the five fwd_* types fill a format string, and any other type keeps the no-change text.
		/// Note that "busy" and "fwd_busy" are different cases.
		/// </summary>
		public string CallForwarding
		{
			get
			{
				// default call forwarding
				string l_callForwarding = (string)m_texts["Ids_PresenceProfileTemplatesRedirectNoChange"];

				// has call forwarding
				switch (this.CallForwardingType)
				{
					// busy
					case "busy":
						l_callForwarding = (string)m_texts["Ids_PresenceProfileTemplatesRedirectBusy"];
						break;

					// forward all
					case "fwd_all":

						// forward busy
					case "fwd_busy":

						// forward time
					case "fwd_time":

						// forward external
					case "fwd_external":

						// forward internal
					case "fwd_internal":

						// The inner switch covers exactly the five fwd_* labels that reach this
						// block, so one branch always replaces the empty string with a lookup
						// result.
						string l_format_callForwardingString = "";
						switch (this.CallForwardingType)
						{
							// forward all
							case "fwd_all":
								l_format_callForwardingString = (string)m_texts["Ids_PresenceProfileTemplatesRedirectAll"];
								break;

							// forward busy
							case "fwd_busy":
								l_format_callForwardingString = (string)m_texts["Ids_PresenceProfileTemplatesRedirectFwdBusy"];
								break;

							// forward external
							case "fwd_external":
								l_format_callForwardingString = (string)m_texts["Ids_PresenceProfileTemplatesRedirectExternal"];
								break;

							// forward internal
							case "fwd_internal":
								l_format_callForwardingString = (string)m_texts["Ids_PresenceProfileTemplatesRedirectInternal"];
								break;

							// forward time
							case "fwd_time":
								l_format_callForwardingString = (string)m_texts["Ids_PresenceProfileTemplatesRedirectTime"];
								break;
						}

						// A missing key in m_texts yields null; returning null here avoids passing
						// a null format to String.Format, which would throw ArgumentNullException.
						if (l_format_callForwardingString == null)
						{
							l_callForwarding = null;
							break;
						}

						// mobile
						if (this.CallForwardingNumberTemplateMobile == true)
						{
							// Placeholder {0} gets the template text, or the number when Off is
							// set. Example: type "fwd_all", Off true, number "100" and format
							// "Forward all to {0}" give "Forward all to 100". If all five flags
							// are false, none of these branches runs and the no-change text from
							// the start is returned.
							l_callForwarding = String.Format(l_format_callForwardingString, (string)m_texts["Ids_CallForwardingNumberTemplateMobile"]);
						}

						// no template, use the number
						else if (this.CallForwardingNumberTemplateOff == true)
						{
							l_callForwarding = String.Format(l_format_callForwardingString, this.CallForwardingNumber);
						}

						// private call forwarding
						else if (this.CallForwardingNumberTemplatePrivate == true)
						{
							l_callForwarding = String.Format(l_format_callForwardingString, (string)m_texts["Ids_CallForwardingNumberTemplatePrivate"]);
						}

						// company voicemail call forwarding
						else if (this.CallForwardingNumberTemplateVoicemailCompany == true)
						{
							l_callForwarding = String.Format(l_format_callForwardingString, (string)m_texts["Ids_CallForwardingNumberTemplateVoicemailCompany"]);
						}

						// private voicemail call forwarding
						else if (this.CallForwardingNumberTemplateVoicemailPrivate == true)
						{
							l_callForwarding = String.Format(l_format_callForwardingString, (string)m_texts["Ids_CallForwardingNumberTemplateVoicemailPrivate"]);
						}
						break;

					// no change
					case "no_change":
						l_callForwarding = (string)m_texts["Ids_PresenceProfileTemplatesRedirectNoChange"];
						break;

					// off
					case "off":
						l_callForwarding = (string)m_texts["Ids_PresenceProfileTemplatesRedirectOff"];
						break;
				}

				return l_callForwarding;
			}
			set { }
		}

		[DataMember]
		public CFGTemplatePresence.DefaultsModes CallForwardingDefaultsMode { get; set; }


		/// <summary>
		/// Always reports true; the setter discards any value.
		/// </summary>
		public bool CallForwardingEnabled
		{
			get { return true; }
			set { }
		}

		/// <summary>
		/// Unlike the other string setters this one does not trim, so surrounding spaces in a
		/// number are kept; null becomes "".
		/// </summary>
		public string CallForwardingNumber
		{
			get { return m_callForwardingNumber; }
			set
			{
				if (value == null)
				{
					m_callForwardingNumber = "";
				}
				else
				{
					m_callForwardingNumber = value;
				}
			}
		}

		/// <summary>
		/// Writes the other four flags' fields directly rather than through their setters, so no
		/// setter triggers another. Setting false clears nothing, so all five flags can end up
		/// false.
		/// </summary>
		public bool CallForwardingNumberTemplateMobile
		{
			get { return m_callForwardingNumberTemplateMobile; }
			set
			{
				m_callForwardingNumberTemplateMobile = value;

				if (value == true)
				{
					m_callForwardingNumberTemplateOff = false;
					m_callForwardingNumberTemplatePrivate = false;
					m_callForwardingNumberTemplateVoicemailCompany = false;
					m_callForwardingNumberTemplateVoicemailPrivate = false;
				}
			}
		}

		public bool CallForwardingNumberTemplateOff
		{
			get { return m_callForwardingNumberTemplateOff; }
			set
			{
				m_callForwardingNumberTemplateOff = value;

				if (value == true)
				{
					m_callForwardingNumberTemplateMobile = false;
					m_callForwardingNumberTemplatePrivate = false;
					m_callForwardingNumberTemplateVoicemailCompany = false;
					m_callForwardingNumberTemplateVoicemailPrivate = false;
				}
			}
		}

		public bool CallForwardingNumberTemplatePrivate
		{
			get { return m_callForwardingNumberTemplatePrivate; }
			set
			{
				m_callForwardingNumberTemplatePrivate = value;

				if (value == true)
				{
					m_callForwardingNumberTemplateMobile = false;
					m_callForwardingNumberTemplateOff = false;
					m_callForwardingNumberTemplateVoicemailCompany = false;
					m_callForwardingNumberTemplateVoicemailPrivate = false;
				}
			}
		}

		public bool CallForwardingNumberTemplateVoicemailCompany
		{
			get { return m_callForwardingNumberTemplateVoicemailCompany; }
			set
			{
				m_callForwardingNumberTemplateVoicemailCompany = value;

				if (value == true)
				{
					m_callForwardingNumberTemplateMobile = false;
					m_callForwardingNumberTemplateOff = false;
					m_callForwardingNumberTemplatePrivate = false;
					m_callForwardingNumberTemplateVoicemailPrivate = false;
				}
			}
		}

		public bool CallForwardingNumberTemplateVoicemailPrivate
		{
			get { return m_callForwardingNumberTemplateVoicemailPrivate; }
			set
			{
				m_callForwardingNumberTemplateVoicemailPrivate = value;

				if (value == true)
				{
					m_callForwardingNumberTemplateMobile = false;
					m_callForwardingNumberTemplateOff = false;
					m_callForwardingNumberTemplatePrivate = false;
					m_callForwardingNumberTemplateVoicemailCompany = false;

				}
			}
		}

		/// <summary>
		/// Null becomes "no_change", which CallForwarding maps to the no-change text. Other values
		/// are trimmed and then compared case-sensitively, so " fwd_all " works but "FWD_ALL" falls
		/// to the no-change default.
		/// </summary>
		public string CallForwardingType
		{
			get { return m_callForwardingType; }
			set
			{
				if (value == null)
				{
					m_callForwardingType = "no_change";
				}
				else
				{
					m_callForwardingType = value.Trim();
				}
			}
		}

		[DataMember]
		public bool Default { get; set; }

		/// <summary>
		/// The private setter means only the constructors assign this table.
		/// </summary>
		[DataMember]
		public ListDictionary DefaultsModesList { get; private set; }

		[DataMember]
		public ListDictionary ForwardingTypes { get; set; }

		public string Id
		{
			get { return m_id; }
			set
			{
				if (value == null)
				{
					m_id = "";
				}
				else
				{
					m_id = value.Trim();
				}
			}
		}

		/// <summary>
		/// Encodes first and inserts line breaks afterwards, so the added &lt;br /&gt; tags are not
		/// escaped themselves; carriage returns are dropped, so "a\r\nb" becomes "a&lt;br /&gt;b".
		/// An empty TeamStatusText yields "".
		/// </summary>
		public string Info
		{
			get
			{
				if (this.TeamStatusText != "")
				{
					return System.Net.WebUtility.HtmlEncode(this.TeamStatusText.Trim()).Replace("\n", "<br />").Replace("\r", String.Empty);
				}
				else
				{
					return "";
				}
			}

			set { }
		}

		public string Name
		{
			get { return m_name; }
			set
			{
				if (value == null)
				{
					m_name = "";
				}
				else
				{
					m_name = value.Trim();
				}
			}
		}

		[DataMember]
		public ListDictionary PresenceStatus { get; set; }

		[DataMember]
		public bool ReadOnly { get; set; }

		[DataMember]
		public uint ReadOnlyMask { get; set; }

		public string TeamStatusText
		{
			get { return m_teamStatusText; }
			set
			{
				if (value == null)
				{
					m_teamStatusText = "";
				}
				else
				{
					m_teamStatusText = value.Trim();
				}
			}
		}

		#endregion Public CFGTemplatePresencePresenceProfile Properties

		#region Public CFGTemplatePresencePresenceProfile Methods

		/// <summary>
		/// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		public override string ToString()
		{
			// Name is never null after its setter runs, so an instance built through the
			// constructors returns "" rather than null when no name was given.
			return this.Name;
		}

		#endregion Public CFGTemplatePresencePresenceProfile Methods
	}
}
