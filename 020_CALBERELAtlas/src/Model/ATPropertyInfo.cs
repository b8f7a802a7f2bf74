using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace CALBEREL.Atlas.Model
{
	public class ATPropertyInfo
	{

		// Caching the types is important to make XamlBinding with the x:Property markup converter performant.
		// If this would not be a static entity, based on the type of te control, it would create a new instance
		// for each viewcell, treeview/listview/datagridview row 
		public static readonly ATPropertyInfo Empty = Create<ATPropertyInfo>(nameof(IsEmpty), false);


		/// <exception cref="System.ArgumentNullException">a_info</exception>
		private ATPropertyInfo(PropertyInfo a_info, string a_specialName = null)
		{
			if (a_info == null)
			{
				throw new ArgumentNullException(nameof(a_info));
			}

			Info = a_info;
			Name = a_specialName ?? a_info.Name;
		}

		/// <summary>
		/// Empty wraps the IsEmpty property of this class, so any info built for
		/// ATPropertyInfo.IsEmpty also reports IsEmpty as true.
		/// </summary>
		public bool IsEmpty => Equals(Empty);


		public string Name { get; private set; }

		public Type DeclaringType => Info.DeclaringType;

		public Type PropertyType => Info.PropertyType;

		public PropertyInfo Info { get; private set; }


		public override bool Equals(object obj)
		{
			if (obj == null) { return false; }
			// A string compares by Name only, ignoring declaring type, so "Text" equals the Text
			// property of any type. This is not symmetric with string.Equals.
			if (obj is string)
			{
				return string.Equals(Name, (string)obj);
			}

			var info = obj as ATPropertyInfo;

			// Equality uses Name and declaring type but not the PropertyInfo, so an indexer keyed
			// "Item[]" equals any other "Item[]" on the same declaring type.
			return info != null && string.Equals(Name, info.Name) && DeclaringType == info.DeclaringType;
		}

		public static bool operator ==(ATPropertyInfo obj1, ATPropertyInfo obj2)
		{
			if (ReferenceEquals(obj1, obj2))
			{
				return true;
			}

			if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null))
			{
				return false;
			}

			return obj1.Equals(obj2);
		}

		public static bool operator !=(ATPropertyInfo obj1, ATPropertyInfo obj2)
		{
			return !(obj1 == obj2);
		}

		public override int GetHashCode()
		{
			// Must stay consistent with Equals, which uses the same two values; the
			// string-equality case is not reflected here.
			return ATCSServices.CombineHashCodes(Name, DeclaringType);
		}

		public override string ToString()
		{
			if (IsEmpty)
			{
				return "ATPropertyInfo(Empty)";
			}
			return $"ATPropertyInfo({DeclaringType}.{Name})";
		}

		// Converts lambda expression => MemberExpression to PropertyInfo and
		// returns null if the sender expression is not valid, for example if a field
		// is given instead of a property, or if the expression is no member expression at all
		public static ATPropertyInfo Create<TPropertySource>(Expression<Func<TPropertySource, object>> a_propertyExpression, bool a_validateAttribute = true, bool a_findExisting = false)
		{
			if (a_propertyExpression == null) { return null; }

			var lambda = (LambdaExpression)a_propertyExpression;

			MemberExpression memberExpression;
			// Value-type properties are boxed to object, which wraps the member access in a
			// Convert node; the member lies in its Operand.
			if (lambda.Body is UnaryExpression)
			{
				var unaryExpression = (UnaryExpression)lambda.Body;
				memberExpression = unaryExpression.Operand as MemberExpression;
			}
			else
			{
				memberExpression = lambda.Body as MemberExpression;
			}


			if (memberExpression != null)
			{
				var propInfo = memberExpression.Member as PropertyInfo;
				if (propInfo == null)
				{
					return null;
				}

				// Only class-declared properties are checked here, whereas the Func<T> overload
				// checks structs too.
				if (a_validateAttribute && propInfo.DeclaringType.IsClass)
				{
					// The attribute lookups only read into obj, which is then dropped; no outcome
					// of the check changes what is returned.
					var obj = propInfo.GetCustomAttributes(typeof(ATSupportPropertyChangedAttribute), false).FirstOrDefault();
					if (obj == null)
					{
						obj = propInfo.DeclaringType.GetCustomAttributes(typeof(ATSupportPropertyChangedAttribute), false).FirstOrDefault();
					}
				}

				// With a_findExisting, the cache is keyed by declaring type and name, so the
				// returned instance can differ by reference from one built here; the == operator
				// still treats them as equal.
				return GetOrCreateProperty(propInfo, null, a_validateAttribute, a_findExisting);
			}
			return null;
		}


		public static ATPropertyInfo Create<T>(Expression<Func<T>> a_propertyExpression, bool a_validateAttribute = true, bool a_findExisting = false)
		{
			if (a_propertyExpression == null) { return null; }
			var lambda = (LambdaExpression)a_propertyExpression;

			MemberExpression memberExpression;
			if (lambda.Body is UnaryExpression)
			{
				var unaryExpression = (UnaryExpression)lambda.Body;
				memberExpression = unaryExpression.Operand as MemberExpression;
			}
			else
			{
				memberExpression = lambda.Body as MemberExpression;
			}

			if (memberExpression != null)
			{
				var propInfo = memberExpression.Member as PropertyInfo;
				if (propInfo == null)
				{
					return null;
				}
				if (a_validateAttribute)
				{
					var obj = propInfo.GetCustomAttributes(typeof(ATSupportPropertyChangedAttribute), false).FirstOrDefault();
					if (obj == null)
					{
						obj = propInfo.DeclaringType.GetCustomAttributes(typeof(ATSupportPropertyChangedAttribute), false).FirstOrDefault();
					}
				}

				// Special property? :(
				// and only SpecialName for Item[] :(
				String specialname = null;
				// Indexers reach reflection under the name "Item", so an indexed Item is keyed as
				// "Item[]". This keeps it distinct from a plain Item property and matches the name
				// the string overloads accept.
				if (propInfo.Name == "Item")
				{
					var indexParameters = propInfo.GetIndexParameters();
					if (indexParameters.Count() > 0)
					{
						specialname = "Item[]";
					}
				}

				return GetOrCreateProperty(propInfo, specialname, a_validateAttribute, a_findExisting);
			}
			return null;
		}

		public static ATPropertyInfo Create<TPropertySource>(string a_propertyName, bool a_validateAttribute = true, bool a_findExisting = false)
		{

			return Create(a_propertyName, typeof(TPropertySource), a_validateAttribute, a_findExisting);
		}

		public static ATPropertyInfo Create(string a_propertyName, Type a_source, bool a_validateAttribute = true, bool a_findExisting = false)
		{
			if (string.IsNullOrWhiteSpace(a_propertyName))
			{
				return null;
			}

			if (a_source == null)
			{
				return null;
			}

			string specialName = null;

			var info = a_source.GetProperty(a_propertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

			// "Item[]" is never a real member name, so the lookup falls back to the first public
			// property with index parameters; the instance keeps "Item[]" as its name.
			if (info == null && string.Equals(a_propertyName, "Item[]"))
			{
				info = a_source.GetProperties().FirstOrDefault((p) => p.GetIndexParameters().Count() > 0);
				specialName = a_propertyName;
			}

			// error
			if (info == null)
			{
				return null;
			}

			if (a_validateAttribute)
			{
				var obj = info.GetCustomAttributes(typeof(ATSupportPropertyChangedAttribute), false).FirstOrDefault();
				if (obj == null)
				{
					obj = info.DeclaringType.GetCustomAttributes(typeof(ATSupportPropertyChangedAttribute), false).FirstOrDefault();
				}
			}

			// found
			return GetOrCreateProperty(info, specialName, a_validateAttribute, a_findExisting);
		}


		public static ATPropertyInfo Create<TPropertySource>(string a_propertyName, object a_source, bool a_validateAttribute = true, bool a_findExisting = false)
		{
			if (string.IsNullOrWhiteSpace(a_propertyName))
			{
				return null;
			}

			// The runtime type of a_source takes precedence over TPropertySource, so properties of
			// a derived type are found.
			var type = a_source != null ? a_source.GetType() : typeof(TPropertySource);

			string specialName = null;

			var info = type.GetProperty(a_propertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

			if (info == null && string.Equals(a_propertyName, "Item[]"))
			{
				info = type.GetProperties().FirstOrDefault((p) => p.GetIndexParameters().Count() > 0);
				specialName = a_propertyName;
			}

			// error
			if (info == null)
			{
				return null;
			}

			if (a_validateAttribute)
			{
				var obj = info.GetCustomAttributes(typeof(ATSupportPropertyChangedAttribute), false).FirstOrDefault();
				if (obj == null)
				{
					obj = info.DeclaringType.GetCustomAttributes(typeof(ATSupportPropertyChangedAttribute), false).FirstOrDefault();
				}
			}

			// found
			return GetOrCreateProperty(info, specialName, a_validateAttribute, a_findExisting);
		}


		/// <summary>
		/// Only for static info members
		/// </summary>
		/// <param name="a_info"></param>
		/// <param name="a_specialName"></param>
		/// <param name="a_validateAttribute"></param>
		/// <param name="a_findExisting"></param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentNullException">a_info</exception>
		private static ATPropertyInfo GetOrCreateProperty(PropertyInfo a_info, string a_specialName, bool a_validateAttribute, bool a_findExisting)
		{
			if (a_info == null)
			{
				throw new ArgumentNullException(nameof(a_info));
			}


			ATPropertyInfo info = null;
			if (a_findExisting)
			{
				// Finds existing instance or creates and caches a non static info
				info = GetCachedProperty(a_info.DeclaringType, a_specialName ?? a_info.Name, a_validateAttribute);
			}

			if (info == null || ReferenceEquals(info, Empty))
			{
				info = new ATPropertyInfo(a_info, a_specialName);
			}


			return info;
		}

		/// <summary>
		/// Returns all static defined ATPropertyInfos for the given type
		/// </summary>
		/// <typeparam name="TPropertySource"></typeparam>
		/// <returns></returns>
		public static ATPropertyInfo[] GetStaticReadonly<TPropertySource>()
		{
			return GetStaticReadonly(typeof(TPropertySource));
		}

		/// <summary>
		/// Returns all static defined ATPropertyInfos for the given type
		/// </summary>
		/// <param name="a_sourceType">The explicit type of the object the InfoList is declared</param>
		/// <returns></returns>
		public static ATPropertyInfo[] GetStaticReadonly(Type a_sourceType)
		{
			// Takes public static fields of exactly type ATPropertyInfo; a field that is still
			// null during type initialization appears as a null entry.
			var infos = a_sourceType.GetFields(BindingFlags.Public | BindingFlags.Static)
									.Where(f => f.FieldType == typeof(ATPropertyInfo))
									.Select(f => (ATPropertyInfo)f.GetValue(null))
									.ToArray();

			return infos;
		}


		// Static ATPropertyInfo for static value cache
		private static readonly ConcurrentDictionary<Type, ConcurrentDictionary<string, ATPropertyInfo>> m_propertyCache
				 = new ConcurrentDictionary<Type, ConcurrentDictionary<string, ATPropertyInfo>>();


		/// <summary>
		/// Returns a cached instance of the given property in the given type
		/// </summary>
		/// <param name="a_sourceType">The explicit type of the object the Property is declared</param>
		/// <param name="a_propertyName">Exact name (case sensitive) to find  in the 'source' type</param>
		/// <param name="a_validateAttribute">if set to <c>true</c> [a_validate attribute].</param>
		/// <returns></returns>
		internal static ATPropertyInfo GetCachedProperty(Type a_sourceType, string a_propertyName, bool a_validateAttribute = true)
		{
			// Null type or blank name yields Empty rather than null, so callers can test IsEmpty
			// instead of null.
			if (a_sourceType == null || string.IsNullOrWhiteSpace(a_propertyName))
			{
				return Empty;
			}

			var propertyCache = m_propertyCache.GetOrAdd(a_sourceType, k =>
			{
				return new ConcurrentDictionary<string, ATPropertyInfo>();
			});


			// The value factory may run more than once under contention, and only one result is
			// stored. A null from a failed lookup or a thrown exception is removed again, so later
			// calls for that name retry the lookup.
			var property = propertyCache.GetOrAdd(a_propertyName, k =>
			{
				try
				{
					// Current implementation, only static fields
					var property1 = GetStaticReadonly(a_sourceType).FirstOrDefault(p => p != null && string.Equals(p.Name, a_propertyName));
					if (property1 == null)
					{
						// Creates an unstatic info (for use such as DataBinding)
						property1 = Create(a_propertyName, a_sourceType, a_validateAttribute);
					}

					return property1;
				}
				catch
				{
				}

				return null;
			});


			// Null is mapped to Empty for the same reason; this method never returns null.
			if (property == null)
			{
				ATPropertyInfo removed;
				propertyCache.TryRemove(a_propertyName, out removed);
				property = Empty;
			}


			return property;
		}
	}
}
