using System;

using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.Loader.Management
{
  /// <summary>
  /// <para>(de) Ein Laderelement. Wird für die Ladermanager delegates verwendet.</para>
  /// <para>
  /// Summary description for LDMModuleInfo.
  /// </para>
  /// </summary>
  [Serializable]
  public class LDMModuleInfo
  {
    /// <summary>
    /// <para>(de) Aufzählung der Statuswerte der möglichen Laderflags.</para>
    /// </summary>
    public enum ModuleState
    {
      /// <summary>
      /// The <see cref="LDMManagementServices.StopModule"/> command has successfully terminated.
      /// </summary>
      Stopped,
      /// <summary>
      /// The <see cref="LDMManagementServices.StartModule"/> command has been launched but not yet completed.
      /// </summary>
      Starting,
      /// <summary>
      /// The <see cref="LDMManagementServices.StartModule"/> command has successfully terminated.
      /// </summary>
      Started,
      /// <summary>
      /// The <see cref="LDMManagementServices.StopModule"/> command has been launched but not yet completed.
      /// </summary>
      Stopping,
      /// <summary>
      /// The <see cref="LDMManagementServices.StopModule"/> command failed.
      /// The module remains started but can be stopped normaly later.
      /// </summary>
      StoppingError,
      /// <summary>
      /// The <see cref="LDMManagementServices.StartModule"/> command failed.
      /// The module is cleaned up an remains stopped.
      /// It can be re-started normally later.
      /// </summary>
      StoppedError,
      /// <summary>
      /// The module was unloaded.
      /// </summary>
      Unloaded
    }

    /// <summary>
    /// Values are stored as given without checks. The class has only getters, so an instance does
    /// not change after construction, and being Serializable it reaches remote callers as a copy.
    /// </summary>
    public LDMModuleInfo(string a_guid, string a_name, string a_info, string a_id, ModuleState a_state, string a_stateinfo, string a_path, string a_unitName)
    {
      m_guid          = a_guid;
      m_name          = a_name;
      m_info          = a_info;
      m_id            = a_id;
      // The states have implicit values 0 to 6 in declaration order, so Stopped is 0 and is also
      // default(ModuleState). Inserting or reordering members changes the number stored for each
      // state.
      m_state         = a_state;
      m_stateinfo     = a_stateinfo;
      m_path          = a_path;
      m_unitName      = a_unitName;
    }

    // -------------------------------------------------------------------
    /// <summary>
    /// <para>(de) Gibt den Text zu einem Statuswert.</para>
    /// </summary>
    /// <param name="a_state">(de) Der Statuswert.</param>
    /// <returns>(de) Der Textwert.</returns>
    public static string StateToString(ModuleState a_state)
    {
      // Each state maps to its own localized text; a new state needs a case here or it shows as
      // empty.
      switch (a_state)
      {
        case (ModuleState.Started):
          return ResX.Ids_ModeStateStarted;
        case (ModuleState.Starting):
          return ResX.Ids_ModeStateStarting;

        case (ModuleState.Stopped):
          return ResX.Ids_ModeStateStopped;
        case (ModuleState.StoppedError):
          return ResX.Ids_ModeStateStoppedError;

        case (ModuleState.Stopping):
          return ResX.Ids_ModeStateStopping;
        case (ModuleState.StoppingError):
          return ResX.Ids_ModeStateStoppingError;
        case (ModuleState.Unloaded):
          return ResX.Ids_ModeStateUnloaded;

        // A value outside the declared states, for example an integer cast to ModuleState, yields
        // an empty string rather than an exception.
        default:
          return "";
      }
    }
    // -------------------------------------------------------------------

    public string Guid { get { return m_guid; } }
    /// <summary>
    /// Name, Info and ID are separate from Guid, which is the key the management calls take.
    /// </summary>
    public string Name { get { return m_name; } }
    public string Info { get { return m_info; } }
    public string ID { get { return m_id; } }
    // -- für Zustandsspalte "State"
    public ModuleState State { get { return m_state; } }
    // -- Zustandstext für "State"
    public string StateInfo { get { return m_stateinfo; } }
    public string Path { get { return m_path; } }
    public string UnitName { get { return m_unitName; } }

    // -------------------------------------------------------------------
    private string m_guid;
    private string m_name;
    private string m_info;
    private string m_id;
    // -- für Zustandsspalte "State"
    private ModuleState m_state;
    // -- Zustandstext für "State"
    private string m_stateinfo;
    private string m_path;
    private string m_unitName;
  }
}
