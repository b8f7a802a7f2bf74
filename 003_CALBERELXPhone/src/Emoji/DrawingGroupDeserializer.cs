using System.Windows.Markup;
using System.Windows.Media;


namespace CALBEREL.XPhone.Emoji
{

	/// <summary>
	/// Builds the brush of an emoji or emoji group from its DrawingGroup written as XAML.
	/// </summary>
	public static class DrawingGroupDeserializer
	{
		public static DrawingBrush CreateDrawingBrush(string a_serializedDrawingGroup)
		{
			if (string.IsNullOrEmpty(a_serializedDrawingGroup))
			{
				return null;
			}

			var brush = new DrawingBrush((Drawing)XamlReader.Parse(a_serializedDrawingGroup));
			brush.Freeze();
			return brush;
		}
	}
}
