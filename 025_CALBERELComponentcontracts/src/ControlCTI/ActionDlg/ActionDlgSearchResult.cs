/*
 * Bundles contact, sender, cover page, other fields and a preferred number into the result that
 * IControlCTI reports on Out_ActionDlg and Out_Parse_Contacts_String. The setters are private, so
 * the constructor is the only way to fill it. Clone copies each part through that part's own
 * Clone, which for the four part types comes from Clonable and copies public properties by
 * reflection.
 */
using System;
using System.Reflection;


namespace CALBEREL.Component.contracts.ControlCTI.ActionDlg
{
    /// <summary>
    /// A Wrapper for transfering the XPEntryDlgResultFromS to XpControl
    /// </summary>
    [Serializable]
    public class ActionDlgSearchResult : ICloneable
    {

        #region business properties

        public Contact Contact { get; private set; }

		public Sender Sender { get; private set; }

		public CoverPage CoverPage { get; private set; }

        public OtherFields OtherFields { get; private set; }

        public string PreferredNumber { get; private set; }


        /// <summary>
        /// Stores the given references as they are, nulls included, without copying them.
        /// </summary>
        public ActionDlgSearchResult(Contact a_contact, Sender a_sender, CoverPage a_coverPage, OtherFields a_otherFields, string a_preferredNumber)
        {         
			this.Contact      = a_contact;
			this.Sender       = a_sender;
			this.CoverPage    = a_coverPage;
            this.OtherFields  = a_otherFields;
            this.PreferredNumber = a_preferredNumber;
        }

        #endregion


        #region ICloneable members

        public object Clone()
        {
            // A null part stays null in the copy and every other part is cloned, so editing the
            // copy's Contact leaves the original untouched; string.Clone() returns the same
            // instance, so PreferredNumber is shared.
            return new ActionDlgSearchResult(this.Contact == null ? null : (Contact)this.Contact.Clone(),
											 this.Sender  == null ? null : (Sender)this.Sender.Clone(),
											 this.CoverPage  == null ? null : (CoverPage)this.CoverPage.Clone(),
											 this.OtherFields  == null ? null : (OtherFields)this.OtherFields.Clone(),
											 this.PreferredNumber == null ? null : this.PreferredNumber.Clone().ToString() );
		}

        #endregion
    }

    [Serializable]
    public class Clonable : ICloneable 
    {
        #region ICloneable Members

        public object Clone()
        {            
            // Needs a public parameterless constructor on the runtime type; it runs first, so its
            // defaults are then overwritten by the copied values.
            object newOne = Activator.CreateInstance(this.GetType());
            PropertyInfo[] props = this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty | BindingFlags.SetProperty);
            if (props != null && props.Length > 0)
            {
                foreach (PropertyInfo pi in props)
                {
                    // Copies each value as a reference, so a null in the source becomes null in
                    // the copy rather than the constructor's empty string.
                    pi.SetValue(newOne, pi.GetValue(this, null), null);
                }
            }

            return newOne;
        }
        #endregion
    }
}
