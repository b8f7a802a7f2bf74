using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Visualization
{
	/// <summary>
	/// Orders visual objects by their name, ignoring case, in the current culture.
	/// </summary>
	public class ATCompareVisualObjectsByName : IComparer<IATVisualObject>
	{
		public int Compare(IATVisualObject x, IATVisualObject y)
		{
			if (ReferenceEquals(x, y))
				return 0;
			if (x == null)
				return -1;
			if (y == null)
				return 1;
			return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
		}
	}
}
