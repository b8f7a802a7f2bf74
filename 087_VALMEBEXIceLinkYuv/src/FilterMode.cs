namespace VALMEBEX.IceLink.Yuv
{
	/// <summary>
	/// Filter modes.
	/// </summary>
	public class FilterMode
	{
		/// <summary>
		/// No filter.
		/// </summary>
		public static int None
		{
			// These values are passed unchanged to Native.Scale as the filter argument, so they
			// must not be renumbered.
			get { return 0; }
		}
		
		/// <summary>
		/// Linear filter.
		/// </summary>
		public static int Linear
		{
			get { return 1; }
		}
		
		/// <summary>
		/// Bilinear filter.
		/// </summary>
		public static int Bilinear
		{
			get { return 2; }
		}
		
		/// <summary>
		/// Box filter.
		/// </summary>
		public static int Box
		{
			get { return 3; }
		}
	}
}
