using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir.Adapter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    [Serializable]
    public class CLTMAPIConfigurationSerial : VDAdapterConfiguration<CLTMAPIConfigurationSerial>, ISerializable
    {
        #region Konstanten

        /// <summary>
        /// These are the values AdapterStateToCheckIndexRebuild can hold. New objects start as
        /// StateStart.
        /// </summary>
        public const string StateFirstAdapterStart = "FirstAdapterStart";
        public const string StateStart = "Start";
        public const string StateDeactivate = "Deactivate";

        /// <summary>
        /// Outlook Container: Appointments
        /// </summary>
        public const string DefaultContainerAppointments = "1";

        /// <summary>
        /// Outlook Container: Contacts
		/// </summary>
        public const string DefaultContainerContacts = "2";

        /// <summary>
        /// Outlook Container: Journal
        /// </summary>
        public const string DefaultContainerJournal = "3";

        /// <summary>
        /// Outlook Container: Notes
        /// </summary>
        public const string DefaultContainerNotes = "4";
        #endregion

        /// <summary>
        /// Key für das Mapping-Objekt
        /// </summary>
        public const string KeyMapping = "MapiCAMapping";

        /// <summary>
        /// Key im Config3.xml, für MapiThreadLimit
        /// </summary>
        public const string KeyThreadLimit = "MapiThreadLimit";

        /// <summary>
        /// Key im Config3.xml, für MapiThreadReductionTimeout
        /// </summary>
        public const string KeyThreadReductionTimeout = "MapiThreadReductionTimeout";

        #region Konfigurationsparameter
        // Der Keys wurden so umbenannt, dass sie besser zur
        // Beschreibung passen (Spreadsheets Task)

        private const string KeyFolderId = "FolderId";
        private const string KeyFolderName = "FolderName";
        private const string KeyStoreId = "StoreId";
        private const string KeyStoreName = "StoreName";
        private const string KeyProfileName = "ProfileName";
        private const string KeyIndexStrategyType = "IndexStrategyType";
        private const string KeyIndexSchedule = "IndexSchedule";
        private const string KeyContainerClass = "ContainerClass";
        private const string KeyDefaultContainer = "DefaultContainer";
        private const string KeyAdapterState = "AdapterStateToCheckIndexRebuild";
        #endregion
        /// <summary>
        /// Liefert einen MapiThreadLimit, wenn einer in config3.xml angegeben ist.
        /// Wird in CLTMAPIConfig on init verwendet.
        /// </summary>
        /// <returns></returns>
        public string GetMapiThreadLimit()
        {
            string sReturn = null;

            try
            {
                sReturn = this.m_baseData.GetConfigValue(CLTMAPIConfigurationSerial.KeyThreadLimit);
            }
            catch
            {
                sReturn = null;
            }
            return sReturn;

        }
        /// <summary>
        /// Liefert einen MapiThreadReductionTimeout, wenn einer in config3.xml angegeben ist.
        /// Wird in CLTMAPIConfig on init verwendet.
        /// </summary>
        /// <returns></returns>
        public string GetMapiThreadReductionTimeout()
        {
            string sReturn = null;

            try
            {
                sReturn = this.m_baseData.GetConfigValue(CLTMAPIConfigurationSerial.KeyThreadReductionTimeout);
            }
            catch
            {
                sReturn = null;
            }
            return sReturn;

        }

        #region Properties
        /// <summary>
        /// Gibt die Version des Objekts als Version wieder.
        /// </summary>
        /// <returns></returns>
        public Version ClassVersion { get; private set; }

        /// <summary>
        /// Ordner-ID des Adressbuchs aus der die Gesprächspartner geholt werden sollen.
        /// </summary>
        public string FolderId { get; set; }
        /// <summary>
        /// Ordner-Name des Adressbuchs aus der die Gesprächspartner geholt werden sollen.
        /// Wird nur informal geführt, ist away ob FolderID ist gesetzt.
        /// </summary>
        public string FolderName { get; set; }
        /// <summary>
        /// Store ID
        /// </summary>
        public string StoreId { get; set; }
        /// <summary>
        /// Store Name. 
        /// </summary>
        public string StoreName { get; set; }
        /// <summary>
        /// MAPI Profilname aus dem das MAPI Subsystem initialisiert wird.
        /// </summary>
        public string ProfileName { get; set; }
        /// <summary>
        /// Wie im VDAdapterConfiguration Objekt der Index Strategy Typ.
        ///  Hier wird der Wert nur aus der Datenbank gel
        /// </summary>
        public string IndexStrategyType { get; set; }
        /// <summary>
        /// Wie im VDAdapterConfiguration Objekt der Microsoft Outlook
        /// spezifische Indexing Zeitpläne.
        /// Hier wird der Wert nur aus der Datenbank geladen und
        /// in im Adapter in den VDAdapterConfiguration Objekt zugewiesen
        /// </summary>
        public VDIndexSchedule IndexSchedule { get; set; }
        /// <summary>
        /// Outlook Ordnerklasse für derzeitg selektierter Outlook Container.
        /// </summary>
        public string ContainerClass { get; set; }
        /// <summary>
        /// Holds one of the DefaultContainer constants as a string, "1" to "4". The default is "2",
        /// for contacts.
        /// </summary>
        public string DefaultContainer { get; set; }
        /// <summary>
        /// Hilfsflag um zu ermitteln ob Index auf Grund eines Client Crashes
        /// zur Initialisierung gelöscht wurde.
        /// </summary>
        public string AdapterStateToCheckIndexRebuild { get; set; }

        /// <summary>
        /// Das erste Mapping-Objekt
        /// </summary>
        public VDMapping Mapping
        {
            get
            {
                // The getter returns the first entry of the dictionary, not the one under
                // KeyMapping. The setter keeps at most one entry, so the two match once the setter
                // has run.
                return this.m_baseData.Mapping != null && this.m_baseData.Mapping.Count > 0 ?
                    this.m_baseData.Mapping.First().Value : null;
            }
            set
            {
                if (this.m_baseData.Mapping == null)
                {
                    this.m_baseData.Mapping = new Dictionary<string, VDMapping>();
                }
                // An existing KeyMapping entry is replaced in place. Otherwise every other entry
                // is cleared first, so the dictionary never holds more than one mapping.
                if (this.m_baseData.Mapping.ContainsKey(CLTMAPIConfigurationSerial.KeyMapping))
                {
                    this.m_baseData.Mapping[CLTMAPIConfigurationSerial.KeyMapping] = value;
                }
                else
                {
                    //Es darf nur einen geben
                    this.m_baseData.Mapping.Clear();
                    this.m_baseData.Mapping.Add(
                        CLTMAPIConfigurationSerial.KeyMapping, value);
                }
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CLTMAPIConfigurationSerial"/> class.
        /// Wird aufgerufen wenn ein Default Objekt benötigt wird.
        /// In den IndexSchedule Objekt wird im Property indexBaseTime ein Wert von
        /// 00:00 Uhr eingetragend. 
        /// </summary>
        public CLTMAPIConfigurationSerial(VDMapping a_defaultMapping)
        {
            this.initDefaults(a_defaultMapping);
        }
        /// <summary>
        /// Setzt die default Werte für AdapterType, Classification, Priority, ClassVersion,..
        /// </summary>
        private void initDefaults(VDMapping a_defaultMapping)
        {
            // m_baseData is created here because the Mapping setter and SetConfigValue below both
            // write into it.
            this.m_baseData = new VDAdapterSerial();
            this.m_baseData.AdapterType = "CLTMAPI";
            this.Classification = "private";
            this.Priority = 300;
            this.UseFuzzySearch = true;
            this.ClassVersion = new Version(1, 1);
            this.FolderId = "";
            this.FolderName = "";
            this.StoreId = "";
            this.StoreName = "";
            this.ProfileName = "";
            // Mapping must be assigned after m_baseData exists, since its setter dereferences
            // m_baseData.
            this.Mapping = a_defaultMapping;
            this.IndexStrategyType = "CyclicScan";
            this.IndexSchedule = new VDIndexSchedule();
            this.DialParamGuid =
                VDTelephonyServices.GetDefaultDialParamGuid();
           
            this.ContainerClass = "";
            this.DefaultContainer =
                CLTMAPIConfigurationSerial.DefaultContainerContacts;
            this.AdapterStateToCheckIndexRebuild =
                CLTMAPIConfigurationSerial.StateStart;

            // Thread limit and reduction timeout are stored as the string "0", which
            // CLTMAPIConfig.init parses into 0.
            this.m_baseData.SetConfigValue(CLTMAPIConfigurationSerial.KeyThreadLimit,
                "0");
            this.m_baseData.SetConfigValue(CLTMAPIConfigurationSerial.KeyThreadReductionTimeout,
                "0");
        }

        #region ISerializable Members
        /// <summary>
        /// Initializes a new instance of the <see cref="CLTMAPIConfigurationSerial"/> class.
        /// Wird aufgerufen wenn die Adaptereinstellungen aus der Datenbank geladen werden.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        public CLTMAPIConfigurationSerial(SerializationInfo info, StreamingContext context)
            : this(info, context, null)
        {
        } 
         public CLTMAPIConfigurationSerial(
            SerializationInfo info, StreamingContext context,
            VDMapping a_defaultMapping)
        {
            try
            {
                // Any missing key or wrong type throws, and the catch then resets every field to
                // its default. A partly read stream never survives as a mix of loaded and default
                // values.
                this.ClassVersion = (Version)info.GetValue(
                    "ClassVersion", typeof(Version));
                this.FolderId = info.GetString(CLTMAPIConfigurationSerial.KeyFolderId);
                this.FolderName = info.GetString(CLTMAPIConfigurationSerial.KeyFolderName);
                this.StoreId = info.GetString(CLTMAPIConfigurationSerial.KeyStoreId);
                this.StoreName = info.GetString(CLTMAPIConfigurationSerial.KeyStoreName);
                this.ProfileName = info.GetString(CLTMAPIConfigurationSerial.KeyProfileName);
                this.IndexStrategyType = info.GetString(CLTMAPIConfigurationSerial.KeyIndexStrategyType);
                this.IndexSchedule = (VDIndexSchedule)info.GetValue(
                    CLTMAPIConfigurationSerial.KeyIndexSchedule, typeof(VDIndexSchedule));
                this.ContainerClass = info.GetString(
                    CLTMAPIConfigurationSerial.KeyContainerClass);
                this.DefaultContainer = info.GetString(
                    CLTMAPIConfigurationSerial.KeyDefaultContainer);
                this.AdapterStateToCheckIndexRebuild = 
                    info.GetString(
                        CLTMAPIConfigurationSerial.KeyAdapterState);
            }
            catch (Exception)
            {
                // m_baseData is not read from info, so it exists here only through initDefaults.
                // After a successful read it is whatever the base class provides.
                this.initDefaults(a_defaultMapping);
            }
        }

        /// <summary>
        /// Gibt die enthaltenen Objekte zurück, die serialisiert
        /// werden sollen.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Each key written here must match a key read by the deserializing constructor, or
                // loading falls back to all defaults.
                info.AddValue("ClassVersion", this.ClassVersion);
                info.AddValue(CLTMAPIConfigurationSerial.KeyFolderId, this.FolderId);
                info.AddValue(CLTMAPIConfigurationSerial.KeyFolderName, this.FolderName);
                info.AddValue(CLTMAPIConfigurationSerial.KeyStoreId, this.StoreId);
                info.AddValue(CLTMAPIConfigurationSerial.KeyStoreName, this.StoreName);
                info.AddValue(CLTMAPIConfigurationSerial.KeyProfileName, this.ProfileName);
                info.AddValue(CLTMAPIConfigurationSerial.KeyIndexStrategyType, this.IndexStrategyType);
                info.AddValue(CLTMAPIConfigurationSerial.KeyIndexSchedule, this.IndexSchedule);
                info.AddValue(CLTMAPIConfigurationSerial.KeyContainerClass, this.ContainerClass);
                info.AddValue(CLTMAPIConfigurationSerial.KeyDefaultContainer, this.DefaultContainer);
                info.AddValue(CLTMAPIConfigurationSerial.KeyAdapterState, this.AdapterStateToCheckIndexRebuild);
            }
            catch (Exception)
            {
               
            }

        }

        /// <summary>
        /// Wird aufgerufen damit der spezifische Adapter eine Konfiguration
        /// in ein XML schreiben kann. Dieses wird dann in einer
        /// Konfigurationsdatei oder in der Datenbank abgespeichert.
        /// Ist kein Interface, sie es ein Hilfsfall das nur für xml Element
        /// in dieser Struktur verwendet wird
        /// </summary>
        /// <returns></returns>
        internal XElement CreateConfigXml()
        {
            // IndexStrategyType and IndexSchedule are not written into SpecialConfig.
            // SetConfiguration reads them from a separate "Index" element instead.
            XElement xelReturn = new XElement("SpecialConfig");

            // Die Elemente werden als Schüssel und Wert gespeichert.
            xelReturn.Add(new XElement("ClassVersion", this.ClassVersion));
            xelReturn.Add(new XElement(CLTMAPIConfigurationSerial.KeyFolderId, this.FolderId));
            xelReturn.Add(new XElement(CLTMAPIConfigurationSerial.KeyFolderName, this.FolderName));
            xelReturn.Add(new XElement(CLTMAPIConfigurationSerial.KeyStoreId, this.StoreId));
            xelReturn.Add(new XElement(CLTMAPIConfigurationSerial.KeyStoreName, this.StoreName));
            xelReturn.Add(new XElement(CLTMAPIConfigurationSerial.KeyProfileName, this.ProfileName));
            xelReturn.Add(new XElement(CLTMAPIConfigurationSerial.KeyContainerClass, this.ContainerClass));
            xelReturn.Add(new XElement(CLTMAPIConfigurationSerial.KeyDefaultContainer, this.DefaultContainer));
            xelReturn.Add(new XElement(CLTMAPIConfigurationSerial.KeyAdapterState, this.AdapterStateToCheckIndexRebuild));

            return xelReturn;
        }

        /// <summary>
        /// Wird aufgerufen um das spezifische Configurationsobjekt
        /// des Adapters mit einem XML zu initialisieren.
        /// </summary>
        /// <param name="a_configXml">The config XML.</param>
        internal void SetConfiguration(XElement a_configXml)
        {
            XElement xel = null;

            try
            {
                #region Indexdaten

                // The index settings sit beside SpecialConfig, not inside it, so they are read
                // before a_configXml is moved to that child.
                xel = a_configXml.Element("Index");
                if (xel != null)
                {
                    XAttribute xat = xel.Attribute("type");
                    if (xat != null)
                    {
                        this.IndexStrategyType = xat.Value;
                    }

                    XElement xelChild = xel.Element(
                        CLTMAPIConfigurationSerial.KeyIndexSchedule);
                    if (xelChild != null)
                    {
                        this.IndexSchedule =
                            VDIndexSchedule.CreateFromXml(xelChild);
                    }
                }

                #endregion

                // Manche XML-Elemente sind optional, sie müssen aber nicht mehr
                // vorhanden sein. Trotzdem soll CLTMAPIConfigurationSerial funktionsfähig sein.

                // Hole SpecialConfig
                a_configXml = a_configXml.Element("SpecialConfig");
                // With no SpecialConfig, the index settings read above still apply and every other
                // field keeps its current value.
                if (a_configXml == null)
                {
                    return;
                }
                // Hole ClassVersion
                xel = a_configXml.Element("ClassVersion");
                if (xel != null)
                {
                    // new Version throws on text it cannot parse. That jumps to the catch, and the
                    // remaining fields stay unchanged.
                    this.ClassVersion = new Version(xel.Value);
                }

                // Hole FolderId
                xel = a_configXml.Element(CLTMAPIConfigurationSerial.KeyFolderId);
                // Each element is optional. A missing element leaves its property at its previous
                // value and does not clear it.
                if (xel != null)
                {
                    this.FolderId = xel.Value;
                }

                // Hole FolderName
                xel = a_configXml.Element(
                    CLTMAPIConfigurationSerial.KeyFolderName);
                if (xel != null)
                {
                    this.FolderName = xel.Value;
                }

                // Hole StoreId
                xel = a_configXml.Element(CLTMAPIConfigurationSerial.KeyStoreId);
                if (xel != null)
                {
                    this.StoreId = xel.Value;
                }

                // Hole StoreName
                xel = a_configXml.Element(
                    CLTMAPIConfigurationSerial.KeyStoreName);
                if (xel != null)
                {
                    this.StoreName = xel.Value;
                }

                // Hole ProfileName
                xel = a_configXml.Element(CLTMAPIConfigurationSerial.KeyProfileName);
                if (xel != null)
                {
                    this.ProfileName = xel.Value;
                }

                // Hole ContainerClass
                xel = a_configXml.Element(
                    CLTMAPIConfigurationSerial.KeyContainerClass);
                if (xel != null)
                {
                    this.ContainerClass = xel.Value;
                }

                // Hole DefaultContainer
                xel = a_configXml.Element(
                    CLTMAPIConfigurationSerial.KeyDefaultContainer);
                if (xel != null)
                {
                    this.DefaultContainer = xel.Value;
                }

                // Hole AdapterStateToCheckIndexRebuild
                xel = a_configXml.Element(
                    CLTMAPIConfigurationSerial.KeyAdapterState);
                if (xel != null)
                {
                    this.AdapterStateToCheckIndexRebuild = xel.Value;
                }
            }
            catch (Exception e)
            {
                // The error is logged and not rethrown, so a bad XML can leave the object partly
                // updated. xel names the last element looked up, to help find the failing one.
                Log.CLTMAPI.LOG_ERROR(
                    "CLTMAPI.CLTMAPIConfigurationSerial.SetConfiguration",
                    new ATFormatString(
                        "Exception: {0}" + Environment.NewLine +
                        "Element: {1}", e.ToString(), xel != null ? xel.Name : (XName)string.Empty));
            }
        }
        #endregion
    }
}
