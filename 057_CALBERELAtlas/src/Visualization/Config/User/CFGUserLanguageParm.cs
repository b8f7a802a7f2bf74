/*
 * Wraps one CultureInfo as a serialized parameter object that is read-only after construction.
 */
using System.Globalization;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.User
{
	/// <summary>
	/// Summary description for CFGUserLanguageParm.
	/// </summary>
	[DataContract]
	public class CFGUserLanguageParm: ATVisualParamObject
	{
		/// <summary>
		/// Stored as given; a null culture is accepted and returned unchanged.
		/// </summary>
		[DataMember]
		private CultureInfo m_userLanguage;
		
		public CFGUserLanguageParm(CultureInfo a_userLanguage)
		{
			m_userLanguage = a_userLanguage;
		}

		public CultureInfo UserLanguage
		{
			get
			{
				return m_userLanguage;
			}
		}

        public override string ToString()
        {
            return "CFGUserLanguageParm";
        }
    }
}
