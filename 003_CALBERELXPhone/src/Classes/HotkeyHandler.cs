using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.Classes
{
    /// <summary>
    /// Registers system-wide hotkeys on the handle of Target. Register and UnRegister throw if
    /// Target is null.
    /// </summary>
    public static class HotkeyHandler
    {
        private static readonly Dictionary<Hotkeys, int> Identifiers = new Dictionary<Hotkeys, int>();

        /// <summary>
        /// Target window that uses the hotkeys.
        /// </summary>
        public static Window Target { get; set; }

        /// <summary>
        /// Registers a hotkey combination.
        /// </summary>
        public static bool Register(Hotkeys hotkey, ModifierKeys modifiers, Key key)
        {
            if (Target is null)
                throw new Exception(Resource.ErrorMessage_UnspecifiedTargetWindow);

            // the hotkey may already be registered with Windows. unregister it to be on the safe side
            UnRegister(hotkey);

            int virtualKeyCode = KeyInterop.VirtualKeyFromKey(key);
            // The id packs the modifiers above the virtual key. For example, Control (2) with A
            // (0x41) gives 0x20041.
            int hotkeyIdentifier = virtualKeyCode + ((int)modifiers * 0x10000);

            // remind the identifier of this hotkey (used for unregistering)
            Identifiers[hotkey] = hotkeyIdentifier;

            return NativeMethods.RegisterHotKey(new WindowInteropHelper(Target).Handle, hotkeyIdentifier, modifiers, virtualKeyCode);
        }

        /// <summary>
        /// Unregisters a hotkey combination.
        /// </summary>
        public static void UnRegister(Hotkeys hotkey)
        {
            if (Target is null)
                throw new Exception(Resource.ErrorMessage_UnspecifiedTargetWindow);

            if (Identifiers.ContainsKey(hotkey))
            {
                NativeMethods.UnregisterHotKey(new WindowInteropHelper(Target).Handle, Identifiers[hotkey]);
                // The id is reset to 0 but the entry stays in the dictionary. A second UnRegister
                // then unregisters id 0.
                Identifiers[hotkey] = 0;
            }
        }

        /// <summary>
        /// Gets the key associated to the hotkey
        /// from the lParam parameter of the WindowProc method.
        /// </summary>
        public static Key KeyFromIntPtr(IntPtr lParam)
        {
            // In the WM_HOTKEY lParam, the virtual key is in the high word and the modifiers are
            // in the low word.
            return KeyInterop.KeyFromVirtualKey(((int)lParam.ToInt64() >> 16) & 0xFFFF);
        }

        /// <summary>
        /// Gets the modifiers associated to the hotkey
        /// from the lParam parameter of the WindowProc method.
        /// </summary>
        public static ModifierKeys KeyModifiersFromIntPtr(IntPtr lParam)
        {
            return (ModifierKeys)((int)lParam.ToInt64() & 0xFFFF);
        }

        /// <summary>
        /// Parses a string into key modifiers (eg. from a requested "Ctrl Alt Shift@A" to Ctrl+Alt+Shift and A)
        /// </summary>
        public static void ParseHotkey(string hotkey, out ModifierKeys modifiers, out Key key)
        {
            modifiers = ModifierKeys.None;
            key = Key.None;

            // get all single hotmodifiers from the string
            string[] allParts = hotkey.Split(' ');
            if (allParts.Length > 0)
            {
                // check for modifier keys
                foreach (string part in allParts)
                {
                    if (part.Equals("Alt", StringComparison.InvariantCultureIgnoreCase))
                        modifiers |= ModifierKeys.Alt;
                    else if (part.Equals("Control", StringComparison.InvariantCultureIgnoreCase))
                        modifiers |= ModifierKeys.Control;
                    else if (part.Equals("Ctrl", StringComparison.InvariantCultureIgnoreCase))
                        modifiers |= ModifierKeys.Control;
                    else if (part.Equals("Shift", StringComparison.InvariantCultureIgnoreCase))
                        modifiers |= ModifierKeys.Shift;
                    else if (part.Equals("Windows", StringComparison.InvariantCultureIgnoreCase))
                        modifiers |= ModifierKeys.Windows;
                    else if (part.Length > 0)
                    {
                        int shortKeyIndex = part.IndexOf('@');
                        if (shortKeyIndex > 0)
                        {
                            ParseHotkey(part.Substring(0, shortKeyIndex), out ModifierKeys prefixModifiers, out Key _);
                            modifiers |= prefixModifiers;
                        }
                        Enum.TryParse(part.Substring(shortKeyIndex + 1), true, out key);
                    }
                }
            }
        }
    }
}
