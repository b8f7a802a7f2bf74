/*
 * Plain data holder for one appointment, with its times, text, profile, privacy and ownership
 * flags, conference identifiers and a Matched flag.
 */
using System;
using CALBEREL.Atlas;

namespace CALBEREL.XpSyncNotesDotNet
{
	public class XPhoneAppointment
	{
		public DateTime	StartTime;
		public DateTime	EndTime;
		public String	Subject;
		public String	Location;
		public String	ProfileGuid;
		public String	ProfileName;
		public Boolean	Private_;
		public Boolean	Own;
		public String	EntryID;
		public DateTime	LastModificationTime;
		public Boolean	Matched;
		
		public ATGuid	ConferenceGuid;
		public ATGuid	ConferenceOwnerGuid;
		
		public XPhoneAppointment()
		{
			// Every new instance starts unmatched, and false is also the field's default value.
			Matched = false;
		}
	}
}
