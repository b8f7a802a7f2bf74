/*
 * Contract for a disposable source of an ExchangeService.
 */
using Microsoft.Exchange.WebServices.Data;
using System;

namespace CALBEREL.ClientSync.EWS.ExchangeAccess
{
  public interface IEWSExchangeServiceProvider : IDisposable
  {
    ExchangeService GetService();
  }
}
