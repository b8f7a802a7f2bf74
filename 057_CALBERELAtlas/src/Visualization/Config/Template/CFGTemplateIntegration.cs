using System.Runtime.Serialization;
using CALBEREL.Atlas.Template;

namespace CALBEREL.Atlas.Visualization.Config.Template
{
    /// <summary>
    ///     Base configuration template for integration.
    /// </summary>
    [DataContractAttribute]
    public class CFGTemplateIntegration : CFGTemplateBase
    {
        /// <summary>
        /// Base for integration templates; the constructor is protected, so only derived templates
        /// can be created.
        /// </summary>
        public const string ParamIntegrationType = "IntegrationType";

        protected CFGTemplateIntegration()
        {
            // New integration templates start as Commander (CTI) unless a derived template changes it.
            IntegrationType = ATTemplateIntegrationTypes.Commander;
        }

        [DataMemberAttribute]
        public ATTemplateIntegrationTypes IntegrationType { get; set; }

        public override string ToString()
        {
            return "CFGTemplateIntegration";
        }
    }
}
