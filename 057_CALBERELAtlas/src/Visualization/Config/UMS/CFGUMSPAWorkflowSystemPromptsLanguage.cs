/*
 * Groups one language's system prompts with its language code and display name. Both names are
 * fixed at construction through private setters that turn null into an empty string. The prompt
 * list starts empty, and callers fill it through the list that SystemPrompts returns.
 * ExtensionData lets the data contract serializer keep members it does not know about across a
 * round trip.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
	[DataContract(Name = "CFGUMSPAWorkflowSystemPromptsLanguage", Namespace = ATConstants.TargetNameSpaceConfig)]
	public class CFGUMSPAWorkflowSystemPromptsLanguage : IExtensibleDataObject
	{
		[DataMember]
		private string language;

		[DataMember]
		private string languageDisplayName;

		[DataMember]
		private List<CFGUMSPAWorkflowSystemPrompt> systemPrompts;



		public CFGUMSPAWorkflowSystemPromptsLanguage(string language, string languageDisplayName)
		{
			Language = language;
			LanguageDisplayName = languageDisplayName;
			// The list is created here, so a constructed instance can take prompts at once.
			SystemPrompts = new List<CFGUMSPAWorkflowSystemPrompt>();
		}



		public ExtensionDataObject ExtensionData
		{
			get;
			set;
		}

		public string Language
		{
			get
			{
				return language;
			}
			private set
			{
				if (value == null)
					language = "";
				else
					language = value;
			}
		}

		public string LanguageDisplayName
		{
			get
			{
				return languageDisplayName;
			}
			private set
			{
				if (value == null)
					languageDisplayName = "";
				else
					languageDisplayName = value;
			}
		}

		public List<CFGUMSPAWorkflowSystemPrompt> SystemPrompts
		{
			get
			{
				return systemPrompts;
			}
			private set
			{
				systemPrompts = value;
			}
		}
	}
}
