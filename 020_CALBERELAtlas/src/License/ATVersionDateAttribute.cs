/*
 * Marks an assembly with a build date given as year, month and day, and reads that mark back
 * without instantiating attributes. TryFindBuildDateInAssembly scans CustomAttributeData, which
 * also works for assemblies loaded for reflection only. It takes the first entry whose type name
 * matches this attribute and rebuilds the date from its three constructor arguments. On failure it
 * writes the assembly name and message to the console and returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CALBEREL.Atlas.License
{
	[AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
	public class ATVersionDateAttribute : Attribute
	{
		public const String AttributeType = "CALBERELBuildDate";

		public override object TypeId
		{
			get
			{
				return AttributeType;
			}
		}

		public DateTime? BuildDate { get; private set; }

		public ATVersionDateAttribute(Int32 a_year, Int32 a_month, Int32 a_day)
		{
			BuildDate = new DateTime(a_year, a_month, a_day);
		}

		internal static bool TryFindBuildDateInAssembly(Assembly a_assembly, out DateTime a_buildDate)
		{
			Boolean result = false;
			a_buildDate = DateTime.MinValue;

			try
			{
				IList<CustomAttributeData> attrData = CustomAttributeData.GetCustomAttributes(a_assembly);
				CustomAttributeData foundAttrData = attrData.FirstOrDefault(a_data => MatchAttributeType(a_data.AttributeType));

				if (foundAttrData != null)
				{
					a_buildDate = GetDateFromConstructorArguments(foundAttrData.ConstructorArguments);
					result = true;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(@"FEHLER: " + a_assembly.FullName);
				Console.WriteLine(@"        " + e.Message);
			}

			return result;
		}

		private static Boolean MatchAttributeType(Type a_attributeType)
		{
			// Comparing full names instead of Type objects also matches the attribute from a
			// reflection-only load, where it is a different Type instance.
			return (a_attributeType.FullName == typeof(ATVersionDateAttribute).FullName);
		}

		private static DateTime GetDateFromConstructorArguments(IList<CustomAttributeTypedArgument> a_arguments)
		{
			if (a_arguments.Count >= 3)
			{
				Int32 year = (Int32)a_arguments[0].Value;
				Int32 month = (Int32)a_arguments[1].Value;
				Int32 day = (Int32)a_arguments[2].Value;

				return new DateTime(year, month, day);
			}

			return DateTime.MinValue;
		}
	}
}
