namespace CALBEREL.Atlas.UserPresence
{
    using System;
    using System.Runtime.Serialization;
    using CALBEREL.Atlas.Resource;

    /// <summary>
    /// A team status text entry; it adds no fields and keeps its text in the base Value.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AUPTeamStatusText : AUPAppointmentData
    {
        /// <summary>
        /// Identifier
        /// </summary>
        public const string IDENTIFIER = "TeamStatusText";

        /// <summary>
        /// Creates an instance of the AUPTeamStatusText class
        /// </summary>
        public AUPTeamStatusText() : base()
        {
        }

        /// <summary>
        /// Identifier
        /// </summary>
        public override string Identifier
        {
            get
            {
                return IDENTIFIER;
            }
        }

        /// <summary>
        /// Compares if this instance is compatible to 'a_other'
        /// </summary>
        /// <param name="a_other">other data object</param>
        /// <returns>true, if compatible, else false</returns>
        public override bool CompareContent(object a_other)
        {
            // A different AUPAppointmentData subtype never matches, even when the base data is
            // equal.
            return a_other is AUPTeamStatusText && base.CompareContent(a_other);
        }

        /// <summary>
        /// Compares if this instance is has the same active data as 'a_other'
        /// </summary>
        /// <param name="a_other">other data object</param>
        /// <returns>true, if compatible, else false</returns>
        public override bool CompareActiveData(object a_other)
        {
            return a_other is AUPTeamStatusText && base.CompareActiveData(a_other);
        }

        /// <summary>
        /// Returns the text representation of the object
        /// </summary>
        /// <returns>string representation</returns>
        public override string ToString()
        {
            // An empty text gives a fixed resource string, with no enabled or disabled state.
            if (this.Value != string.Empty)
            {
                ATFormatString afs = new ATFormatString("{0}{1}{2}", ResX.Ids_TeamStatusText, "'" + this.Value + "' ", this.Enabled ? ResX.Ids_AUPDataObjectIsEnabled : ResX.Ids_AUPDataObjectIsDisabled);
                return afs.Value;
            }
            else
            {
                return ResX.Ids_TeamStatusTextIsEmpty;
            }
        }
    }
}
