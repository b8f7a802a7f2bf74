/*
 * Settings bag for the main window's position, size, navigation and tray state, plus the emoji
 * picker's group, skin color and recent emojis; it has no logic.
 */
namespace CALBEREL.XPhone.Classes
{
	public class PrincipalWindowSettings
	{
		public double WindowX { get; set; }
		public double WindowY { get; set; }
		public double WindowWidth { get; set; }
		public double WindowHeight { get; set; }
		public bool WindowCollapsedNavigation { get; set; }
		public bool AlreadyMinimizedToTray { get; set; }

		public int SelectedEmojiGroupIndex { get; set; }
		public string SelectedSkinColor { get; set; }
		public string[] LastUsedEmojis { get; set; }
	}
}
