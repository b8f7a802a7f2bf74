namespace CALBEREL.Atlas.AIStudio
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class AIStudioCltExport
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal AIStudioCltExport()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CALBEREL.Atlas.AIStudio.AIStudioCltExport", typeof(AIStudioCltExport).Assembly);
                    resourceMan = temp;
                }

                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }

            set
            {
                resourceCulture = value;
            }
        }

        internal static string ids_descrLogCategory
        {
            get
            {
                return ResourceManager.GetString("ids_descrLogCategory", resourceCulture);
            }
        }

        internal static string ids_ModuleDescription
        {
            get
            {
                return ResourceManager.GetString("ids_ModuleDescription", resourceCulture);
            }
        }

        internal static string ids_ModuleDisplayName
        {
            get
            {
                return ResourceManager.GetString("ids_ModuleDisplayName", resourceCulture);
            }
        }

        internal static string ids_Transcription_NoMessage
        {
            get
            {
                return ResourceManager.GetString("ids_Transcription_NoMessage", resourceCulture);
            }
        }

        internal static string ids_TranscriptionError_AIStudioNotConnected
        {
            get
            {
                return ResourceManager.GetString("ids_TranscriptionError_AIStudioNotConnected", resourceCulture);
            }
        }

        internal static string ids_TranscriptionError_AudioRetrievalFailed
        {
            get
            {
                return ResourceManager.GetString("ids_TranscriptionError_AudioRetrievalFailed", resourceCulture);
            }
        }

        internal static string ids_TranscriptionError_Disabled
        {
            get
            {
                return ResourceManager.GetString("ids_TranscriptionError_Disabled", resourceCulture);
            }
        }

        internal static string ids_TranscriptionError_Failed
        {
            get
            {
                return ResourceManager.GetString("ids_TranscriptionError_Failed", resourceCulture);
            }
        }

        internal static string ids_TranscriptionError_JournalEntryNotFound
        {
            get
            {
                return ResourceManager.GetString("ids_TranscriptionError_JournalEntryNotFound", resourceCulture);
            }
        }

        internal static string ids_TranscriptionError_NoAgent
        {
            get
            {
                return ResourceManager.GetString("ids_TranscriptionError_NoAgent", resourceCulture);
            }
        }

        internal static string ids_TranscriptionError_NoAudio
        {
            get
            {
                return ResourceManager.GetString("ids_TranscriptionError_NoAudio", resourceCulture);
            }
        }

        internal static string ids_TranscriptionError_NoImapId
        {
            get
            {
                return ResourceManager.GetString("ids_TranscriptionError_NoImapId", resourceCulture);
            }
        }

        internal static string ids_TranscriptionError_Prefix
        {
            get
            {
                return ResourceManager.GetString("ids_TranscriptionError_Prefix", resourceCulture);
            }
        }

        internal static string ids_TranscriptionError_UsageLimitReached
        {
            get
            {
                return ResourceManager.GetString("ids_TranscriptionError_UsageLimitReached", resourceCulture);
            }
        }

        internal static string ids_TranscriptionRetry
        {
            get
            {
                return ResourceManager.GetString("ids_TranscriptionRetry", resourceCulture);
            }
        }

        internal static string ids_TranscriptionSpeaker_Agent
        {
            get
            {
                return ResourceManager.GetString("ids_TranscriptionSpeaker_Agent", resourceCulture);
            }
        }

        internal static string ids_TranscriptionSpeaker_Caller
        {
            get
            {
                return ResourceManager.GetString("ids_TranscriptionSpeaker_Caller", resourceCulture);
            }
        }
    }
}
