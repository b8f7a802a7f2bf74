/*
 * Holds a selectable entry with a category, description, identifier and name, the value type of
 * the Available dictionaries in the other UMS PA classes. Description and Name turn null into an
 * empty string and trim other values, Guid turns null into the text of ATGuid.EmptyGuid(), and
 * Category is stored as given.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
  [DataContract]
  public class CFGUMSPAVisualObject : ATVisualParamObject
  {
    [DataMember]
    private String description;

    [DataMember]
    private String guid;

    [DataMember]
    private String name;

    public CFGUMSPAVisualObject()
    {
      Category = null;
      Description = null;
      Guid = null;
      Name = null;
    }

    public CFGUMSPAVisualObject(String category, String description, String guid, String name)
      : this()
    {
      Category = category;
      Description = description;
      Guid = guid;
      Name = name;
    }

    [DataMember]
    public String Category { get; set; }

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

    public String Guid
    {
      get { return guid; }
      set
      {
        if (value == null)
        {
          guid = ATGuid.EmptyGuid().ToString();
        }
        else
        {
          guid = value.Trim();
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

    public override String ToString()
    {
      return Name;
    }
  }
}
