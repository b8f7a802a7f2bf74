/*
 * Turns one CTI contact into the top-level ribbon menu for it and into the data that later
 * builders use. In_Execute creates a dynamic ADXRibbonMenu with a GUID-based Id and a caption
 * chosen by Get_Caption. It then packs the contact's phone fields and first e-mail into a
 * ContactDataItems that carries the menu Id and the contact, so the buttons built from those items
 * can be tied back to this menu. The callbacks fire in a fixed order: out_Data first, then
 * out_Menue, so a caller can store the data before the menu is added.
 */
using AddinExpress.MSO;
using CALBEREL.Component.contracts.ControlCTI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

namespace AddinOutlookApp.CTI.MenueItemBuilder
{
    internal class BuildMenueItemWithName
    {
        #region Public Methods

        public void In_Execute(ContactCTI a_contact, Action<ContactDataItems> out_Data,
            Action<ADXRibbonMenu> out_Menue, Action<string> out_Log)
        {
            // A fresh GUID-based Id is made on each call, so two menus built for the same contact
            // get different Ids.
            var menue = new ADXRibbonMenu(m_container)
            {
                Caption = Get_Caption(a_contact),
                Id = $"nameMenu{Guid.NewGuid()}",
                Dynamic = true
            };

            Action<StringBuilder, string, string, string> appendTypFound_Entry =
                (builder, s1, s2, s3) =>
                {
                    builder.AppendFormat("{0}: {1} mapped => {2}", s1, s2, s3);
                    builder.AppendLine();
                };
            var mappingLog = new StringBuilder();
            appendTypFound_Entry(mappingLog, nameof(a_contact.CNO1), a_contact.CNO1, nameof(ContactDataTypes.CNO1_Dienst));
            appendTypFound_Entry(mappingLog, nameof(a_contact.CNO7), a_contact.CNO7, "ContactDataTypes.CNO7_Dienst2");
            appendTypFound_Entry(mappingLog, nameof(a_contact.CNO6), a_contact.CNO6, "ContactDataTypes.CNO6_Assistent");
            appendTypFound_Entry(mappingLog, nameof(a_contact.CNO8), a_contact.CNO8, "ContactDataTypes.CNO8_Firma");
            appendTypFound_Entry(mappingLog, nameof(a_contact.CNO13), a_contact.CNO13, "ContactDataTypes.CNO13_Haupttelefon");
            appendTypFound_Entry(mappingLog, nameof(a_contact.CNO4), a_contact.CNO4, "ContactDataTypes.CNO4_Weitere1");
            appendTypFound_Entry(mappingLog, nameof(a_contact.CNO5), a_contact.CNO5, "ContactDataTypes.CNO5_Weitere2");
            appendTypFound_Entry(mappingLog, nameof(a_contact.CNO2), a_contact.CNO2, "ContactDataTypes.CNO2_Privat");
            appendTypFound_Entry(mappingLog, nameof(a_contact.CNO9), a_contact.CNO9, "ContactDataTypes.CNO9_Privat2");
            appendTypFound_Entry(mappingLog, nameof(a_contact.CNO10), a_contact.CNO10, "ContactDataTypes.CNO10_Variabel");
            appendTypFound_Entry(mappingLog, nameof(a_contact.CNO11), a_contact.CNO11, "ContactDataTypes.CNO11_ISDN");
            appendTypFound_Entry(mappingLog, nameof(a_contact.CNO12), a_contact.CNO12, "ContactDataTypes.CNO12_WeiteresTelefon");
            appendTypFound_Entry(mappingLog, nameof(a_contact.CNO14), a_contact.CNO14, "ContactDataTypes.CNO14_Funkruf");
            appendTypFound_Entry(mappingLog, nameof(a_contact.CNO15), a_contact.CNO15, "ContactDataTypes.CNO15_Texttelefon");
            appendTypFound_Entry(mappingLog, nameof(a_contact.CNO16), a_contact.CNO16, "ContactDataTypes.CNO16_Pager");
            appendTypFound_Entry(mappingLog, nameof(a_contact.CNO17), a_contact.CNO17, "ContactDataTypes.CNO17_Telex");
            appendTypFound_Entry(mappingLog, "eMail", a_contact.EMAIL1, "ContactDataTypes.eMail");

            // Eighteen items in a fixed order: CNO1, 7, 6, 8, 3, 13, 4, 5, 2, 9, 10, 11, 12, 14,
            // 15, 16, 17, then eMail last. Empty values are kept here and are filtered by the
            // phone-number builder, which walks this list in this order when it emits buttons.
            out_Data(new ContactDataItems
                     (new List<ContactDataItem>
                          {
                              new ContactDataItem(ContactDataTypes.CNO1_Dienst, a_contact.CNO1),
                              new ContactDataItem(ContactDataTypes.CNO7_Dienst2, a_contact.CNO7),
                              new ContactDataItem(ContactDataTypes.CNO6_Assistent, a_contact.CNO6),
                              new ContactDataItem(ContactDataTypes.CNO8_Firma, a_contact.CNO8),
                              new ContactDataItem(ContactDataTypes.CNO3_Mobil, a_contact.CNO3),
                              new ContactDataItem(ContactDataTypes.CNO13_Haupttelefon, a_contact.CNO13),
                              new ContactDataItem(ContactDataTypes.CNO4_Weitere1, a_contact.CNO4),
                              new ContactDataItem(ContactDataTypes.CNO5_Weitere2, a_contact.CNO5),
                              new ContactDataItem(ContactDataTypes.CNO2_Privat, a_contact.CNO2),
                              new ContactDataItem(ContactDataTypes.CNO9_Privat2, a_contact.CNO9),
                              new ContactDataItem(ContactDataTypes.CNO10_Variabel, a_contact.CNO10),
                              new ContactDataItem(ContactDataTypes.CNO11_ISDN, a_contact.CNO11),
                              new ContactDataItem(ContactDataTypes.CNO12_WeiteresTelefon, a_contact.CNO12),
                              new ContactDataItem(ContactDataTypes.CNO14_Funkruf, a_contact.CNO14),
                              new ContactDataItem(ContactDataTypes.CNO15_Texttelefon, a_contact.CNO15),
                              new ContactDataItem(ContactDataTypes.CNO16_Pager, a_contact.CNO16),
                              new ContactDataItem(ContactDataTypes.CNO17_Telex, a_contact.CNO17),
                              new ContactDataItem(ContactDataTypes.eMail, a_contact.EMAIL1)
                          }, menue.Id, a_contact));

            // Reported after out_Data, so the data bound to menue.Id already exists when the
            // caller receives the menu.
            out_Menue(menue);
        }

        /// <summary>
        /// Picks the first usable label in a fixed fallback chain: "FIRSTNAME NAME" when both are
        /// set, else NAME, else FIRSTNAME, else EMAIL1, else COMPANY. For example, FIRSTNAME "A"
        /// with NAME "B" gives "A B"; an empty NAME with FIRSTNAME "A" gives "A".
        /// </summary>
        private string Get_Caption(ContactCTI a_contact)
        {
            if (!string.IsNullOrEmpty(a_contact.NAME) && !string.IsNullOrEmpty(a_contact.FIRSTNAME))
            {
                return a_contact.FIRSTNAME + " " + a_contact.NAME;
            }

            if (!string.IsNullOrEmpty(a_contact.NAME))
            {
                return a_contact.NAME;
            }

            if (!string.IsNullOrEmpty(a_contact.FIRSTNAME))
            {
                return a_contact.FIRSTNAME;
            }

            if (!string.IsNullOrEmpty(a_contact.EMAIL1))
            {
                return a_contact.EMAIL1;
            }

            // Reached only when NAME, FIRSTNAME and EMAIL1 are all null or empty; a null COMPANY
            // gives an empty caption rather than null.
            return a_contact.COMPANY ?? string.Empty;
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Passed to every ADXRibbonMenu this builder creates.
        /// </summary>
        private readonly IContainer m_container;

        #endregion

        #region Construction

        public BuildMenueItemWithName(IContainer a_container)
        {
            m_container = a_container;
        }

        #endregion
    }
}
