namespace CALBEREL.XPhone.Enums;

/// <summary>
/// Each WithoutTransparency member equals its base plus 4, e.g. Left 0 and LeftWithoutTransparency
/// 4, Bottom 3 and BottomWithoutTransparency 7.
/// </summary>
public enum TeamPanelDockStates
  {
    Left,
    Right,
    Top,
    Bottom,
    // Team panel and popout windows should be opaque for accessibility reasons
    // But secondary window content dialogs should be transparent...
    LeftWithoutTransparency,
    RightWithoutTransparency,
    TopWithoutTransparency,
    BottomWithoutTransparency
}
