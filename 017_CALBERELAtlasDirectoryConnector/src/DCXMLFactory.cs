/*
 * Saves a connector configuration (DCConfigShuttle) to an XML file and loads it back.
 * ExportShuttle2XML opens the file and OutStream writes the elements in a fixed order: Version,
 * TimeStamp, GeneralConfig, TimeProperties, Resourcen, SpecialConfigStrings. ImportXMLFile opens
 * the file and InStream reads the elements back in that same order, calling FillResourceTypes once
 * for each resource element. Most fields are read with ReadElementString(name), which expects that
 * named element next, so the writer and the reader must keep the same element order.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;

namespace CALBEREL.Atlas.DirectoryConnector
{
	/// <summary>
	/// Reads and writes connector configurations as XML files.
	/// </summary>
	public class DCXMLFactory
	{
		/// <summary>
		/// The class has only static members, so the private constructor keeps it from being
		/// created.
		/// </summary>
		private DCXMLFactory()
		{}

		/// <summary>
		/// Reads one resource type with its mappings from the stream.
		/// </summary>
		/// <param name="a_stream">Reader positioned on the resource type element</param>
		/// <returns>Resource type with its mappings</returns>
		static private DCResourceTypes FillResourceTypes(XmlTextReader a_stream) 
		{
			DCResourceTypes ret = null;
			// The reader is on the resource element's start tag, and its name, such as "Line", is
			// the enum name that OutStream wrote for the resource type.
			switch (a_stream.Name) 
			{
				case "Line"      : ret = new DCResourceTypes(DCResource.DCResourceType.Line);      break;
				case "OE"        : ret = new DCResourceTypes(DCResource.DCResourceType.OE);        break;
				case "Person"    : ret = new DCResourceTypes(DCResource.DCResourceType.Person);    break;
				case "DialParam" : ret = new DCResourceTypes(DCResource.DCResourceType.DialParam); break;
				case "PBX"       : ret = new DCResourceTypes(DCResource.DCResourceType.PBX);       break;
			}
			ret.Mappings = new DCMappingElementCollection();
			// An empty resource element such as <Line /> has no child nodes, so the method reads
			// past it and returns the type with an empty mapping list.
			if (a_stream.IsEmptyElement)
			{
				a_stream.Read();
				return ret;
			}
			a_stream.Read(); //Read over its name
			// This is the depth of the first child node; the loop ends when the reader reaches the
			// resource's end tag, which sits one level higher.
			int subtreeDepth = a_stream.Depth;
			while (a_stream.Depth >= subtreeDepth) 
			{
				// Whitespace and text nodes have empty names and are skipped. A mapping element's
				// name is taken as its AtlasName.
				if (a_stream.Name.Length > 0) 
				{
					DCMappingElement element1 = new DCMappingElement();
					element1.AtlasName = a_stream.Name;
					a_stream.Read();
					// The six values must come in the order OutStream writes them: Default, Flags,
					// Len, Sequence, Source, Start. ReadElementString skips whitespace before each
					// one.
					element1.Default  = a_stream.ReadElementString("Default");
					element1.Flags    = (DCResource.DCResourceFlags)Convert.ToInt32(a_stream.ReadElementString("Flags"));
					element1.Len      = Convert.ToInt32(a_stream.ReadElementString("Len"));
					element1.Sequence = Convert.ToInt32(a_stream.ReadElementString("Sequence"));
					element1.Source   = a_stream.ReadElementString("Source");
					element1.Start    = Convert.ToInt32(a_stream.ReadElementString("Start"));
					ret.Mappings.Add(element1);
					// This consumes the mapping's end tag; the Read below then moves the reader on
					// to the next sibling.
					a_stream.ReadEndElement();
				}
				a_stream.Read();
			}
			// This consumes the resource's end tag, so the caller's loop continues after this
			// resource.
			a_stream.ReadEndElement();
			return ret;
		}

		/// <summary>
		/// Import a Connector from a XML-File
		/// </summary>
		/// <param name="a_fileName"></param>
		/// <returns></returns>
		static public DCConfigShuttle ImportXMLFile(string a_fileName) 
		{
			using (System.IO.FileStream inFS = new System.IO.FileStream(a_fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
			{
				using (XmlTextReader inStream = new System.Xml.XmlTextReader(inFS))
				{
					// With no resolver, external resources that the document refers to are not
					// loaded.
					inStream.XmlResolver = null;
					return DCXMLFactory.InStream(inStream);
				} // XMLReader
			} // FileStream
		} //ImportXMLFile

		/// <summary>
		/// Reads a connector configuration from the stream.
		/// </summary>
		/// <param name="a_stream">Reader on the XML document</param>
		static private DCConfigShuttle InStream(XmlTextReader a_stream) 
		{
            DCConfigShuttle cs = new DCConfigShuttle();
			try 
			{
				a_stream.ReadStartElement("DCConfigShuttle");
				cs.Version = a_stream.ReadElementString("Version");
				// The time stamp is read only to move past it; its value is not used.
				string timeStamp = a_stream.ReadElementString("TimeStamp");
				a_stream.ReadStartElement("GeneralConfig");
				cs.ConfigAssemblyname = a_stream.ReadElementString("ConfigAssemblyname");
				cs.ConfigWizzardAssemblyName = a_stream.ReadElementString("ConfigWizzardAssemblyName");
				
				int inHelp     = Convert.ToInt32(a_stream.ReadElementString("CreationFlags"));
				cs.CreationFlags = (DCResource.DCCreationFlags) inHelp;

				cs.CyclesBeforeDelete = Convert.ToInt32(a_stream.ReadElementString("CyclesBeforeDelete"));
				// DataOriginDescription is optional. MoveToContent skips whitespace so that the
				// name check sees the next element.
				a_stream.MoveToContent();
				if (a_stream.Name == "DataOriginDescription")
				{
					cs.DataOriginDescription = a_stream.ReadElementString("DataOriginDescription");
				}
				cs.Description = a_stream.ReadElementString("Description");
				cs.DisplayName = a_stream.ReadElementString("DisplayName");
				cs.DisplayNameTyp = a_stream.ReadElementString("DisplayNameTyp");
				string guid = a_stream.ReadElementString("Guid");
				cs.Guid = new ATGuid(guid);
				// When the stored guid is empty, the connector gets a new guid on import.
				if (cs.Guid.IsEmptyGuid) 
				{
					cs.Guid = ATGuid.NewGuid();
				}
				cs.PreliminaryGuid = new ATGuid(a_stream.ReadElementString("PreliminaryGuid"));
				cs.SmartClientName = a_stream.ReadElementString("SmartClientName");
				cs.Typ = a_stream.ReadElementString("Typ");
				a_stream.ReadEndElement();

				a_stream.ReadStartElement("TimeProperties");
				// A single string in the form days\start\end\lags; DCTimeProperties(string) throws
				// ArgumentException when the format is wrong.
				DCTimeProperties tp = new DCTimeProperties(a_stream.ReadElementString("TimeProperties"));
				cs.TimeProperties = tp;
				cs.Active = false;
				//check if schedulling is active on at least one day
				for (int i = 0; i < cs.TimeProperties.DaysOfWeek.Count; i++)
				{
					// Active is true if at least one day is active; for example, seven days stored
					// as "False" leave it false.
					cs.Active |= cs.TimeProperties.DaysOfWeek[i].Active;
				}
				a_stream.ReadEndElement();

				a_stream.MoveToContent();
				// This must be checked before ReadStartElement: for <Resourcen/> that call
				// consumes the whole element, and no end tag remains to read.
				bool noResources = a_stream.IsEmptyElement;
				a_stream.ReadStartElement("Resourcen");
				// Each child element is passed to FillResourceTypes, which leaves the reader after
				// that resource. Reaching the Resourcen end tag stops the loop.
				while (!noResources && a_stream.Read()) 
				{
					if (a_stream.NodeType == XmlNodeType.Element)
					{
						DCResourceTypes actual = FillResourceTypes(a_stream);
						cs.Resources.Add(actual);
					}
					if (a_stream.NodeType == XmlNodeType.EndElement)
					{
						break;
					}
				}
				if (!noResources)
				{
					a_stream.ReadEndElement();
				}

				a_stream.Read(); //To avoid wide diffs to before
				a_stream.MoveToContent();
				bool noConfigStrings = a_stream.IsEmptyElement;
				a_stream.ReadStartElement("SpecialConfigStrings");
				if (!noConfigStrings)
				{
					a_stream.Read(); //To avoid wide diffs to before
				}
				// ReadElementString() reads an element of any name, so only the order of the
				// strings is kept. The Read after each one steps over the node between elements,
				// such as the writer's indentation whitespace.
				while (a_stream.NodeType == XmlNodeType.Element)
				{
					string anonString = a_stream.ReadElementString();
					cs.AnonymousConfigString.Add(anonString);
					a_stream.Read();
				}
				if (!noConfigStrings)
				{
					a_stream.ReadEndElement();
				}
				a_stream.Read();
				a_stream.ReadEndElement();
			} //try
			catch (Exception e)
			{
				// The error is sent to the syslog through Debug (only when syslog is switched on)
				// and is then rethrown with its original stack.
				Debug.WriteLine(String.Format("Error reading connector config from file. Message: {0}",e.Message));
				throw;
			}
			return cs;
		}

		public static void ExportShuttle2XML(DCConfigShuttle a_shuttle, string a_fileName)
		{
			using (System.IO.FileStream outFs = new System.IO.FileStream(a_fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
			{
				// Encoding.Unicode writes the file as UTF-16.
				using (XmlTextWriter w1 = new XmlTextWriter(outFs, System.Text.Encoding.Unicode))
				{
					w1.Formatting = System.Xml.Formatting.Indented;
					w1.WriteStartDocument();
					DCXMLFactory.OutStream(a_shuttle, w1);
					w1.WriteEndDocument();
				} // XMLWriter
			} // FileStream
		}

		/// <summary>
		/// Writes one element with a text value.
		/// </summary>
		/// <param name="theStream">Writer to write to</param>
		/// <param name="key">Name of the element</param>
		/// <param name="value">Text of the element</param>
		static private void WriteXMLElement(XmlTextWriter theStream, string key, string value) 
		{
			theStream.WriteStartElement(key);
			theStream.WriteString(value);
			theStream.WriteEndElement();
		} //WriteXMLElement


		/// <summary>
		/// Writes a connector configuration to the stream.
		/// </summary>
		/// <param name="a_cs">Configuration to write</param>
		/// <param name="a_stream">Writer to write to</param>
		static private void OutStream(DCConfigShuttle a_cs, XmlTextWriter a_stream) 
		{
			a_stream.WriteStartElement("DCConfigShuttle");
			WriteXMLElement(a_stream, "Version", a_cs.Version);
            // The local time, in the current culture's long formats; the reader ignores this
            // value.
            WriteXMLElement(a_stream, "TimeStamp", String.Format(@"{0} - {1}", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString()));
			a_stream.WriteStartElement("GeneralConfig");
			WriteXMLElement(a_stream, "ConfigAssemblyname", a_cs.ConfigAssemblyname);
			WriteXMLElement(a_stream, "ConfigWizzardAssemblyName", a_cs.ConfigWizzardAssemblyName);
			WriteXMLElement(a_stream, "CreationFlags", ((int)a_cs.CreationFlags).ToString());
			WriteXMLElement(a_stream, "CyclesBeforeDelete", a_cs.CyclesBeforeDelete.ToString());
			WriteXMLElement(a_stream, "DataOriginDescription", a_cs.DataOriginDescription);
			WriteXMLElement(a_stream, "Description", a_cs.Description);
			WriteXMLElement(a_stream, "DisplayName", a_cs.DisplayName);
			WriteXMLElement(a_stream, "DisplayNameTyp", a_cs.DisplayNameTyp);
			WriteXMLElement(a_stream, "Guid", a_cs.Guid.ToString());
			WriteXMLElement(a_stream, "PreliminaryGuid", a_cs.PreliminaryGuid.ToString());
			WriteXMLElement(a_stream, "SmartClientName", a_cs.SmartClientName);
			WriteXMLElement(a_stream, "Typ", a_cs.Typ);
			a_stream.WriteEndElement();

			a_stream.WriteStartElement("TimeProperties");
			WriteXMLElement(a_stream, "TimeProperties", a_cs.TimeProperties.ToString());
			a_stream.WriteEndElement();

			a_stream.WriteStartElement("Resourcen");
			for (int outerLoop = 0; outerLoop < a_cs.Resources.Count; outerLoop++)
			{
				DCResourceTypes actual = a_cs.Resources[outerLoop];
				a_stream.WriteStartElement(actual.Type.ToString());
				for (int innerLoop = 0; innerLoop < actual.Mappings.Count; innerLoop++)
				{
					// AtlasName becomes the element name, and FillResourceTypes takes it back from
					// that name.
					a_stream.WriteStartElement(actual.Mappings[innerLoop].AtlasName);
					WriteXMLElement(a_stream, "Default",  actual.Mappings[innerLoop].Default);
					WriteXMLElement(a_stream, "Flags",    ((int)actual.Mappings[innerLoop].Flags).ToString());
					WriteXMLElement(a_stream, "Len",      actual.Mappings[innerLoop].Len.ToString());
					WriteXMLElement(a_stream, "Sequence", actual.Mappings[innerLoop].Sequence.ToString());
					WriteXMLElement(a_stream, "Source",   actual.Mappings[innerLoop].Source);
					WriteXMLElement(a_stream, "Start",    actual.Mappings[innerLoop].Start.ToString());
					a_stream.WriteEndElement();
				}
				a_stream.WriteEndElement();
			}
			a_stream.WriteEndElement();

			a_stream.WriteStartElement("SpecialConfigStrings");
			for (int under = 0; under < a_cs.AnonymousConfigString.Count; under++)
			{
				// The names are made from Typ and a three-digit index; for example, Typ "AD" and
				// index 7 give "ACSAD-007". The reader ignores these names and keeps the list
				// order.
				WriteXMLElement(a_stream, String.Format(@"ACS{0}-{1:000}", a_cs.Typ,under) , a_cs.AnonymousConfigString[under]);
			}
			a_stream.WriteEndElement();
			// This closes the DCConfigShuttle root element opened at the start of OutStream.
			a_stream.WriteEndElement();
		} //OutStream
	} //DCXMLFactory
} //Namespace
