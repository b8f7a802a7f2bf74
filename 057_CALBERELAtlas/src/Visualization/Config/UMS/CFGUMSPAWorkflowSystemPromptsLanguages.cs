/*
 * Groups system prompts by language key, each group holding a display name and a list of prompts.
 * Add creates a group on first use of a language. GetLanguages lists the groups by display name,
 * GetSystemPrompt finds one prompt by id, and GetSystemPrompts returns a language's prompts
 * ordered by display name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
    [DataContract]
    public class CFGUMSPAWorkflowSystemPromptsLanguages : IExtensibleDataObject
    {
        [DataMember]
        private Dictionary<String, CFGUMSPAWorkflowSystemPromptsLanguage> systemPrompts;

        public CFGUMSPAWorkflowSystemPromptsLanguages()
        {
            this.systemPrompts = new Dictionary<String, CFGUMSPAWorkflowSystemPromptsLanguage>();
        }

        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// A null prompt is ignored entirely, so no empty group is created for it. The display name
        /// is taken only when the group is created, so later calls with another name for the same
        /// language keep the first. Prompts with a repeated id are appended, not replaced.
        /// </summary>
        public void Add(String language, String languageDisplayName, CFGUMSPAWorkflowSystemPrompt systemPrompt)
        {
            if (systemPrompt != null)
            {
                // Only the check-and-create step is locked, on the dictionary itself.
                lock (systemPrompts)
                {
                    if (!systemPrompts.Keys.Contains(language))
                    {
                        this.systemPrompts.Add(language, new CFGUMSPAWorkflowSystemPromptsLanguage(language, languageDisplayName));
                    }
                }
                this.systemPrompts[language].SystemPrompts.Add(systemPrompt);
            }
        }
        public List<DictionaryEntry> GetLanguages()
        {
            List<DictionaryEntry> languages = new List<DictionaryEntry>();
            // Each DictionaryEntry has the language key as Key and its display name as Value.
            var sortedSystemPrompts = systemPrompts.Values.OrderBy(t => t.LanguageDisplayName);
            foreach (var sortedSystemPrompt in sortedSystemPrompts)
            {
                languages.Add(new DictionaryEntry(sortedSystemPrompt.Language, sortedSystemPrompt.LanguageDisplayName));
            }
            return languages;
        }
        /// <summary>
        /// languageExists is true whenever the language has a group, even if no prompt has the id.
        /// Null is returned both for an unknown language and for an unknown id, and the flag tells
        /// the two apart. Ids match case-sensitively, and the first match in insertion order wins.
        /// </summary>
        public CFGUMSPAWorkflowSystemPrompt GetSystemPrompt(String language, String id, out Boolean languageExists)
        {
            languageExists = false;
            if (systemPrompts.Keys.Contains(language))
            {
                languageExists = true;
                var prompts = systemPrompts[language].SystemPrompts;
                var cfgUMSPAWorkflowSystemPromptsFiltered = prompts.Where(t => t.Id.Equals(id));
                if (cfgUMSPAWorkflowSystemPromptsFiltered.Count() > 0)
                {
                    return cfgUMSPAWorkflowSystemPromptsFiltered.First();
                }
            }
            return null;
        }
        public IEnumerable<CFGUMSPAWorkflowSystemPrompt> GetSystemPrompts(String language)
        {
            List<CFGUMSPAWorkflowSystemPrompt> result = null;
            if (systemPrompts.Keys.Contains(language))
            {
                result = systemPrompts[language].SystemPrompts;
            }
            else
            {
                result = new List<CFGUMSPAWorkflowSystemPrompt>();
            }
            // An unknown language yields an empty sequence. OrderBy is deferred, so each
            // enumeration sorts the group's list as it stands at that moment.
            return result.OrderBy(t => t.DisplayName);
        }
    }
}
