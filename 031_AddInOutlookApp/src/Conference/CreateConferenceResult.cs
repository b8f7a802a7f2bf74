using CALBEREL.Atlas;

namespace AddinOutlookApp.Conference
{
    /// <summary>
    /// Represents the result of the creation of a conference
    /// </summary>
    internal class CreateConferenceResult 
    {
        public Conference Conference { get; private set; }
        /// <summary>
        /// Success is derived from the conference alone, so constructing with the default null
        /// argument is how a failed result is expressed.
        /// </summary>
        public bool Succeeded { get { return Conference != null; }  }

        public CreateConferenceResult(Conference conference =null)
        {
            Conference = conference;
        }
    }
}
