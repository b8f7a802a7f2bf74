using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace CALBEREL.Atlas.Visualization
{
  /// <summary>
  /// Base class for structured visible resource objects.
  /// Visible resources are displayed in a so-called resource container visual.
  /// </summary>
  [DataContract]
  public class ATVisualResourceContainer : ATVisualObject, IATVisualResourceContainer
  {
    #region Fields
    /// <summary>
    /// Holds child resources in a collection that refuses duplicate IDs. m_selectedPage starts at
    /// -1.
    /// </summary>
    [DataMember]
    protected string m_actionManagerName;
    [DataMember]
    protected string m_objectType;
    [DataMember]
    protected ATVisualResourceCollection m_resources;
    [DataMember]
    private int m_selectedPage = -1;
    #endregion

    #region Construction

    // Empty constructor needed for DataContractSerializer
    protected ATVisualResourceContainer()
    {
      ResultCode = ATVisualServices.EnResourceContainerResultCodes.SUCCESS;
    }
    protected ATVisualResourceContainer(string a_name, string a_description,
                                    string a_parentid, string a_id,
                                    string a_objectType)
      : base(a_name, a_description, a_parentid, a_id)
    {
      if (a_objectType == null)
      {
        throw new ArgumentNullException();
      }

      m_resources = new ATVisualResourceCollection();
      // This constructor has no action manager, so the name and module id default to empty
      // strings.
      m_actionManagerName = "";
      m_moduleID = "";
      m_objectType = a_objectType;
      ResultCode = ATVisualServices.EnResourceContainerResultCodes.SUCCESS;
    }

    public ATVisualResourceContainer(string a_name, string a_description,
                                    string a_parentid, string a_id,
                                    string a_objectType,
                                    IATVisualActionManager a_actionManager,
                                    object a_objectInfo)
      : base(a_name, a_description, a_parentid, a_id)
    {
      if ( (a_actionManager == null) || (a_objectType == null) )
      {
        throw new ArgumentNullException();
      }
      m_actionManagerName = a_actionManager.Name;
      m_moduleID = a_actionManager.ModuleId;
      m_objectType = a_objectType;
      m_resources = new ATVisualResourceCollection();

      ResultCode = ATVisualServices.EnResourceContainerResultCodes.SUCCESS;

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

    /// <summary>
    /// Returns how many child resources the container visual has
    /// </summary>
    public int Count
    {
      get
      {
        return m_resources.Count;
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

    [DataMember]
    public ATVisualServices.EnResourceContainerResultCodes ResultCode { get; set; }
    public int SelectedPage
    {
      get
      {
        return m_selectedPage;
      }
      set
      {
         m_selectedPage = value;
      }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Adds a child resource to the container visual object.
    /// </summary>
    /// <param name="a_resource">Visible object that should be added.</param>

    public void AddChildResource(IATVisualObject a_resource)
    {
      m_resources.Add(a_resource);
    }

    /// <summary>
    /// Creates a copy of this visual object.
    /// </summary>
    public override IATVisualObject Clone()
    {
      // The resource collection is shared rather than copied, so changes to the children show
      // through in both the copy and the original.
      ATVisualResourceContainer visualRes = CloneWithoutResources() as ATVisualResourceContainer;
      visualRes.m_resources = m_resources;
      visualRes.SelectedPage = SelectedPage;
      return visualRes;

    }

    /// <summary>
    /// Creates a copy of this visual object.
    /// </summary>
    public virtual IATVisualObject CloneWithoutResources()
    {
      // Always creates the base type, so copies of derived containers lose their own type and
      // fields.
      ATVisualResourceContainer result = new ATVisualResourceContainer();

      result.m_name = m_name;
      result.m_objectType = m_objectType;
      result.m_description = m_description;
      result.m_actionInfos = m_actionInfos;
      result.m_actionInfosVisible = m_actionInfosVisible;
      result.m_id = m_id;
      result.m_parentid = m_parentid;
      result.m_actionManagerName = m_actionManagerName;
      result.m_moduleID = m_moduleID;
      // The copy starts with an empty collection of its own.
      result.m_resources = new ATVisualResourceCollection();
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
    /// Enumerates the live children, so the collection must not change during enumeration.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
      return m_resources.GetEnumerator();
    }
    public string GetObjectTypeOfFirstChild()
    {
      if (Count > 0)
      {
        return m_resources[0].ObjectType;
      }
      return string.Empty;
    }

    /// <summary>
    /// Returns the child resource collection of the container visual.
    /// </summary>
    public IATVisualResourceCollection GetResources()
    {
      return m_resources;
    }

    /// <summary>
    /// Returns a value that tells if this resource visual object is a resource container. Resource containers
    /// have child resources that can be accessed.
    /// </summary>
    public override bool IsContainer()
    {
      return true;
    }

    /// <summary>
    /// Tells if the child resource can be added to this container. For example, settings can only be added
    /// to a setting group, but not to a menu group.
    /// </summary>
    /// <param name="a_resource">Child resource to be added.</param>
    /// <returns>true if the resource can be added, false if not.</returns>
    public bool IsValidResource(IATVisualObject a_resource)
    {
      // this implementation simply supports adding ALL resources
      return true;
    }

    /// <summary>
    /// Moves the child resource to another position within the container.
    /// </summary>
    /// <param name="a_resource">Child resource that should be moved.</param>
    /// <returns>A result code of the resource container.</returns>
    public int Move(IATVisualObject a_resource)
    {
      // Nothing is moved. The method always returns 1.
      return 1;
    }

    /// <summary>
    /// Sets the visualization resource collection in this container. This is used by
    /// the visualization loader to make sure that the event log visual will store the
    /// commands of the event filter visuals in the TreePanel's event log visual.
    /// </summary>
    public void SetResources(IATVisualResourceCollection a_resCollection)
    {
      // Throws InvalidCastException when the collection is any other IATVisualResourceCollection.
      // The reference is stored as it is, so the container and the caller share it.
      m_resources = (ATVisualResourceCollection)a_resCollection;
    }

    public void SetResources(IATVisualObject[] visualObjects)
    {
      SetResources(visualObjects, false);
    }
    public void SetResources(IATVisualObject[] visualObjects, bool replaceExisting)
    {
      // Adds to the existing children without clearing them first, so entries with new IDs are
      // appended.
      m_resources.AddRange(visualObjects, replaceExisting);
    }

    public void RemoveResources(string[] objectTypes)
    {
      m_resources.RemoveByTypes(objectTypes);
    }


    #endregion
  }
  
}
