using System;
using System.Collections;

namespace CALBEREL.Atlas.DirectoryConnector
{
    /// <summary>
    /// Das DirectoryConnector Rootobjekt zur Konfiguration der Directoryconnector
    /// </summary>
    [Serializable()]
    public class DCConfigCollection : System.Collections.CollectionBase
    {
        /// <summary>
        /// Zugriff auf die einzelnen Konfigobjekte
        /// </summary>
        public IConnectorConfigSerial this[int a_index]
        {
            get
            {
                // The cast throws InvalidCastException if the slot holds an object of another
                // type.
                return (IConnectorConfigSerial)this.List[a_index];
            }
            set
            {
                this.List[a_index]=value;
            }
        }
        
        /// <summary>
        /// Zugriff auf ein bestimmtes Connectorobjekt mittels Guid
        /// </summary>
        public IConnectorConfigSerial this[ATGuid a_index]
        {
            get
            {
                // IndexOf is a linear scan and runs twice on a hit. An unknown guid throws
                // IndexOutOfRangeException instead of returning null.
                if(IndexOf(a_index)>=0)
                {
                    //gefunden
                    return (IConnectorConfigSerial)this.List[IndexOf(a_index)];
                }
                throw new IndexOutOfRangeException();
            }
            set
            {
                // The setter only replaces an existing entry and never adds one, so an unknown
                // guid throws.
                if(Contains(a_index))
                {
                    this.List[IndexOf(a_index)]=value;
                }
                else
                {
                    throw new IndexOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Connectorkonfiguration hinzufügen
        /// </summary>
        public int Add(IConnectorConfigSerial a_value)
        {
            return this.List.Add(a_value);
        }

        /// <summary>
        /// Index eines bestimmten Connectors
        /// </summary>
        public int IndexOf(ATGuid value)
        {
            for(int i=0;i<List.Count;i++)
            {
                // Guids are compared by their string form, so two distinct ATGuid objects with the
                // same content match. If guids repeat, the first entry wins.
                if(((IConnectorConfigSerial)List[i]).Guid.ToString()==value.ToString())   //Content compare, not object compare!!
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Connector nach Index einfügen
        /// </summary>
        public void Insert(int index, IConnectorConfigSerial value) 
        {
            this.List.Insert(index,value);
        }

        /// <summary>
        /// Connectorkonfiguration anhand Guid entfernen
        /// </summary>
        public void Remove(ATGuid value)
        {
            lock(List)
            {
                // An unknown guid makes IndexOf return -1, and RemoveAt(-1) throws
                // ArgumentOutOfRangeException. The lock excludes only other code that also locks
                // on List.
                List.RemoveAt(this.IndexOf(value));
            }
        }
       
        /// <summary>
        /// Überprüft, ob ein bestimmter Connector in der Liste enthalten ist
        /// </summary>
        public bool Contains(ATGuid value)
        {
            for(int i=0;i<List.Count;i++)
            {
                if(((IConnectorConfigSerial)List[i]).Guid.ToString()==value.ToString())    // Content compare, not object compare!!
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Überprüft, ob ein bestimmter Connector der ersten Ordnung schon in der Liste vorhanden ist
        /// </summary>
        public bool Contains(string typ)
        {
            // Typ is compared with case-sensitive ordinal equality, so "ad" does not match
            // DCConnectorTypes.AD.
            foreach(IConnectorConfigSerial connfig in List)
            {
                if(connfig.Typ== typ)
                    return true;
            }
            return false;

        }

        /// <summary>
        /// Es können nur IConnectorConfigSerial-Objekte in der DCConfigCollection hinzugefügt werden.
        /// Überprüfung im 'OnValidate' wurde ausgelagert.
        /// </summary>
        protected override void OnValidate(Object value)  
        {
            // The type is compared exactly, so an instance of a derived class is rejected with
            // ArgumentException.
            if (value.GetType() != Type.GetType("CALBEREL.Atlas.DirectoryConnector.IConnectorConfigSerial"))
            {
                if (value.GetType() != Type.GetType("CALBEREL.Atlas.DirectoryConnector.DCConnectorConfigSerial"))
                {
                    throw new ArgumentException("value must be of type IConnectorConfigSerial.","value");
                }
            }
        }
    }
}
