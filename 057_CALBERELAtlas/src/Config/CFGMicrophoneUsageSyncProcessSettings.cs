using CALBEREL.Atlas;
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Config
{
    /// <summary>
    /// Verwendet zum nutzenden verwalten der Prozess Einstellungen, um verschiedene Informationen einer Anwendung zu speichern.
    /// </summary>
    [DataContract]
    public class CFGMicrophoneUsageSyncProcessSettings
    {
        #region private members
        /// <summary>
        /// The private fields are the data members, so deserialization restores them without
        /// running the property accessors.
        /// </summary>
        [DataMember]
        private String processName;
        [DataMember]
        private String displayAlias;
        [DataMember]
        private Boolean active;
        #endregion
        #region Constructor
        /// <param name="processName">Name des Prozess</param>
        /// <param name="active">Gibt an ob der Prozess in der anwendung behandelt werden soll</param>
        /// <param name="displayAlias">Eigener Anzeigename falls nicht der Name des Prozess verwendet werden soll</param>

        public CFGMicrophoneUsageSyncProcessSettings(String processName, String displayAlias = null, Boolean active = true)
        {
            this.ProcessName = processName;
            this.DisplayAlias = displayAlias;
            this.Active = active;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Gibt den Namen des Prozess an
        /// </summary>
        public String ProcessName
        {
            get
            {
                return processName;
            }
            set
            {
                processName = value;
            }
        }
        /// <summary>
        /// Gibt den anzuzeigenden Namen des Prozesses an.
        /// </summary>
        public String DisplayAlias
        {
            get
            {
                return displayAlias;
            }
            set
            {
                displayAlias = value;
            }
        }
        /// <summary>
        /// Gibt an ob der Prozess in der Client Anwendung ausgelesen werden soll
        /// </summary>
        public Boolean Active
        {
            get { return active; }
            set { this.active = value; }
        }
        #endregion
    }
}
