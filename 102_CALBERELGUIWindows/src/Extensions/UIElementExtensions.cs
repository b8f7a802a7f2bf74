/*
 * Reads per-element settings stored as a JSON object string in a FrameworkElement's Tag, and
 * switches visibility and selection for such elements. Each Tag is parsed once and cached in a
 * static dictionary keyed by element, so later reads use the cache and a Tag changed afterwards is
 * not seen. Typed getters read named keys such as toolType or isDefault. The visibility setters
 * leave Hidden elements untouched, and selection changes only on visible SelectionBorder elements.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CALBEREL.GUI.Windows.Controls;
using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace CALBEREL.GUI.Windows.Extensions
{
	internal static class UIElementExtensions
	{
		/// <summary>
		/// Only this class reads or writes this cache; entries are added on first parse and no
		/// member here removes them.
		/// </summary>
		private static Dictionary<FrameworkElement, JObject> properties;

		static UIElementExtensions()
		{
			properties = new Dictionary<FrameworkElement, JObject>();
		}

		private static JObject GetProperties(
			FrameworkElement element)
		{
			if (element is not null)
			{
				try
				{
					// A missing entry throws KeyNotFoundException, which leads to the
					// parse-and-cache path. A null Tag is never cached and gives null on every
					// call. A non-string Tag or invalid JSON throws, and that exception
					// propagates.
					return properties[element];
				}
				catch (KeyNotFoundException)
				{
					if (element.Tag is not null)
					{
						var jObject = JObject.Parse((string)element.Tag);

						properties[element] = jObject;

						return jObject;
					}
				}
			}

			return null;
		}

		private static T GetProperty<T>(
			FrameworkElement element,
			string key)
		{
			if (GetProperties(element) is JObject obj)
			{
				// A missing key yields default(T), e.g. false for isCheckable.
				return obj.Value<T>(key);
			}

			return default(T);
		}

		private static T GetProperty<T>(
			this UIElement element,
			string key)
		{
			// A UIElement that is not a FrameworkElement has no Tag, so it gets default(T).
			if (element is FrameworkElement fElem)
			{
				return GetProperty<T>(fElem, key);
			}

			return default(T);
		}

		private static IEnumerable<T> GetPropertyArray<T>(
			FrameworkElement element,
			string key)
		{
			if (GetProperties(element) is JObject obj)
			{
				if (obj.Value<JArray>(key) is JArray jArray)
				{
					// The conversion is deferred and runs each time the result is enumerated.
					return jArray.Select(i => i.Value<T>());
				}
			}

			return null;
		}

		public static IEnumerable<T> GetPropertyArray<T>(
			this UIElement element,
			string key)
		{
			if (element is FrameworkElement fElem)
			{
				// Values are sorted by the default comparer, not kept in JSON order; a missing key
				// or unreadable element gives null.
				return GetPropertyArray<T>(fElem, key)
					?.OrderBy(t => t);
			}

			return null;
		}

		public static string GetPropertyToolType(
			this UIElement element)
		{
			return element.GetProperty<string>("toolType");
		}

		public static string[] GetPropertyForToolTypes(
			this UIElement element)
		{
			return element.GetPropertyArray<string>("forToolTypes").ToArray();
		}

		public static bool GetPropertyIsCheckable(
			this UIElement element)
		{
			return element.GetProperty<bool>("isCheckable");
		}

		public static bool GetPropertyIsDefault(
			this UIElement element)
		{
			return element.GetProperty<bool>("isDefault");
		}

		public static bool GetPropertyIsForFocusedAnnotationOnly(
			this UIElement element)
		{
			return element.GetProperty<bool>("isForFocusedAnnotationOnly");
		}

		public static bool GetPropertyIsSelectable(
			this UIElement element)
		{
			return element.GetProperty<bool>("isSelectable");
		}

		public static string GetPropertyValue(
			this UIElement element)
		{
			return element.GetProperty<string>("value");
		}

		public static string GetPropertyValueType(
			this UIElement element)
		{
			return element.GetProperty<string>("valueType");
		}

		public static bool IsSelected(
			this UIElement element)
		{
			// A border counts as selected only while it is also Visible; Collapsed or Hidden
			// borders report false.
			return (element is SelectionBorder selectionBorder)
				&& selectionBorder.IsVisible()
				&& selectionBorder.IsSelected;
		}

		public static bool IsToolOrOption(
			this UIElement element)
		{
			// Any non-null Tag qualifies, even one that is not JSON; Collapsed elements count, and
			// only Hidden ones are excluded.
			if (element is FrameworkElement fElem
				&& fElem.Tag is not null
				&& fElem.Visibility != Visibility.Hidden)
			{
				return true;
			}

			return false;
		}

		public static bool IsVisible(
			this UIElement element)
		{
			// A null element gives false.
			return element?.Visibility == Visibility.Visible;
		}

		public static void SetCollapsed(
			this UIElement element)
		{
			// Hidden works as a lock: SetCollapsed and SetVisible both leave a Hidden element as
			// it is.
			if (element is not null
				&& element.Visibility != Visibility.Hidden)
			{
				element.Visibility = Visibility.Collapsed;
			}
		}

		public static void SetVisible(
			this UIElement element)
		{
			if (element is not null
				&& element.Visibility != Visibility.Hidden)
			{
				element.Visibility = Visibility.Visible;
			}
		}

		public static void SetSelected(
			this UIElement element)
		{
			if (element is SelectionBorder selectionBorder
				&& selectionBorder.IsVisible())
			{
				selectionBorder.IsSelected = true;
			}
		}

		public static void SetUnselected(
			this UIElement element)
		{
			if (element is SelectionBorder selectionBorder
				&& selectionBorder.IsVisible())
			{
				selectionBorder.IsSelected = false;
			}
		}
	}
}
