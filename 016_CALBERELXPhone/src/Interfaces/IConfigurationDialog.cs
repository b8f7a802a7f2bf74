/*
 * A COM-visible configuration dialog contract: shows a page chosen by ConfigurationOption under an
 * owner window handle, with a settable client model, logger and Unity container. The DispIds fix
 * the dispatch numbers.
 */
using System;
using System.Runtime.InteropServices;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using Unity;

namespace CALBEREL.XPhone.Interfaces
{
    [ComVisible(true)]
    [Guid("939EAE7A-5C0A-4A7E-B38A-2A852146CCEB")]
    public interface IConfigurationDialog
    {
        [DispId(1)]
        void ShowDialog(ConfigurationOption option, IntPtr owner);

        [DispId(2)]
        XPhoneClient Model { get; set; }

        [DispId(3)]
        IATLog Logger { get; set; }

        [DispId(4)]
        IUnityContainer UnityContainer { get; set; }
    }
}
