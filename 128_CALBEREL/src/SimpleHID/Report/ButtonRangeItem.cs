/*
 * Describes a HID report item that covers a range of usages. Clone makes a shallow copy, and
 * ToString adds a keypad summary for one telephony range.
 */
namespace SimpleHID.Report
{
	/// <summary>
	/// represents a usage item with a range of values
	/// </summary>
	public class ButtonRangeItem : ButtonBaseItem
	{
		public override string ToString()
		{
			var keys = (string)null;
			// Only ranges on usage page 0x0B that start at 0x00B0 get a key summary. For example,
			// UsageMax 0x00BA yields ", keys=0-9*", and anything past 0x00BB adds "...".
			if (UsagePage == 0x0B && UsageMin == 0x00B0)
			{
				keys = ", keys=";
				if (UsageMax >= 0x00B9) keys += "0-9";
				if (UsageMax >= 0x00BA) keys += "*";
				if (UsageMax >= 0x00BB) keys += "#";
				if (UsageMax > 0x00BB) keys += "...";
			}
			return string.Format("ButtonRange({0}, usageMin=0x{1:X4}, usageMax=0x{2:X4}{3})",
				base.ToString(), UsageMin, UsageMax, keys);
		}

		public ushort UsageMin { get; set; }

		public ushort UsageMax { get; set; }

		public ButtonRangeItem Clone()
		{
			return this.MemberwiseClone() as ButtonRangeItem;
		}
	}
}
