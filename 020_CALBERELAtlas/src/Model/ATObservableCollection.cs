using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;

namespace CALBEREL.Atlas.Model
{
	/// <summary>
	/// Helfer für Observable-Collections.
	/// </summary>
	public static class ATObservableCollection
	{
		/// <summary>
		/// Typvorlage, wie CollectionChanged
		/// mit Reset ausgelöst werden muss, um an WPF/XAML gebundene
		/// Collections von Observable-Collection-Instanzen korrekt zu behandeln.
		/// </summary>
		public static readonly NotifyCollectionChangedEventArgs CollectionReset =
			new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
	}
}
