using System;
using System.Collections.Generic;
using System.Linq;

using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Services;

namespace CALBEREL.Atlas.ConferenceLib.Server
{
	internal static class ATCMeetingOptionsSrvExtensions
	{
		/// <summary>
		/// Returns null when the option is not a server-side instance, so callers must check the
		/// result before writing to it.
		/// </summary>
		public static ATCMeetingOptionsSrv ToSrv(this ATCMeetingOptionsDto option)
		{
			return option as ATCMeetingOptionsSrv;
		}

		/// <summary>
		/// Searches a searches and filters options
		/// </summary>
		/// <param name="options">list of options</param>
		/// <param name="type">type of method</param>
		/// <param name="media">type of media</param>
		/// <param name="throws">if true, an exception will be thrown of more than one option matches the type/id combination</param>
		/// <returns>the first option found with the specified criteria</returns>
		/// <exception cref="ArgumentOutOfRangeException">if more than one option matches the type/id combination</exception>
		public static ATCMeetingOptionsDto GetOptionByMedia(this ATCMeetingOptionsDto[] options, ATCMeetingOptionType type, ATCMeetingMediaType media, bool throws = true)
		{
			// Null options give a null list, and the method then returns null instead of throwing.
			var foundOptions = options?.Where(x => (x.Type == type) && x.IsUsedByMedia(media)).ToList();
			// The duplicate check runs only when throws is true; otherwise the first match in
			// array order wins.
			if (throws && (foundOptions?.Count > 1))
			{
				throw new ArgumentOutOfRangeException("options", string.Format("To many options for type/id {0}/{1}", type, media));
			}
			return foundOptions?.FirstOrDefault();
		}

		/// <summary>
		/// Searches a screen sharing options
		/// </summary>
		/// <param name="options">list of options</param>
		/// <param name="throws">if true, an exception will be thrown of more than one option matches the type/id combination</param>
		/// <returns>the first option found with the specified criteria</returns>
		/// <exception cref="ArgumentOutOfRangeException">if more than one option has the specified options</exception>
		public static (ATGuid screenSharingPresenter, string screenSharingPresenterDisplayName)? GetScreenSharingPresenter(this ATCMeetingOptionsDto[] options, bool throws = true)
		{
			// A missing option or a missing presenter both give null, so callers cannot tell these
			// cases apart.
			return options.GetOptionByMedia(ATCMeetingOptionType.Room, ATCMeetingMediaType.ScreenSharing, throws)?.ScreenSharingPresenter;
		}

		/// <summary>
		/// Searches a screen sharing options
		/// </summary>
		/// <param name="options">list of options</param>
		/// <param name="throws">if true, an exception will be thrown of more than one option matches the type/id combination</param>
		/// <returns>the first option found with the criteria that this function searches for. Or null if type/id is not found.</returns>
		/// <exception cref="ArgumentOutOfRangeException">if more than one option matches the type/id combination</exception>
		public static ATGuid? GetScreenSharingPresenterId(this ATCMeetingOptionsDto[] options, bool throws = true)
		{
			var presenter = options.GetScreenSharingPresenter(throws);
			if (!presenter.HasValue)
			{
				return null;
			}

			return presenter.Value.screenSharingPresenter;
		}

		/// <summary>
		/// Type and id are not used; the key is set on the given option. Returns null when it is
		/// not a server-side instance.
		/// </summary>
		public static ATCMeetingOptionsDto AddKeyObject(this ATCMeetingOptionsDto option, string key, object value, ATCMeetingOptionType type = ATCMeetingOptionType.Unknown, ATGuid? id = null)
		{
			var optionSrv = option.ToSrv();
			if (optionSrv == null)
			{
				return null;
			}

			// The dictionary is created on first use. Later calls overwrite an existing key
			// instead of adding a duplicate.
			if (optionSrv.ObjectOptions == null)
			{
				optionSrv.ObjectOptions = new Dictionary<string, object> { { key, value } };
			}
			else
			{
				optionSrv.ObjectOptions[key] = value;
			}

			return option;
		}

		/// <summary>
		/// Searches a option with the specified type and optional id and returns the Object.
		/// The value is casted to the specified type
		/// </summary>
		/// <typeparam name="T">result type of the Object</typeparam>
		/// <param name="options">options to search in</param>
		/// <param name="key">the Object key to search for</param>
		/// <param name="type">type of option</param>
		/// <param name="id">optional id of option</param>
		/// <returns>the object or null if type/id is not found or the type does not match T</returns>
		public static T GetFirstKeyObject<T>(this ATCMeetingOptionsDto[] options, string key, ATCMeetingOptionType type = ATCMeetingOptionType.Unknown, ATGuid? id = null)
		{
			// A null array or key gives default(T), which is 0 or false for value types, not null.
			if ((options == null) || (key == null))
			{
				return default;
			}

			object objValue = null;
			// Only the first option matching both type and id is searched, so id null matches only
			// options whose Id is also null. A stored value of another type also gives default.
			if ((options.FirstOrDefault(o => o.Type == type && o.Id == id).ToSrv()?.ObjectOptions?.TryGetValue(key, out objValue) ?? false) && objValue is T value)
			{
				return value;
			}
			return default;
		}
	}
}
