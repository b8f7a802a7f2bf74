/*
 * Wraps a caller-supplied byte array in a MemoryStream subclass that adds no behavior of its own.
 */
using System.IO;

namespace CALBEREL.XpFaxViewDotNet.CoverPage
{
	internal class CoverPageMemoryStream : MemoryStream
	{
		internal CoverPageMemoryStream(byte[] buffer)
			: base(buffer)
		{
		}
	}
}
