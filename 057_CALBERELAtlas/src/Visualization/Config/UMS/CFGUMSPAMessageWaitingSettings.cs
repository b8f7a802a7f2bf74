/*
 * Holds the message-waiting settings as DataContract members: a type chosen from a list with
 * display names, plus on and off switches that each have a code and a post value. Every property
 * reads and writes its private field directly with no normalization. The parameterless constructor
 * leaves the strings and lists null and both flags false. The string constants name the private
 * fields, and AddChangeListener registers an ATVisualParamChangeListener built from the label
 * 'CFGUMSPAMessageWaitingSettings' and seven of those constants.
 */
using CALBEREL.Atlas.Config;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
  [DataContract]
  public class CFGUMSPAMessageWaitingSettings : ATVisualParamObject
  {
    //PARAMETERS
    public const string ParamMessageWaitingType = "m_messageWaitingType";
    public const string ParamMessageWaitingTypeList = "m_messageWaitingTypeList";
    public const string ParamMessageWaitingCapiOn = "m_messageWaitingCapiOn";
    public const string ParamMessageWaitingCapiOnCode = "m_messageWaitingCapiOnCode";
    public const string ParamMessageWaitingCapiOnPost = "m_messageWaitingCapiOnPost";
    public const string ParamMessageWaitingCapiOff = "m_messageWaitingCapiOff";
    public const string ParamMessageWaitingCapiOffCode = "m_messageWaitingCapiOffCode";
    public const string ParamMessageWaitingCapiOffPost = "m_messageWaitingCapiOffPost";

    [DataMember]
    private string m_messageWaitingType;

    [DataMember]
    private bool m_messageWaitingCapiOn;

    [DataMember]
    private string m_messageWaitingCapiOnCode;

    [DataMember]
    private string m_messageWaitingCapiOnPost;

    [DataMember]
    private bool m_messageWaitingCapiOff;

    [DataMember]
    private string m_messageWaitingCapiOffCode;

    [DataMember]
    private string m_messageWaitingCapiOffPost;

    /// <summary>
    /// The type list and its display-name list are set separately, and nothing here keeps their
    /// lengths or order matched.
    /// </summary>
    [DataMember]
    private ATStringCollection m_messageWaitingTypeList;

    [DataMember]
    private ATStringCollection m_messageWaitingTypeListDisplayNames;

    public CFGUMSPAMessageWaitingSettings()
    {
    }

    public ATStringCollection MessageWaitingTypeList
    {
      get
      {
        return m_messageWaitingTypeList;
      }
      set
      {
        m_messageWaitingTypeList = value;
      }
    }

    public ATStringCollection MessageWaitingTypeListDisplayNames
    {
      get
      {
        return m_messageWaitingTypeListDisplayNames;
      }
      set
      {
        m_messageWaitingTypeListDisplayNames = value;
      }
    }

    public string MessageWaitingType
    {
      get
      {
        return m_messageWaitingType;
      }
      set
      {
        m_messageWaitingType = value;
      }
    }

    public bool MessageWaitingCapiOn
    {
      get
      {
        return m_messageWaitingCapiOn;
      }
      set
      {
        m_messageWaitingCapiOn = value;
      }
    }

    public string MessageWaitingCapiOnCode
    {
      get
      {
        return m_messageWaitingCapiOnCode;
      }
      set
      {
        m_messageWaitingCapiOnCode = value;
      }
    }

    public string MessageWaitingCapiOnPost
    {
      get
      {
        return m_messageWaitingCapiOnPost;
      }
      set
      {
        m_messageWaitingCapiOnPost = value;
      }
    }

    public bool MessageWaitingCapiOff
    {
      get
      {
        return m_messageWaitingCapiOff;
      }
      set
      {
        m_messageWaitingCapiOff = value;
      }
    }

    public string MessageWaitingCapiOffCode
    {
      get
      {
        return m_messageWaitingCapiOffCode;
      }
      set
      {
        m_messageWaitingCapiOffCode = value;
      }
    }

    public string MessageWaitingCapiOffPost
    {
      get
      {
        return m_messageWaitingCapiOffPost;
      }
      set
      {
        m_messageWaitingCapiOffPost = value;
      }
    }

    /// <summary>
    /// The array holds the on and off switches with their codes and posts, plus the type. It leaves
    /// out ParamMessageWaitingTypeList, and no constant exists for the display names, so neither
    /// list is among the registered names.
    /// </summary>
    public void AddChangeListener()
    {
      AddChangeListener(new ATVisualParamChangeListener("CFGUMSPAMessageWaitingSettings", new[] { ParamMessageWaitingCapiOff, ParamMessageWaitingCapiOffCode, ParamMessageWaitingCapiOffPost, ParamMessageWaitingCapiOn, ParamMessageWaitingCapiOnCode, ParamMessageWaitingCapiOnPost, ParamMessageWaitingType }));
    }

    ///<summary>
    /// Returns a visual representation of this object.
    ///</summary>
    public override string ToString()
    {
      return ResX.Ids_Settings;
    }
  }
}
