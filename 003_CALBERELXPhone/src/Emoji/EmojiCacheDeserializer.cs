/*
 * Reads Emojis.xml from the application's pack resources and deserializes it into an EmojiFileRoot
 * under the root element "Emojis".
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows;


namespace CALBEREL.XPhone.Emoji
{

	public static class EmojiCacheDeserializer
	{
		public static EmojiFileRoot Deserialize()
		{
			var root = new XmlRootAttribute("Emojis");
			var serializer = new XmlSerializer(typeof(EmojiFileRoot), root);
			var info = Application.GetResourceStream(new Uri("pack://application:,,,/CALBEREL.XPhone.Resources;component/Emojis.xml", UriKind.Absolute));
			if (info == null)
			{
				// A missing resource stream ends loading of the whole catalog.
				throw new ApplicationException();
			}
			var reader = new StreamReader(info.Stream);;
			return (EmojiFileRoot)serializer.Deserialize(reader);
		}
	}
}
