using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas
{
	/// <summary>
	/// Guid of an Atlas object (user, line, conference, ...). A value type around System.Guid that
	/// travels over WCF and through binary serialization; its text form is the 36-character "D" form.
	/// </summary>
	[Serializable]
	[DataContract]
	public struct ATGuid : IComparable, IComparable<ATGuid>, IEquatable<ATGuid>
	{
		[DataMember(Name = "Guid")]
		private Guid m_guid;

		/// <summary>
		/// The all-zero guid.
		/// </summary>
		public static readonly ATGuid Empty = new ATGuid(System.Guid.Empty);

		public ATGuid(Guid a_guid)
		{
			m_guid = a_guid;
		}

		/// <summary>
		/// Accepts every form that System.Guid parses ("D", "B", "N", "P"); anything else throws FormatException.
		/// </summary>
		public ATGuid(string a_guid)
		{
			m_guid = System.Guid.Parse(a_guid);
		}

		public ATGuid(byte[] a_bytes)
		{
			m_guid = new Guid(a_bytes);
		}

		/// <summary>
		/// The wrapped System.Guid.
		/// </summary>
		public Guid Guid => m_guid;

		public bool IsEmptyGuid => m_guid == System.Guid.Empty;

		public static ATGuid EmptyGuid()
		{
			return Empty;
		}

		public static ATGuid NewGuid()
		{
			return new ATGuid(System.Guid.NewGuid());
		}

		public static ATGuid Parse(string a_guid)
		{
			return new ATGuid(a_guid);
		}

		public static bool TryParse(string a_guid, out ATGuid a_result)
		{
			Guid guid;
			bool ok = System.Guid.TryParse(a_guid, out guid);
			a_result = new ATGuid(guid);
			return ok;
		}

		/// <summary>
		/// Variant for an already initialized target: it is only changed when the text is a guid.
		/// </summary>
		public static bool TryParse(object a_guid, ref ATGuid a_result)
		{
			Guid guid;
			if (a_guid == null || !System.Guid.TryParse(a_guid.ToString(), out guid))
				return false;
			a_result = new ATGuid(guid);
			return true;
		}

		public static bool IsValidGuid(string a_guid)
		{
			Guid guid;
			return System.Guid.TryParse(a_guid, out guid);
		}

		public byte[] ToByteArray()
		{
			return m_guid.ToByteArray();
		}

		public override string ToString()
		{
			return m_guid.ToString();
		}

		public string ToString(string a_format)
		{
			return m_guid.ToString(a_format);
		}

		public override bool Equals(object a_obj)
		{
			return a_obj is ATGuid && Equals((ATGuid)a_obj);
		}

		public bool Equals(ATGuid a_other)
		{
			return m_guid == a_other.m_guid;
		}

		public override int GetHashCode()
		{
			return m_guid.GetHashCode();
		}

		public int CompareTo(ATGuid a_other)
		{
			return m_guid.CompareTo(a_other.m_guid);
		}

		public int CompareTo(object a_obj)
		{
			if (a_obj == null)
				return 1;
			if (!(a_obj is ATGuid))
				throw new ArgumentException("Object must be of type ATGuid.", nameof(a_obj));
			return CompareTo((ATGuid)a_obj);
		}

		public static bool operator ==(ATGuid a_left, ATGuid a_right)
		{
			return a_left.m_guid == a_right.m_guid;
		}

		public static bool operator !=(ATGuid a_left, ATGuid a_right)
		{
			return a_left.m_guid != a_right.m_guid;
		}

		public static implicit operator ATGuid(Guid a_guid)
		{
			return new ATGuid(a_guid);
		}
	}
}
