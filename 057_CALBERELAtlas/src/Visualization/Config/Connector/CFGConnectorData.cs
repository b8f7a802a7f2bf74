using System.Runtime.Serialization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.Connector
{
    /// <summary>
    /// This class describes a config parameter of type connector.
    /// </summary>
    [DataContract]
    public class CFGConnectorData : IExtensibleDataObject
    {
        /// <summary>
        /// Configures a new instance of the <see cref="CFGConnectorData"/> class.
        /// </summary>
        /// <param name="a_connectorType">The connectortype.</param>
        /// <param name="a_runningState">The running state of the connector.</param>
        /// <param name="a_activated">if set to <c>true</c> the connector is activated.</param>
        /// <param name="a_cycles">The cycle fequency of the connector task.</param>
        /// <param name="a_editor">The editor of this parameter.</param>
        /// <param name="a_dataOriginDescription">The description for the data origin.</param>
        public CFGConnectorData(string a_connectorType, string a_runningState, bool a_activated, int a_cycles, string a_editor, string a_dataOriginDescription)
        {
            m_connectorType = a_connectorType;
            m_runningState = a_runningState;
            // Stored as given; no range check is applied to the cycle count.
            m_cycles = a_cycles;
            m_editor = a_editor;
            m_activated = a_activated;
            m_dataOriginDescription = a_dataOriginDescription;
        }

        /// <summary>
        /// The data members are the private fields, so the serialized form does not depend on the
        /// getter-only properties.
        /// </summary>
        [DataMember]
        private string m_connectorType;
        [DataMember]
        private string m_runningState;
        [DataMember]
        private string m_editor;
        [DataMember]
        private int m_cycles;
        [DataMember]
        private bool m_activated;
        [DataMember]
        private string m_dataOriginDescription;

        /// <summary>
        /// Gets the activated state.
        /// </summary>
        public bool Activated
        {
            get { return m_activated; }
        }

        /// <summary>
        /// Gets the connector type.
        /// </summary>
        public string ConnectorType
        {
            get { return m_connectorType; }
        }

        /// <summary>
        /// Gets the cycle frequency.
        /// </summary>
        public int Cycles
        {
            get { return m_cycles; }
        }

        /// <summary>
        /// Gets the editor.
        /// </summary>
        public string Editor
        {
            get { return m_editor; }
        }


        /// <summary>
        /// Gets or sets the extension data.
        /// </summary>
        /// <value>
        /// The extension data.
        /// </value>
        public ExtensionDataObject ExtensionData { get; set; }


        /// <summary>
        /// Gets the running state.
        /// </summary>
        public string RunningState
        {
            get { return m_runningState; }
        }

        /// <summary>
        /// Gets the description for the data origin.
        /// </summary>
        public string DataOriginDescription
        {
            get { return m_dataOriginDescription; }
        }
    }
}
