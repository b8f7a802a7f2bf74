/*
 * Describes one MAPI profile by its name and a default flag, and builds a display name lazily, so
 * the default profile shows its name followed by the "(default)" marker. Changing the default flag
 * drops the cached display name, and the next read rebuilds it.
 */
using System;

using System.Collections.Generic;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	[Serializable()]
	public class MAPIProfile
	{
		public const string DefaultProfileMarker = "(default)";

		private string m_profileName;
		private bool m_defaultProfile = false;
		private string m_displayName;

		public MAPIProfile()
		{
		}

		public string ProfileName
		{
			get { return m_profileName; }
			set 
			{
				m_profileName = value;

				// An empty name also drops DisplayName, which then stays null because
				// createDisplayNameIfNecessary skips invalid profiles.
				if (string.IsNullOrEmpty(m_profileName))
				{ 
					m_displayName = null;
				}
			}
		}
		public bool DefaultProfile
		{
			get { return m_defaultProfile; }
			set 
			{ 
				m_displayName = null; 
				m_defaultProfile = value;
			}
		}

		/// <summary>
		/// Copies the default flag from the first list entry whose name matches this one, ignoring
		/// case; with no match the flag stays false. A null list or an empty own name leaves
		/// everything unchanged.
		/// </summary>
		public void SetDefaultProfileIfApplicable(List<MAPIProfile> profileList)
		{
			if(profileList == null)
			{
				return;
			}

			if(string.IsNullOrEmpty(m_profileName))
			{
				return;
			}
			
			m_defaultProfile = false;
			m_displayName = null;

			foreach(MAPIProfile profile in profileList)
			{
				if(profile == null)
				{
					continue;
				}

				string strProfileA = profile.ProfileName;

				if(string.IsNullOrEmpty(strProfileA))
				{
					continue;
				}
				

				if(string.Compare(m_profileName, strProfileA, true) == 0)
				{
					m_defaultProfile = profile.DefaultProfile;
					return;
				}
			}
		}
		public string DisplayName
		{
			get 
			{ 
				createDisplayNameIfNecessary();
				return m_displayName; 
			}
			set { m_displayName = value; }
		}

		public bool IsValid()
		{
			if(string.IsNullOrEmpty(m_profileName))
			{
				return false;
			}

			return true;
		}

		public MAPIProfile Clone()
		{
			MAPIProfile profile = new MAPIProfile();

			profile.m_defaultProfile = m_defaultProfile;
			profile.m_displayName = m_displayName;
			profile.m_profileName = m_profileName;

			return profile;
		}

		public static bool Compare(MAPIProfile mp, MAPIProfile mp2)
		{
			if (mp == null)
			{
				return false;
			}

			if (mp2 == null)
			{
				return false;
			}

			if (mp.DefaultProfile != mp2.DefaultProfile)
			{
				return false;
			}

			if (mp.IsValid() == false)
			{
				return false;
			}

			// Both profiles must be non-null with equal default flags, and then the names are
			// compared ignoring case, so "Work" and "WORK" match.
			if (string.Compare(mp.ProfileName, mp2.ProfileName, true) == 0)
			{
				return true;
			}

			return false;
		}
		void createDisplayNameIfNecessary()
		{
			if (m_displayName == null)
			{
				if (IsValid() == false)
				{
					return;
				}

				if (m_defaultProfile == true)
				{
					// For example, a profile "Work" marked as default becomes "Work (default)".
					m_displayName = string.Format("{0} {1}", m_profileName, DefaultProfileMarker);
				}
				else
				{
					m_displayName = m_profileName;
				}

				
			}
		}
	}
}
