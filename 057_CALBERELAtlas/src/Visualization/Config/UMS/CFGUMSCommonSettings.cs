using System.Runtime.Serialization;
using System.Data;
using CALBEREL.Atlas;


namespace CALBEREL.Atlas.Visualization.Config.UMS
{
	/// <summary>
	/// Einstellungen, die für alle / mehere Geschäftsobjekte gelten
	/// </summary>
	[DataContract]
	public class CFGUMSCommonSettings
		: ATVisualParamObject, IATVisualParamObjectExtendedSettings
	{
		#region Constants etc.

		/// <summary>
		/// Unlike the gateway classes, these constants hold property names, because the settings
		/// are auto-properties.
		/// </summary>
		public const string ParamAcceptAllMessages		 			 = "AcceptAllMessages";
		public const string ParamAcceptMessagesFromServerList		 = "AcceptMessagesFromServerList";

		#endregion

		#region c'tors

		/// <summary>
		/// c'tor
		/// </summary>
		public CFGUMSCommonSettings()
		{
		}

		#endregion //c'tors

		#region public interface
		/// <summary>
		/// Hinweis, ob der UMS-Server alle Systemnachrichten annehmen soll, oder nur die unten bearbeitete Liste
		/// </summary>
		[DataMember]public bool AcceptAllMessages {get;set;}
		
		/// <summary>
		/// Hinweis, ob der UMS-Server auch Nachrichten von anderen Servern - über MessageStore - annehmen soll
		/// </summary>
		[DataMember]public bool AcceptMessagesFromServerList {get;set;}
		
		/// <summary>
		/// Liste der zugriffsberechtigten Server IDs (Format 'Servername:Port')
		/// </summary>
		[DataMember]public ATStringCollection ServerList {get;set;}
		
		#region IATVisualParamObjectExtendedSettings Members

		/// <summary>
		/// Liste mit Zusatzeinstellungen
		/// </summary>
		[ATVisualParamChangeFormatter(ATVisualParamChangeFormatterTypes.ExtendedSettings)]
		[DataMember]
		public DataSet ExtendedSettings {get; set;}

		/// <summary>
		/// Wurden ExtendedSettings geändert?
		/// </summary>
		[DataMember]
		public bool ExtendedSettingsModified {get;set;}

		#endregion

		#endregion

		/// <summary>
		/// ServerList and ExtendedSettings are passed as plain property names; no constants exist
		/// for them.
		/// </summary>
		new public void AddChangeListener()
		{
			base.AddChangeListener(new ATVisualParamChangeListener("CFGUMSCommonSettings",
				new string[]{	ParamAcceptAllMessages,
								ParamAcceptMessagesFromServerList,
								"ExtendedSettings",
								"ServerList"}));
		}

		override public string ToString()
		{
			// Displays a shared resource text instead of any value from this object, as the
			// routing class does.
			return CALBEREL.Atlas.Config.ResX.Ids_Settings;
		}
	}
}
