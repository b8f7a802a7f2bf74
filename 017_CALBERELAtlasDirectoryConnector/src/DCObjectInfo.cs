/*
 * Carries a connector's name and guid, a deletion mark with a run number, and a flag for
 * non-connector contents as a data contract. Only the private fields carry DataMember, so the
 * serializer reads and writes them directly and the public properties do no checking.
 */
namespace CALBEREL.Atlas.DirectoryConnector
{
  /// <summary>
  /// 
  /// </summary>
  [System.Runtime.Serialization.DataContract]
  public class DCObjectInfo : IDCObjectInfo
  {
    #region | Fields |

    /// <summary>
    /// The empty-string initializers run only on construction; DataContractSerializer creates
    /// instances without running them, so a member missing from the input comes back null.
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    private string m_connectorName = "";

    [System.Runtime.Serialization.DataMember]
    private string m_connectorGuid = "";

    [System.Runtime.Serialization.DataMember]
    private bool m_markedForDeletion;

    [System.Runtime.Serialization.DataMember]
    private int m_deletionRun;

    [System.Runtime.Serialization.DataMember]
    private bool m_containsNonConnectorObjects;
    #endregion

    #region IDCObjectInfo Members

    /// <summary>
    /// 
    /// </summary>
    public string ConnectorName { get { return (m_connectorName); } set { m_connectorName = value; } }

    /// <summary>
    /// 
    /// </summary>
    public string ConnectorGuid { get { return (m_connectorGuid); } set { m_connectorGuid = value; } }

    /// <summary>
    /// 
    /// </summary>
    public bool MarkedForDeletion { get { return(m_markedForDeletion); } set { m_markedForDeletion = value; } }

    /// <summary>
    /// 
    /// </summary>
    public int DeletionRun { get { return (m_deletionRun); } set { m_deletionRun = value; } }

    /// <summary>
    /// 
    /// </summary>
    public bool ContainsNonConnectorObjects { get { return(m_containsNonConnectorObjects); } set { m_containsNonConnectorObjects = value; } }

    #endregion
  }
}
