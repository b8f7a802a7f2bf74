// Stand-in for Add-in Express (AddinExpress.MSO; not served): ribbon tabs, groups, menus, buttons and backstage
// controls as data (caption, id, visibility, children). The host's part: RaiseOnClick on a button (the user clicks
// it; the context is the explorer or inspector window it sits in) and RaiseOnCreate on a dynamic menu (Office asks
// for the menu's content; the handlers fill Controls).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);
    public delegate void ADXRibbonOnClick_EventHandler(object sender, IRibbonControl control);
    public delegate void ADXRibbonCreateMenu_EventHandler(object sender, ADXRibbonCreateMenuEventArgs e);

    [Flags]
    public enum ADXRibbons : long
    {
        msrOutlookMailRead = 1, msrOutlookMailCompose = 2, msrOutlookMeetingRequestRead = 4, msrOutlookMeetingRequestSend = 8,
        msrOutlookAppointment = 16, msrOutlookContact = 32, msrOutlookJournal = 64, msrOutlookTask = 128,
        msrOutlookPostCompose = 256, msrOutlookResponseRead = 512, msrOutlookExplorer = 1024, msrWordDocument = 2048
    }

    public enum ADXRibbonXControlSize { Regular = 0, Large = 1 }

    /// <summary>The control a ribbon callback is about: its id, the window it sits in and its tag.</summary>
    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
        string Tag { get; }
    }

    internal class RibbonControl : IRibbonControl
    {
        public RibbonControl(string a_id, object a_context, string a_tag)
        {
            Id = a_id;
            Context = a_context;
            Tag = a_tag;
        }

        public string Id { get; }
        public object Context { get; }
        public string Tag { get; }
    }

    public class ADXRibbonCreateMenuEventArgs : EventArgs
    {
        public ADXRibbonCreateMenuEventArgs(IRibbonControl a_control, ADXRibbonMenu a_menu)
        {
            Control = a_control;
            Menu = a_menu;
        }

        public IRibbonControl Control { get; }
        public ADXRibbonMenu Menu { get; }

        /// <summary>Adds a control to the menu being built.</summary>
        public void AddControl(ADXRibbonCustomControl a_control) => Menu.Controls.Add(a_control);

        public void Clear() => Menu.Controls.Clear();
    }

    public class ADXRibbonControlCollection : List<ADXRibbonCustomControl>
    {
    }

    /// <summary>What every ribbon control has.</summary>
    public class ADXRibbonCustomControl : Component
    {
        /// <summary>
        /// In this stub, setting a property such as Caption, Visible or Enabled only stores the
        /// value. Add-in Express also has Office refresh the control, so a change made at run time
        /// shows up in the ribbon.
        /// </summary>
        public ADXRibbonCustomControl()
        {
            Controls = new ADXRibbonControlCollection();
            Visible = true;
            Enabled = true;
        }

        public ADXRibbonCustomControl(IContainer container) : this()
        {
            container?.Add(this);
        }

        public string Id { get; set; }
        public string IdMso { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public string ScreenTip { get; set; }
        public string SuperTip { get; set; }
        public string Tag { get; set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public ADXRibbons Ribbons { get; set; }
        public string InsertAfterIdMso { get; set; }
        public string InsertBeforeIdMso { get; set; }
        public ADXRibbonXControlSize Size { get; set; }
        public int Image { get; set; }
        public ImageList ImageList { get; set; }
        public Color ImageTransparentColor { get; set; }
        public Image Glyph { get; set; }
        public ADXRibbonControlCollection Controls { get; }

        public ADXRibbonTab AsRibbonTab => this as ADXRibbonTab;
        public ADXRibbonGroup AsRibbonGroup => this as ADXRibbonGroup;
        public ADXRibbonMenu AsRibbonMenu => this as ADXRibbonMenu;
        public ADXRibbonButton AsRibbonButton => this as ADXRibbonButton;
        public ADXRibbonDialogBoxLauncher AsRibbonDialogBoxLauncher => this as ADXRibbonDialogBoxLauncher;
    }

    public class ADXRibbonTab : ADXRibbonCustomControl
    {
        public ADXRibbonTab() { }
        public ADXRibbonTab(IContainer container) : base(container) { }
        public string Context { get; set; }
    }

    public class ADXRibbonGroup : ADXRibbonCustomControl
    {
        public ADXRibbonGroup() { }
        public ADXRibbonGroup(IContainer container) : base(container) { }
        public ADXRibbonDialogBoxLauncher DialogBoxLauncher { get; set; }
    }

    public class ADXRibbonButton : ADXRibbonCustomControl
    {
        public ADXRibbonButton() { }
        public ADXRibbonButton(IContainer container) : base(container) { }

        public event ADXRibbonOnAction_EventHandler OnClick;

        public bool Pressed { get; set; }
        public bool ToggleButton { get; set; }

        /// <summary>The user clicks the button in the given window.</summary>
        public void RaiseOnClick(object a_context)
        {
            if (ToggleButton)
                Pressed = !Pressed;
            OnClick?.Invoke(this, new RibbonControl(Id, a_context, Tag), Pressed);
        }
    }

    public class ADXRibbonDialogBoxLauncher : ADXRibbonCustomControl
    {
        public ADXRibbonDialogBoxLauncher() { }
        public ADXRibbonDialogBoxLauncher(IContainer container) : base(container) { }

        public event ADXRibbonOnAction_EventHandler OnAction;

        public void RaiseOnAction(object a_context)
        {
            OnAction?.Invoke(this, new RibbonControl(Id, a_context, Tag), false);
        }
    }

    public class ADXRibbonMenu : ADXRibbonCustomControl
    {
        public ADXRibbonMenu() { }
        public ADXRibbonMenu(IContainer container) : base(container) { }

        public event ADXRibbonCreateMenu_EventHandler OnCreate;

        public bool Dynamic { get; set; }

        /// <summary>Office asks a dynamic menu for its content when the user opens it in the given window.</summary>
        public void RaiseOnCreate(object a_context)
        {
            OnCreate?.Invoke(this, new ADXRibbonCreateMenuEventArgs(new RibbonControl(Id, a_context, Tag), this));
        }
    }

    public class ADXRibbonMenuSeparator : ADXRibbonCustomControl
    {
        public ADXRibbonMenuSeparator() { }
        public ADXRibbonMenuSeparator(IContainer container) : base(container) { }
    }

    public class ADXRibbonContextMenu : ADXRibbonCustomControl
    {
        public ADXRibbonContextMenu() { }
        public ADXRibbonContextMenu(IContainer container) : base(container) { }
        public List<string> ContextMenuNames { get; } = new List<string>();
    }

    public class ADXBackstageView : ADXRibbonCustomControl
    {
        public ADXBackstageView() { }
        public ADXBackstageView(IContainer container) : base(container) { }
    }

    public class ADXBackstageFastCommandButton : ADXRibbonCustomControl
    {
        public ADXBackstageFastCommandButton() { }
        public ADXBackstageFastCommandButton(IContainer container) : base(container) { }

        public event ADXRibbonOnClick_EventHandler OnClick;

        public void RaiseOnClick(object a_context)
        {
            OnClick?.Invoke(this, new RibbonControl(Id, a_context, Tag));
        }
    }
}
