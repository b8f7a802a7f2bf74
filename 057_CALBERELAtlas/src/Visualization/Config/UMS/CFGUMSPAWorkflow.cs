/*
 * Holds one UMS PA workflow for editing, carried by DataContract serialization: original and work
 * identifiers, name, description, category, save mode, system prompt language and prompts, and
 * lists of actions and DTMF keys stored as DictionaryEntry pairs. The parameterless constructor
 * creates every collection, so Actions, DTMFKeys, AvailableWorkflows and SystemPrompts are
 * non-null after construction. Their setters are private, so callers change their contents rather
 * than replace them. The second constructor runs the first and then overwrites the identity
 * fields. AvailableWorkflowsFormatted turns AvailableWorkflows into a fresh, name-ordered
 * dictionary for a selection list.
 */
using CALBEREL.Atlas.Config;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
  [DataContract]
  public class CFGUMSPAWorkflow : ATVisualParamObject
  {
    [DataMember]
    private List<DictionaryEntry> actions;

    [DataMember]
    private String description;

    [DataMember]
    private List<DictionaryEntry> dtmfKeys;

    [DataMember]
    private String guidOriginal;

    [DataMember]
    private String guidWork;

    [DataMember]
    private String name;

    [DataMember]
    private String sysPromptLanguage;

    [DataMember]
    private CFGUMSPAWorkflowSystemPromptsLanguages systemPrompts;

    public CFGUMSPAWorkflow()
    {
      Actions = new List<DictionaryEntry>();
      AutoAttendantLicenseAvailable = false;
      AvailableWorkflows = new Dictionary<String, CFGUMSPAVisualObject>();
      Category = Categories.Unknown;
      Description = null;
      DTMFKeys = new List<DictionaryEntry>();
      GuidOriginal = null;
      GuidWork = null;
      Name = null;
      // New workflows default to SaveModes.Work, and GuidOriginal and GuidWork both start as the
      // text of ATGuid.EmptyGuid().
      SaveMode = SaveModes.Work;
      SysPromptLanguage = null;
      SystemPrompts = new CFGUMSPAWorkflowSystemPromptsLanguages();
    }

    public CFGUMSPAWorkflow(Categories category, String description, String guidOriginal, String guidWork, String name)
      : this()
    {
      Category = category;
      Description = description;
      GuidOriginal = guidOriginal;
      GuidWork = guidWork;
      Name = name;
    }

    public List<DictionaryEntry> Actions
    {
      get { return actions; }
      private set { actions = value; }
    }

    [DataMember]
    public bool AutoAttendantLicenseAvailable { get; set; }

    [DataMember]
    public Dictionary<String, CFGUMSPAVisualObject> AvailableWorkflows { get; private set; }

    public Dictionary<string, CFGUMSPAVisualObject> AvailableWorkflowsFormatted
    {
      get
      {
        // A new dictionary is built on every read, so changes to the result do not reach
        // AvailableWorkflows.
        Dictionary<String, CFGUMSPAVisualObject> dictionary = new Dictionary<String, CFGUMSPAVisualObject>();

        // First element represents "Please select"
        dictionary.Add(ATGuid.EmptyGuid().ToString(), new CFGUMSPAVisualObject("", "", ATGuid.EmptyGuid().ToString(), ResX.Ids_UMSPARuleListPleaseSelect));
        // Other elements are ordered by name
        IOrderedEnumerable<CFGUMSPAVisualObject> ordered = AvailableWorkflows.Values.OrderBy(t => t.Name);
        // OrderBy is stable, so workflows with equal names keep the order in which
        // AvailableWorkflows enumerates them.
        foreach (CFGUMSPAVisualObject item in ordered)
        {
          // Each entry is copied into a new object rather than shared. If a workflow's Guid equals
          // the empty-guid text of the first entry, or two workflows share a Guid, Dictionary.Add
          // throws ArgumentException.
          dictionary.Add(item.Guid, new CFGUMSPAVisualObject(item.Category, item.Description, item.Guid, item.Name));
        }

        return dictionary;
      }
    }

    [DataMember]
    public Categories Category { get; set; }

    public String Description
    {
      get { return description; }
      set
      {
        if (value == null)
        {
          description = "";
        }
        else
        {
          description = value.Trim();
        }
      }
    }

    public List<DictionaryEntry> DTMFKeys
    {
      get { return dtmfKeys; }
      private set { dtmfKeys = value; }
    }

    /// <summary>
    /// Null is stored as the empty-guid text and other values are trimmed; GuidWork follows the
    /// same rule.
    /// </summary>
    public String GuidOriginal
    {
      get { return guidOriginal; }
      set
      {
        if (value == null)
        {
          guidOriginal = ATGuid.EmptyGuid().ToString();
        }
        else
        {
          guidOriginal = value.Trim();
        }
      }
    }

    public String GuidWork
    {
      get { return guidWork; }
      set
      {
        if (value == null)
        {
          guidWork = ATGuid.EmptyGuid().ToString();
        }
        else
        {
          guidWork = value.Trim();
        }
      }
    }

    public String Name
    {
      get { return name; }
      set
      {
        if (value == null)
        {
          name = "";
        }
        else
        {
          name = value.Trim();
        }
      }
    }

    [DataMember]
    public SaveModes SaveMode { get; set; }

    public String SysPromptLanguage
    {
      get { return sysPromptLanguage; }

      set
      {
        if (value == null)
        {
          sysPromptLanguage = "";
        }
        else
        {
          sysPromptLanguage = value.Trim();
        }
      }
    }

    public CFGUMSPAWorkflowSystemPromptsLanguages SystemPrompts
    {
      get { return systemPrompts; }

      private set { systemPrompts = value; }
    }

    public override String ToString()
    {
      return Name;
    }

    [DataContract]
    public enum Categories
    {
      [EnumMember]
      Announcement,
      [EnumMember]
      Dialog,
      [EnumMember]
      Unknown
    }

    [DataContract]
    public enum SaveModes
    {
      [EnumMember]
      Original,
      [EnumMember]
      Work
    }
  }
}
