/*
 * Exposes an expander control to UI Automation as a Group element whose name, help text and
 * children come from the owner's header and expanded state, and which answers the ExpandCollapse
 * pattern itself. Name and help text first use explicitly set AutomationProperties values, then
 * fall back to the header text obtained from the owner. The automation child list always includes
 * the header button and includes the content part only while the expander is open. The two public
 * Notify methods do not detect changes themselves: the owner must call them after its expanded
 * state or header changes, so that clients receive the new state, name and help text.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// Implements IExpandCollapseProvider directly so GetPattern can return this peer; the provider
    /// members read and write the owner's IsExpanded, so the state has a single source.
    /// </summary>
    public class XExpanderAutomationPeer : ExpanderAutomationPeer, IExpandCollapseProvider
    {
        /// <summary>
        /// Kept typed as XExpander, unlike the base Owner, so GetHeaderText, Template and
        /// IsExpanded are reachable without casts.
        /// </summary>
        private readonly XExpander m_owner;

        public XExpanderAutomationPeer(XExpander owner) : base(owner)
        {
            m_owner = owner;
        }

        protected override string GetClassNameCore()
        {
            return "XExpander";
        }

        /// <summary>
        /// Precedence is an explicit name that is not blank, then the header text if it is not null
        /// or empty, then the literal "Expander". Any exception also yields "Expander", so the
        /// element always has a name. A header made only of spaces is still returned, because only
        /// the explicit name is checked for whitespace.
        /// </summary>
        protected override string GetNameCore()
        {
            try
            {
                // 1. Prüfe ob explizite AutomationProperties.Name gesetzt ist
                var explicitName = AutomationProperties.GetName(m_owner);
                if (!string.IsNullOrWhiteSpace(explicitName))
                {
                    return explicitName;
                }

                // 2. Extrahiere Text aus Header-Content (robust)
                var headerText = m_owner.GetHeaderText();
                if (!string.IsNullOrEmpty(headerText))
                {
                    return headerText;
                }

                // 3. Fallback auf "Expander" wenn gar nichts gefunden wird
                return "Expander";
            }
            catch (Exception)
            {
                return "Expander";
            }
        }

        /// <summary>
        /// Unless an explicit help text is set, the header text and a short localized state word
        /// are placed into the ScreenReader_XExpanderHelp format. If a lookup or the formatting
        /// throws, the format resource is returned as it stands.
        /// </summary>
        protected override string GetHelpTextCore()
        {
            try
            {
                // 1. Prüfe ob explizite AutomationProperties.HelpText gesetzt ist
                var explicitHelpText = AutomationProperties.GetHelpText(m_owner);
                if (!string.IsNullOrWhiteSpace(explicitHelpText))
                {
                    return explicitHelpText;
                }

                // 2. Automatisch generierter HelpText
                var headerText = m_owner.GetHeaderText();
                var currentState = m_owner.IsExpanded ? Resource.ScreenReader_XExpanderExpanded_Short : Resource.ScreenReader_XExpanderCollapsed_Short;
                return string.Format(Resource.ScreenReader_XExpanderHelp, headerText, currentState);
            }
            catch (Exception)
            {
                return Resource.ScreenReader_XExpanderHelp;
            }
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Group;
        }

        /// <summary>
        /// ApplyTemplate runs first because the named template parts exist only once the template
        /// is applied; without it, FindName finds nothing on an expander that has no template yet.
        /// If anything throws, the list keeps whatever peers were added before the failure.
        /// </summary>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            var children = new List<AutomationPeer>();
            try
            {
                m_owner.ApplyTemplate();
                
                // Finde den Header-Button
                var headerButton = m_owner.Template?.FindName("ExpanderButton", m_owner) as UIElement;
                if (headerButton != null)
                { 
                    var buttonPeer = UIElementAutomationPeer.CreatePeerForElement(headerButton);
                    if (buttonPeer != null)
                    {
                        children.Add(buttonPeer);
                    }
                }

                // Content nur hinzufügen wenn Expander geöffnet ist
                if (m_owner.IsExpanded)
                {
                    // The content part joins the children only while expanded, so collapsed
                    // content stays out of the automation tree.
                    var contentElement = m_owner.Template?.FindName("Content", m_owner) as UIElement;
                    if (contentElement != null)
                    {
                        var contentPeer = UIElementAutomationPeer.CreatePeerForElement(contentElement);
                        if (contentPeer != null)
                        {
                            children.Add(contentPeer);
                        }
                    }
                }
            }
            catch
            {
                // Bei Fehlern leere Liste
            }
            return children;
        }

        protected override bool IsControlElementCore()
        {
            return true;
        }

        protected override bool IsContentElementCore()
        {
            return true;
        }

        /// <summary>
        /// Returning this for ExpandCollapse routes the pattern to the explicit interface members
        /// below instead of the base peer's own provider.
        /// </summary>
        public override object GetPattern(PatternInterface patternInterface)
        {
            if (patternInterface == PatternInterface.ExpandCollapse)
            {
                return this;
            }
            return base.GetPattern(patternInterface);
        }

        // Manuelle Notification für Expand/Collapse-Änderungen
        public void NotifyExpandCollapseStateChanged()
        {
            try
            {
                // The old value is derived as the inverse of the current state. With IsExpanded
                // true, the event reports Collapsed to Expanded; with false, it reports Expanded
                // to Collapsed. The method is therefore meant to be called after the state has
                // changed.
                RaisePropertyChangedEvent(
                    ExpandCollapsePatternIdentifiers.ExpandCollapseStateProperty,
                    m_owner.IsExpanded ? ExpandCollapseState.Collapsed : ExpandCollapseState.Expanded,
                    m_owner.IsExpanded ? ExpandCollapseState.Expanded : ExpandCollapseState.Collapsed);
                
                // HelpText muss auch aktualisiert werden, da es den Zustand enthält
                RaisePropertyChangedEvent(
                    AutomationElementIdentifiers.HelpTextProperty,
                    string.Empty, // oldValue
                    GetHelpTextCore()); // newValue
            }
            catch (Exception)
            {
                // Notification-Fehler ignorieren
            }
        }

        // Manuelle Notification für Name (Header-Text) Änderungen
        public void NotifyHeaderChanged()
        {
            try
            {
                // Name-Property hat möglicherweise neuen Wert vom Header
                var newName = GetNameCore();
                // The name is read again through GetNameCore, so an explicit
                // AutomationProperties.Name still wins over a new header; the old value is sent as
                // an empty string. Help text follows because it embeds the header text.
                RaisePropertyChangedEvent(
                    AutomationElementIdentifiers.NameProperty,
                    string.Empty, // oldValue
                    newName); // newValue
                
                // HelpText kann sich auch ändern, da er den Header-Text enthält
                RaisePropertyChangedEvent(
                    AutomationElementIdentifiers.HelpTextProperty,
                    string.Empty, // oldValue
                    GetHelpTextCore()); // newValue
            }
            catch (Exception)
            {
                // Notification-Fehler ignorieren
            }
        }

        // IExpandCollapseProvider Implementation
        ExpandCollapseState IExpandCollapseProvider.ExpandCollapseState
        {
            get { return m_owner.IsExpanded ? ExpandCollapseState.Expanded : ExpandCollapseState.Collapsed; }
        }

        /// <summary>
        /// IsExpanded is assigned only when it differs, so Collapse on a collapsed expander changes
        /// nothing; Expand below mirrors this.
        /// </summary>
        void IExpandCollapseProvider.Collapse()
        {
            if (m_owner.IsExpanded)
            {
                m_owner.IsExpanded = false;
            }
        }

        void IExpandCollapseProvider.Expand()
        {
            if (!m_owner.IsExpanded)
            {
                m_owner.IsExpanded = true;
            }
        }
    }
}
