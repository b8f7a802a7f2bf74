/*
 * Carries the mobile-client settings of a configuration template: client language and the
 * available languages, two keep-alive intervals, popup delay and modes, journal sync, and a
 * smartphone web-client URL with its example text. The constructor fills in defaults.
 * AddChangeListener registers which parameter names are watched for edits, and ToString supplies
 * the localized label shown for the template.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.Template
{
    [DataContractAttribute]
    public class CFGTemplateMobileControl : CFGTemplateBase
    {
        public const string ParamClientLanguage = "ClientLanguage";
        public const string ParamKeepAliveUMTS = "KeepAliveUMTS";
        public const string ParamKeepAliveWLAN = "KeepAliveWLAN";
        public const string ParamPopupDelay = "PopupDelay";
        public const string ParamPopupModeExternal = "PopupModeExternal";
        public const string ParamPopupModeInternal = "PopupModeInternal";
        public const string ParamPopupModeMobile = "PopupModeMobile";
        public const string ParamSyncJournal = "SyncJournal";
        public const string ParamUCWebSmartphoneURL = "UCWebSmartphoneURL";

        /// <summary>
        /// A null language map is replaced by an empty one, so ClientLanguages is not null after
        /// construction. The defaults turn on only mobile popups and journal sync, and leave the
        /// keep-alive and delay values at 0.
        /// </summary>
        public CFGTemplateMobileControl(Dictionary<string, string> clientLanguages, string ucWebSmartphoneURLExample)
        {
            if (clientLanguages == null)
            {
                clientLanguages = new Dictionary<string, string>();
            }
            ClientLanguage = string.Empty;
            ClientLanguages = clientLanguages;
            KeepAliveUMTS = 0;
            KeepAliveWLAN = 0;
            PopupDelay = 0;
            PopupModeExternal = false;
            PopupModeInternal = false;
            PopupModeMobile = true;
            SyncJournal = true;
            UCWebSmartphoneURL = string.Empty;
            UCWebSmartphoneURLExample = ucWebSmartphoneURLExample;
        }

        [DataMemberAttribute]
        public string ClientLanguage { get; set; }

        /// <summary>
        /// Only the constructor assigns this and UCWebSmartphoneURLExample. Neither appears among
        /// the watched parameter names.
        /// </summary>
        [DataMemberAttribute]
        public Dictionary<string, string> ClientLanguages { get; private set; }

        [DataMemberAttribute]
        public int KeepAliveUMTS { get; set; }

        [DataMemberAttribute]
        public int KeepAliveWLAN { get; set; }

        [DataMemberAttribute]
        public int PopupDelay { get; set; }

        [DataMemberAttribute]
        public bool PopupModeExternal { get; set; }

        [DataMemberAttribute]
        public bool PopupModeInternal { get; set; }

        [DataMemberAttribute]
        public bool PopupModeMobile { get; set; }

        [DataMemberAttribute]
        public bool SyncJournal { get; set; }

        [DataMemberAttribute]
        public string UCWebSmartphoneURL { get; set; }

        [DataMemberAttribute]
        public string UCWebSmartphoneURLExample { get; private set; }

        /// <summary>
        /// Registers two listeners. The first, under this template's own name, watches its editable
        /// settings plus the description and name. The second, under "CFGTemplateBase", watches
        /// only the function parameter.
        /// </summary>
        public void AddChangeListener()
        {
            base.AddChangeListener(new ATVisualParamChangeListener("CFGTemplateMobileControl", new string[] 
            {
                ParamClientLanguage, 
                ParamDescription, 
                ParamKeepAliveUMTS, 
                ParamKeepAliveWLAN, 
                ParamName, 
                ParamPopupDelay, 
                ParamPopupModeExternal, 
                ParamPopupModeInternal,
                ParamPopupModeMobile,
                ParamSyncJournal,
                ParamUCWebSmartphoneURL
            }));

            base.AddChangeListener(new ATVisualParamChangeListener("CFGTemplateBase", new string[]
            {
                ParamFunction
            }));
        }

        public override string ToString()
        {
            return ResX.Ids_Settings_TemplateMobileControl;
        }
    }
}
