/*
 * Creates the ribbon button used to start a contact search, captioned from the resources, with a
 * new GUID-based Id on each call. The button takes its picture from the image list given at
 * construction. The finished button goes to the caller's callback; the container is passed to the
 * button's constructor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using AddinExpress.MSO;

namespace AddinOutlookApp.CTI.MenueItemBuilder
{
    internal class BuildMenueItemWithSearchButton
    {
        #region Public Methods

        public void In_Execute(Action<ADXRibbonButton> out_btn)
        {
            out_btn(new ADXRibbonButton(m_container)
                    {
                        Caption = ResX.Rbn_Btn_Search_Contact,
                        Id = $"nameMenu{Guid.NewGuid()}",
                        ImageList = m_imageList,
                        Image = 4
                    });
        }

        #endregion

        #region Private Fields

        private readonly IContainer m_container;
        private readonly ImageList m_imageList;

        #endregion

        #region Construction

        public BuildMenueItemWithSearchButton(IContainer a_container, ImageList a_imageList)
        {
            m_container = a_container;
            m_imageList = a_imageList;
        }

        #endregion
    }
}
