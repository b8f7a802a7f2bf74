/*
 * Holds the state shared by HID button report items, with text formatting and shallow copying
 * offered both typed and through ICloneable.
 */
using System;

namespace SimpleHID.Report
{
	public abstract class ButtonBaseItem : ICloneable
	{
		public ushort UsagePage
		{
			get;
			set;
		}
		
		public byte ReportId
		{
			get;
			set;
		}
		
		public bool On
		{
			get;
			set;
		}
		
		public bool IsAbsolute
		{
			get;
			set;
		}
		
		public uint RawValue
		{
			get;
			set;
		}
		
		public override string ToString ()
		{
			return string.Format ("usagePage={0}, reportId={1}, on={2}, absolute={3}, raw={4}",
				NativeMethods.FormatHIDUsagePage (UsagePage), ReportId, On, IsAbsolute, RawValue);
		}
		
		object ICloneable.Clone ()
		{
			return Clone ();
		}
		
		public ButtonBaseItem Clone ()
		{
			// MemberwiseClone copies the runtime type, so a subclass comes back whole; every field
			// here is a value type, so the copy shares nothing.
			return MemberwiseClone () as ButtonBaseItem;
		}
	}
}
