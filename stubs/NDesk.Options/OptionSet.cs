// Stand-in for NDesk.Options (command-line parser, not served): the OptionSet the sync programs fill with
// { "prototype", "description", action } entries, Parse and WriteOptionDescriptions. The parsing is Mono.Options'
// (the same parser under its later name); its errors come out as NDesk's OptionException.
using System;
using System.Collections.Generic;

namespace NDesk.Options
{
    public class OptionSet : Mono.Options.OptionSet
    {
        /// <summary>Runs the actions of the options found; arguments that match no option are returned.</summary>
        public new List<string> Parse(IEnumerable<string> arguments)
        {
            try
            {
                return base.Parse(arguments);
            }
            catch (Mono.Options.OptionException e)
            {
                throw new OptionException(e.Message, e.OptionName, e);
            }
        }
    }

    [Serializable]
    public class OptionException : Exception
    {
        public OptionException(string message, string optionName, Exception innerException) : base(message, innerException)
        {
            OptionName = optionName;
        }

        public string OptionName { get; }
    }
}
