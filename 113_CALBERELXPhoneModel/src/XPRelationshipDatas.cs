using CALBEREL.Atlas.User;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Container class that holds data for a Relationship that will be displayed in the UI
    /// </summary>
    public class XPRelationshipData
    {
        /// <summary>
        /// The constructor is internal, so instances are created only inside this assembly and
        /// their values are fixed afterwards.
        /// </summary>
        internal XPRelationshipData(string name, string description)
        {
            this.Name = name;
            this.Description = description;
        }

        /// <summary>
        /// Gets Name  of Relationship
        /// </summary>
        /// <value>The name of the relationship</value>
        public string Name { get; private set; }

        /// <summary>
        /// Gets Description of Relationship
        /// </summary>
        /// <value>The description of the relationship</value>
        public string Description { get; private set; }

        /// <summary>
        /// Returns a representation of the instance
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Produces "Name: Description". For example, Name "Assistant" and Description "Handles
            // calls" give "Assistant: Handles calls", and a null part prints as empty.
            return String.Format("{0}: {1}", this.Name, this.Description);
        }
    }

    /// <summary>
    /// Container class that holds data for a Relationship that will be displayed in the UI with help text and command
    /// </summary>
    public sealed class XPRelationshipDataWithHelp : XPRelationshipData
    {
        internal XPRelationshipDataWithHelp(string name, string description, string helpText, ICommand helpCommand, List<ATUserRelationshipType> a_defaultRelationships)
            : base(name, description)
        {
            this.HelpText = helpText;
            this.HelpCommand = helpCommand;
            // The list is stored as passed, not copied, so later changes made through the caller's
            // reference show here.
            this.DefaultRelationships = a_defaultRelationships;
        }

        /// <summary>
        /// Gets HelpText of Relationship
        /// </summary>
        public string HelpText { get; private set; }

        /// <summary>
        /// Gets DefaultRelationships 
        /// </summary>
        public List<ATUserRelationshipType> DefaultRelationships { get; private set; }

        /// <summary>
        /// Gets ICommand help command for the relationship
        /// </summary>
        public ICommand HelpCommand { get; private set; }
    }
}
