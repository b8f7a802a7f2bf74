/*
 * Decides whether the add-in ribbon is shown, based on an int value named RibbonVisibilityState.
 * The value is looked up first under HKCU, then under HKLM at the path that matches Outlook's
 * bitness, and ShowAll is the default. Read errors are discarded silently.
 */
using System;
using Microsoft.Win32;

namespace CALBEREL.AddIn.Outlook.Common {

    public enum RibbonVisibilityStates {
        ShowAll,
        HideAll
    }

    public static class RibbonVisibilityState {

        public static RibbonVisibilityStates Get() {
            int val = 0;
            // Only bit 0 counts: 1 or 3 give HideAll, while 0 or 2 give ShowAll.
            Func<int, RibbonVisibilityStates> eval = x => ((x & 1) == 1) ? RibbonVisibilityStates.HideAll : RibbonVisibilityStates.ShowAll;
            // A per-user value wins over the machine-wide one. A value that is not a DWORD fails
            // the int cast, leaves val untouched and falls through to HKLM.
            if (RegistryAccess.Try_GetValue<int>(Registry.CurrentUser,
                AddInConsts.RegKeys.UMS_REGISTRY_ROOT, 
                AddInConsts.RegVals.RibbonVisibilityState,
                x => val = x, errMsg => { })) {
                return eval(val);
            }
            // When Outlook is not x86, the Wow6432Node path is read from LocalMachine.
            var local_machine_ok = OutlookBitness.Get() == OutlookBitnesses.x86 ?
                RegistryAccess.Try_GetValue<int>(Registry.LocalMachine,
                    AddInConsts.RegKeys.UMS_REGISTRY_ROOT,
                    AddInConsts.RegVals.RibbonVisibilityState,
                    x => val = x, errMsg => { }) :
                RegistryAccess.Try_GetValue<int>(Registry.LocalMachine,
                    AddInConsts.RegKeys.UMS_REGISTRY_ROOTx64,
                    AddInConsts.RegVals.RibbonVisibilityState,
                    x => val = x, errMsg => { });
            if (local_machine_ok) {
                return eval(val);
            }
            // Reached when neither hive yields a readable int.
            return RibbonVisibilityStates.ShowAll;
        }
    }
}
