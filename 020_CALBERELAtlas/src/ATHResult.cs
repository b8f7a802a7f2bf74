using System;

namespace CALBEREL.Atlas
{
	/// <summary>
	/// Error code of an ATException. A plain number, or a facility (high word) with a code (low word).
	/// </summary>
	[Serializable]
	public struct ATHResult
	{
		private readonly int m_value;

		public ATHResult(int a_value)
		{
			m_value = a_value;
		}

		public ATHResult(uint a_facility, uint a_code)
		{
			m_value = unchecked((int)((a_facility << 16) | (a_code & 0xFFFF)));
		}

		public int Value => m_value;

		public uint Facility => unchecked((uint)m_value) >> 16;

		public uint Code => unchecked((uint)m_value) & 0xFFFF;

		public override string ToString()
		{
			return m_value.ToString();
		}
	}

	/// <summary>
	/// Error codes of the system facility (connection errors).
	/// </summary>
	public enum ATHResultCodeSystem
	{
		ConnectionAuthenticationFailed = 1537,
		ConnectionServerUnavailable = 1538,
		ConnectionOnlyLocalCommunicationAllowed = 1539,
	}
}
