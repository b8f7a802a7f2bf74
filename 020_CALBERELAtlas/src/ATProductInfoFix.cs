namespace CALBEREL.Atlas
{
    /// <summary>
    ///  Klasse zur festen Definition von CALBEREL-applikationen
    /// </summary>
    public class ATProductInfoFix : IATProductInfoCALBEREL
    {
        /// <summary>
        /// This is fixed at construction. The registry is never consulted, and None is returned as
        /// given.
        /// </summary>
        private ATProductCALBEREL		m_product;

        /// <summary>
        /// 
        ///  Konstruktor. 
        ///  
        /// </summary>
        /// <param name="a_product">
        /// 
        ///   Die zu repräsentierende Applikation.   
        /// 
        /// </param>
        public
            ATProductInfoFix(	 ATProductCALBEREL			a_product	)
        {
            m_product = a_product;
        }

        /// <summary>
        /// Gibt die im Konstruktor festgelegte Applikation zurück
        /// </summary>
        public ATProductCALBEREL GetInstalledProduct()
        {
            return m_product;
        }

    } // ATProductInfoFix
} // end of namespace CALBEREL.Atlas
