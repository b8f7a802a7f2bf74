namespace AddInOutlookApp {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResX {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResX() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AddInOutlookApp.ResX", typeof(ResX).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string BodyAudioMeetingInvitation {
            get {
                return ResourceManager.GetString("BodyAudioMeetingInvitation", resourceCulture);
            }
        }
        
        internal static string BodyAudioMeetingInvitation2 {
            get {
                return ResourceManager.GetString("BodyAudioMeetingInvitation2", resourceCulture);
            }
        }
        
        internal static string BodyAudioMeetingParticipationStep1 {
            get {
                return ResourceManager.GetString("BodyAudioMeetingParticipationStep1", resourceCulture);
            }
        }
        
        internal static string BodyAudioMeetingParticipationStep2 {
            get {
                return ResourceManager.GetString("BodyAudioMeetingParticipationStep2", resourceCulture);
            }
        }
        
        internal static string BodyAudioMeetingParticipationStep3 {
            get {
                return ResourceManager.GetString("BodyAudioMeetingParticipationStep3", resourceCulture);
            }
        }
        
        internal static string BodyWebInvitation {
            get {
                return ResourceManager.GetString("BodyWebInvitation", resourceCulture);
            }
        }
        
        internal static string BodyWebParticipationBrowser {
            get {
                return ResourceManager.GetString("BodyWebParticipationBrowser", resourceCulture);
            }
        }
        
        internal static string BodyWebParticipationBrowserStep1 {
            get {
                return ResourceManager.GetString("BodyWebParticipationBrowserStep1", resourceCulture);
            }
        }
        
        internal static string BodyWebParticipationBrowserStep2 {
            get {
                return ResourceManager.GetString("BodyWebParticipationBrowserStep2", resourceCulture);
            }
        }
        
        internal static string BodyWebParticipationBrowserStep3 {
            get {
                return ResourceManager.GetString("BodyWebParticipationBrowserStep3", resourceCulture);
            }
        }
        
        internal static string BodyWebParticipationPhone {
            get {
                return ResourceManager.GetString("BodyWebParticipationPhone", resourceCulture);
            }
        }
        
        internal static string BodyWebParticipationPhoneDesc {
            get {
                return ResourceManager.GetString("BodyWebParticipationPhoneDesc", resourceCulture);
            }
        }
        
        internal static string BodyWebParticipationPhoneStep1 {
            get {
                return ResourceManager.GetString("BodyWebParticipationPhoneStep1", resourceCulture);
            }
        }
        
        internal static string BodyWebParticipationPhoneStep2 {
            get {
                return ResourceManager.GetString("BodyWebParticipationPhoneStep2", resourceCulture);
            }
        }
        
        internal static string BodyWebParticipationPhoneStep3 {
            get {
                return ResourceManager.GetString("BodyWebParticipationPhoneStep3", resourceCulture);
            }
        }
        
        internal static string ConferenceEnglish {
            get {
                return ResourceManager.GetString("ConferenceEnglish", resourceCulture);
            }
        }
        
        internal static string ConferenceFrench {
            get {
                return ResourceManager.GetString("ConferenceFrench", resourceCulture);
            }
        }
        
        internal static string ConferenceGerman {
            get {
                return ResourceManager.GetString("ConferenceGerman", resourceCulture);
            }
        }
        
        internal static string ConferenceItalian {
            get {
                return ResourceManager.GetString("ConferenceItalian", resourceCulture);
            }
        }
        
        internal static string ConferenceLocationWebMeeting {
            get {
                return ResourceManager.GetString("ConferenceLocationWebMeeting", resourceCulture);
            }
        }
        
        internal static string Err_Technical_NoServerConnection1 {
            get {
                return ResourceManager.GetString("Err_Technical_NoServerConnection1", resourceCulture);
            }
        }
        
        internal static string Err_Technical_Win10ManifestProblem {
            get {
                return ResourceManager.GetString("Err_Technical_Win10ManifestProblem", resourceCulture);
            }
        }
        
        internal static string MeetingAlreadyStarted {
            get {
                return ResourceManager.GetString("MeetingAlreadyStarted", resourceCulture);
            }
        }
        
        internal static string Rbn_Grp {
            get {
                return ResourceManager.GetString("Rbn_Grp", resourceCulture);
            }
        }
        
        internal static string Err_User_NoServerConnection {
            get {
                return ResourceManager.GetString("Err_User_NoServerConnection", resourceCulture);
            }
        }
    }
}
