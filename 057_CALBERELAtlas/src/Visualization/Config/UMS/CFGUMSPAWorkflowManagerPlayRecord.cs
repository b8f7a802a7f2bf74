using System;
using System.Runtime.Serialization;

using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
	/// <summary>
	/// Request object for one play, record or call-control job. Each specialised constructor sets
	/// ActionType itself and fills only the fields that action uses; the rest stay null.
	/// </summary>
	[DataContract(Namespace = ATConstants.TargetNameSpaceConfig)]
	public class CFGUMSPAWorkflowManagerPlayRecord : ATVisualParamObject
	{
		[DataContract(Name = "ActionTypes", Namespace = ATConstants.TargetNameSpaceConfig)]
		public enum ActionTypes
		{
			[EnumMember(Value = "CancelJob")]
			CancelJob = 0,
			[EnumMember(Value = "GetPresenceInfo")]
			GetPresenceInfo,
			[EnumMember(Value = "PlayName")]
			PlayName,
			[EnumMember(Value = "PlayPersonalGreeting")]
			PlayPersonalGreeting,
			[EnumMember(Value = "PlayPromptWork")]
			PlayPromptWork,
			[EnumMember(Value = "PlaySystemPrompt")]
			PlaySystemPrompt,
			[EnumMember(Value = "PlayWorkflowFilesUser")]
			PlayWorkflowFilesUser,
			[EnumMember(Value = "PlayWorkflowOriginal")]
			PlayWorkflowOriginal,
			[EnumMember(Value = "PlayWorkflowWork")]
			PlayWorkflowWork,
			[EnumMember(Value = "PressDTMF")]
			PressDTMF,
			[EnumMember(Value = "RecordName")]
			RecordName,
			[EnumMember(Value = "RecordPersonalGreeting")]
			RecordPersonalGreeting,
			[EnumMember(Value = "RecordPromptWork")]
			RecordPromptWork,
			[EnumMember(Value = "SimulateIncomingCallToVoicemail")]
			SimulateIncomingCallToVoicemail,
			[EnumMember(Value = "Unknown")]
			Unknown
		}



		/// <summary>
		/// The parameterless constructor is the only one that chains to base and the only one that
		/// sets every string to empty and every DateTime to MinValue.
		/// </summary>
		public CFGUMSPAWorkflowManagerPlayRecord() : base()
		{
			ActionType = ActionTypes.Unknown;
			AppointmentStatusGuid = String.Empty;
			CallDateTimeUTC = DateTime.MinValue;
			ConnectionId = String.Empty;
			DateTimeBackUTC = DateTime.MinValue;
			DTMFKeyId = String.Empty;				// DTMF key (0..9, A..F, ...); DTMF key that the personal greeting will be played forever when pressed.
			GreetingGuid = String.Empty;			// Guid of the personal greeting that the user would like to Play or Record.
			LangId = String.Empty;
			NumberCaller = String.Empty;			// Number of the caller which initiates the call (e. g. "300; LC_GATEWAY; new_GT_GW2; 2770bf1d-585d-4b84-b0c1-298acba7f978" or "a_123456789").
			NumberToCall = String.Empty;			// Number to call (Interlocutor's or AA's number).
			NumberVMUser = String.Empty;			// VMUser's number to call.
			PromptId = String.Empty;				// ID of the Prompt to be played, e. g. "WF_000512000d_GER_DA_Work".
			UserGuid = String.Empty;				// UserGuid of a user for which the presence info shall be requested.
			WorkflowCategory = CFGUMSPAWorkflow.Categories.Unknown;
			WorkflowGuidOriginal = String.Empty;	// Guid of the workflow for which the original prompts shall be played, e. g. "8693f2d2-6370-4750-bac2-533c0aa4d8b0".
			WorkflowGuidWork = String.Empty;		// Guid of the workflow which appointment status shall be updated or for which the media file prompt shall be played, e. g. "8693f2d2-6370-4750-bac2-533c0aa4d8b0".
	}

		public CFGUMSPAWorkflowManagerPlayRecord(string connectionId)
		{
			// A connection id alone means the running job on that connection is cancelled.
			ActionType = ActionTypes.CancelJob;
			ConnectionId = connectionId;
		}

		public CFGUMSPAWorkflowManagerPlayRecord(string connectionId, string dtmfKeyId)
		{
			ActionType = ActionTypes.PressDTMF;
			ConnectionId = connectionId;
			DTMFKeyId = dtmfKeyId;
		}

		/// <summary>
		/// The parameter types (string, DateTime) tell this overload apart from the DTMF one
		/// (string, string). Changing either signature can silently reroute calls to the other
		/// action.
		/// </summary>
		public CFGUMSPAWorkflowManagerPlayRecord(string userGuid, DateTime dateTimeBackUTC)	// Autom. NextPresenceStep...
		{
			ActionType = ActionTypes.GetPresenceInfo;
			DateTimeBackUTC = dateTimeBackUTC;
			UserGuid = userGuid;
		}

		public CFGUMSPAWorkflowManagerPlayRecord(ActionTypes actionType, string userGuid, string connectionId, string numberToCall)	// Play/Record own name, Play/Record own personal greeting, ...
		{
			// Any action other than PlayName or RecordName falls back to PlayName, so callers
			// cannot pass a greeting action through this overload.
			if (actionType == ActionTypes.PlayName || actionType == ActionTypes.RecordName)
				ActionType = actionType;
			else
				ActionType = ActionTypes.PlayName;
			ConnectionId = connectionId;
			NumberToCall = numberToCall;
			UserGuid = userGuid;
		}

		/// <summary>
		/// This overload has four strings and the name overload starts with an ActionTypes.
		/// Swapping argument order at a call site still compiles but yields the wrong action.
		/// </summary>
		public CFGUMSPAWorkflowManagerPlayRecord(string promptId, string langId, string connectionId, string numberToCall)	// Play system prompt (on AA/IQ), ...
		{
			ActionType = ActionTypes.PlaySystemPrompt;
			ConnectionId = connectionId;
			LangId = langId;
			NumberToCall = numberToCall;
			PromptId = promptId;
		}

		public CFGUMSPAWorkflowManagerPlayRecord(ActionTypes actionType, string workflowGuid, string connectionId, string numberToCall, string numberVMUser)	// Autom. TransferCall...
		{
			// Actions outside the three workflow playback types fall back to PlayWorkflowOriginal.
			if (actionType == ActionTypes.PlayWorkflowFilesUser || actionType == ActionTypes.PlayWorkflowOriginal || actionType == ActionTypes.PlayWorkflowWork)
				ActionType = actionType;
			else
				ActionType = ActionTypes.PlayWorkflowOriginal;
			ConnectionId = connectionId;
			NumberToCall = numberToCall;
			NumberVMUser = numberVMUser;
			// The switch runs on the validated ActionType, not the argument. FilesUser and
			// Original both store the guid in WorkflowGuidOriginal; only Work uses
			// WorkflowGuidWork.
			switch (ActionType)
			{
				case ActionTypes.PlayWorkflowFilesUser:
				case ActionTypes.PlayWorkflowOriginal:
					WorkflowGuidOriginal = workflowGuid;
					break;
				case ActionTypes.PlayWorkflowWork:
					WorkflowGuidWork = workflowGuid;
					break;
			}
		}

		public CFGUMSPAWorkflowManagerPlayRecord(string connectionId, string numberToCall, string numberVMUser, string numberCaller, DateTime callDateTimeUTC, string appointmentStatusGuid, DateTime dateTimeBackUTC)
		{
			ActionType = ActionTypes.SimulateIncomingCallToVoicemail;
			AppointmentStatusGuid = appointmentStatusGuid;
			CallDateTimeUTC = callDateTimeUTC;
			ConnectionId = connectionId;
			DateTimeBackUTC = dateTimeBackUTC;
			NumberCaller = numberCaller;
			NumberToCall = numberToCall;
			NumberVMUser = numberVMUser;
		}

		public CFGUMSPAWorkflowManagerPlayRecord(ActionTypes actionType, string workflowGuidWork, CFGUMSPAWorkflow.Categories workflowCategory, string promptId, string connectionId, string numberToCall)	// Autom. SendMediaFile...
		{
			// Actions other than PlayPromptWork or RecordPromptWork fall back to PlayPromptWork.
			if (actionType == ActionTypes.PlayPromptWork || actionType == ActionTypes.RecordPromptWork)
				ActionType = actionType;
			else
				ActionType = ActionTypes.PlayPromptWork;
			ConnectionId = connectionId;
			NumberToCall = numberToCall;
			PromptId = promptId;
			WorkflowCategory = workflowCategory;
			WorkflowGuidWork = workflowGuidWork;
		}



		[DataMember]
		public ActionTypes ActionType
		{
			get;
			set;
		}

		[DataMember]
		public string AppointmentStatusGuid
		{
			get;
			set;
		}

		[DataMember]
		public DateTime CallDateTimeUTC
		{
			get;
			set;
		}

		[DataMember]
        public string ConnectionId
		{
			get;
			set;
		}

		[DataMember]
		public DateTime DateTimeBackUTC
		{
			get;
			set;
		}

		[DataMember]
        public string DTMFKeyId
		{
			get;
			set;
		}

		[DataMember]
		public string GreetingGuid
		{
			get;
			set;
		}

		[DataMember]
		public string LangId
		{
			get;
			set;
		}

		[DataMember]
		public string NumberCaller
		{
			get;
			set;
		}

		[DataMember]
		public string NumberToCall
		{
			get;
			set;
		}

		[DataMember]
		public string NumberVMUser
		{
			get;
			set;
		}

		[DataMember]
		public string PromptId
        {
            get;
            set;
        }

		[DataMember]
		public string UserGuid
		{
			get;
			set;
		}

		[DataMember]
		public CFGUMSPAWorkflow.Categories WorkflowCategory
		{
			get;
			set;
		}

		[DataMember]
		public string WorkflowGuidOriginal
		{
			get;
			set;
		}

		[DataMember]
		public string WorkflowGuidWork
		{
			get;
			set;
		}



		/// <summary>
		/// Returns the fixed type name, not any request detail.
		/// </summary>
		public override string ToString()
		{
			return "CFGUMSPAWorkflowManagerPlayRecord";
		}
	}
}
