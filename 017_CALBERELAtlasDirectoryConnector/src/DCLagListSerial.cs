/*
 * Holds a list of lag entries, each a name, an active flag and a shift in minutes, and converts it
 * to and from text. DCLagSerial.ToString writes one entry as name;active;minutes, and
 * DCLagListSerial.ToString appends a colon after each entry. The string constructors parse that
 * form back, with the list constructor handing each colon-separated segment to the entry
 * constructor. The list accepts only DCLagSerial instances and looks entries up by exact name.
 */
using System;
using System.Collections;

namespace CALBEREL.Atlas.DirectoryConnector
{
    /// <summary>
    /// liefert die Standard-Lag Liste für Plattformspezifische Berechingung der Lagzeiten ohne US-Zeitzone
    /// </summary>
    [Serializable()]
    public class DCLagListSerial:System.Collections.CollectionBase
    {
        #region constructors
        /// <summary>
        /// Standardkonstruktor, der die Liste nicht aktiviert.
        /// Wird vom Client für die Configfelder benötigt
        /// </summary>
        public DCLagListSerial()
        {
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public DCLagListSerial(string a_constructor)
        {
            string [] laglist=null;

            try
            {
                laglist=a_constructor.Split(":".ToCharArray());

                // An eight-segment string takes this branch, and only segments 4, 5 and 6 become
                // entries. If all three are empty, List[0] below throws, and the catch turns that
                // into an ArgumentException.
                if(laglist.Length==8)
                {
                    bool isOneActive=false;

                    for(int i=4;i<7;i++)
                    {
                        string s=laglist[i];
                        if(s.Length>0)
                        {
                            // now its a real constructor
                            DCLagSerial lag=new DCLagSerial(s);
                            // This remembers whether any parsed entry is active, so the following
                            // check can switch on the first entry when none is.
                            isOneActive = isOneActive || lag.Active;
                            List.Add(lag);
                        }
                    }

                    if(((DCLagSerial)List[0]).NameOfLag.Contains(" 4 "))
                    {
                        int nidx = ((DCLagSerial)List[0]).NameOfLag.IndexOf("4");
                        ((DCLagSerial)List[0]).NameOfLag.Replace("4","6");
                    }

                    // Workaround für versehentlich deaktivierte Lagliste
                    if(!isOneActive) ((DCLagSerial)List[0]).Active=true;
                }
                else
                {
                    // The test runs on the whole input string. Unless " 2 " appears anywhere in
                    // it, an inactive 120-minute default entry from the resources is placed first.
                    if(!a_constructor.Contains(" 2 "))
                    {
                        List.Add(new DCLagSerial(ResX.Ids_Lag_000_text,false ,120, ResX.Ids_Lag_000_textObj));
                    }
                    // Every other non-empty segment follows in input order. For example,
                    // "A;True;60:B;False;120:" splits into four segments, so it does not take the
                    // eight-segment branch; it yields A and B, plus the default entry if neither
                    // text contains " 2 ".
                    IEnumerator lagnum = laglist.GetEnumerator();
                    lagnum.Reset();

                    while(lagnum.MoveNext())
                    {
                        // Empty segments are skipped, including the one after the trailing colon
                        // that ToString writes.
                        if(((string)lagnum.Current).Length>0)
                        {
                            DCLagSerial lagser=new DCLagSerial((string)lagnum.Current);
                            List.Add(lagser);
                        }
                    }
                }
            }
            catch
            {
                // Any failure, whether from Split on a null input, from an entry constructor or
                // from an index, is rethrown as ArgumentException without the inner exception.
                throw new ArgumentException("Not a valid constructor for DCLagListSerial: '"+a_constructor+"'");
            }
        }
        #endregion

        #region member access
        /// <summary>
        /// Access auf die einzelnen Objekte
        /// </summary>
        public DCLagSerial this[int a_index]
        {
            get
            {
                return (DCLagSerial)this.List[a_index];
            }
            set
            {
                this.List[a_index]=value;
            }
        }

        /// <summary>
        /// Access auf die einzelnen Objekte
        /// </summary>
        public DCLagSerial this[string a_index]
        {
            get
            {
                // IndexOf returns -1 for an unknown name, so both accessors then throw instead of
                // returning null.
                return (DCLagSerial)this.List[this.IndexOf(a_index)];
            }
            set
            {
                this.List[this.IndexOf(a_index)]=value;
            }
        }

        #endregion

        #region member functions
        /// <summary>
        /// überschreibt ToString
        /// </summary>
        public override string ToString()
        {
            string s="";

            for(int i=0;i<List.Count;i++)
            {
                // Every entry, the last one included, ends with a colon; the list constructor
                // depends on this when it drops empty segments.
                s+=((DCLagSerial)List[i]).ToString()+":";
            }

            return s;
        }

        /// <summary>
        /// Objekt in Collection aufnehmen
        /// </summary>
        public int Add(DCLagSerial a_value)
        {
            return this.List.Add(a_value);
        }

        /// <summary>
        /// Index eines bestimmten Objektes
        /// </summary>
        public int IndexOf(string value)
        {
            // The comparison is ordinal and case-sensitive, and the first matching name wins if
            // names repeat.
            for(int i=0;i<List.Count;i++)
                if(((DCLagSerial)List[i]).NameOfLag==value)
                    return i;
            return -1;
        }

        /// <summary>
        /// Objekt in Collection nach Index einfügen
        /// </summary>
        public void Insert(int index, DCLagSerial value) 
        {
            this.List.Insert(index,value);
        }
       
        /// <summary>
        /// Überprüft, ob ein bestimmtes Objekt in der Collection vorhanden ist
        /// </summary>
        public bool Contains(string value)
        {
            for(int i=0;i<List.Count;i++)
                if(((DCLagSerial)List[i]).NameOfLag==value)
                    return true;
            return false;
        }

        /// <summary>
        /// Es können nur DCLagSerial Werte in dieser Collection hinzugefügt werden.
        /// Überprüfung im 'OnValidate' wurde ausgelagert.
        /// </summary>
        protected override void OnValidate(Object value)  
        {
            // The type check is exact, so an instance of a class derived from DCLagSerial is
            // rejected as well.
            if (value.GetType() != Type.GetType("CALBEREL.Atlas.DirectoryConnector.DCLagSerial"))
            {
                throw new ArgumentException("value must be of type DCLagSerial","value");
            }
        }
        #endregion
    }

    /// <summary>
    /// Vorlage für plattformspezifische Berechung der Lagzeiten ohne US-Zeitzone
    /// </summary>
    [Serializable()]
    public class DCLagSerial
    {
        private bool m_active;
        private string m_nameOfLag;
        private int m_minutesOfLag;
        /// <summary>
        /// This is set only by the four-argument constructor. ToString does not write it, so an
        /// entry rebuilt from text has no resource.
        /// </summary>
        private CALBEREL.Atlas.Resource.ATResourceString _nameOfLagResource;

        #region constructors
        /// <summary>
        /// Konstruktor
        /// </summary>
        public DCLagSerial(string a_nameOfLag,bool a_active, int a_minutesOfLag, CALBEREL.Atlas.Resource.ATResourceString nameOfLagResource)
        {
            m_active = a_active;
            m_nameOfLag = a_nameOfLag;
            m_minutesOfLag = a_minutesOfLag;
            _nameOfLagResource = nameOfLagResource;
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public DCLagSerial(string a_constructor)
        {
            string [] singles=null;

            try
            {
                singles=a_constructor.Split(";".ToCharArray());

                m_nameOfLag=singles[0];
                // Convert.ToBoolean accepts "True" or "False" in any case, which matches what
                // ToString writes; text such as "1" fails and leads to the ArgumentException
                // below.
                m_active=Convert.ToBoolean(singles[1]);
                // An explicit third field wins. Otherwise the first " n " found in the name,
                // checked from 1 to 12, gives n times 60 minutes, so "Zone 3 x;True" yields 180.
                // With no match the value stays 0.
                if(singles.Length>2)
                    m_minutesOfLag=Convert.ToInt32(singles[2]);
                else if(m_nameOfLag.Contains(" 1 "))
                    m_minutesOfLag=60;
                else if(m_nameOfLag.Contains(" 2 "))
                    m_minutesOfLag=120;
                else if(m_nameOfLag.Contains(" 3 "))
                    m_minutesOfLag=180;
                else if(m_nameOfLag.Contains(" 4 "))
                    m_minutesOfLag=240;
                else if(m_nameOfLag.Contains(" 5 "))
                    m_minutesOfLag=300;
                else if(m_nameOfLag.Contains(" 6 "))
                    m_minutesOfLag=360;
                else if(m_nameOfLag.Contains(" 7 "))
                    m_minutesOfLag=420;
                else if(m_nameOfLag.Contains(" 8 "))
                    m_minutesOfLag=480;
                else if(m_nameOfLag.Contains(" 9 "))
                    m_minutesOfLag=540;
                else if(m_nameOfLag.Contains(" 10 "))
                    m_minutesOfLag=600;
                else if(m_nameOfLag.Contains(" 11 "))
                    m_minutesOfLag=660;
                else if(m_nameOfLag.Contains(" 12 "))
                    m_minutesOfLag=720;

            }
            catch
            {
                throw new ArgumentException("Not a valid ConnectorScheduleDay constructor: '"+a_constructor+"'");
            }
        }
        #endregion

        #region member access

        /// <summary>
        /// Aktiviert diese LagVorlage
        /// </summary>
        public bool Active
        {
            get
            {
                return m_active;
            }

            set
            {
                m_active=value;
            }
        }

        /// <summary>
        /// Liefert den Name der gefundenen Lag-Zeitzone
        /// </summary>
        public string NameOfLag
        {
            get
            {
                return m_nameOfLag;
            }
        }

        /// <summary>
        /// Liefert die Ressource zum Namen der Lag-Zeitzone
        /// </summary>
        public CALBEREL.Atlas.Resource.ATResourceString NameOfLagResource
        {
            get
            {
                return _nameOfLagResource;
            }
        }

        /// <summary>
        /// Liefert die Anzahl der Minuten dieser Verschiebung
        /// </summary>
        public int MinutesOfLag
        {
            get
            {
                return m_minutesOfLag;
            }
        }
        #endregion

        #region member functions
        /// <summary>
        /// überschreibt ToString
        /// </summary>
        public override string ToString()
        {
            // This is the same three-field layout that the string constructor reads, so minutes
            // and the flag survive a round trip.
            return String.Format("{0};{1};{2}",m_nameOfLag,m_active,m_minutesOfLag);
        }
        #endregion

    }

}
