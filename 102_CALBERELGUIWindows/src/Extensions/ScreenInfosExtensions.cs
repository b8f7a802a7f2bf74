/*
 * Finds the primary screen in a list and orders screens by signed distance from the primary's
 * center: screens left of it first, the primary next, then the rest by growing distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.GUI.Windows.Screen;

namespace CALBEREL.GUI.Windows.Extensions
{
	public static class ScreenInfosExtensions
	{
		public static ScreenInfo GetPrimary(this List<ScreenInfo> screenInfos)
		{
			if (screenInfos is null)
			{
				return null;
			}

			// When no screen is marked primary, the first entry is used.
			return screenInfos.FirstOrDefault(s => s.IsPrimary) ?? screenInfos[0];
		}

		public static List<ScreenInfo> SortByPositions(this List<ScreenInfo> screenInfos)
		{
			// Null and lists of zero or one entry are returned unchanged.
			if (screenInfos?.Count > 1)
			{
				var primaryScreen = screenInfos.GetPrimary();
				if (primaryScreen is not null)
				{
					var centerXPrimary = primaryScreen.PhysicalMonitorArea.Width / 2D;
					var centerYPrimary = primaryScreen.PhysicalMonitorArea.Height / 2D;

					return screenInfos
						.OrderBy(
							s =>
							{
								if (s.IsPrimary)
								{
									return 0D;
								}

								var centerX = s.PhysicalMonitorArea.X + (s.PhysicalMonitorArea.Width / 2D);
								var centerY = s.PhysicalMonitorArea.Y + (s.PhysicalMonitorArea.Height / 2D);

								var deltaX = centerX - centerXPrimary;
								var deltaY = centerY - centerYPrimary;

								var magnitude = Math.Sqrt(Math.Pow(deltaX, 2D) + Math.Pow(deltaY, 2D));

								// Example: with a 1920×1080 primary centered at (960,540), an
								// equal screen at X=-1920 centers at (-960,540), so deltaX is
								// -1920 and the key -1920 sorts it before the primary.
								return deltaX < 0
									? -magnitude
									: magnitude;
							})
						.ToList();
				}
			}

			return screenInfos;
		}
	}
}
