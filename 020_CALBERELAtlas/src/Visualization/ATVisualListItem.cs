using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CALBEREL.Atlas.Connection;
using System.Security.Cryptography;
using System.Web;

namespace CALBEREL.Atlas.Visualization
{
	/// <summary>
	/// IATVisualListItem
	/// </summary>
	[DataContract]
	public class ATVisualListItem : ICloneable, IExtensibleDataObject
	{
		/// <summary>
		/// private backing field for public property Description
		/// </summary>
		[DataMember]
		[JsonIgnore]
		private string description;

		/// <summary>
		/// private backing field for public property Key
		/// </summary>
		[DataMember]
		private string key;

		/// <summary>
		/// private backing field for public property Properties
		/// </summary>
		[DataMember]
		[JsonIgnore]
		private Dictionary<string, string> properties;

		/// <summary>
		/// private backing field for public property Tag
		/// </summary>
		[DataMember]
		[JsonIgnore]
		private string tag;

		/// <summary>
		/// private backing field for public property Value
		/// </summary>
		[DataMember]
		private string value;

		/// <summary>
		/// standard constructor
		/// </summary>
		public ATVisualListItem()
		{
			// Going through the setters turns nulls into empty strings and an empty dictionary, so
			// the getters never return null.
			this.Description = null;
			this.Key = null;
			this.Properties = null;
			this.Tag = null;
			this.Value = null;
			this.Selected = false;
		}

		/// <summary>
		/// parameterized construktor
		/// </summary>
		/// <param name="key">Key string pair</param>
		/// <param name="value">Valuie string pair</param>
		/// <param name="selected">Select flag string pair</param>
		public ATVisualListItem(string key, string value, bool selected) : this()
		{
			this.Key = key;
			this.Value = value;
			this.Selected = selected;
		}

		/// <summary>
		/// parameterized construktor
		/// </summary>
		/// <param name="key">Key guid pair</param>
		/// <param name="value">Valuie string pair</param>
		/// <param name="selected">Select flag string pair</param>
		public ATVisualListItem(Guid key, string value, bool selected) : this()
		{
			this.Key = key.ToString();
			this.Value = value;
			this.Selected = selected;
		}

		/// <summary>
		/// parameterized construktor
		/// </summary>
		/// <param name="key">Key ATGuid pair</param>
		/// <param name="value">Valuie string pair</param>
		/// <param name="selected">Select flag string pair</param>
		public ATVisualListItem(ATGuid key, string value, bool selected) : this()
		{
			this.Key = key.ToString();
			this.Value = value;
			this.Selected = selected;
		}

		/// <summary>
		/// Null encapsulated description string
		/// </summary>
		public string Description
		{
			get
			{
				return this.description;
			}
			set
			{
				// Null is stored as empty and other values are trimmed; the same rule holds for
				// Key, Tag and Value.
				if (value == null)
				{
					this.description = string.Empty;
				}
				else
				{
					this.description = value.Trim();
				}
			}
		}

		/// <summary>
		/// Null encapsulated description string available flag
		/// </summary>
		public bool DescriptionAvailable
		{
			get
			{
				// True only when the trimmed description has visible characters.
				return !string.IsNullOrWhiteSpace(this.description);
			}
		}

		/// <summary>
		/// ExtensionData member of datacontract
		/// </summary>
		[JsonIgnore]
		public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }

		/// <summary>
		/// Null encapsulated key string
		/// </summary>
		public string Key
		{
			get
			{
				return this.key;
			}
			set
			{
				if (value == null)
				{
					this.key = string.Empty;
				}
				else
				{
					this.key = value.Trim();
				}
			}
		}

		/// <summary>
		/// Null encapsulated properties dictionay
		/// </summary>
		public Dictionary<string, string> Properties
		{
			get
			{
				return this.properties;
			}
			set
			{
				if (value == null)
				{
					// Assigning null gives a new empty dictionary, so Clone and other callers can
					// enumerate Properties without a null check.
					this.properties = new Dictionary<string, string>();
				}
				else
				{
					// The given dictionary is kept as is, not copied, so changes made by the
					// caller show through this item.
					this.properties = value;
				}
			}
		}

		/// <summary>
		/// bool Selected flag
		/// </summary>
		[DataMember]
		public bool Selected { get; set; }

		/// <summary>
		/// null encapsulated Tag string
		/// </summary>
		public string Tag
		{
			get
			{
				return this.tag;
			}
			set
			{
				if (value == null)
				{
					this.tag = string.Empty;
				}
				else
				{
					this.tag = value.Trim();
				}
			}
		}

		/// <summary>
		/// null encapsulated value string
		/// </summary>
		public string Value
		{
			get
			{
				return this.value;
			}
			set
			{
				if (value == null)
				{
					this.value = string.Empty;
				}
				else
				{
					this.value = value.Trim();
				}
			}
		}

		/// <summary>
		/// Clone IATVisualListItem
		/// </summary>
		/// <returns>A new instance of IATVisualListItem</returns>
		public object Clone()
		{
			// The clone gets its own Properties dictionary; its keys and values are the same
			// string objects.
			ATVisualListItem item = new ATVisualListItem(this.Key, this.value, this.Selected)
			{
				Description = this.Description,
				Tag = this.Tag,
			};
			foreach (KeyValuePair<string, string> kvProps in this.Properties)
			{
				item.properties.Add(kvProps.Key, kvProps.Value);
			}
			return item;
		}

		/// <summary>
		/// overriden comparison method
		/// </summary>
		/// <param name="obj">to compare object</param>
		/// <returns>result of comparison</returns>
		public override bool Equals(object obj)
		{
			if (obj == this)
			{
				return true;
			}
			if (obj != null && obj is ATVisualListItem)
			{
				// Equality compares the keys themselves, matching the key-based hash code.
				return string.Equals(((ATVisualListItem)obj).Key, this.Key);
			}

			return false;
		}

		/// <summary>
		/// overriden hashcode function
		/// </summary>
		/// <returns>hasscode of Key attribute</returns>
		public override int GetHashCode()
		{
			// Hash depends only on Key; changing Key while the item is inside a hash set or
			// dictionary makes it impossible to find.
			return this.Key.GetHashCode();
		}

		/// <summary>
		/// overriden ToString (returns Value attibute)
		/// </summary>
		/// <returns>Value attibute</returns>
		public override string ToString()
		{
			// Returns the trimmed Value, never null.
			return this.Value;
		}
	}
}
