/*
 * Creates one ribbon menu separator with a new GUID-based Id on each call and gives it to the
 * caller's callback. The container passed at construction goes to the separator's constructor.
 */
using System;
using System.ComponentModel;
using AddinExpress.MSO;

namespace AddinOutlookApp.CTI.MenueItemBuilder
{
    internal class BuildMenueSeperator
    {
        #region Public Methods

        public void In_Execute(Action<ADXRibbonMenuSeparator> out_seperator)
        {
            out_seperator(new ADXRibbonMenuSeparator(m_container)
                    {
                        Id = $"seperator{Guid.NewGuid()}"
                    });
        }

        #endregion

        #region Private Fields

        private readonly IContainer m_container;

        #endregion

        #region Construction

        public BuildMenueSeperator(IContainer a_container)
        {
            m_container = a_container;
        }

        #endregion
    }
}
