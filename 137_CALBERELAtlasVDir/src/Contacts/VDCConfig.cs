using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.VDir.Contacts
{
    /// <summary>
    /// Kontaktquellen-Konfiguration
    /// </summary>
    [DataContract]
	public class VDCConfig : IExtensibleDataObject
    {
		/// <summary>
        /// vordefinierte Config: generische Kontakt-Suche im Verzeichnsidienst
        /// </summary>
		public static readonly ATGuid VDirDefaultId = new ATGuid("AC2DBCE0-1279-4949-8E41-5CBD817B71BD");
		
		/// <summary>
        /// vordefinierte Config: generische Kontakt-Suche im Dispositionssystem
        /// </summary>
		public static readonly ATGuid RosterDefaultId = new ATGuid("990EF270-7194-4E3B-BFBD-B576C0261475");
		
		/// <summary>
        /// vordefinierte Config: generische Kontakt-Suche in Outlook
        /// </summary>
		public static readonly ATGuid OutlookDefaultId = new ATGuid("E6756712-1D30-450C-A05F-7435D0820B4A");

        /// <summary>
        /// vordefinierte Config: lokale generische Kontakt-Suche im Verzeichnisdienst auf dem Client
        /// </summary>
        public static readonly ATGuid VDirLocalDefaultId = new ATGuid("16568CC9-D286-47B9-A210-2E57B26E1B12");

        /// <summary>
        /// initialisiert eine neue Instanz dieser Klasse
        /// </summary>
		/// <param name="a_provider">Quelle für Kontaktdaten</param>
		/// <param name="a_id">Guid der Konfiguration</param>
		/// <param name="a_name">Name der Konfiguration</param>
		protected VDCConfig(VDCProvider a_provider, ATGuid a_id, string a_name)
        {
            // Every instance built through this constructor is marked as predefined.
            this.Provider = a_provider;
            this.Id = a_id;
            this.Name = a_name;
            this.IsDefault = true;
        }

        /// <summary>
        /// Provider-Objekt für Serialisierung
        /// </summary>
        public ExtensionDataObject ExtensionData
        { get; set; }
		
		/// <summary>
        /// gibt eine vordefinierte Konfiguration zurück.
        /// </summary>
        public static VDCConfig CreateDefault(VDCProvider a_provider)
        {
            // The id of each predefined configuration is fixed, so saved references to it stay
            // valid; the name is what identifies the database record.
            switch (a_provider)
            {
                case VDCProvider.VDir:
					return new VDCConfig(VDCProvider.VDir, VDirDefaultId, "VDir");
					
                case VDCProvider.Roster:
                    return new VDCConfig(VDCProvider.Roster, RosterDefaultId, "Roster");
					
                case VDCProvider.Outlook:
					return new VDCConfig(VDCProvider.Outlook, OutlookDefaultId, "Outlook");
                case VDCProvider.VDirClient:
                    return new VDCConfig(VDCProvider.VDirClient, VDirLocalDefaultId, "VDirLocal");
					
                // Providers without a predefined configuration give null, which callers must
                // check.
                default:
					return null;
            }
        }
        
		
		/// <summary>
        /// Quelle für Kontaktdaten
        /// </summary>
        [DataMember]
        public VDCProvider Provider { get; protected set; }
		
		/// <summary>
        /// Guid der Konfiguration
        /// </summary>
        [DataMember]
        public ATGuid Id { get; protected set; }
		
		/// <summary>
        /// Name der Konfiguration.
        /// </summary>
        /// <remarks>
        /// der Konfigurationsname muss eindeutig sein.<br />
        /// er identifiziert den Datensatz in der Datenbank, während die Id die Funktion der Konfigurationrepräsentiert.
        /// </remarks>
        [DataMember]
        public string Name { get; protected set; }

        /// <summary>
        /// flag, ob es sich um eine vordefinierte Konfiguration handelt
        /// (Client muss vordefinierte Konfigurationen nicht speichern)
        /// </summary>
        [DataMember]
        public bool IsDefault { get; private set; }

        /// <summary>
        /// Standard-Abfrage, die mit dieser Konfiguration ausgeführt werden soll
        /// </summary>
        public virtual VDCRequest DefaultRequest
        {
	        // A new request object is built on every read, so changes made to one result do not
	        // reach later reads. At most 500 results are requested, with no time limit.
	        get { return new VDCRequest() { RequestMode = VDCRequestMode.Optimized, MatchMode = VDCMatchMode.Default, SizeLimit = 500, TimeOut = TimeSpan.MaxValue }; }
        }

        /// <summary>
        /// gibt eine Beschreibung der Konfiguration zurück
        /// </summary>
        public override string ToString()
        {
            // Used for description and logging, for example "VDCConfig(VDir, <id>, VDir):
            // IsDefault=True".
            return String.Format("VDCConfig({0}, {1}, {2}): IsDefault={3}", Name, Id, Provider, IsDefault);
        }
    }
}
