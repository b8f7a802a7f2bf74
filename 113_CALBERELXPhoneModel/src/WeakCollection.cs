using System;
using System.Collections.Generic;

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Holds its items by weak reference, so being in the collection keeps no item alive.
	/// </summary>
	public class WeakCollection<T>
		where T : class
	{
		private readonly List<WeakReference<T>> m_references = new List<WeakReference<T>>();

		public void AddObjectReference(T a_item)
		{
			if (a_item != null)
			{
				m_references.Add(new WeakReference<T>(a_item));
			}
		}
	}
}
