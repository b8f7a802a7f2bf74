using CALBEREL.Atlas.Serialisation;
using System;

namespace CALBEREL.Atlas.VDir.Mapping
{
    /// <summary>
    /// Der Standard TransferStrategy-Factory
    /// Derzeitig werden 8 Standardstrategien vom VDTransferer, denen
    /// diese Factory zugeordnet wurde, unterstützt. 
    /// </summary>
    [Serializable]
    public class VDDefaultTransferStrategyFactory : IVDTransferStrategyFactory
    {
        #region Standardinstanzen der unterstützten Strategien

        /// <summary>
        /// Append-Strategie - ein leerzeichengetrennte "Aneinanderreihung" vorhandener
        /// Source VDValues-Werte erfolgt.
        /// </summary>
        public static VDAppendTransferStrategy AppendStrategy { get; private set; }

        /// <summary>
        /// Copy-Strategie - es erfolgt eine "vollständige Kopie" der vorhandenen Source-VDValues.
        /// </summary>
        public static VDCopyTransferStrategy CopyStrategy { get; private set; }

        /// <summary>
        /// No-Strategie - es erfolgt keine Transferierung bzw. eine eigentlich nicht zulässige
        /// Transferierung.
        /// </summary>
        public static VDNoOperationTransferStrategy NoOperationStrategy { get; private set; }

        /// <summary>
        /// Each strategy exists once per process and is shared by all transferers, so strategies
        /// must not keep per-record state in fields.
        /// </summary>
        public static VDDocRefTransferStrategy DocRefTransferStrategy { get; private set; }

        public static VDEditTransferStrategy EditTransferStrategy { get; private set; }

        public static VDScriptTransferStrategy ScriptTransferStrategy { get; private set; }

        public static VDImageTransferStrategy ImageTransferStrategy { get; private set; }

        public static VDDenormalizeTransferStrategy DenormalizeTransferStrategy { get; private set; }

        #endregion

        /// <summary>
        /// Beim Start wird jede der o.g. Instanzen erzeugt.
        /// </summary>
        static VDDefaultTransferStrategyFactory()
        {
            // Runs once per AppDomain, before the first access to any static member of this class.
            AppendStrategy = new VDAppendTransferStrategy();
            CopyStrategy = new VDCopyTransferStrategy();
            NoOperationStrategy = new VDNoOperationTransferStrategy();
            
            DocRefTransferStrategy = new VDDocRefTransferStrategy();
            EditTransferStrategy = new VDEditTransferStrategy();
            ScriptTransferStrategy = new VDScriptTransferStrategy();
            ImageTransferStrategy = new VDImageTransferStrategy();

            DenormalizeTransferStrategy = new VDDenormalizeTransferStrategy();
        }

        /// <summary>
        /// Diese Methode ist wichtig für die Unterstützung caller/clienteigener (proprietärer) und ergo für den Atlas nicht bekannter Strategien bzw.
        /// VDTransferStrategySettings. Die Standardimplementierung dieser Methode wird aufgerufen, wenn die Strategie von der Factory nicht
        /// unterstützt wird, und liefert die NoOperation-Strategie.
        /// </summary>
        /// <param name="a_settings"></param>
        /// <returns></returns>
        protected virtual IVDTransferStrategy OnUnknownStrategy(IVDTransferStrategySettings a_settings)
        {
            // Derived factories override this to plug in their own strategies; the base falls back
            // to no operation instead of failing.
            return NoOperationStrategy;
        }

        /// <summary>
        /// Liefert zum StrategyType der übergebenen Settings die passende Standardstrategie.
        /// Unbekannte Typen werden an OnUnknownStrategy weitergereicht.
        /// </summary>
        /// <param name="a_settings"></param>
        /// <returns></returns>
        public virtual IVDTransferStrategy GetStrategy(IVDTransferStrategySettings a_settings)
        {
            // Append and Copy use the constants of their settings classes; the other names are
            // literals and must match the StrategyType strings of their settings exactly.
            switch (a_settings.StrategyType)
            {
                case VDAppendTransferStrategySettings.StrategyType:
                    return AppendStrategy;
                case VDCopyTransferStrategySettings.StrategyType:
                    return CopyStrategy;
                case "VDNoOperationTransferStrategy":
                    return NoOperationStrategy;
                case "VDDocRefTransferStrategy":
                    return DocRefTransferStrategy;
                case "VDEditTransferStrategy":
                    return EditTransferStrategy;
                case "VDScriptTransferStrategy":
                    return ScriptTransferStrategy;
                case "VDImageTransferStrategy":
                    return ImageTransferStrategy;
                case "VDDenormalizeTransferStrategy":
                    return DenormalizeTransferStrategy;
                default:
                    return OnUnknownStrategy(a_settings);
            }
        }
    }
}
