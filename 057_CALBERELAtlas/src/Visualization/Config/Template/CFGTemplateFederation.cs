/*
 * A federation template that adds no settings of its own. It uses the inherited name, description
 * and function. It watches Description and Name under its own listener name and Function under
 * CFGTemplateBase, and returns a resource string from ToString.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.Template
{
	[DataContract]
    public class CFGTemplateFederation : CFGTemplateBase
	{
	    #region Constructor
        
        public CFGTemplateFederation()
		{

		}

	    #endregion

	    #region Methods

	    public void AddChangeListener()
	    {
	        AddChangeListener(new ATVisualParamChangeListener("CFGTemplateFederation", new[]
	        {
                ParamDescription,   
                ParamName
	        }));
            AddChangeListener(new ATVisualParamChangeListener("CFGTemplateBase", new[]            
            {
                ParamFunction
            }));
	    }

        public override string ToString()
        {
            return ResX.Ids_Settings_TemplateFederation;
        }

        #endregion
	}
}
