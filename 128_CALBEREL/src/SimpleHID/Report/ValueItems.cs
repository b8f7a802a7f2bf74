/*
 * Models HID report value items: a base class holds the shared report fields, and two subclasses
 * add a single usage or a usage range. Each Clone returns its own type through MemberwiseClone,
 * which makes a shallow copy.
 */
using System;

namespace SimpleHID.Report
{
	public abstract class ValueBaseItem : ICloneable
	{
		public override string ToString()
		{
			// The arguments are not in placeholder order: index 6 is Value, so value prints right
			// after reportId, and a null Value prints as empty.
			return string.Format("usagePage={0}, reportId={1}, value={6}, absolute={2}, count={3}, bitSize={4}, hasNull={5}",
				NativeMethods.FormatHIDUsagePage(UsagePage), ReportId, IsAbsolute, ReportCount, BitSize, HasNull, Value);
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		public ushort UsagePage { get; set; }

		public byte ReportId { get; set; }

		public bool IsAbsolute { get; set; }

		public bool HasNull { get; set; }

		public ushort ReportCount { get; set; }

		public ushort BitSize { get; set; }

		public int? Value { get; set; }

		public ValueBaseItem Clone()
		{
			return this.MemberwiseClone() as ValueBaseItem;
		}
	}

	public class ValueItem : ValueBaseItem
	{
		public override string ToString()
		{
			return string.Format("Value({0}, usage={1})", base.ToString(), NativeMethods.FormatHIDUsage(UsagePage, Usage));
		}

		public ushort Usage { get; set; }

		/// <summary>
		/// The new keyword hides the base Clone instead of overriding it, so a call through a
		/// ValueBaseItem reference runs the base method. MemberwiseClone still copies the full
		/// runtime type.
		/// </summary>
		public new ValueItem Clone()
		{
			return this.MemberwiseClone() as ValueItem;
		}
	}

	public class ValueRangeItem : SimpleHID.Report.ValueBaseItem
	{
		public new ValueRangeItem Clone()
		{
			return this.MemberwiseClone() as ValueRangeItem;
		}

		public ushort UsageMin { get; set; }

		public ushort UsageMax { get; set; }

		public override string ToString()
		{
			return string.Format("ValueRange({0}, usageMin=0x{1:X4}, usageMax=0x{2:X4})", base.ToString(), UsageMin, UsageMax);
		}
	}
}
