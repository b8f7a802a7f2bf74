/*
 * Event data carrying an adapter name, a setting name and an untyped value; all three are set only
 * by the constructor.
 */
namespace CALBEREL.Dashboard.Client
{
    using System;

    public class DBConfigChangedEventArgs : EventArgs
    {
        public DBConfigChangedEventArgs(string a_adapter, string a_name, object a_value)
        {
            Adapter = a_adapter;
            Name = a_name;
            Value = a_value;
        }

        public string Adapter { get; private set; }
        public string Name { get; private set; }
        public object Value { get; private set; }
    }
}
