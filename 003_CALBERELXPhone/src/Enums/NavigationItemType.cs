using System;

namespace CALBEREL.XPhone.Enums;

/// <summary>
/// RootNavigation is 0 and Conversation is 1, so the default is RootNavigation.
/// </summary>
[Flags]
public enum NavigationItemType : byte
{
    RootNavigation, //im Haupt
    Conversation  //+ verschobenes
}
