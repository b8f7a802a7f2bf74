/*
 * Attaches a file name and a stream to an image collection through static dictionaries keyed by
 * the collection's hash code. The setters overwrite any earlier entry. Each getter returns the
 * stored value once and removes it, so a second call returns null.
 */
using System.Collections.Generic;
using System.IO;
using Vintasoft.Imaging;

namespace CALBEREL.XpFaxViewDotNet.Imaging
{
	internal static class ImageCollectionExtension
	{
		#region Fields

		/// <summary>
		/// Holds each name from SetFileName until GetFileName takes it.
		/// </summary>
		static Dictionary<int, string> fileNames = new Dictionary<int, string>();

		static object fileNamesLock = new object();

		static Dictionary<int, Stream> streams = new Dictionary<int, Stream>();

		static object streamsLock = new object();
		#endregion
		#region Methods

		internal static string GetFileName(this ImageCollection imageCollection)
		{
			int hashCode = imageCollection.GetHashCode();
			lock (fileNamesLock)
			{
				if (fileNames.ContainsKey(hashCode))
				{
					string result = fileNames[hashCode];
					fileNames.Remove(hashCode);
					return result;
				}
			}
			return null;
		}

		internal static Stream GetStream(this ImageCollection imageCollection)
		{
			int hashCode = imageCollection.GetHashCode();
			lock (streamsLock)
			{
				if (streams.ContainsKey(hashCode))
				{
					Stream result = streams[hashCode];
					streams.Remove(hashCode);
					return result;
				}
			}
			return null;
		}

		internal static void SetFileName(this ImageCollection imageCollection, string fileName)
		{
			fileNames[imageCollection.GetHashCode()] = fileName;
		}

		internal static void SetStream(this ImageCollection imageCollection, Stream stream)
		{
			streams[imageCollection.GetHashCode()] = stream;
		}
		#endregion
	}
}
