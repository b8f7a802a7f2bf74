/*
 * Adds a usage code to a button item, formatted after the base fields.
 */
namespace SimpleHID.Report
{
	public class ButtonItem : ButtonBaseItem
	{
		public ushort Usage
		{
			get;
			set;
		}
		
		public override string ToString ()
		{
			return string.Format ("Button({0}, usage={1})", base.ToString (), NativeMethods.FormatHIDUsage (UsagePage, Usage));
		}
		
		/// <summary>
		/// Hides the base Clone rather than overriding it; both copy the runtime type.
		/// </summary>
		new public ButtonItem Clone ()
		{
			return MemberwiseClone () as ButtonItem;
		}
	}
}
