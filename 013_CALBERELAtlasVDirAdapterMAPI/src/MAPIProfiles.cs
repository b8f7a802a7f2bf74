/*
 * Holds a list of MAPIProfile objects, which stays null until Add or the ProfileList setter
 * provides one. The default lookups return the first valid profile flagged as default. Clone and
 * Filter work on deep copies made by each profile's Clone, so the source profiles are not changed.
 */
using System;

using System.Collections.Generic;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	[Serializable()]
	public class MAPIProfiles
	{
		List<MAPIProfile> m_profileList;
		
		

		public MAPIProfiles()
		{
		}

		public List<MAPIProfile> ProfileList
		{
			get
			{
				return m_profileList;
			}
			set
			{
				m_profileList = value;
			}
		}
		public bool ContainsDefaultProfile()
		{
			List<MAPIProfile> profiles = m_profileList;

			if(profiles == null)
			{
				return false;
			}

			// ContainsDefaultProfile and GetDefaultProfile use the same predicate, so this answers
			// whether GetDefaultProfile would return non-null.
			MAPIProfile result = profiles.Find(delegate(MAPIProfile profile)
			{
				if(profile == null)
				{
					return false;
				}
				
				if(profile.IsValid() == false)
				{
					return false;
				}

				if(profile.DefaultProfile == true)
				{
					return true;
				}

				return false;
			});

			if(result != null)
			{
				return true;
			}

			return false;
		}

		public MAPIProfile GetDefaultProfile()
		{
			List<MAPIProfile> profiles = m_profileList;

			if(profiles == null)
			{
				return null;
			}

			MAPIProfile result = profiles.Find(delegate(MAPIProfile profile)
			{
				if(profile == null)
				{
					return false;
				}
				
				if(profile.IsValid() == false)
				{
					return false;
				}

				if(profile.DefaultProfile == true)
				{
					return true;
				}

				return false;
			});

			return result;
		}

		public Boolean Add(MAPIProfile a_profile)
		{
			if(a_profile == null)
			{
				return false;
			}

			// The list is created before the validity check, so adding an invalid profile still
			// leaves an empty list behind.
			if(m_profileList == null)
			{
				m_profileList = new List<MAPIProfile>();
			}
			
			if(a_profile.IsValid() == false)
			{
				return false;
			}

			try
			{
				m_profileList.Add(a_profile);
				return true;
			}
			catch
			{ }

			return false;
		}

		public MAPIProfiles Clone()
		{
			MAPIProfiles profiles = new MAPIProfiles();
			profiles.m_profileList = clone(m_profileList);
			
			return profiles;
		}

		public MAPIProfiles Filter(Func<List<MAPIProfile>, List<MAPIProfile>> a_filterFunc)
		{
			MAPIProfiles profiles = new MAPIProfiles();

			List<MAPIProfile> localProfiles = clone(m_profileList);

			if(a_filterFunc == null)
			{
				profiles.m_profileList = localProfiles;
			}
			else
			{
				// The function receives a private copy and may reorder or remove entries; whatever
				// it returns, even null, becomes the new list.
				profiles.m_profileList = a_filterFunc(localProfiles);
			}

			return profiles;
		}
		static List<MAPIProfile> clone(List<MAPIProfile> a_src)
		{
			if(a_src == null)
			{
				return null;
			}

			List<MAPIProfile> dest = new List<MAPIProfile>();
			
			if(a_src.Count < 1)
			{
				return dest;
			}

			// Null entries are dropped from the copy, so a list of three with one null clones to
			// two.
			foreach(MAPIProfile profile in a_src)
			{
				if(profile != null)
				{
					MAPIProfile clone = profile.Clone();
					dest.Add(clone);
				}
			}

			return dest;
		}
	}
}
