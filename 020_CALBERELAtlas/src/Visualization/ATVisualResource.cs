using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization
{
  /// <summary>
  /// Base class for simple visible objects.
  /// Visible Objects are displayed in a so-called resource container visual.
  /// </summary>
  [DataContract]
  public class ATVisualResource : ATVisualObject
  {
    #region Fields
    /// <summary>
    /// These fields are fixed at construction. The property setters below ignore any assignment.
    /// </summary>
    [DataMember]
    protected string m_actionManagerName;
    [DataMember]
    protected string m_objectType;
    #endregion

    #region Construction
    // Empty constructor needed for DataContractSerializer
    protected ATVisualResource() { }
    
    public ATVisualResource(string a_name, string a_description,
                        string a_parentid, string a_id,
                        string a_objectType,
                        IATVisualActionManager a_actionManager,
                        object a_objectInfo)
      : base(a_name, a_description, a_parentid, a_id)
    {
      // Either argument being null throws before any field is set.
      if ( (a_actionManager == null) || (a_objectType == null) )
      {
        throw new ArgumentNullException();
      }
      m_actionManagerName = a_actionManager.Name;
      m_objectType = a_objectType;
      m_moduleID = a_actionManager.ModuleId;
      AddActionInfos(a_actionManager, a_objectInfo);
    }
    #endregion

    #region Properties
    public override string ActionManagerName
    {
      get
      {
        return m_actionManagerName;
      }
      [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "SharedLib.Calberel.Atlas.Visualization.ATGuid.#EmptyGuid()", Justification = "Spelling, reviewed"), SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "SharedLib.Calberel.Atlas.Visualization.ATGuid.#EmptyGuid()", Justification = "Spelling, reviewed"), SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "SharedLib.Calberel.Atlas.Visualization.ATGuid.#EmptyGuid()", Justification = "Spelling, reviewed"), SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "SharedLib.Calberel.Atlas.Visualization.ATGuid.#EmptyGuid()", Justification = "Spelling, reviewed")]
      set
      {
        // can't set ActionManager name once visual is created
      }
    }
    public override string ObjectType
    {
      get
      {
        return m_objectType;
      }
      set
      {
        // can't set type once visual is created
      }
    }
    #endregion

    #region IATVisualResource

    /// <summary>
    /// Creates a copy of this visual object.
    /// </summary>
    public override IATVisualObject Clone()
    {
      // A shallow copy: the action info collections are shared with the original. ObjectData is
      // deep-cloned only when it implements IATVisualResourceExtDatas.
      ATVisualResource result = new ATVisualResource();

      result.m_name         = m_name;
      result.m_moduleID     = m_moduleID;
      result.m_objectType   = m_objectType;
      result.m_description  = m_description;
      result.m_actionInfos  = m_actionInfos;
      result.m_actionInfosVisible = m_actionInfosVisible;
      result.m_id           = m_id;
      result.m_parentid     = m_parentid;
      result.m_actionManagerName = m_actionManagerName;
      IATVisualResourceExtDatas DataNet = ObjectData as IATVisualResourceExtDatas;
      if (DataNet != null)
      {
        result.ObjectData = DataNet.Clone();
      }
      else
      {
        result.ObjectData = ObjectData;
      }
      
      return result;
    }

    /// <summary>
    /// Returns a value that tells if this resource visual object is a resource container. Resources do
    /// do not have child resources that can be accessed and always return false.
    /// </summary>
    public override bool IsContainer()
    {
      return false;
    }
    #endregion

  }
}
