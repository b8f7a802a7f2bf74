// Stand-in for the Office core type library (office.dll, not served): a document's properties as data, by name or
// by built-in property number (e.g. Word's wdPropertyTitle 1, wdPropertyCategory 18).
namespace Microsoft.Office.Core {
    using System;
    using System.Collections.Generic;

    public class DocumentProperty {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class DocumentProperties {
        private readonly Dictionary<string, DocumentProperty> m_properties = new Dictionary<string, DocumentProperty>();

        public DocumentProperty this[object Index] {
            get {
                string key = Convert.ToString(Index is Enum ? Convert.ToInt32(Index) : Index);
                DocumentProperty property;
                if (!m_properties.TryGetValue(key, out property))
                    m_properties[key] = property = new DocumentProperty { Name = key };
                return property;
            }
        }
    }
}
