using System;
using System.Globalization;
using System.Net.Sockets;
using System.Text;

namespace CALBEREL.Atlas.DirectoryConnector
{
	/// <summary>
	/// Sendet eine Meldung im SysLog-Format (RFC 3164) per UDP an einen SysLog-Server.
	/// </summary>
	public class SysLogSender
	{
		/// <summary>
		/// Schweregrad (Severity) nach RFC 3164.
		/// </summary>
		public enum PriorityType
		{
			Notice = 5
		}

		// Facility "user-level messages"
		private const int FacilityUser = 1;

		public static void Send(string a_ipAddress, int a_port, PriorityType a_priority, DateTime a_time, string a_message)
		{
			string line = string.Format(CultureInfo.InvariantCulture, "<{0}>{1} {2} {3}",
				FacilityUser * 8 + (int)a_priority,
				a_time.ToString("MMM ", CultureInfo.InvariantCulture) + a_time.Day.ToString().PadLeft(2) + a_time.ToString(" HH:mm:ss", CultureInfo.InvariantCulture),
				Environment.MachineName, a_message);
			byte[] data = Encoding.UTF8.GetBytes(line);
			using (UdpClient udp = new UdpClient())
			{
				udp.Send(data, data.Length, a_ipAddress, a_port);
			}
		}
	}
}
