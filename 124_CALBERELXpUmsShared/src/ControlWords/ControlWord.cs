using System;
using System.Collections.Generic;

namespace CALBEREL.XpUmsShared.ControlWords
{
    public class ControlWord
    {
        public ControlWord(int id, string value)
        {
            Id = id;
            Value = value;
        }

        public int Id { get; private set; }
        public string Value { get; private set; }
    }

    public class ControlWords : List<ControlWord>
    {
        public List<ControlWord> FindControlWords(int id)
        {
            // Returns every entry with this number, possibly several, or an empty list when none
            // match.
            return FindAll(p => p.Id.Equals(id));
        }
    }
}
