using System;
using System.Collections;

namespace CALBEREL.Atlas.DirectoryConnector
{
	/// <summary>
	/// 
	/// </summary>
	[Serializable]
	public class DCResource : IEnumerable
	{
		#region Types

		/// <summary>
		/// 
		/// </summary>
		public enum DCResourceType
		{
			/// <summary>
			/// 
			/// </summary>
			PBX         = 0, 
			/// <summary>
			/// 
			/// </summary>
			Line        = 1,
			/// <summary>
			/// 
			/// </summary>
			Person      = 2,
			/// <summary>
			/// 
			/// </summary>
			OE          = 3,
			/// <summary>
			/// 
			/// </summary>
			DialParam   = 4,
			/// <summary>
			/// 
			/// </summary>
			LastEntry   = 5,
		};
		
		/// <summary>
		/// 
		/// </summary>
		[Flags]
		public enum DCCreationFlags : int
		{
			/// <summary>
			/// 
			/// </summary>
			none        = 0,
			/// <summary>
			/// 
			/// </summary>
			PBX         = 1,
			/// <summary>
			/// 
			/// </summary>
			User        = 2,
			/// <summary>
			/// 
			/// </summary>
			Line        = 4,
			/// <summary>
			/// 
			/// </summary>
			OE          = 8,
			/// <summary>
			/// 
			/// </summary>
			DialParam   = 16,
		};
		
		/// <summary>
		/// 
		/// </summary>
		public enum DCIndexType
		{
			/// <summary>
			/// 
			/// </summary>
			Connector = 0,
			/// <summary>
			/// 
			/// </summary>
			Atlas     = 1,
		};
		#endregion Types

		#region Fields

		private DCResourceType m_type;
		/// <summary>
		/// These three lists run in parallel, with one index per property, so they must always be
		/// added to together.
		/// </summary>
		private ArrayList	m_propertyName		= new ArrayList(); // ( Property (default) -> Werte
		private ArrayList	m_propertyValue		= new ArrayList(); // ( Property (default) -> Werte, 	PropertyValue ist in diesem Fall vom Typ DCResourceEntry, da jedesResourceEntry 
																	// einen Satz von Werten vom Typ DCPropertyEntry hat!
		private ArrayList	m_propertyAtlasName = new ArrayList(); // ( Property (Atlas) -> Werte
		#endregion

		// -------------------------------------------------------------------------------

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_type"></param>
		public DCResource(DCResourceType a_type)
		{
			m_type = a_type;
		}

		/// <summary>
		/// 
		/// </summary>
		public DCResourceType Type
		{
			get { return m_type; }
		}

		/// <summary>
		/// Setzt einen Wert auf dem ProperyObjekt anhand des Konnektornamenes
		/// </summary>
		/// <param name="a_index">Konnektorname</param>
		/// <returns>Wert auf PropertyObjekt</returns>
		public DCResourceEntry this[String a_index, DCResource.DCIndexType a_indexTyp]
		{
			get { return getValue(a_index, a_indexTyp); }
			set { setValue(a_index, a_indexTyp, value); }
		}

		/// <summary>
		/// Setzt einen Wert auf dem PropertyObjekt anhand des AtlasPropertyNamens
		/// </summary>
		/// <param name="a_index">AtlasPropertyName</param>
		/// <returns>Wert auf PropertyObjekt</returns>
		public DCResourceEntry this[String a_index]
		{
			get { return getValue(a_index, DCIndexType.Atlas); }
			set { setValue(a_index, DCIndexType.Atlas, value); }
		}

		/// <summary>
		/// 
		/// </summary>
		public Int32 Count
		{
			get { return m_propertyValue.Count; }
		}

		/// <summary>
		/// liefert die Atalsnamen der Properties dieser Ressource
		/// </summary>
		/// <param name="a_index"></param>
		/// <returns></returns>
		public String AtlasName(int a_index)
		{
			if (a_index < m_propertyAtlasName.Count)
			{
				// A negative index throws from ArrayList rather than from the check above.
				return m_propertyAtlasName[a_index].ToString();
			}
			else
			{
				throw new IndexOutOfRangeException();
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public DCResourceEntry this[String a_index, String a_atlasIndex]
		{
			set 
			{
				// Looks up by Atlas name only. A new entry records a_index as the connector name.
				int index = m_propertyAtlasName.IndexOf(a_atlasIndex);
				if (index != -1)
				{
					m_propertyValue[index] = value;
				}
				else
				{
					m_propertyValue.Add(value);
					m_propertyName.Add(a_index);
					m_propertyAtlasName.Add(a_atlasIndex);
				}
			}
		}

		/// <summary>
		/// Prüft, ob der gegebene Wert im Atlas-Property-Namen der Ressourcenkomponente vorhanden ist.
		/// </summary>
		/// <param name="a_atlasIndex">Der zu prüfende Wert</param>
		/// <returns>true bei vorhandensein im Atlas-Property-Namen</returns>
		public Boolean ContainsAtlasName(String a_atlasIndex)
		{
			return m_propertyAtlasName.Contains(a_atlasIndex);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			// Enumerates the connector names; use GetEnumeratorAtlas for the Atlas names.
			return (m_propertyName.GetEnumerator());
		}


		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumeratorAtlas()
		{
			return (m_propertyAtlasName.GetEnumerator());
		}

		private DCResourceEntry getValue(String a_index, DCResource.DCIndexType a_indexTyp)
		{
			switch (a_indexTyp)
			{
				case DCIndexType.Connector :
					{
						int index = m_propertyName.IndexOf(a_index);
						if (index == -1)
						{
							// A missing name returns a new empty entry that is not stored, so
							// changing it has no effect on the resource.
							return new DCResourceEntry();
						}
						else
						{
							return (DCResourceEntry)m_propertyValue[index];
						}
					}
				case DCIndexType.Atlas :
					{
						int index = m_propertyAtlasName.IndexOf(a_index);
						if (index == -1)
						{
							return new DCResourceEntry();
						}
						else
						{
							return (DCResourceEntry)m_propertyValue[index];
						}
					}
			}
			// Reached only for index types outside the two handled above.
			throw new NotSupportedException(a_index);
		}

		private void setValue(String a_index, DCResource.DCIndexType a_indexTyp, DCResourceEntry a_value)
		{
			switch (a_indexTyp)
			{
				case DCIndexType.Connector :
					{
						int index = m_propertyName.IndexOf(a_index);
						if (index != -1)
						{
							m_propertyValue[index] = a_value;
						}
						else
						{
							// A new key is stored under the same string as both the connector name
							// and the Atlas name.
							m_propertyValue.Add(a_value);
							m_propertyName.Add(a_index);
							m_propertyAtlasName.Add(a_index);
						}
						break;
					}
				case DCIndexType.Atlas :
					{
						int index = m_propertyAtlasName.IndexOf(a_index);
						if (index != -1)
						{
							m_propertyValue[index] = a_value;						
						}
						else
						{
							m_propertyValue.Add(a_value);
							m_propertyName.Add(a_index);
							m_propertyAtlasName.Add(a_index);
						}
						break;
					}
			}
		}

		

		/// <summary>
		/// Diese Enumeration beinhaltet alle Komponenten, die im Atlas als Referenz-Daten geführt werden können.
		/// </summary>
		[Flags]
		public enum DCResourceFlags
		{
			#region | Fields |

			/// <summary>
			/// 
			/// </summary>
			None						= 0,
			/// <summary>
			/// 
			/// </summary>
			Store						= 1,
			/// <summary>
			/// 
			/// </summary>
			UseOnNewEntryOnly			= 2,
			/// <summary>
			/// 
			/// </summary>
			Associate					= 4,
			/// <summary>
			/// 
			/// </summary>
			Required					= 8,
			/// <summary>
			/// 
			/// </summary>
			Mandatory					= 16,
			/// <summary>
			/// 
			/// </summary>
			MultipleValues				= 32,
			/// <summary>
			/// 
			/// </summary>
			DeleteAttribute				= 64,
			/// <summary>
			/// 
			/// </summary>
			RandomPassword				= 128,


			#endregion
		}
	} // of class DCResource
}
