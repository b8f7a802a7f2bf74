/*
 * Holds an optional web proxy with one-shot disposal: the first SmartDispose call marks it
 * disposed and passes the Disposed event to ATCSServices.SaveInvoke on a background task, and
 * later calls do nothing.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Net
{
  public sealed class ATWebProxyWrapper : IATSmartDisposable
  {
    public event EventHandler Disposed;

    public IWebProxy Proxy { get; }
    public bool IsDisposed { get; private set; }

    public ATWebProxyWrapper(IWebProxy a_proxy = null) {
      Proxy = a_proxy;
      IsDisposed = false;
    }

    public void SmartDispose() {
      if (IsDisposed) {
        return;
      }

      IsDisposed = true;
      Task.Run(() => ATCSServices.SaveInvoke(Disposed, this, EventArgs.Empty));
    }
  }
}
