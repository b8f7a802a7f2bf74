/*
 * Restyles the interaction points of an interaction controller with a semi-transparent border and
 * fill in the given colors, and sets both the drawn and the hit radius to 5 times scale (10 at
 * scale 2); other area types are left as they are.
 */
using System.Drawing;
using Vintasoft.Imaging.UI.VisualTools.UserInteraction;

namespace CALBEREL.GUI.Windows.Extensions
{
	public static class IInteractionControllerExtensions
	{
		public static void InitializeInteractionAreas(this IInteractionController transformer, float scale, Color selectionBorderColor, Color selectionFillColor)
		{
			foreach (var item in transformer.InteractionAreas)
			{
				if (item is InteractionPoint)
				{
					if (item.BorderPen is not null)
					{
						// Alpha 191 of 255 is about 75% opacity; the pen is edited in place, while
						// the brush is replaced by a new one.
						item.BorderPen.Color = Color.FromArgb(191, selectionBorderColor);
						item.BorderPen.Width = 2.5f;
					}

					if (item.FillBrush is not null)
					{
						item.FillBrush = new SolidBrush(Color.FromArgb(191, selectionFillColor));
					}

					((InteractionPoint)item).InteractionRadius = ((InteractionPoint)item).Radius = 5f * scale;
				}
			}
		}
	}
}
