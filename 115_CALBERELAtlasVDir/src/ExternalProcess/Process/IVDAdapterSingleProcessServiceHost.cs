/*
 * Declares a disposable service host that can open, with or without a receive timeout, wait for a
 * connection or for exit, signal close, and receive channel lifecycle hooks.
 */
using System;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Process
{
    public interface IVDAdapterSingleProcessServiceHost : IDisposable
    {
        bool Open();
        bool Open(TimeSpan a_receiveTimeout);
        bool StartWaitForConnect(int nSeconds);
        bool WaitForExit();

        void SignalClose();
        void OnFaulted();
        void OnAbort();
        void OnClosed();
        void OnOpened();
        void OnOpening();
    }
}
