using CALBEREL.Atlas.DirectoryConnector;
using System;
using System.Collections.Specialized;

namespace CALBEREL.Atlas.DirectoryConnector
{
	/// <summary>
	/// DCResourceTypCollection contains a collection of DCResourceTypes.
	/// </summary>
	[System.Serializable()]
	public class DCResourceTypCollection : System.Collections.CollectionBase, System.ICloneable
	{

		/// <summary>
		/// Get or set a actual element out the collection
		/// </summary>
		/// <value>DCResourceTypes</value>
		public DCResourceTypes this[int a_index]
		{
			get
			{
				return (DCResourceTypes) List[a_index];
			}

			set
			{
				this.List[a_index] = value;
			}
		}

		/// <summary>
		/// Construct an empty collection.
		/// </summary>
		public DCResourceTypCollection()
		{}

		/// <summary>
		/// Construct a collection with a stringcollection of...
		/// Performance issue, stringcollections allocate a lot of storage in contrast to list.
		/// </summary>
		/// <param name="a_stringList"></param>
		public DCResourceTypCollection(StringCollection a_stringList)
		{
			DCResourceTypes actual;
			
			string endTag;

			// Entries are read as groups: a type name, then seven strings per mapping (AtlasName,
			// Default, Flags, Len, Sequence, Source, Start), then the type name followed by a
			// backslash as end marker. This is the layout ToResourcesWS writes.
			for (int loop = 0; loop < a_stringList.Count; loop++) 
			{
				// An unknown type name falls back to DialParam instead of throwing.
				actual = new DCResourceTypes(DCResource.DCResourceType.DialParam);
				if (DCResource.DCResourceType.DialParam.ToString() == a_stringList[loop]) 
				{
					actual = new DCResourceTypes(DCResource.DCResourceType.DialParam);
				}
				if (DCResource.DCResourceType.Line.ToString() == a_stringList[loop]) 
				{
					actual = new DCResourceTypes(DCResource.DCResourceType.Line);
				}
				if (DCResource.DCResourceType.OE.ToString() == a_stringList[loop]) 
				{
					actual = new DCResourceTypes(DCResource.DCResourceType.OE);
				}
				if (DCResource.DCResourceType.PBX.ToString() == a_stringList[loop]) 
				{
					actual = new DCResourceTypes(DCResource.DCResourceType.PBX);
				}
				if (DCResource.DCResourceType.Person.ToString() == a_stringList[loop]) 
				{
					actual = new DCResourceTypes(DCResource.DCResourceType.Person);
				};
				endTag = a_stringList[loop] + "\\";
				// Skips over the type name so the loop starts on the first mapping field or on the
				// end marker.
				loop++;
				actual.Mappings = new DCMappingElementCollection();
				// A missing end marker runs the index past the list and throws; a group cut short
				// also misreads the fields that follow.
				while (endTag != a_stringList[loop]) 
				{
					DCMappingElement element1 = new DCMappingElement();
					element1.AtlasName  = a_stringList[loop++];
					element1.Default    = a_stringList[loop++];
					element1.Flags      = GetFlags(a_stringList[loop++]);
					element1.Len        = Convert.ToInt32(a_stringList[loop++]);
					element1.Sequence   = Convert.ToInt32(a_stringList[loop++]);
					element1.Source     = a_stringList[loop++];
					element1.Start      = Convert.ToInt32(a_stringList[loop++]);
					actual.Mappings.Add(element1);
				} //while
				this.Add(actual);
			} //for
		} //DCResourceTypeCollection

		/// <summary>
		/// Converts a value into a DCResourceFlags enum type
		/// </summary>
		/// <param name="a_flags">Value to convert into a Flags-Observed</param>
		/// <returns></returns>
		private DCResource.DCResourceFlags GetFlags(string a_flags) 
		{
			// The number is cast straight to the enum, so unknown bit values are kept as they are.
			int fl_value = Convert.ToInt32(a_flags);
			return (DCResource.DCResourceFlags)fl_value;
		}

		/// <summary>
		/// Returns the collection of DCResourceTypes.
		/// </summary>
		/// <returns>Stringcollection with all stuff inside DCResourceTypes</returns>
		/// Performance issue, stringcollections allocate a lot of storage in contrast to list.
		public StringCollection ToResourcesWS() 
		{
			StringCollection ret = new StringCollection();
			for (int loop = 0; loop < List.Count; loop++) 
			{
				// Example: Person with one mapping gives "Person", seven field strings, then
				// "Person\".
				DCResourceTypes element = List[loop] as DCResourceTypes;
				ret.Add(element.Type.ToString());
				for (int innerLoop = 0; innerLoop < element.Mappings.Count; innerLoop++) 
				{
					ret.Add(element.Mappings[innerLoop].AtlasName);
					ret.Add(element.Mappings[innerLoop].Default);
					// Flags are written as their integer value so GetFlags can cast them back.
					ret.Add(((int)(element.Mappings[innerLoop].Flags)).ToString());
					ret.Add(element.Mappings[innerLoop].Len.ToString());
					ret.Add(element.Mappings[innerLoop].Sequence.ToString());
					ret.Add(element.Mappings[innerLoop].Source);
					ret.Add(element.Mappings[innerLoop].Start.ToString());
				} //inner for
				ret.Add(element.Type.ToString() + "\\");
			} //outer for

			return ret;
		}



		/// <summary>
		/// Add a DCResourceTypes to the collection.
		/// </summary>
		/// <param name="a_value">The DCResourceTypes to add.</param>
		/// <returns>The index at which the new element was inserted.</returns>
		public int Add(DCResourceTypes a_value)
		{
			return this.List.Add(a_value);
		}


		/// <summary>
		/// Insert a DCResourceTypes to the collection at a specific position.
		/// </summary>
		/// <param name="index">The zero-based index at which DCResourceTypes should be inserted.</param>
		/// <param name="value">The DCResourceTypes to insert, cannot be <b>null</b>.</param>
		public void Insert(int index, DCResourceTypes value)
		{
			this.List.Insert(index, value);
		}


		/// <summary>
		/// Determine whether the object is a DCResourceTypes.
		/// </summary>
		/// <param name="value">The object to validate.</param>
		/// <remarks>OnInsert, OnSet, and OnClear and OnValidate are internal methods of 
		/// the inherited CollectionBase class that is called automatically when the user operates 
		/// these methodes. You do not have to take care of calling these methodes in the 
		/// derived class.</remarks>
		protected override void OnValidate(object value)
		{
			// Only the exact type is accepted, not subclasses; a null value throws
			// NullReferenceException here.
			if (value.GetType() != typeof(DCResourceTypes))
				throw new ArgumentException("value must be of type DCResourceTypes.");
		}


		/// <summary>
		/// Clones the collection (implementation of ICloneable).
		/// </summary>
		object System.ICloneable.Clone()
		{
			return this.Clone();
		}


		/// <summary>
		/// Clones the collection.
		/// </summary>
		public DCResourceTypCollection Clone()
		{
			// The copy is deep, because every element is cloned through DCResourceTypes.Clone.
			DCResourceTypCollection applicationSettingsCollectionCopy = new DCResourceTypCollection();
			for (int i = 0; i < this.Count; i ++)
				applicationSettingsCollectionCopy.Add(((DCResourceTypes)this.InnerList[i]).Clone());
			return applicationSettingsCollectionCopy;
		}
	} //DCResourceTypCollection
} //Namespace
