/*
 * Plays a named notification sound from the Resources assembly, at most one sound per two-second
 * window. The flag is set and IsPlaying(true) raised, then a background task plays the sound,
 * waits two seconds, clears the flag and raises IsPlaying(false). Calls during that window are
 * ignored.
 */
using System;
using System.IO;
using System.Media;
using System.Threading.Tasks;
using System.Windows;

namespace CALBEREL.XPhone.Classes
{
	public static class NotificationSoundPlayer
	{
		public static event Action<bool> IsPlaying;

		private static bool s_isPlaying;

		public static void PlayNotificationSound(string a_notificationSound)
		{
			if (s_isPlaying)
			{
				return;
			}

			s_isPlaying = true;
			IsPlaying?.Invoke(s_isPlaying);
			Task.Run(async () =>
			{
				PlaySound(a_notificationSound);
				await Task.Delay(TimeSpan.FromSeconds(2));
				s_isPlaying = false;
				// Raised from the background task rather than from the caller's thread.
				IsPlaying?.Invoke(s_isPlaying);
			});
		}

		private static void PlaySound(string a_notificationSound)
		{
			try
			{
				// An empty name or "off" plays nothing but still blocks other sounds for the two
				// seconds.
				if (string.IsNullOrEmpty(a_notificationSound) || a_notificationSound == "off")
				{
					return;
				}

				using (var stream = GetRingToneStream(a_notificationSound))
				using (var player = new SoundPlayer())
				{
					if (stream == null)
					{
						return;
					}

					player.Stream = stream;
					
					player.Play();
				}
			}
			catch (Exception e)
			{
				Log.Common.ERROR(e);
			}
		}

		private static Stream GetRingToneStream(string a_notificationSound)
		{
			// The sound name becomes a file name under NotificationSounds in the
			// CALBEREL.XPhone.Resources assembly; any exception is caught and logged in PlaySound.
			var streamResource =
				Application.GetResourceStream(
					new Uri($"pack://application:,,,/CALBEREL.XPhone.Resources;component/NotificationSounds/{a_notificationSound}",
						UriKind.Absolute));

			return streamResource?.Stream;
		}
	}
}
