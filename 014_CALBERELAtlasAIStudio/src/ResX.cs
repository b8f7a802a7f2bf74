/*
 * Exposes each entry of the AIStudioCltExport resource table as two static properties with the
 * same table name and key. The plain getter resolves the text at once through
 * ATResourceServices.GetString. The getter ending in Obj returns a new ATResourceString that
 * carries the table name and key. The table name equals the identifier and satellite base name in
 * AIStudioCltDefines.ResourceInfo. Each key must match an entry whose generated accessor uses the
 * same key. TranscriptionResult reads the plain getters only after switching the thread's UI
 * culture to the requested language and restores it afterwards.
 */
using CALBEREL.Atlas.Resource;


//------------------------------------------------------
namespace CALBEREL.Atlas.AIStudio
{
	/// <summary>
	/// Has no state and caches nothing, so each read of a property repeats the lookup or the
	/// allocation.
	/// </summary>
	public sealed class ResX
	{
		//------------------------------------------------------
		public static string Ids_TranscriptionError_AIStudioNotConnected
		{
			// GetErrorMessage picks this text for the AIStudioNotConnected error code.
			get { return ATResourceServices.GetString( "AIStudioCltExport", "ids_TranscriptionError_AIStudioNotConnected" ); }
		}

		/// <summary>
		/// Each read allocates a fresh object that holds the table name and key in place of the
		/// resolved text.
		/// </summary>
		public static ATResourceString Ids_TranscriptionError_AIStudioNotConnectedObj
		{
			get { return new ATResourceString( "AIStudioCltExport", "ids_TranscriptionError_AIStudioNotConnected" ); }
		}
		//------------------------------------------------------
		public static string Ids_TranscriptionError_AudioRetrievalFailed
		{
			// GetErrorMessage picks this text for the AudioRetrievalFailed error code.
			get { return ATResourceServices.GetString( "AIStudioCltExport", "ids_TranscriptionError_AudioRetrievalFailed" ); }
		}

		public static ATResourceString Ids_TranscriptionError_AudioRetrievalFailedObj
		{
			get { return new ATResourceString( "AIStudioCltExport", "ids_TranscriptionError_AudioRetrievalFailed" ); }
		}
		//------------------------------------------------------
		public static string Ids_TranscriptionError_Disabled
		{
			// GetErrorMessage shares this text between TranscriptionDisabled and
			// AIStudioModuleNotActivated, so both codes produce the same message.
			get { return ATResourceServices.GetString( "AIStudioCltExport", "ids_TranscriptionError_Disabled" ); }
		}

		public static ATResourceString Ids_TranscriptionError_DisabledObj
		{
			get { return new ATResourceString( "AIStudioCltExport", "ids_TranscriptionError_Disabled" ); }
		}
		//------------------------------------------------------
		public static string Ids_TranscriptionError_Failed
		{
			// GetErrorMessage uses this text for TranscriptionFailed when no custom message was
			// set. It is also the default for any code without its own case, such as None.
			get { return ATResourceServices.GetString( "AIStudioCltExport", "ids_TranscriptionError_Failed" ); }
		}

		public static ATResourceString Ids_TranscriptionError_FailedObj
		{
			get { return new ATResourceString( "AIStudioCltExport", "ids_TranscriptionError_Failed" ); }
		}
		//------------------------------------------------------
		public static string Ids_TranscriptionError_JournalEntryNotFound
		{
			// GetErrorMessage picks this text for the JournalEntryNotFound error code.
			get { return ATResourceServices.GetString( "AIStudioCltExport", "ids_TranscriptionError_JournalEntryNotFound" ); }
		}

		public static ATResourceString Ids_TranscriptionError_JournalEntryNotFoundObj
		{
			get { return new ATResourceString( "AIStudioCltExport", "ids_TranscriptionError_JournalEntryNotFound" ); }
		}
		//------------------------------------------------------
		public static string Ids_TranscriptionError_NoAgent
		{
			// GetErrorMessage picks this text for the NoTranscriptionAgent error code.
			get { return ATResourceServices.GetString( "AIStudioCltExport", "ids_TranscriptionError_NoAgent" ); }
		}

		public static ATResourceString Ids_TranscriptionError_NoAgentObj
		{
			get { return new ATResourceString( "AIStudioCltExport", "ids_TranscriptionError_NoAgent" ); }
		}
		//------------------------------------------------------
		public static string Ids_TranscriptionError_NoAudio
		{
			// GetErrorMessage picks this text for the InvalidAudioData error code, not for a code
			// named NoAudio.
			get { return ATResourceServices.GetString( "AIStudioCltExport", "ids_TranscriptionError_NoAudio" ); }
		}

		public static ATResourceString Ids_TranscriptionError_NoAudioObj
		{
			get { return new ATResourceString( "AIStudioCltExport", "ids_TranscriptionError_NoAudio" ); }
		}
		//------------------------------------------------------
		public static string Ids_TranscriptionError_NoImapId
		{
			// GetErrorMessage picks this text for the NoImapId error code.
			get { return ATResourceServices.GetString( "AIStudioCltExport", "ids_TranscriptionError_NoImapId" ); }
		}

		public static ATResourceString Ids_TranscriptionError_NoImapIdObj
		{
			get { return new ATResourceString( "AIStudioCltExport", "ids_TranscriptionError_NoImapId" ); }
		}
		//------------------------------------------------------
		public static string Ids_TranscriptionError_Prefix
		{
			// GetErrorMessage puts this text before every detail, joined by " - ". With prefix P
			// and detail D, the message reads "P - D".
			get { return ATResourceServices.GetString( "AIStudioCltExport", "ids_TranscriptionError_Prefix" ); }
		}

		public static ATResourceString Ids_TranscriptionError_PrefixObj
		{
			get { return new ATResourceString( "AIStudioCltExport", "ids_TranscriptionError_Prefix" ); }
		}
		//------------------------------------------------------
		public static string Ids_TranscriptionError_UsageLimitReached
		{
			// GetErrorMessage picks this text for the UsageLimitReached error code.
			get { return ATResourceServices.GetString( "AIStudioCltExport", "ids_TranscriptionError_UsageLimitReached" ); }
		}

		public static ATResourceString Ids_TranscriptionError_UsageLimitReachedObj
		{
			get { return new ATResourceString( "AIStudioCltExport", "ids_TranscriptionError_UsageLimitReached" ); }
		}
		//------------------------------------------------------
		public static string Ids_TranscriptionSpeaker_Agent
		{
			// Labels speaker 1 in the plain and HTML transcripts, where the HTML form also colors
			// it blue. Any speaker number other than 1 or 2 gets the unlocalized label "Speaker
			// N".
			get { return ATResourceServices.GetString( "AIStudioCltExport", "ids_TranscriptionSpeaker_Agent" ); }
		}

		public static ATResourceString Ids_TranscriptionSpeaker_AgentObj
		{
			get { return new ATResourceString( "AIStudioCltExport", "ids_TranscriptionSpeaker_Agent" ); }
		}
		//------------------------------------------------------
		public static string Ids_TranscriptionSpeaker_Caller
		{
			// Labels speaker 2 in both transcript formats, where the HTML form also colors it
			// green.
			get { return ATResourceServices.GetString( "AIStudioCltExport", "ids_TranscriptionSpeaker_Caller" ); }
		}

		public static ATResourceString Ids_TranscriptionSpeaker_CallerObj
		{
			get { return new ATResourceString( "AIStudioCltExport", "ids_TranscriptionSpeaker_Caller" ); }
		}
		//------------------------------------------------------
		public static string Ids_Transcription_NoMessage
		{
			// Returned for a successful result that has neither text nor phrases with a speaker;
			// the HTML form returns it HTML-encoded.
			get { return ATResourceServices.GetString( "AIStudioCltExport", "ids_Transcription_NoMessage" ); }
		}

		public static ATResourceString Ids_Transcription_NoMessageObj
		{
			get { return new ATResourceString( "AIStudioCltExport", "ids_Transcription_NoMessage" ); }
		}
		//------------------------------------------------------
		public static string Ids_TranscriptionRetry
		{
			get { return ATResourceServices.GetString( "AIStudioCltExport", "ids_TranscriptionRetry" ); }
		}

		public static ATResourceString Ids_TranscriptionRetryObj
		{
			get { return new ATResourceString( "AIStudioCltExport", "ids_TranscriptionRetry" ); }
		}
		//------------------------------------------------------
		public static string Ids_DescrLogCategory
		{
			// The key starts with a lowercase "descr" while the property name is capitalized. The
			// key must keep this exact casing to match the resource entry.
			get { return ATResourceServices.GetString( "AIStudioCltExport", "ids_descrLogCategory" ); }
		}

		public static ATResourceString Ids_DescrLogCategoryObj
		{
			get { return new ATResourceString( "AIStudioCltExport", "ids_descrLogCategory" ); }
		}
		//------------------------------------------------------
		public static string Ids_ModuleDescription
		{
			get { return ATResourceServices.GetString( "AIStudioCltExport", "ids_ModuleDescription" ); }
		}

		public static ATResourceString Ids_ModuleDescriptionObj
		{
			get { return new ATResourceString( "AIStudioCltExport", "ids_ModuleDescription" ); }
		}
		//------------------------------------------------------
		public static string Ids_ModuleDisplayName
		{
			get { return ATResourceServices.GetString( "AIStudioCltExport", "ids_ModuleDisplayName" ); }
		}

		public static ATResourceString Ids_ModuleDisplayNameObj
		{
			// Adding a resource entry needs both getters with the same key, plus the matching
			// accessor in the generated class.
			get { return new ATResourceString( "AIStudioCltExport", "ids_ModuleDisplayName" ); }
		}
		//------------------------------------------------------
	}
}
