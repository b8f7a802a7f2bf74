/*
 * Exposes an MccKpiTile to UI Automation as a data item with a fixed class name, item type and
 * help text. Its accessible name prefers an AutomationProperties.Name set on the tile, then the
 * tile's AccessibleName, or a default resource string if the owner is not an MccKpiTile.
 */
using System.Windows.Automation;
using System.Windows.Automation.Peers;

using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.Controls
{
  public class MccKpiTileAutomationPeer : FrameworkElementAutomationPeer
  {
    public MccKpiTileAutomationPeer(MccKpiTile owner)
      : base(owner)
    {
    }

    protected override string GetClassNameCore()
    {
      return nameof(MccKpiTile);
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
      return AutomationControlType.DataItem;
    }

    protected override string GetNameCore()
    {
      if (this.Owner is not MccKpiTile kpiTile)
      {
        return Resource.ScreenReader_MccKpiTileDefault;
      }

      var automationName = AutomationProperties.GetName(kpiTile);
      // An empty name counts as unset, so a blank AutomationProperties.Name falls through to
      // AccessibleName.
      return string.IsNullOrEmpty(automationName) ? kpiTile.AccessibleName : automationName;
    }

    protected override string GetHelpTextCore()
    {
      return Resource.ScreenReader_MccKpiTileHelpText;
    }

    protected override string GetItemTypeCore()
    {
      return "KPI Tile";
    }
  }
}
