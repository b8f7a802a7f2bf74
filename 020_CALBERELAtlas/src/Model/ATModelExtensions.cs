using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Windows;

namespace CALBEREL.Atlas.Model
{
	/// <summary>
	/// Anreicherung von AT-Klassen durch diverse Erweiterungsmethoden.
	/// Darüber hinaus gibt es "static-Tag-Methoden" mit denen sich einfacher
	/// an bel. Objekte Information-Objekte für bes. Zustände anheften lassen.
	/// Das gilt für alles, was ServiceModel.IExtensibleObject implementiert.
	/// Der Lebenszyklus von "Tag-Objekten" ist an den des Ziel-Objektes gebunden.
	/// </summary>
	public static class ATModelExtensions
	{
		#region ReplaceExtensions

		/// <summary>
		/// Alle Extensions 'a_this' in a_target umziehen.
		/// </summary>
		/// <typeparam name="T">An 'IExtensibleObject' gebundener Typ, der die Erweiterung trägt.</typeparam>
		/// <param name="a_this">Liste zu verschiebender Extensions.</param>
		/// <param name="a_target">Ziel der Verschiebung.</param>
		public static void MoveTo<T>(
			this IExtensionCollection<T> a_this,
			IExtensionCollection<T> a_target)
			where T : IExtensibleObject<T>
		{
			// Checked before any lock is taken, so a null target leaves the source collection
			// unchanged.
			if (a_target == null)
			{
				throw new ArgumentNullException("a_target");
			}
			List<IExtension<T>> moves = null;
			// Only the snapshot is taken under the lock; the removes and adds below run after it
			// is released, so each item is removed from the source and then added to the target.
			using (new ATAutoLock(a_this, ATAutoLock.LockMode.Write, true))
			{
				moves = a_this.ToList();
			}
			foreach (var item in moves)
			{
				// Remove comes before Add so that each extension is attached to only one owner at
				// a time.
				a_this.Remove(item);
				a_target.Add(item);
			}
		}

		/// <summary>
		/// Ersetzt eine bestehende Extension mit dem selben Typ im selben Endpoint-Object.
		/// </summary>
		/// <typeparam name="T">An 'IExtensibleObject' gebundener Typ, der die Erweiterung trägt.</typeparam>
		/// <param name="a_this">Liste von IExtensions.</param>
		/// <param name="a_extension">Ersatz-Instanz für eine IExtension.</param>
		public static void ReplaceExtensionByType<T>(
			this IExtensionCollection<T> a_this,
			IExtension<T> a_extension)
			where T : IExtensibleObject<T>
		{
			// Contains, the removal and the Add all run under one write lock, so no other thread
			// sees the collection with the old extension gone and the new one not yet added.
			using (new ATAutoLock(a_this, ATAutoLock.LockMode.Write, true))
			{
				// schon enthalten...
				if (a_this.Contains(a_extension))
				{
					return;
				}
				// Matches exact runtime types only; subclasses of the new extension's type are not
				// replaced.
				var old =
					a_this
					.Where(e => e.GetType() == a_extension.GetType())
					.ToList();
				// The list is materialised first because removing items while iterating the live
				// collection would change it during enumeration.
				old.ForEach(e =>
				{
					a_this.Remove(e);
				});
				a_this.Add(a_extension);
			}
		}

		/// <summary>
		/// Extension hinzufügen, falls diese noch nicht über eine Equal-Prüfung
		/// vorhanden ist.
		/// </summary>
		/// <typeparam name="T">An 'IExtensibleObject' gebundener Typ, der die Erweiterung trägt.</typeparam>
		/// <param name="a_this">Auszubauende Extension-Liste.</param>
		/// <param name="a_extension">Extension, die in die Liste kommen soll.</param>
		/// <param name="a_compareAlsoType">Optional: Prüfung auf bereits vorhandene Typzugehörigkeit.</param>
		/// <returns>True, falls erfolgreich, sonst False.</returns>
		public static bool TryAddExtension<T>(
			this IExtensionCollection<T> a_this,
			IExtension<T> a_extension,
			bool a_compareAlsoType = false)
			where T : IExtensibleObject<T>
		{
			using (new ATAutoLock(a_this, ATAutoLock.LockMode.Write, true))
			{
				// nur hinzufügen, falls die Extension noch nicht vorhanden ist
				if (a_this.Contains(a_extension))
				{
					return false;
				}
				// ggf. zusätzlich prüfen, ob nicht schon von vorher ein anderes
				// Extension-Objekt vorhanden, das vom selben Typ ist.
				if (a_compareAlsoType)
				{
					// Exact runtime-type match: an instance of a derived type does not block
					// adding a base-type extension.
					if (a_this.Any(e => e.GetType() == a_extension.GetType()))
					{
						return false;
					}
				}
				a_this.Add(a_extension);
				return true;
			}
		}

		/// <summary>
		/// Ähnlich zu <see cref="ATModelExtensions.TryAddExtension{T}(IExtensionCollection{T}, IExtension{T}, bool)"/>,
		/// aber hier wird die gewünschte Extension mit 'a_create' erst angelegt, falls noch keine
		/// vom selben Typ existiert.
		/// </summary>
		/// <typeparam name="T">An 'IExtensibleObject' gebundener Typ, der die Erweiterung trägt.</typeparam>
		/// <typeparam name="E">An 'IExtension' gebundener Typ, der unterschiedliche Erweiterungen trägt.</typeparam>
		public static E GetOrAddExtension<T, E>(
			this IExtensionCollection<T> a_this,
			Func<E> a_create)
			where T : IExtensibleObject<T>
			where E : IExtension<T>
		{
			// The lookup and the add share one write lock, so two threads cannot both create an
			// extension of type E.
			using (new ATAutoLock(a_this, ATAutoLock.LockMode.Write, true))
			{
				// Only an exact typeof(E) match counts, so the cast cannot fail. a_create is
				// called only when no such extension exists.
				var t_result =
					(E)a_this
					.FirstOrDefault(e => e.GetType() == typeof(E));
				if (t_result != null)
				{
					return t_result;
				}
				t_result = a_create();
				a_this.Add(t_result);
				return t_result;
			}
		}

		/// <summary>
		/// Erweiterung zum Anlegen einer Extension mit der Rückmeldung, ob das Anlegen
		/// als Result-Bool ('Item2') erfolgt war, sonst ist das vorhandene Objekt 'Item1'
		/// enthalten.
		/// </summary>
		/// <typeparam name="T">An 'IExtensibleObject' gebundener Typ, der die Erweiterung trägt.</typeparam>
		/// <typeparam name="E">An 'IExtension' gebundener Typ, der unterschiedliche Erweiterungen trägt.</typeparam>
		public static Tuple<E, bool> GetOrAddExtensionEx<T, E>(
			this IExtensionCollection<T> a_this,
			Func<E> a_create)
			where T : IExtensibleObject<T>
			where E : IExtension<T>
		{
			// Same as GetOrAddExtension, but Item2 reports whether a_create ran and the result was
			// newly added.
			using (new ATAutoLock(a_this, ATAutoLock.LockMode.Write, true))
			{
				var t_result =
					(E)a_this
					.FirstOrDefault(e => e.GetType() == typeof(E));
				if (t_result != null)
				{
					return Tuple.Create<E, bool>(t_result, false);
				}
				t_result = a_create();
				a_this.Add(t_result);
				return Tuple.Create<E, bool>(t_result, true);
			}
		}

		/// <summary>
		/// Extension(en) mit einem bestimmten Typ aus der Liste finden und aus dieser
		/// entfernen. Im Erfolgsfall wird die Liste aller gelöschten Extensions
		/// mit dem entsprechenden Typ zurück geliefert.
		/// </summary>
		/// <typeparam name="T">An 'IExtensibleObject' gebundener Typ, der die Erweiterung trägt.</typeparam>
		/// <param name="a_this">Auszubauende Extension-Liste.</param>
		/// <param name="a_extensionType">Zu entfernenden Extension-Typ.</param>
		/// <returns>Liste gelöschter Extensions vom Typ.</returns>
		public static List<IExtension<T>> TryRemoveExtension<T>(
			this IExtensionCollection<T> a_this,
			Type a_extensionType)
			where T : IExtensibleObject<T>
		{
			// Returns an empty list, not null, when no extension of the given type exists.
			using (new ATAutoLock(a_this, ATAutoLock.LockMode.Write, true))
			{
				// 1. alle Extensions vom auszubauenden Typ holen.
				List<IExtension<T>> t_removables =
					a_this
					.Where(e => e.GetType() == a_extensionType)
					.ToList();
				// 2. alle Extensions löschen
				t_removables.ForEach(e =>
				{
					a_this.Remove(e);
				});
				return t_removables;
			}
		}

		/// <summary>
		/// Entfernt die 1. passende Extension eines bestimmten Typs und liefert sie.
		/// </summary>
		public static IExtension<T> TryRemoveFirstExtension<T>(
			this IExtensionCollection<T> a_this,
			Type a_extensionType)
			where T : IExtensibleObject<T>
		{
			// Returns null when nothing matches; otherwise the first exact-type match, in
			// collection order.
			using (new ATAutoLock(a_this, ATAutoLock.LockMode.Write, true))
			{
				// 1. erste Extension vom auszubauenden Typ holen.
				var t_result =
					a_this
					.FirstOrDefault(e => e.GetType() == a_extensionType);
				// 2. diese löschen
				if (t_result != null)
				{
					a_this.Remove(t_result);
				}
				return t_result;
			}
		}
		#endregion

		#region Tag usage (ServiceModel)

		/// <summary>
		/// Holt ggf. aus einem Objekt ein Tag, wenn es welches mit diesem Typ
		/// enthält.
		/// </summary>
		/// <typeparam name="T">An 'IExtensibleObject' gebundener Typ, der die Erweiterung trägt.</typeparam>
		/// <typeparam name="TTag">Typ des Tags als Referenz-Typ vorgegeben.</typeparam>
		/// <param name="a_this">Selbstreferenz-Tag-Liste.</param>
		/// <param name="a_tag">Rückgabe des gefundenen Tags.</param>
		/// <param name="a_default">Default-Wert, der geliefert wird, wenn es das Tag nicht gibt.</param>
		public static bool TryGetTag<T, TTag>(
			this T a_this,
			out TTag a_tag,
			TTag a_default = null)
			where T : IExtensibleObject<T>
			where TTag : class
		{
			// A null object yields a_default and false; false also means no tag extension exists,
			// even when a_default is not null.
			if (a_this == null)
			{
				a_tag = a_default;
				return false;
			}
			// ATTagExtension-Extension trägt den gewünschten Wert
			var tagExtension = a_this.Extensions.Find<ATTagExtension<T, TTag>>();
			if (tagExtension == null)
			{
				a_tag = a_default;
				return false;
			}
			a_tag = tagExtension.Tag;
			return true;
		}

		/// <summary>
		/// Versieht/überschreibt ein mitgegebenes Tag an einem Objekt. Vorhandene
		/// Extensions vom selben Typ werden überschrieben, sonst entsteht eine neue
		/// Tag-Extension.
		/// </summary>
		/// <typeparam name="T">An 'IExtensibleObject' gebundener Typ, der die Erweiterung trägt.</typeparam>
		/// <typeparam name="TTag">Typ des Tags als Referenz-Typ vorgegeben.</typeparam>
		/// <param name="a_this">Selbstreferenz-Tag-Liste.</param>
		/// <param name="a_tag">Zu setzendes Tag.</param>
		/// <param name="a_overwrite">Entscheidung, ob evtl. vorhandene Tags überschrieben werden oder nicht.</param>
		/// <param name="a_overwriteNull">Entscheidung, ob ein vorhandenes Null-Tag überschrieben wird.</param>
		public static bool SetTag<T, TTag>(
			this T a_this,
			TTag a_tag,
			bool a_overwrite = true,
			bool a_overwriteNull = true)
			where T : IExtensibleObject<T>
			where TTag : class
		{
			if (a_this == null)
			{
				return false;
			}
			// The lock is held across the create-or-get and the overwrite decision, so the result
			// reflects a single consistent state.
			using (new ATAutoLock(a_this, ATAutoLock.LockMode.Write, true))
			{
				var result
					= a_this.Extensions.GetOrAddExtensionEx(() => new ATTagExtension<T, TTag>(a_tag));
				// A newly created extension already carries a_tag, so nothing is left to
				// overwrite.
				if (result.Item2)
				{
					return true;
				}
				// If a_overwrite is false, an existing tag is replaced only when it is null and
				// a_overwriteNull is true; otherwise the call returns false and the old tag stays.
				if (a_overwrite
					|| (a_overwriteNull && result.Item1.Tag == null))
				{ // ggf. Ersetzung zulassen.
					result.Item1.Tag = a_tag;
					return true;
				}
				return false;
			}
		}

		#endregion // Tag usage

		#region Operation Context

		public static bool IsNewContext(
			this IATCommandData a_data)
		{
			// A null command is treated as not requesting a new context.
			if (a_data == null)
			{
				return false;
			}
			return a_data.CommandMode.HasFlag(ATCommandMode.NewContextOnExecute);
		}

		#endregion // Operation Context		

		#region ATGuid

		public static ATGuid? EmptyOrDefaultToNull(
			this ATGuid? a_guid)
		{
			if (a_guid.HasValue)
			{
				if (a_guid.Value.IsEmptyGuid)
				{
					return null;
				}
			}
			return a_guid;
		}

		#endregion // ATGuid

		#region DateTime

		public static DateTime? EmptyOrDefaultToNull(
			this DateTime? a_dt)
		{
			if (a_dt.HasValue)
			{
				// Both extremes count as "no date", so MinValue and MaxValue both become null.
				if (a_dt.Value == DateTime.MinValue
					|| a_dt.Value == DateTime.MaxValue)
				{
					return null;
				}
			}
			return a_dt;
		}

		#endregion // DateTime

		#region ATUri

		public static ATUri EmptyOrDefaultToNull(
			this ATUri a_uri)
		{
			if ((a_uri != null)
				&& a_uri.IsEmpty)
			{ 
				return null;
			}
			return a_uri;
		}

		#endregion // ATUri
	}
}
