/*
 * Creates one ribbon button captioned with the no-contact-data resource text and gives it to the
 * caller's callback. Each call makes a new button with a new GUID-based Id. The container passed
 * at construction goes to the button's constructor.
 */
using System.ComponentModel;
using AddinExpress.MSO;
using System;

namespace AddinOutlookApp.CTI.MenueItemBuilder
{
    internal class BuildMenueItemNoData
    {
        #region Public Methods

        public void In_Execute(Action<ADXRibbonButton> out_btn)
        {
            out_btn(new ADXRibbonButton(_container)
            {
                Caption = ResX.Rbn_Btn_no_contact_data,
                Id = $"nameMenu{Guid.NewGuid()}"
            });
        }

        #endregion

        #region Private Fields

        private readonly IContainer _container;

        #endregion

        #region Construction

        public BuildMenueItemNoData(IContainer a_container)
        {
            _container = a_container;
        }

        #endregion
    }
}
