/*
 * Holds the position data for one team panel item: group and user Guids, a contact id, a display
 * name, a WPF point for its location, and flags for label items and animation. Each property reads
 * and writes its backing field directly, without checks.
 */
using System;
using System.Text;
using System.Windows;

namespace CALBEREL.XPhone.Classes
{
  /// <summary>
  /// The attribute lets serializers that honour it persist or copy instances; every field is a
  /// Guid, string, bool or Point value.
  /// </summary>
  [Serializable]
  public class TeamPanelItemPositionData
  {
    private Guid m_clsGroupGuid;
    private Guid m_garvenixUserGuid;
    private string m_contactId;
    private Point m_itemPosition;
    private string m_displayName;
    private bool m_isLabel;
    private bool m_animate;

    /// <summary>
    /// Strings start empty instead of null, Guids as Guid.Empty and the position at (0,0), so
    /// callers and ToString see defined values before any setter runs.
    /// </summary>
    public TeamPanelItemPositionData()
    {
      m_clsGroupGuid = System.Guid.Empty;
      m_garvenixUserGuid = System.Guid.Empty;
      m_contactId = string.Empty;
      m_itemPosition = new System.Windows.Point();
      m_displayName = string.Empty;
      m_isLabel = false;
      m_animate = false;
    }

    public Guid ClsGroupGuid
    {
      get
      {
        return m_clsGroupGuid;
      }
      set
      {
        m_clsGroupGuid = value;
      }
    }

    public Guid GarvenixUserGuid
    {
      get
      {
        return m_garvenixUserGuid;
      }
      set
      {
        m_garvenixUserGuid = value;
      }
    }

    public string ContactId
    {
      get
      {
        return m_contactId;
      }
      set
      {
        m_contactId = value;
      }
    }

    public Point ItemPosition
    {
      get
      {
        return m_itemPosition;
      }
      set
      {
        m_itemPosition = value;
      }
    }

    public string DisplayName
    {
      get
      {
        return m_displayName;
      }
      set
      {
        m_displayName = value;
      }
    }

    public bool IsLabel
    {
      get
      {
        return m_isLabel;
      }
      set
      {
        m_isLabel = value;
      }
    }

    public bool Animate
    {
      get
      {
        return m_animate;
      }
      set
      {
        m_animate = value;
      }
    }

    /// <summary>
    /// Builds one "Name: value" line per field, each ended by "\n", so the text always ends with a
    /// newline; a string property set to null prints as empty.
    /// </summary>
    public override string ToString()
    {
      var result = new StringBuilder();

      result.Append("ClsGroupGuid: " + m_clsGroupGuid.ToString() + "\n");
      result.Append("GarvenixUserGuid: " + m_garvenixUserGuid.ToString() + "\n");
      result.Append("ContactId: " + m_contactId + "\n");
      result.Append("ItemPosition: " + m_itemPosition.ToString() + "\n");
      result.Append("DisplayName: " + m_displayName + "\n");
      result.Append("IsLabel: " + m_isLabel.ToString() + "\n");
      result.Append("Animate: " + m_animate.ToString() + "\n");

      return result.ToString();
    }
  }
}
