/*
 * Extends the WCF extensible-object contract with a check for attached extensions and a call that
 * removes them.
 */
using System;
using System.Xml.Serialization;
using System.ServiceModel;

namespace CALBEREL.Atlas.Model
{
	public interface IATExtensibleObject<T> : IExtensibleObject<T> where T : IExtensibleObject<T>
	{
		Boolean HasExtensions { get; }
		void ClearExtensions ();
	}
}
