namespace CALBEREL.Atlas
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Reports which installed product is present as flags from ATProductCALBEREL.
    /// </summary>
    public interface IATProductInfoCALBEREL
    {
        /// <summary>
        /// Get type of installed CALBEREL product
        /// </summary>
        /// <returns></returns>
        ATProductCALBEREL GetInstalledProduct();
    }
}
