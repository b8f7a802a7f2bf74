/*
 * Declares where a calendar sync runs and which calendar system feeds it. Only the source enum is
 * a data contract, so it can pass through the calendar database service calls.
 */
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Description;
using System.ServiceModel;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.UserPresence.CalendarSync
{
  public enum CalendarSyncMethod
  {
    Unknown = 0, 
    Client = 0x1, 
    Server = 0x2, 
  }

	[DataContract]
  public enum CalendarSyncSource
  {
		[EnumMember]
		Unknown = 0,
		[EnumMember]
		Outlook = 0x1,
		[EnumMember]
		Office365 = 0x2,
		[EnumMember]
		Notes = 0x3,
		/// <summary>
		/// Exchange access variants are numbered from 10 upward.
		/// </summary>
		[EnumMember]
		Exchange = 10, 
		[EnumMember]
    ExchangeMapi = 11, 
		[EnumMember]
    ExchangeEWS = 12, 
		[EnumMember]
    ExchangeGraph = 13,
  }
}
