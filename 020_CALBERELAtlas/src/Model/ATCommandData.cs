using System;
using System.Windows;
using CALBEREL.Atlas.OS;
using System.ServiceModel.Channels;


namespace CALBEREL.Atlas.Model
{
	/// <summary>
	/// Flags: modes combine with bitwise OR, so every new mode needs a fresh power of two.
	/// </summary>
	[Flags]
    public enum ATCommandMode
    {
       /// <summary>
       /// Default has the value zero and so carries no flags; test for a mode with HasFlag or a
       /// mask, never by comparing for equality with Default.
       /// </summary>
       Default                 = 0x0000,
       NewContextOnExecute     = 0x0001,
       DisabledToUnvisible     = 0x0002,
	   ProtectReentrace        = 0x0004,
       Main                    = 0x0008,
       Secondary               = 0x0010,
       PreferredRefresh        = 0x0020,
       /// <summary>
       /// How a toolbar offers the command: as drop-down, toolbar icon, shortcut button, button,
       /// label or in the extended part; Off: not offered; PostDialog: runs after a dialog.
       /// </summary>
       DropDown                = 0x0040,
       ToolbarIcon             = 0x0080,
       ShortcutButton          = 0x0100,
       Button                  = 0x0200,
       Label                   = 0x0400,
       Extended                = 0x0800,
       Off                     = 0x1000,
       PostDialog              = 0x2000,
       /// <summary>
       /// The context is observed once (for this toolbar entry only); ActionTargetCmd: the command
       /// acts on the toolbar's action target.
       /// </summary>
       OneTimeObservable       = 0x4000,
       ActionTargetCmd         = 0x8000,
       /// <summary>
       /// The command is shown as a check box (named by other client versions; the next free bit).
       /// </summary>
       CheckBox                = 0x10000,
    }

    /// <summary>
    /// Two separate key-value stores: command data, and toolbar data that can also be looked up
    /// through parent toolbars.
    /// </summary>
    public interface IATCommandData
    {
       ATCommandMode CommandMode {get;}

       /// <summary>
       /// The try pattern returns false when the key is missing, and a_value then holds its
       /// default.
       /// </summary>
       bool GetCommandData<TValue>(String a_key, out TValue a_value);
       void SetCommandData<TValue>(String a_key, TValue a_value);
       /// <summary>
       /// Returns the data as a container of its own, apart from the live store.
       /// </summary>
       ATCommandDataContainer SnapshotCommandData ();

       TValue GetCommandData<TValue> (String a_key, TValue a_defaultValue = default(TValue), Boolean a_verifyKey = false );
       /// <summary>
       /// The factory overload lets a costly default be built only when it is needed.
       /// </summary>
       TValue GetCommandData<TValue> (String a_key, Func<TValue> a_defaultValue,             Boolean a_verifyKey = false );
       void RemoveCommandData (String  a_key);

       /// <summary>
       /// a_searchParents widens the lookup beyond this command's own toolbar data.
       /// </summary>
       bool GetToolbarData<TValue>(String a_key, out TValue  a_value, Boolean a_searchParents = false);
       void SetToolbarData<TValue>(String a_key, TValue a_value);
       ATCommandDataContainer SnapshotToolbarData ();

       TValue GetToolbarData<TValue> (String a_key, TValue a_defaultValue = default(TValue), Boolean a_verifyKey = false, Boolean a_searchParents = false );
       TValue GetToolbarData<TValue> (String a_key, Func<TValue> a_defaultValue,             Boolean a_verifyKey = false, Boolean a_searchParents = false );
       void RemoveToolbarData (String  a_key);
    }
}
