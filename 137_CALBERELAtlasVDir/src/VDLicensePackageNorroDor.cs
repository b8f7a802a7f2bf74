/*
 * Keeps two lookups keyed by the same product code, one for a description and one for a count;
 * they are filled through Add and read through the two TryGet methods.
 */
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// einzelknoten für zuordniung licence.code &lt;-&gt; name
	/// </summary>
	[Serializable]
	public class VDLicensePackageNorroDor
	{
		private readonly Dictionary<int, string> m_codeToName;
		private readonly Dictionary<int, int> m_codeToCount;

		public bool ExistsLicenseFile { get; private set; }

		public VDLicensePackageNorroDor()
		{
			m_codeToName = new Dictionary<int, string>();
			m_codeToCount = new Dictionary<int, int>();
		}

		public void Add(int code, string description, int count)
		{
			m_codeToName[code] = description;
			m_codeToCount[code] = count;
			// Re-evaluated on each Add. Entries are never removed, so once code 9 has been added
			// this stays true. A repeated code overwrites both its description and its count.
			ExistsLicenseFile = m_codeToName.ContainsKey(9);
		}

		public bool TryGetCount(int productCode, out int count)
		{
			return m_codeToCount.TryGetValue(productCode, out count);
		}

		public bool TryGetName(int productCode, out string name)
		{
			return m_codeToName.TryGetValue(productCode, out name);
		}
	}
}
