/*
 * Reads and writes the mailbox's category list as XML. Bind loads the "CategoryList" user
 * configuration of the calendar folder, parses its XmlData, and wraps each category element in a
 * Category. Categories can then be edited as an ordinary list, and Update swaps the category
 * elements in the kept XML for those in the list and saves the bytes back. Category reads name,
 * color and shortcut straight from its element's attributes, so loaded and newly created
 * categories are written out alike.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using CALBEREL.Atlas.Log;
using Microsoft.Exchange.WebServices.Data;

namespace CALBEREL.Atlas.EWS.CategorySync
{
    /// <summary>
    /// Color index of a category in the master category list (-1 = none).
    /// </summary>
    public enum CategoryColor
    {
        None = -1, Red, Orange, Peach, Yellow, Green, Teal, Olive, Blue, Purple, Maroon, Steel, DarkSteel, Gray, DarkGray,
        Black, DarkRed, DarkOrange, DarkPeach, DarkYellow, DarkGreen, DarkTeal, DarkOlive, DarkBlue, DarkPurple, DarkMaroon
    }

    /// <summary>
    /// Keyboard shortcut of a category (0 = none, 1 = Ctrl+F2 ... 11 = Ctrl+F12).
    /// </summary>
    public enum CategoryKeyboardShortcut
    {
        None, CtrlF2, CtrlF3, CtrlF4, CtrlF5, CtrlF6, CtrlF7, CtrlF8, CtrlF9, CtrlF10, CtrlF11, CtrlF12
    }

    /// <summary>
    /// One category element of the master category list.
    /// </summary>
    public class Category : EWSCategoryXMLFunctions
    {
        /// <summary>
        /// Both storage and output: for a loaded category this is the element inside the list's XML
        /// itself, and Update writes exactly this element.
        /// </summary>
        internal readonly XElement m_element;

        internal Category(XElement a_element)
        {
            m_element = a_element;
        }

        public Category(string a_name, CategoryColor a_color, CategoryKeyboardShortcut a_keyboardShortcut)
        {
            // The guid attribute is written lowercase in braces, for example
            // "{0f8fad5b-d9cb-469f-a165-70867728950e}".
            m_element = new XElement(XName.Get(TagCategory, Default_Namespace),
                new XAttribute(AttributeName, a_name),
                new XAttribute(AttributeColor, (int)a_color),
                new XAttribute(AttributekeyboardShortcut, (int)a_keyboardShortcut),
                new XAttribute(AttributeGuid, $"{{{Guid.NewGuid().ToString().ToLower()}}}"));
        }

        public string Name => (string)m_element.Attribute(AttributeName);

        /// <summary>
        /// A missing color attribute gives -1, that is None, and 3 gives Yellow. A number outside
        /// the enum still casts without error.
        /// </summary>
        public CategoryColor Color => (CategoryColor)((int?)m_element.Attribute(AttributeColor) ?? -1);

        public CategoryKeyboardShortcut KeyboardShortcut => (CategoryKeyboardShortcut)((int?)m_element.Attribute(AttributekeyboardShortcut) ?? 0);

        public string ToDisplayString()
        {
            return string.Join(Environment.NewLine, m_element.Attributes().Select(a => $"   {a.Name.LocalName}: {a.Value}"));
        }
    }

    /// <summary>
    /// The mailbox's master category list: the user configuration "CategoryList" of the calendar folder.
    /// </summary>
    public class MasterCategoryList : EWSCategoryXMLFunctions
    {
        private readonly UserConfiguration m_configuration;
        private readonly XElement m_xml;

        protected MasterCategoryList(UserConfiguration a_configuration, XElement a_xml)
        {
            m_configuration = a_configuration;
            m_xml = a_xml;
            // Matching is by local name only, so the namespace is ignored. Other child elements
            // stay in m_xml and survive Update.
            Categories = a_xml.Elements().Where(e => e.Name.LocalName == TagCategory).Select(e => new Category(e)).ToList();
        }

        public List<Category> Categories { get; }

        public static MasterCategoryList Bind(ExchangeService a_service, IATLog a_logger)
        {
            UserConfiguration configuration = UserConfiguration.Bind(a_service, "CategoryList", WellKnownFolderName.Calendar, UserConfigurationProperties.XmlData);
            // The byte order mark decides the encoding when present; otherwise the data is read as
            // UTF-8.
            using (var reader = new StreamReader(new MemoryStream(configuration.XmlData), Encoding.UTF8, true))
            {
                return new MasterCategoryList(configuration, XElement.Parse(reader.ReadToEnd()));
            }
        }

        /// <summary>
        /// Writes the categories back to the mailbox.
        /// </summary>
        public void Update(IATLog a_logger)
        {
            // Removal must come first: the loaded elements then have no parent, so Add puts back
            // these same objects instead of copies. Categories dropped from the list disappear,
            // and list order becomes element order after any non-category children.
            m_xml.Elements().Where(e => e.Name.LocalName == TagCategory).Remove();
            m_xml.Add(Categories.Select(c => c.m_element));
            // Written unindented. Encoding.UTF8.GetBytes adds no byte order mark.
            m_configuration.XmlData = Encoding.UTF8.GetBytes(m_xml.ToString(SaveOptions.DisableFormatting));
            m_configuration.Update();
        }
    }
}
