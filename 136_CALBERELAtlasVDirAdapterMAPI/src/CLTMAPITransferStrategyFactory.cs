/*
 * Maps a strategy type name from the transfer settings to the strategy object used for that field
 * during transfer. Each MAPI-specific name resolves to an instance held in a static field, so
 * every factory and every caller gets the same object for a given name. Any other name is passed
 * on to a VDDefaultTransferStrategyFactory.
 */
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Adapter.MAPI.Converter;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    public class CLTMAPITransferStrategyFactory : IVDTransferStrategyFactory
    {
        /// <summary>
        /// Static readonly: each strategy is built once, when the type is initialized, and is never
        /// replaced.
        /// </summary>
        static readonly IVDTransferStrategy m_editInfoTransferStrategy = new CLTMAPIEditInfoTransferStrategy();
        static readonly IVDTransferStrategy m_recordInfoTransferStrategy = new CLTMAPIRecordInfoTransferStrategy();
        static readonly IVDTransferStrategy m_dbApplicationTransferStrategy = new CLTMAPIDbApplicationTransferStrategy();
        static readonly IVDTransferStrategy m_dbAppVerionTransferStrategy = new CLTMAPIDbAppVersionTransferStrategy();
        static readonly IVDTransferStrategy m_dbDataBaseTransferStrategy = new CLTMAPIDbDataBaseTransferStrategy();
        static readonly IVDTransferStrategy m_dbEntityTypeTransferStrategy  = new CLTMAPIDbEntityTypeTransferStrategy();
        static readonly IVDTransferStrategy m_dbInstanceTransferStrategy = new CLTMAPIDbInstanceTransferStrategy();
        static readonly IVDTransferStrategy m_dbNativeIdTransferStrategy = new CLTMAPIDbNativeIdTransferStrategy();
        static readonly IVDTransferStrategy m_dbParentIdTransferStrategy = new CLTMAPIDbParentIdTransferStrategy();
        static readonly IVDTransferStrategy m_dbServerTransferStrategy = new CLTMAPIDbServerTransferStrategy();
        /// <summary>
        /// Handles every name not matched in GetStrategy.
        /// </summary>
        static readonly IVDTransferStrategyFactory m_defaultTransferStrategyFactory = new VDDefaultTransferStrategyFactory();

        #region IVDTransferStrategyFactory Members

        /// <summary>
        /// Matching is an exact, case-sensitive comparison on StrategyType. For example,
        /// "VDMAPIDbServerTransferStrategy" returns the server strategy, while a differently cased
        /// spelling goes to the default factory. Each VDMAPI name maps to the CLTMAPI strategy with
        /// the same suffix. a_settings must not be null, because StrategyType is read without a
        /// check.
        /// </summary>
        public IVDTransferStrategy GetStrategy(IVDTransferStrategySettings a_settings)
        {
            switch (a_settings.StrategyType)
            {
                case "VDMAPIEditInfoTransferStrategy":
                    return m_editInfoTransferStrategy;
                case "VDMAPIRecordInfoTransferStrategy":
                    return m_recordInfoTransferStrategy;
                case "VDMAPIDbApplicationTransferStrategy":
                    return m_dbApplicationTransferStrategy;
                case "VDMAPIDbAppVersionTransferStrategy":
                    return m_dbAppVerionTransferStrategy;
                case "VDMAPIDbDataBaseTransferStrategy":
                    return m_dbDataBaseTransferStrategy;
                case "VDMAPIDbEntityTypeTransferStrategy":
                    return m_dbEntityTypeTransferStrategy;
                case "VDMAPIDbInstanceTransferStrategy":
                    return m_dbInstanceTransferStrategy;
                case "VDMAPIDbNativeIdTransferStrategy":
                    return m_dbNativeIdTransferStrategy;
                case "VDMAPIDbParentIdTransferStrategy":
                    return m_dbParentIdTransferStrategy;
                case "VDMAPIDbServerTransferStrategy":
                    return m_dbServerTransferStrategy;
                default:
                    return m_defaultTransferStrategyFactory.GetStrategy(a_settings);
            }
        }

        #endregion
    }
}
