/*
 * Turns a ContactDataItems list into ribbon buttons for the contact's numbers. When at least one
 * non-empty, non-e-mail value exists, each such value gets a button in list order. Otherwise only
 * the first eMail item gets a button, and with no eMail item nothing is produced. Create_Button
 * reports each new button's Id with its value through out_bntId_2_Number and stores that Id on the
 * item. It then lets out_attach_OnClick wire the click with the contact's HANDLING, and only after
 * that is the finished button passed to out_finished_Btn.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using AddinExpress.MSO;
using CALBEREL.Component.contracts.ControlCTI;

namespace AddinOutlookApp.CTI.MenueItemBuilder
{
    internal class BuildMenueItemsWithPhoneNumbers
    {
        #region Public Methods

        public void In_Execute
            (ContactDataItems a_cntDataItems,
             Action<string, string> out_bntId_2_Number,
             Action<ADXRibbonButton, ContactCTIHandling> out_attach_OnClick,
             Action<ADXRibbonButton> out_finished_Btn)
        {
            // Decides between the single e-mail fallback button and one button per filled phone
            // value; both paths never mix in one call.
            if (a_cntDataItems.Has_No_PhoneNumbers())
            {
                // Wenn keine Telefonnummern, dann wird die eMail in die Selber erstellt und als Button per Attachouclick an das ClickEvent gebunden.
                var eMails = a_cntDataItems.Items.Where(nbm => nbm.ContactDataType == ContactDataTypes.eMail).FirstOrDefault();
                // FirstOrDefault gives null when the list holds no eMail item; then the method
                // ends without emitting any button.
                if (eMails == null)
                {
                    return;
                }
                // Built even when the e-mail value is empty, because Get_Caption ignores the value
                // for eMail and shows the not-available text.
                out_finished_Btn(Create_Button(eMails, a_cntDataItems.ContactCti.HANDLING, out_bntId_2_Number, out_attach_OnClick));
                return;
            }

            // Die Liste der Telefonnummern werden als Button per Attachouclick an das ClickEvent gebunden.
            a_cntDataItems.Items.ForEach(cntDataItem =>
            {
                // Skips empty values and the eMail entry, so a contact with two filled numbers
                // yields exactly two buttons, in the order of Items.
                if (string.IsNullOrEmpty(cntDataItem.Value) || cntDataItem.ContactDataType == ContactDataTypes.eMail)
                {
                    return;
                }
                out_finished_Btn(Create_Button(cntDataItem, a_cntDataItems.ContactCti.HANDLING, out_bntId_2_Number, out_attach_OnClick));
            });
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds one button for a single item and returns it to In_Execute. The caption, a
        /// GUID-based Id with its own prefix and an image index are derived from the item's type.
        /// The Id and the value are then reported, and the Id is written back onto the item before
        /// the click is attached.
        /// </summary>
        private ADXRibbonButton Create_Button
            (ContactDataItem a_cntDataItem,
             ContactCTIHandling a_handling,
             Action<string, string> out_bntId_2_Number,
             Action<ADXRibbonButton, ContactCTIHandling> out_attach_OnClick)
        {
            var item = new ADXRibbonButton(m_container)
            {
                Caption = Get_Caption(a_cntDataItem),
                Id = $"phoneNmbMenue{Guid.NewGuid()}",
                ImageList = m_imageList,
                Image = Get_ImageIndex(a_cntDataItem)
            };
            // Reported before the click handler is attached, so the Id-to-number entry already
            // exists by the time the button can be clicked.
            out_bntId_2_Number(item.Id, a_cntDataItem.Value);

            //Snippet AddinExpess: Events provide the Attach_On_Click handler with the sender as an object argument.
            //Therefore it is necessary to to create a dictionary <ID,Number> to match the correct telephone number.
            // Muss an dieser Stelle ausgeführt werden, damit kein Konflitk zustandekommt, wenn mehrere Telefonnummern vorhanden sind.
            // Der letzte Kontakt wird im Ereignis gesucht und der letzte erstellte Button erhält das On_Click-Ergeigniss
            a_cntDataItem.AdxRbnBtnId = item.Id;
            // Attached last, once the item already carries this button's Id.
            out_attach_OnClick(item, a_handling);
            return item;
        }

        /// <summary>
        /// Prefixes the value with the resource label for its type and a space. For example, a
        /// CNO3_Mobil item with value "0123" gives ResX.Rbn_Btn_CNO3_Mobil followed by " 0123".
        /// </summary>
        private static string Get_Caption(ContactDataItem phoneNmb)
        {
            switch (phoneNmb.ContactDataType)
            {
                case ContactDataTypes.CNO1_Dienst:
                    return ResX.Rbn_Btn_CNO1_Dienst + " " + phoneNmb.Value;

                case ContactDataTypes.CNO7_Dienst2:
                    return ResX.Rbn_Btn_CNO7_Dienst2 + " " + phoneNmb.Value;

                case ContactDataTypes.CNO6_Assistent:
                    return ResX.Rbn_Btn_CNO6_Assistent + " " + phoneNmb.Value;

                case ContactDataTypes.CNO8_Firma:
                    return ResX.Rbn_Btn_CNO8_Firma + " " + phoneNmb.Value;

                case ContactDataTypes.CNO3_Mobil:
                    return ResX.Rbn_Btn_CNO3_Mobil + " " + phoneNmb.Value;

                case ContactDataTypes.CNO4_Weitere1:
                    return ResX.Rbn_Btn_CNO4_Weitere1 + " " + phoneNmb.Value;

                case ContactDataTypes.CNO5_Weitere2:
                    return ResX.Rbn_Btn_CNO5_Weitere2 + " " + phoneNmb.Value;

                case ContactDataTypes.CNO2_Privat:
                    return ResX.Rbn_Btn_CNO2_Privat + " " + phoneNmb.Value;

                case ContactDataTypes.CNO9_Privat2:
                    return ResX.Rbn_Btn_CNO9_Privat2 + " " + phoneNmb.Value;

                // CNO10 has no label prefix; its value alone is the caption.
                case ContactDataTypes.CNO10_Variabel:
                    //Die CNO10 hat immer eine Bezeichnung, deswegen wird diese mit der Nummer im Button verkettet
                    return phoneNmb.Value;

                case ContactDataTypes.CNO11_ISDN:
                    return ResX.Rbn_Btn_CNO11_ISDN + " " + phoneNmb.Value;

                case ContactDataTypes.CNO12_WeiteresTelefon:
                    return ResX.Rbn_Btn_CNO12_WeiteresTelefon + " " + phoneNmb.Value;

                case ContactDataTypes.CNO13_Haupttelefon:
                    return ResX.Rbn_Btn_CNO13_Haupttelefon + " " + phoneNmb.Value;

                case ContactDataTypes.CNO14_Funkruf:
                    return ResX.Rbn_Btn_CNO14_Funkruf + " " + phoneNmb.Value;

                case ContactDataTypes.CNO15_Texttelefon:
                    return ResX.Rbn_Btn_CNO15_Texttelefon + " " + phoneNmb.Value;

                case ContactDataTypes.CNO16_Pager:
                    return ResX.Rbn_Btn_CNO16_Pager + " " + phoneNmb.Value;

                case ContactDataTypes.CNO17_Telex:
                    return ResX.Rbn_Btn_CNO17_Telex + " " + phoneNmb.Value;

                // For eMail the caption is the not-available resource text, whatever the value
                // holds.
                case ContactDataTypes.eMail:
                    return ResX.Rbn_Btn_CNO_not_available;

                // Any type not listed gets an empty caption.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Maps the item type to an index into the shared image list: CNO2 and CNO9 give 1, CNO3
        /// gives 2, and all other types, including unlisted ones through default, give 3.
        /// </summary>
        private static int Get_ImageIndex(ContactDataItem phoneNmb)
        {
            switch (phoneNmb.ContactDataType)
            {
                case ContactDataTypes.CNO1_Dienst:
                    return 3;
                case ContactDataTypes.CNO2_Privat:
                    return 1;
                case ContactDataTypes.CNO3_Mobil:
                    return 2;
                case ContactDataTypes.CNO4_Weitere1:
                    return 3;
                case ContactDataTypes.CNO5_Weitere2:
                    return 3;
                case ContactDataTypes.CNO6_Assistent:
                    return 3;
                case ContactDataTypes.CNO7_Dienst2:
                    return 3;
                case ContactDataTypes.CNO8_Firma:
                    return 3;
                case ContactDataTypes.CNO9_Privat2:
                    return 1;
                case ContactDataTypes.CNO10_Variabel:
                    return 3;
                case ContactDataTypes.CNO11_ISDN:
                    return 3;
                case ContactDataTypes.CNO12_WeiteresTelefon:
                    return 3;
                case ContactDataTypes.CNO13_Haupttelefon:
                    return 3;
                case ContactDataTypes.CNO14_Funkruf:
                    return 3;
                case ContactDataTypes.CNO15_Texttelefon:
                    return 3;
                case ContactDataTypes.CNO16_Pager:
                    return 3;
                case ContactDataTypes.CNO17_Telex:
                    return 3;
                default:
                    return 3;
            }
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Both come from the constructor; the container goes to each button's constructor and the
        /// image list is shared by all buttons built here.
        /// </summary>
        private readonly IContainer m_container;
        private readonly ImageList m_imageList;

        #endregion

        #region Construction

        public BuildMenueItemsWithPhoneNumbers(IContainer a_container, ImageList a_imageList)
        {
            m_container = a_container;
            m_imageList = a_imageList;
        }

        #endregion
    }
}
