namespace VALMEBEX.IceLink
{
	namespace Vpx
	{
		/// <summary>
		/// Codec.
		/// </summary>
		public enum Codec
		{
			/// <summary>
			/// VP8.
			/// </summary>
			Vp8 = 1,

			/// <summary>
			/// VP9.
			/// </summary>
			Vp9 = 2
		}
	}
}
