/*
 * Shows a topmost dialog near the mouse cursor that lists contacts and their phone endpoints in a
 * tree, and lets the user either call a chosen endpoint or start a search for a contact that has
 * none. The constructor fills the tree from a ContactSearcher fed with the command-line arguments,
 * then selects the first endpoint. Selecting a node swaps the Call and Search buttons, which share
 * one screen position. Clicking a button, pressing Enter or double-clicking acts on the selected
 * node through XPhoneInteractionHandler, and the form closes only when that action reports
 * success.
 */
using Microsoft.Lync.Model;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CALBEREL.Xphone.Skype {
    public class SelectPhoneNumberForm : Form {
        #region Fields

        /// <summary>
        /// Supplies the sorted contacts that BuildTree turns into nodes.
        /// </summary>
        private ContactSearcher m_contactSearcher;
        /// <summary>
        /// Performs the call or search for the selected node and reports success as a bool.
        /// </summary>
        private XPhoneInteractionHandler m_xPhoneInteractionHandler;
        private IContainer components;
        private Button callButton;
        private Button cancelButton;
        private TreeView treeViewNumbers;
        private Button searchButton;

        #endregion Fields


        #region Constructors

        /// <summary>
        /// Order matters here: InitializeComponent creates the buttons before their texts are set,
        /// and it also sets the form size that the cursor positioning relies on. BuildTree runs
        /// only after the searcher has been given the arguments. Selecting the first node raises
        /// AfterSelect, which sets the buttons before the form is shown.
        /// </summary>
        public SelectPhoneNumberForm(String[] a_args) {
            ResX.Culture = LocalizationReader.CultureInfo;
            this.InitializeComponent();
            this.callButton.Text   = ResX.ids_call;
            this.cancelButton.Text = ResX.ids_cancel;
            this.searchButton.Text = ResX.ids_search;
            this.AdjustFormPositionToCursor();
            this.m_xPhoneInteractionHandler = new XPhoneInteractionHandler();
            this.m_contactSearcher = new ContactSearcher();
            this.m_contactSearcher.InitializeLyncClient();
            this.m_contactSearcher.GetPhoneNumbersFromArgs(a_args);
            this.BuildTree();
            this.SelectFirstNode();
            this.treeViewNumbers.ExpandAll();
        }

        #endregion Constructors


        #region Methods

        //Event handlers

        private void CancelButton_Click(object a_sender, EventArgs a_e) {
            try {
                this.Close();
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// The dialog stays open if the call does not succeed, so the user can pick another number.
        /// </summary>
        private void CallButton_Click(object a_sender, EventArgs a_e) {
            try {
                if (this.TryCall()) {
                    this.Close();
                }
            }
            catch (Exception) {
            }
        }

        private void SearchButton_Click(object a_sender, EventArgs a_e) {
            try {
                if (this.TrySearch()) {
                    this.Close();
                }
            }
            catch (Exception) {
            }
        }

        private void TreeViewNumbers_MouseDoubleClick(object a_sender, MouseEventArgs a_e) {
            try {
                if (a_e.Button == MouseButtons.Left) {
                    this.TryCallOrSearchAndClose();
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// KeyPreview lets these keys reach the form even while the tree has focus; unhandled keys
        /// pass through to the focused control.
        /// </summary>
        private void SelectPhoneNumberForm_KeyDown(object a_sender, KeyEventArgs a_e) {
            try {
                switch (a_e.KeyCode) {
                    case Keys.Escape: {
                        this.Close();
                        a_e.Handled = true;
                        break;
                    }
                    case Keys.Space: {
                        // Space clears the selection and disables Call, which leaves nothing to
                        // act on until the user selects again.
                        this.treeViewNumbers.SelectedNode = null;
                        this.callButton.Enabled = false;
                        a_e.Handled = true;
                        break;
                    }
                    case Keys.Enter: {
                        this.TryCallOrSearchAndClose();
                        a_e.Handled = true;
                        break;
                    }
                    default: {
                        a_e.Handled = false;
                        break;
                    }
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Endpoint nodes are the only ones tagged with a ContactEndpointView, and they show Call.
        /// The placeholder child added for a contact without endpoints is found by its text and
        /// shows Search. Any other node, such as a contact row, disables both buttons but keeps
        /// whichever one is visible.
        /// </summary>
        private void TreeViewNumbers_AfterSelect(object a_sender, TreeViewEventArgs a_e) {
            try {
                if (this.treeViewNumbers.SelectedNode != null && this.treeViewNumbers.SelectedNode.Tag != null && this.treeViewNumbers.SelectedNode.Tag is ContactEndpointView) {
                    this.callButton.Visible = true;
                    this.callButton.Enabled = true;
                    this.searchButton.Visible = false;
                }
                else {
                    if (ResX.ids_startXPhoneSearch.Equals(this.treeViewNumbers.SelectedNode.Text)) {
                        this.callButton.Visible = false;
                        this.searchButton.Visible = true;
                        this.searchButton.Enabled = true;
                    }
                    else {
                        this.callButton.Enabled = false;
                        this.searchButton.Enabled = false;
                    }
                }
            }
            catch (Exception) {
            }
        }

        //Private methods

        private void AdjustFormPositionToCursor() {
            try {
                Point cursorPosition = Cursor.Position;

                int desiredLocationX = cursorPosition.X - (this.Width / 2);
                int desiredLocationY = cursorPosition.Y - (this.Height / 2);

                Screen screen = Screen.FromControl(this);
                if (desiredLocationX > 0) {
                    if (screen.Bounds.Width < desiredLocationX + this.Width) {
                        cursorPosition.X = screen.Bounds.Width - this.Width;
                    }
                    else {
                        cursorPosition.X = desiredLocationX;
                    }
                }
                else {
                    cursorPosition.X = 0;
                }

                if (desiredLocationY > 0) {
                    if (screen.Bounds.Height < desiredLocationY + this.Height) {
                        cursorPosition.Y = screen.Bounds.Height - this.Height;
                    }
                    else {
                        cursorPosition.Y = desiredLocationY;
                    }
                }
                else {
                    cursorPosition.Y = 0;
                }

                // StartPosition is Manual, so this location is kept when the form is shown.
                this.Location = cursorPosition;
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Returns true only if a tagged endpoint node is selected and the handler reports that the
        /// call succeeded.
        /// </summary>
        private bool TryCall() {
            ContactEndpointView contactEndpointView;

            if (this.TryGetSelectedContactEndpointView(out contactEndpointView) && contactEndpointView != null) {
                return this.m_xPhoneInteractionHandler.Call(contactEndpointView.Endpoint, false);
            }

            return false;
        }

        /// <summary>
        /// The placeholder node sits under its contact, so the parent node's text, the contact
        /// name, is what gets searched.
        /// </summary>
        private bool TrySearch() {
            if (this.treeViewNumbers.SelectedNode != null) {
                if (this.treeViewNumbers.SelectedNode.Parent != null) {
                    return this.m_xPhoneInteractionHandler.Search(this.treeViewNumbers.SelectedNode.Parent.Text);
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the visible button to decide whether Enter or a double-click means call or search.
        /// If the call fails, it still tries a search when the search button is visible.
        /// </summary>
        private void TryCallOrSearchAndClose() {
            if (this.callButton.Visible) {
                if (this.TryCall()) {
                    this.Close();
                    return;
                }
            }

            if (this.searchButton.Visible) {
                if (this.TrySearch()) {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Returns false with a null result when nothing is selected or the selected node is not an
        /// endpoint; any exception leaves the result at false.
        /// </summary>
        private bool TryGetSelectedContactEndpointView(out ContactEndpointView a_contactEndpointView) {
            a_contactEndpointView = null;
            var returnValue = false;

            try {
                if (this.treeViewNumbers.SelectedNode == null) {
                    return returnValue;
                }
                else {
                    if (this.treeViewNumbers.SelectedNode.Tag is ContactEndpointView) {
                        returnValue = true;
                        a_contactEndpointView = (ContactEndpointView)this.treeViewNumbers.SelectedNode.Tag;
                    }
                }
            }
            catch (Exception) {
            }

            return returnValue;
        }

        /// <summary>
        /// Selects the first child of the first contact, which is either its first endpoint or its
        /// search placeholder. When the tree is empty or the first contact has no children, nothing
        /// is selected and both buttons keep their designer state.
        /// </summary>
        private void SelectFirstNode() {
            try {
                if (this.treeViewNumbers.Nodes.Count != 0) {
                    if (this.treeViewNumbers.Nodes[0] != null) {
                        if (this.treeViewNumbers.Nodes[0].Nodes.Count != 0) {
                            this.treeViewNumbers.SelectedNode = this.treeViewNumbers.Nodes[0].Nodes[0];
                            this.treeViewNumbers.Select();
                        }
                    }
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Builds two levels: one root node per contact, with one child per endpoint tagged with
        /// its view. A contact with zero endpoints gets a single untagged child, which AfterSelect
        /// and TrySearch recognise as the search entry.
        /// </summary>
        private void BuildTree() {
            try {
                this.treeViewNumbers.Nodes.Clear();
                List<SkypeContact> skypeContacts = this.m_contactSearcher.GetSortedContactList();
                foreach (var contact in skypeContacts) {
                    var parentNode = this.treeViewNumbers.Nodes.Add(contact.ContactName);
                    contact.ForEachEndpoint((ContactEndpoint endpoint) => {
                        var endpointView = new ContactEndpointView(endpoint);
                        parentNode.Nodes.Add(endpointView.EndpointDisplayString).Tag = endpointView;
                    });
                    if (contact.EndpointCount() == 0) {
                        parentNode.Nodes.Add(ResX.ids_startXPhoneSearch);
                    }
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Disposes designer components only on explicit disposal, not when finalizing.
        /// </summary>
        protected override void Dispose(Boolean disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Call and Search share location (12,155), so only one is visible at a time. KeyPreview
        /// routes keystrokes to the form's KeyDown first, and TopMost keeps the dialog above other
        /// windows.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectPhoneNumberForm));
            this.callButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.treeViewNumbers = new System.Windows.Forms.TreeView();
            this.searchButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // callButton
            this.callButton.Anchor = ((AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
            this.callButton.Enabled = false;
            this.callButton.Location = new System.Drawing.Point(12, 155);
            this.callButton.Name = "callButton";
            this.callButton.Size = new System.Drawing.Size(100, 23);
            this.callButton.TabIndex = 1;
            this.callButton.Text = "";
            this.callButton.UseVisualStyleBackColor = true;
            this.callButton.Click += CallButton_Click;
            // cancelButton
            this.cancelButton.Anchor = ((AnchorStyles)(AnchorStyles.Right));
            this.cancelButton.Location = new Point(124, 155);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(100, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += CancelButton_Click;
            // treeViewNumbers
            this.treeViewNumbers.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.treeViewNumbers.Location = new Point(12, 12);
            this.treeViewNumbers.Name = "treeViewNumbers";
            this.treeViewNumbers.Size = new Size(210, 137);
            this.treeViewNumbers.TabIndex = 3;
            this.treeViewNumbers.AfterSelect += TreeViewNumbers_AfterSelect;
            this.treeViewNumbers.MouseDoubleClick += TreeViewNumbers_MouseDoubleClick;
            // searchButton
            this.searchButton.Location = new System.Drawing.Point(12, 155);
            this.searchButton.Name = "searchButton";
            this.searchButton.Size = new Size(100, 23);
            this.searchButton.TabIndex = 4;
            this.searchButton.Text = "";
            this.searchButton.UseVisualStyleBackColor = true;
            this.searchButton.Visible = false;
            this.searchButton.Click += SearchButton_Click;
            // SelectPhoneNumberForm
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(236, 190);
            this.Controls.Add(this.searchButton);
            this.Controls.Add(this.treeViewNumbers);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.callButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectPhoneNumberForm";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "XPhone Connect";
            this.TopMost = true;
            this.KeyDown += SelectPhoneNumberForm_KeyDown;
            this.ResumeLayout(false);
        }

        #endregion Methods
    }

    namespace Properties {
        /// <summary>
        /// Exposes application settings through one shared instance.
        /// </summary>
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.8.0.0")]
        internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
            /// <summary>
            /// Wrapping the instance with Synchronized makes access to its settings thread-safe.
            /// </summary>
            private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

            public static Settings Default {
                get {
                    return defaultInstance;
                }
            }
        }
    }
}
