/*
 * A dialog for keeping a list of standard stamp annotation texts. It loads the list through Util
 * and lets the user add, edit, delete and reorder entries by drag and drop. After each change it
 * saves the whole list with Util.SaveStandardStampAnnotations. Two table layout panels sit at the
 * same spot, and ChangeFormMode swaps the list panel for the editor panel, resizing the client
 * area and restoring the saved size on return. Each item's Tag holds a StandardStampAnnotation
 * whose QuerySenderDetails event is answered from the Sender properties. The Shown handler
 * compares those properties to an empty string, so they need values before the form is shown.
 */
using System;
using System.Windows.Forms;

using CALBEREL.XpFaxViewDotNet.Annotations;

namespace CALBEREL.XpFaxViewDotNet
{
	public class FormStampAnnotations : CALBEREL.XpFaxViewDotNet.Forms.FormTip
	{
		#region Enums

		/// <summary>
		/// Default shows the list; Edit and New both show the editor and differ only in its heading
		/// and starting text.
		/// </summary>
		private enum FormModes
		{
			Default,
			Edit,
			New
		}

		#endregion

		#region Fields

		/// <summary>
		/// Client size saved when leaving Default and restored when returning; Empty until the
		/// first switch.
		/// </summary>
		private System.Drawing.Size formClientSize;
		private FormModes formMode;
		/// <summary>
		/// Count of trailing spaces that Add and Change append to every item's text; set in the
		/// Load handler before any saved item is added.
		/// </summary>
		private int numberOfSpaces;

		private System.ComponentModel.IContainer components = null;
		private Label labelStampAnnotations;
		private Button buttonNew;
		private Button buttonEdit;
		private Button buttonDelete;
		private PictureBox pictureBoxStampAnnotation;
		private ListView listView;
		private ColumnHeader columnHeader;
		private TableLayoutPanel tableLayoutPanelEditNew;
		private Button buttonCancel;
		private Button buttonOK;
		private LinkLabel linkLabelEditNewPlaceholderSenderName;
		private LinkLabel linkLabelEditNewPlaceholderSenderCompany;
		private TextBox textBoxEditNew;
		private Label labelEditNewPlaceholder;
		private Label labelEditNew;
		private TableLayoutPanel tableLayoutPanelStampAnnotations;
		private FlowLayoutPanel flowLayoutPanelEditNewPlaceholder;
		private LinkLabel linkLabelEditNewPlaceholderSenderPhone;
		private LinkLabel linkLabelEditNewPlaceholderSenderFax;
		private LinkLabel linkLabelEditNewPlaceholderSenderEMail;
		private LinkLabel linkLabelEditNewPlaceholderDate;
		private LinkLabel linkLabelEditNewPlaceholderTime;

		#endregion

		#region Constructors

		public FormStampAnnotations()
		{
			InitializeComponent();

			formClientSize = System.Drawing.Size.Empty;
			formMode       = FormModes.Default;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Handed to each annotation by standardStampAnnotation_QuerySenderDetails and shown in the
		/// placeholder links.
		/// </summary>
		public String SenderCompany { get; set; }
		public String SenderEMail   { get; set; }
		public String SenderFax     { get; set; }
		public String SenderName    { get; set; }
		public String SenderPhone   { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// The item text is the annotation's ToString plus numberOfSpaces spaces, e.g. "Paid" with
		/// 4 gives "Paid    ". When select is true, other selections are cleared so only the new
		/// item is selected.
		/// </summary>
		private void Add(String text, Boolean select)
		{
			StandardStampAnnotation standardStampAnnotation = new StandardStampAnnotation(text);

			standardStampAnnotation.QuerySenderDetails += new
				StandardStampAnnotation.QuerySenderDetailsHandler(standardStampAnnotation_QuerySenderDetails);

			String item = standardStampAnnotation.ToString();

			System.Text.StringBuilder sb = new System.Text.StringBuilder(item.Length + numberOfSpaces);
			sb.Append(item);
			sb.Append(new String(' ', numberOfSpaces));

			ListViewItem listViewItem = new ListViewItem(sb.ToString());
			listViewItem.Tag = standardStampAnnotation;

			listView.Items.Add(listViewItem);

			if (select == true)
			{
				listView.SelectedItems.Clear();
				listViewItem.Selected = true;
			}
		}

		/// <summary>
		/// Swaps in a new annotation instead of changing the old one, so the item keeps its place
		/// in the list.
		/// </summary>
		private void Change(ListViewItem listViewItem, String text)
		{
			StandardStampAnnotation standardStampAnnotation = new StandardStampAnnotation(text);

			standardStampAnnotation.QuerySenderDetails += new
				StandardStampAnnotation.QuerySenderDetailsHandler(standardStampAnnotation_QuerySenderDetails);

			String item = standardStampAnnotation.ToString();

			System.Text.StringBuilder sb = new System.Text.StringBuilder(item.Length + numberOfSpaces);
			sb.Append(item);
			sb.Append(new String(' ', numberOfSpaces));

			listViewItem.Tag  = standardStampAnnotation;
			listViewItem.Text = sb.ToString();
		}

		/// <summary>
		/// Acts only on Default to Edit/New and on Edit/New to Default; any other pair just records
		/// the new mode.
		/// </summary>
		private void ChangeFormMode(FormModes formMode)
		{
			if ((formMode == FormModes.Edit || formMode == FormModes.New) && (this.formMode == FormModes.Default))
			{
				formClientSize = new System.Drawing.Size(ClientSize.Width, ClientSize.Height);

				tableLayoutPanelEditNew.Visible        = true;
				tableLayoutPanelStampAnnotations.Visible = false;

				if (formMode == FormModes.Edit)
					labelEditNew.Text = Resource.LabelStampAnnotationEdit_Text;
				else
					labelEditNew.Text = Resource.LabelStampAnnotationNew_Text;

				// With the designer values (Cancel bottom 187, editor top 11, list panel bottom
				// 279), the height changes by 187 + 11 - 279 = -81, from 285 to 204.
				ClientSize = new System.Drawing.Size(ClientSize.Width, ClientSize.Height + buttonCancel.Bottom + tableLayoutPanelEditNew.Top - tableLayoutPanelStampAnnotations.Bottom);

				// Edit expects exactly one selected item; the Edit button and the double-click
				// handler only reach here with one.
				if (formMode == FormModes.Edit)
					textBoxEditNew.Text = ((StandardStampAnnotation)listView.SelectedItems[0].Tag).Text;
				else
					textBoxEditNew.Text = String.Empty;

				textBoxEditNew.Focus();

				// Cleared so Enter in the editor does not press the list panel's default button.
				AcceptButton = null;
			}
			else if ((formMode == FormModes.Default) && (this.formMode == FormModes.Edit || this.formMode == FormModes.New))
			{
				tableLayoutPanelEditNew.Visible        = false;
				tableLayoutPanelStampAnnotations.Visible = true;

				ClientSize = new System.Drawing.Size(formClientSize.Width, formClientSize.Height);

				listView.Focus();

				// Restores the enabled state and AcceptButton to match the current selection.
				EnableButtons();
			}

			// Stored last because both branches above compare against the previous mode.
			this.formMode = formMode;
		}

		/// <summary>
		/// Asks with a singular or plural message, depending on the count. It returns true only
		/// when items were removed, so callers save only then.
		/// </summary>
		private Boolean Delete()
		{
			if (listView.SelectedItems.Count > 0)
			{
				if (MessageBox.Show(this, listView.SelectedItems.Count.Equals(1)
					? Resource.StampAnnotationDelete
					: Resource.StampAnnotationsDelete,
					Resource.XpFax, MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
					DialogResult.Yes)
				{
					listView.SuspendLayout();

					// Runs backwards because each removal shrinks SelectedItems; counting upward
					// would skip items.
					for (int n = listView.SelectedItems.Count - 1; n >= 0; n--)
						listView.Items.Remove(listView.SelectedItems[n]);

					listView.ResumeLayout();

					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Enter goes to Edit when exactly one item is selected, to Delete when several are, and to
		/// New when none is.
		/// </summary>
		private void EnableButtons()
		{
			AcceptButton = null;

			buttonDelete.Enabled = (listView.SelectedItems.Count > 0);
			buttonEdit.Enabled   = (listView.SelectedItems.Count.Equals(1));

			if (buttonEdit.Enabled == true)
				AcceptButton = buttonEdit;
			else if (buttonDelete.Enabled == true)
				AcceptButton = buttonDelete;
			else
				AcceptButton = buttonNew;
		}

		/// <summary>
		/// Replaces the current selection with the placeholder and puts the caret after it. For
		/// example, "abcd" with "bc" selected (start 1, length 2) becomes "a%nd", with the caret at
		/// 3.
		/// </summary>
		private void InsertPlaceholder(String placeholder)
		{
			int selectionLength = textBoxEditNew.SelectionLength;
			int selectionStart  = textBoxEditNew.SelectionStart;

			textBoxEditNew.Text = textBoxEditNew.Text.Substring(0, selectionStart) + placeholder + textBoxEditNew.Text.Substring(selectionStart + selectionLength);
			textBoxEditNew.SelectionStart = selectionStart + placeholder.Length;
			textBoxEditNew.Focus();
		}

		#region Event Handling

		/// <summary>
		/// The single column spans the list width minus both 3D borders. numberOfSpaces is twice
		/// the number of spaces that fit in that width, e.g. 420 px with a 4 px space gives 105 * 2
		/// = 210. It must be set before the saved annotations are added.
		/// </summary>
		private void FormStampAnnotations_Load(object sender, EventArgs e)
		{
			buttonCancel.Text                          = Resource.ButtonStampAnnotationsCancel_Text;
			buttonDelete.Text                          = Resource.ButtonStampAnnotationsDelete_Text;
			buttonEdit.Text                            = Resource.ButtonStampAnnotationEdit_Text;
			buttonNew.Text                             = Resource.ButtonStampAnnotationNew_Text;
			buttonOK.Text                              = Resource.ButtonStampAnnotationsOK_Text;
			labelEditNewPlaceholder.Text               = Resource.LabelStampAnnotationEditNewPlaceholder_Text;
			labelStampAnnotations.Text                 = Resource.LabelStampAnnotations_Text;
			linkLabelEditNewPlaceholderDate.Text       = Resource.LinkLabelEditNewPlaceholderDate_Text;
			linkLabelEditNewPlaceholderTime.Text       = Resource.LinkLabelEditNewPlaceholderTime_Text;

			listView.Columns[0].Width = listView.Width - SystemInformation.Border3DSize.Width * 2;

			using (System.Drawing.Graphics graphics = listView.CreateGraphics())
				numberOfSpaces = (int)(listView.Columns[0].Width / graphics.MeasureString(" ", listView.Font).Width) * 2;

			foreach (StandardStampAnnotation standardStampAnnotation in Util.LoadStandardStampAnnotations())
				Add(standardStampAnnotation.Text, false);
		}

		/// <summary>
		/// Fills each sender link with its current value and hides any link whose value is empty;
		/// the date and time links always stay visible.
		/// </summary>
		private void FormStampAnnotations_Shown(object sender, EventArgs e)
		{
			linkLabelEditNewPlaceholderSenderCompany.Text = String.Format(Resource.LinkLabelEditNewPlaceholderSenderCompany_Text, SenderCompany);
			linkLabelEditNewPlaceholderSenderEMail.Text   = String.Format(Resource.LinkLabelEditNewPlaceholderSenderEMail_Text,   SenderEMail);
			linkLabelEditNewPlaceholderSenderFax.Text     = String.Format(Resource.LinkLabelEditNewPlaceholderSenderFax_Text,     SenderFax);
			linkLabelEditNewPlaceholderSenderName.Text    = String.Format(Resource.LinkLabelEditNewPlaceholderSenderName_Text,    SenderName);
			linkLabelEditNewPlaceholderSenderPhone.Text   = String.Format(Resource.LinkLabelEditNewPlaceholderSenderPhone_Text,   SenderPhone);

			linkLabelEditNewPlaceholderSenderCompany.Visible = (SenderCompany.Equals(String.Empty) == false);
			linkLabelEditNewPlaceholderSenderEMail.Visible   = (SenderEMail.Equals(String.Empty) == false);
			linkLabelEditNewPlaceholderSenderFax.Visible     = (SenderFax.Equals(String.Empty) == false);
			linkLabelEditNewPlaceholderSenderName.Visible    = (SenderName.Equals(String.Empty) == false);
			linkLabelEditNewPlaceholderSenderPhone.Visible   = (SenderPhone.Equals(String.Empty) == false);

			listView.Focus();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			ChangeFormMode(FormModes.Default);
		}

		private void buttonDelete_Click(object sender, EventArgs e)
		{
			if (Delete() == true)
				Util.SaveStandardStampAnnotations(listView);
		}

		private void buttonEdit_Click(object sender, EventArgs e)
		{
			ChangeFormMode(FormModes.Edit);
		}

		private void buttonNew_Click(object sender, EventArgs e)
		{
			ChangeFormMode(FormModes.New);
		}

		/// <summary>
		/// A blank trimmed text shows a message and leaves the editor open. Otherwise Edit replaces
		/// the selected item and New appends and selects the text, then the form returns to the
		/// list and saves.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			String text = textBoxEditNew.Text.Trim();

			if (text.Equals(String.Empty))
			{
				MessageBox.Show(this, Resource.StampAnnotationSave, Resource.XpFax, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}

			if (formMode == FormModes.Edit)
			{
				ListViewItem listViewItem = listView.SelectedItems[0];

				Change(listViewItem, text);
			}
			else
				Add(text, true);

			ChangeFormMode(FormModes.Default);

			Util.SaveStandardStampAnnotations(listView);
		}

		private void linkLabelEditNewPlaceholder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The placeholder comes from the clicked label's Tag, e.g. "%n".
			InsertPlaceholder(((Label)sender).Tag.ToString());
		}

		private void listView_DoubleClick(object sender, EventArgs e)
		{
			if (listView.SelectedItems.Count.Equals(1))
				ChangeFormMode(FormModes.Edit);
		}

		/// <summary>
		/// Moves the selected items next to the item under the drop point. Dropping below the first
		/// selected item inserts after the target, and dropping above inserts before it. Copies are
		/// inserted first and the originals removed afterwards.
		/// </summary>
		private void listView_DragDrop(object sender, DragEventArgs e)
		{
			Int32 items;

			if ((items = listView.SelectedItems.Count) > 0)
			{
				System.Drawing.Point cp = listView.PointToClient(new System.Drawing.Point(e.X, e.Y));
				ListViewItem dragToItem = null;

				if ((dragToItem = listView.GetItemAt(cp.X, cp.Y)) != null)
				{
					Int32 dragIndex = dragToItem.Index;

					if (dragIndex != listView.SelectedIndices[0])
					{
						Int32 index = dragIndex;

						if (dragIndex > listView.SelectedIndices[0])
							index++;

						for (Int32 n = items - 1; n >= 0; n--)
							listView.Items.Insert(index, (ListViewItem)listView.SelectedItems[n].Clone());

						// Counts selected items ahead of the insertion point; their removal shifts
						// the copies up by that many. For example, first selected 1 and target 3
						// give index 4, and one item ahead puts the copies at 3.
						Int32 before = 0;

						foreach (Int32 i in listView.SelectedIndices)
							if (i < index)
								before++;

						for (Int32 n = items - 1; n >= 0; n--)
							listView.Items.Remove(listView.SelectedItems[n]);

						// Selects as many items as were dragged, starting where the first copy
						// ended up.
						for (Int32 n = items - 1; n >= 0; n--)
							listView.Items[n + index - before].Selected = true;

						Util.SaveStandardStampAnnotations(listView);
					}
				}
			}

			// Runs whether or not anything moved, so the buttons match the selection after the
			// drop.
			EnableButtons();
		}

		private void listView_DragEnter(object sender, DragEventArgs e)
		{
			// A Move effect is needed here, otherwise the list raises no DragDrop.
			if (sender.Equals(listView))
				e.Effect = DragDropEffects.Move;
		}

		/// <summary>
		/// Owner drawing: selected items get a highlight fill under the default text drawing, and
		/// unselected items get text only.
		/// </summary>
		private void listView_DrawItem(object sender, DrawListViewItemEventArgs e)
		{
			if (e.Item.ListView != null)
			{
				if (e.Item.Selected == true)
					e.Graphics.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.SystemColors.Highlight), e.Bounds);

				e.DrawText();
			}
		}

		private void listView_ItemDrag(object sender, ItemDragEventArgs e)
		{
			// DragDrop reads the selection from the list itself rather than from this drag data.
			listView.DoDragDrop(listView.SelectedItems, DragDropEffects.Move);
		}

		private void listView_KeyUp(object sender, KeyEventArgs e)
		{
			// Ctrl+A selects every item; Backspace or Delete deletes the selection after
			// confirmation.
			if (e.KeyCode == Keys.A && Control.ModifierKeys == Keys.Control)
			{
				listView.SuspendLayout();

				for (int n = 0; n < listView.Items.Count; n++)
					listView.Items[n].Selected = true;

				listView.ResumeLayout();
			}
			else if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete)
			{
				if (Delete() == true)
					Util.SaveStandardStampAnnotations(listView);
			}
		}

		private void listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableButtons();
		}

		/// <summary>
		/// Copies the current property values into the ref parameters, so annotations get the
		/// values as they are at query time.
		/// </summary>
		private void standardStampAnnotation_QuerySenderDetails(ref String senderCompany, ref String senderEMail, ref String senderFax, ref String senderName, ref String senderPhone)
		{
			senderCompany = SenderCompany;
			senderEMail   = SenderEMail;
			senderFax     = SenderFax;
			senderName    = SenderName;
			senderPhone   = SenderPhone;
		}

		#endregion

		#endregion

		#region IDisposable

		/// <summary>
		/// Disposes the designer component container before the base form cleanup.
		/// </summary>
		protected override void Dispose(Boolean disposing)
		{
			if (disposing && (components != null))
				components.Dispose();

			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Both panels are placed at (63, 11) with size 431 x 268, and the editor panel starts
		/// hidden. Each placeholder link carries its placeholder in Tag.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelStampAnnotations = new Label();
			this.buttonNew = new Button();
			this.buttonEdit = new Button();
			this.buttonDelete = new Button();
			this.pictureBoxStampAnnotation = new PictureBox();
			this.listView = new ListView();
			this.columnHeader = new ColumnHeader();
			this.tableLayoutPanelEditNew = new TableLayoutPanel();
			this.textBoxEditNew = new TextBox();
			this.labelEditNewPlaceholder = new Label();
			this.buttonCancel = new Button();
			this.buttonOK = new Button();
			this.labelEditNew = new Label();
			this.flowLayoutPanelEditNewPlaceholder = new FlowLayoutPanel();
			this.linkLabelEditNewPlaceholderSenderName = new LinkLabel();
			this.linkLabelEditNewPlaceholderSenderCompany = new LinkLabel();
			this.linkLabelEditNewPlaceholderSenderPhone = new LinkLabel();
			this.linkLabelEditNewPlaceholderSenderFax = new LinkLabel();
			this.linkLabelEditNewPlaceholderSenderEMail = new LinkLabel();
			this.linkLabelEditNewPlaceholderDate = new LinkLabel();
			this.linkLabelEditNewPlaceholderTime = new LinkLabel();
			this.tableLayoutPanelStampAnnotations = new TableLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxStampAnnotation)).BeginInit();
			this.tableLayoutPanelEditNew.SuspendLayout();
			this.flowLayoutPanelEditNewPlaceholder.SuspendLayout();
			this.tableLayoutPanelStampAnnotations.SuspendLayout();
			this.SuspendLayout();
			//
			// labelStampAnnotations
			//
			this.labelStampAnnotations.AutoSize = true;
			this.labelStampAnnotations.BackColor = System.Drawing.Color.Transparent;
			this.tableLayoutPanelStampAnnotations.SetColumnSpan(this.labelStampAnnotations, 4);
			this.labelStampAnnotations.Dock = DockStyle.Fill;
			this.labelStampAnnotations.Location = new System.Drawing.Point(0, 0);
			this.labelStampAnnotations.Margin = new Padding(0, 0, 34, 11);
			this.labelStampAnnotations.Name = "labelStampAnnotations";
			this.labelStampAnnotations.Size = new System.Drawing.Size(397, 26);
			this.labelStampAnnotations.TabIndex = 1001;
			this.labelStampAnnotations.Text = "Editieren Sie Ihre Standardstempel. Legen Sie die Reihenfolge Ihrer Standardstempel per Maus fest (Drag && Drop).";
			//
			// buttonNew
			//
			this.buttonNew.AutoSize = true;
			this.buttonNew.Location = new System.Drawing.Point(131, 241);
			this.buttonNew.Margin = new Padding(0, 0, 6, 0);
			this.buttonNew.MinimumSize = new System.Drawing.Size(96, 24);
			this.buttonNew.Name = "buttonNew";
			this.buttonNew.Size = new System.Drawing.Size(96, 27);
			this.buttonNew.TabIndex = 1003;
			this.buttonNew.Text = "Neu";
			this.buttonNew.UseVisualStyleBackColor = true;
			this.buttonNew.Click += new EventHandler(this.buttonNew_Click);
			//
			// buttonEdit
			//
			this.buttonEdit.AutoSize = true;
			this.buttonEdit.Enabled = false;
			this.buttonEdit.Location = new System.Drawing.Point(233, 241);
			this.buttonEdit.Margin = new Padding(0, 0, 6, 0);
			this.buttonEdit.MinimumSize = new System.Drawing.Size(96, 24);
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.Size = new System.Drawing.Size(96, 27);
			this.buttonEdit.TabIndex = 1004;
			this.buttonEdit.Text = "Bearbeiten";
			this.buttonEdit.UseVisualStyleBackColor = true;
			this.buttonEdit.Click += new EventHandler(this.buttonEdit_Click);
			//
			// buttonDelete
			//
			this.buttonDelete.AutoSize = true;
			this.buttonDelete.Enabled = false;
			this.buttonDelete.Location = new System.Drawing.Point(335, 241);
			this.buttonDelete.Margin = new Padding(0);
			this.buttonDelete.MinimumSize = new System.Drawing.Size(96, 24);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(96, 27);
			this.buttonDelete.TabIndex = 1005;
			this.buttonDelete.Text = "Löschen";
			this.buttonDelete.UseVisualStyleBackColor = true;
			this.buttonDelete.Click += new EventHandler(this.buttonDelete_Click);
			//
			// pictureBoxStampAnnotation
			//
			this.pictureBoxStampAnnotation.BackColor = System.Drawing.SystemColors.Control;
			this.pictureBoxStampAnnotation.Image = CALBEREL.XpFaxViewDotNet.Properties.Resources.Rubberstamp;
			this.pictureBoxStampAnnotation.Location = new System.Drawing.Point(9, 9);
			this.pictureBoxStampAnnotation.Name = "pictureBoxStampAnnotation";
			this.pictureBoxStampAnnotation.Size = new System.Drawing.Size(48, 48);
			this.pictureBoxStampAnnotation.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pictureBoxStampAnnotation.TabIndex = 9009;
			this.pictureBoxStampAnnotation.TabStop = false;
			//
			// listView
			//
			this.listView.AllowDrop = true;
			this.listView.Columns.AddRange(new ColumnHeader[] { this.columnHeader });
			this.tableLayoutPanelStampAnnotations.SetColumnSpan(this.listView, 4);
			this.listView.Dock = DockStyle.Fill;
			this.listView.HideSelection = false;
			this.listView.Location = new System.Drawing.Point(3, 37);
			this.listView.Margin = new Padding(3, 0, 0, 8);
			this.listView.Name = "listView";
			this.listView.OwnerDraw = true;
			this.listView.Size = new System.Drawing.Size(428, 196);
			this.listView.TabIndex = 1002;
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = View.List;
			this.listView.DrawItem += new DrawListViewItemEventHandler(this.listView_DrawItem);
			this.listView.SelectedIndexChanged += new EventHandler(this.listView_SelectedIndexChanged);
			this.listView.DoubleClick += new EventHandler(this.listView_DoubleClick);
			this.listView.DragDrop += new DragEventHandler(this.listView_DragDrop);
			this.listView.DragEnter += new DragEventHandler(this.listView_DragEnter);
			this.listView.KeyUp += new KeyEventHandler(this.listView_KeyUp);
			this.listView.ItemDrag += new ItemDragEventHandler(this.listView_ItemDrag);
			//
			// tableLayoutPanelEditNew
			//
			this.tableLayoutPanelEditNew.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			this.tableLayoutPanelEditNew.BackColor = System.Drawing.SystemColors.Control;
			this.tableLayoutPanelEditNew.ColumnCount = 4;
			this.tableLayoutPanelEditNew.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10F));
			this.tableLayoutPanelEditNew.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanelEditNew.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanelEditNew.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanelEditNew.Controls.Add(this.textBoxEditNew, 0, 1);
			this.tableLayoutPanelEditNew.Controls.Add(this.labelEditNewPlaceholder, 0, 2);
			this.tableLayoutPanelEditNew.Controls.Add(this.buttonCancel, 3, 4);
			this.tableLayoutPanelEditNew.Controls.Add(this.buttonOK, 2, 4);
			this.tableLayoutPanelEditNew.Controls.Add(this.labelEditNew, 0, 0);
			this.tableLayoutPanelEditNew.Controls.Add(this.flowLayoutPanelEditNewPlaceholder, 1, 3);
			this.tableLayoutPanelEditNew.Location = new System.Drawing.Point(63, 11);
			this.tableLayoutPanelEditNew.Name = "tableLayoutPanelEditNew";
			this.tableLayoutPanelEditNew.RowCount = 6;
			this.tableLayoutPanelEditNew.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
			this.tableLayoutPanelEditNew.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelEditNew.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelEditNew.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelEditNew.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelEditNew.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanelEditNew.Size = new System.Drawing.Size(431, 268);
			this.tableLayoutPanelEditNew.TabIndex = 2000;
			this.tableLayoutPanelEditNew.Visible = false;
			//
			// textBoxEditNew
			//
			this.tableLayoutPanelEditNew.SetColumnSpan(this.textBoxEditNew, 4);
			this.textBoxEditNew.Dock = DockStyle.Fill;
			this.textBoxEditNew.Location = new System.Drawing.Point(3, 28);
			this.textBoxEditNew.Margin = new Padding(3, 0, 0, 8);
			this.textBoxEditNew.MaxLength = 255;
			this.textBoxEditNew.Multiline = true;
			this.textBoxEditNew.Name = "textBoxEditNew";
			this.textBoxEditNew.ScrollBars = ScrollBars.Vertical;
			this.textBoxEditNew.Size = new System.Drawing.Size(428, 60);
			this.textBoxEditNew.TabIndex = 2002;
			//
			// labelEditNewPlaceholder
			//
			this.labelEditNewPlaceholder.AutoSize = true;
			this.labelEditNewPlaceholder.BackColor = System.Drawing.Color.Transparent;
			this.tableLayoutPanelEditNew.SetColumnSpan(this.labelEditNewPlaceholder, 4);
			this.labelEditNewPlaceholder.Dock = DockStyle.Fill;
			this.labelEditNewPlaceholder.Location = new System.Drawing.Point(0, 96);
			this.labelEditNewPlaceholder.Margin = new Padding(0, 0, 0, 3);
			this.labelEditNewPlaceholder.Name = "labelEditNewPlaceholder";
			this.labelEditNewPlaceholder.Size = new System.Drawing.Size(431, 26);
			this.labelEditNewPlaceholder.TabIndex = 2003;
			this.labelEditNewPlaceholder.Text = "Sie können in Ihrem Text die folgenden Platzhalter verwenden, indem Sie diese direkt eintippen oder per Mausklick einfügen:";
			//
			// buttonCancel
			//
			this.buttonCancel.AutoSize = true;
			this.buttonCancel.Location = new System.Drawing.Point(335, 160);
			this.buttonCancel.Margin = new Padding(0);
			this.buttonCancel.MinimumSize = new System.Drawing.Size(96, 24);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(96, 27);
			this.buttonCancel.TabIndex = 2007;
			this.buttonCancel.Text = "Abbrechen";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			//
			// buttonOK
			//
			this.buttonOK.AutoSize = true;
			this.buttonOK.Location = new System.Drawing.Point(233, 160);
			this.buttonOK.Margin = new Padding(0, 0, 6, 0);
			this.buttonOK.MinimumSize = new System.Drawing.Size(96, 24);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(96, 27);
			this.buttonOK.TabIndex = 2006;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			//
			// labelEditNew
			//
			this.labelEditNew.AutoSize = true;
			this.tableLayoutPanelEditNew.SetColumnSpan(this.labelEditNew, 4);
			this.labelEditNew.Dock = DockStyle.Fill;
			this.labelEditNew.Location = new System.Drawing.Point(0, 0);
			this.labelEditNew.Margin = new Padding(0, 0, 34, 0);
			this.labelEditNew.Name = "labelEditNew";
			this.labelEditNew.Size = new System.Drawing.Size(397, 28);
			this.labelEditNew.TabIndex = 2001;
			this.labelEditNew.Text = "Neuen Standardstempel hinzufügen...";
			//
			// flowLayoutPanelEditNewPlaceholder
			//
			this.flowLayoutPanelEditNewPlaceholder.AutoSize = true;
			this.flowLayoutPanelEditNewPlaceholder.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanelEditNew.SetColumnSpan(this.flowLayoutPanelEditNewPlaceholder, 3);
			this.flowLayoutPanelEditNewPlaceholder.Controls.Add(this.linkLabelEditNewPlaceholderSenderName);
			this.flowLayoutPanelEditNewPlaceholder.Controls.Add(this.linkLabelEditNewPlaceholderSenderCompany);
			this.flowLayoutPanelEditNewPlaceholder.Controls.Add(this.linkLabelEditNewPlaceholderSenderPhone);
			this.flowLayoutPanelEditNewPlaceholder.Controls.Add(this.linkLabelEditNewPlaceholderSenderFax);
			this.flowLayoutPanelEditNewPlaceholder.Controls.Add(this.linkLabelEditNewPlaceholderSenderEMail);
			this.flowLayoutPanelEditNewPlaceholder.Controls.Add(this.linkLabelEditNewPlaceholderDate);
			this.flowLayoutPanelEditNewPlaceholder.Controls.Add(this.linkLabelEditNewPlaceholderTime);
			this.flowLayoutPanelEditNewPlaceholder.Dock = DockStyle.Fill;
			this.flowLayoutPanelEditNewPlaceholder.Location = new System.Drawing.Point(10, 125);
			this.flowLayoutPanelEditNewPlaceholder.Margin = new Padding(0, 0, 0, 3);
			this.flowLayoutPanelEditNewPlaceholder.Name = "flowLayoutPanelEditNewPlaceholder";
			this.flowLayoutPanelEditNewPlaceholder.Size = new System.Drawing.Size(421, 32);
			this.flowLayoutPanelEditNewPlaceholder.TabIndex = 2008;
			//
			// linkLabelEditNewPlaceholderSenderName
			//
			this.linkLabelEditNewPlaceholderSenderName.AutoSize = true;
			this.linkLabelEditNewPlaceholderSenderName.Location = new System.Drawing.Point(10, 0);
			this.linkLabelEditNewPlaceholderSenderName.Margin = new Padding(10, 0, 0, 3);
			this.linkLabelEditNewPlaceholderSenderName.Name = "linkLabelEditNewPlaceholderSenderName";
			this.linkLabelEditNewPlaceholderSenderName.Size = new System.Drawing.Size(61, 13);
			this.linkLabelEditNewPlaceholderSenderName.TabIndex = 2004;
			this.linkLabelEditNewPlaceholderSenderName.TabStop = true;
			this.linkLabelEditNewPlaceholderSenderName.Tag = "%n";
			this.linkLabelEditNewPlaceholderSenderName.Text = "%n = Name";
			this.linkLabelEditNewPlaceholderSenderName.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelEditNewPlaceholder_LinkClicked);
			//
			// linkLabelEditNewPlaceholderSenderCompany
			//
			this.linkLabelEditNewPlaceholderSenderCompany.AutoSize = true;
			this.linkLabelEditNewPlaceholderSenderCompany.Location = new System.Drawing.Point(81, 0);
			this.linkLabelEditNewPlaceholderSenderCompany.Margin = new Padding(10, 0, 0, 3);
			this.linkLabelEditNewPlaceholderSenderCompany.Name = "linkLabelEditNewPlaceholderSenderCompany";
			this.linkLabelEditNewPlaceholderSenderCompany.Size = new System.Drawing.Size(58, 13);
			this.linkLabelEditNewPlaceholderSenderCompany.TabIndex = 2005;
			this.linkLabelEditNewPlaceholderSenderCompany.TabStop = true;
			this.linkLabelEditNewPlaceholderSenderCompany.Tag = "%c";
			this.linkLabelEditNewPlaceholderSenderCompany.Text = "%c = Firma";
			this.linkLabelEditNewPlaceholderSenderCompany.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelEditNewPlaceholder_LinkClicked);
			//
			// linkLabelEditNewPlaceholderSenderPhone
			//
			this.linkLabelEditNewPlaceholderSenderPhone.AutoSize = true;
			this.linkLabelEditNewPlaceholderSenderPhone.Location = new System.Drawing.Point(149, 0);
			this.linkLabelEditNewPlaceholderSenderPhone.Margin = new Padding(10, 0, 0, 3);
			this.linkLabelEditNewPlaceholderSenderPhone.Name = "linkLabelEditNewPlaceholderSenderPhone";
			this.linkLabelEditNewPlaceholderSenderPhone.Size = new System.Drawing.Size(69, 13);
			this.linkLabelEditNewPlaceholderSenderPhone.TabIndex = 2006;
			this.linkLabelEditNewPlaceholderSenderPhone.TabStop = true;
			this.linkLabelEditNewPlaceholderSenderPhone.Tag = "%p";
			this.linkLabelEditNewPlaceholderSenderPhone.Text = "%p = Telefon";
			this.linkLabelEditNewPlaceholderSenderPhone.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelEditNewPlaceholder_LinkClicked);
			//
			// linkLabelEditNewPlaceholderSenderFax
			//
			this.linkLabelEditNewPlaceholderSenderFax.AutoSize = true;
			this.linkLabelEditNewPlaceholderSenderFax.Location = new System.Drawing.Point(228, 0);
			this.linkLabelEditNewPlaceholderSenderFax.Margin = new Padding(10, 0, 0, 3);
			this.linkLabelEditNewPlaceholderSenderFax.Name = "linkLabelEditNewPlaceholderSenderFax";
			this.linkLabelEditNewPlaceholderSenderFax.Size = new System.Drawing.Size(47, 13);
			this.linkLabelEditNewPlaceholderSenderFax.TabIndex = 2007;
			this.linkLabelEditNewPlaceholderSenderFax.TabStop = true;
			this.linkLabelEditNewPlaceholderSenderFax.Tag = "%f";
			this.linkLabelEditNewPlaceholderSenderFax.Text = "%f = Fax";
			this.linkLabelEditNewPlaceholderSenderFax.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelEditNewPlaceholder_LinkClicked);
			//
			// linkLabelEditNewPlaceholderSenderEMail
			//
			this.linkLabelEditNewPlaceholderSenderEMail.AutoSize = true;
			this.linkLabelEditNewPlaceholderSenderEMail.Location = new System.Drawing.Point(285, 0);
			this.linkLabelEditNewPlaceholderSenderEMail.Margin = new Padding(10, 0, 0, 3);
			this.linkLabelEditNewPlaceholderSenderEMail.Name = "linkLabelEditNewPlaceholderSenderEMail";
			this.linkLabelEditNewPlaceholderSenderEMail.Size = new System.Drawing.Size(62, 13);
			this.linkLabelEditNewPlaceholderSenderEMail.TabIndex = 2008;
			this.linkLabelEditNewPlaceholderSenderEMail.TabStop = true;
			this.linkLabelEditNewPlaceholderSenderEMail.Tag = "%e";
			this.linkLabelEditNewPlaceholderSenderEMail.Text = "%e = E-Mail";
			this.linkLabelEditNewPlaceholderSenderEMail.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelEditNewPlaceholder_LinkClicked);
			//
			// linkLabelEditNewPlaceholderDate
			//
			this.linkLabelEditNewPlaceholderDate.AutoSize = true;
			this.linkLabelEditNewPlaceholderDate.Location = new System.Drawing.Point(357, 0);
			this.linkLabelEditNewPlaceholderDate.Margin = new Padding(10, 0, 0, 3);
			this.linkLabelEditNewPlaceholderDate.Name = "linkLabelEditNewPlaceholderDate";
			this.linkLabelEditNewPlaceholderDate.Size = new System.Drawing.Size(64, 13);
			this.linkLabelEditNewPlaceholderDate.TabIndex = 2009;
			this.linkLabelEditNewPlaceholderDate.TabStop = true;
			this.linkLabelEditNewPlaceholderDate.Tag = "%d";
			this.linkLabelEditNewPlaceholderDate.Text = "%d = Datum";
			this.linkLabelEditNewPlaceholderDate.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelEditNewPlaceholder_LinkClicked);
			//
			// linkLabelEditNewPlaceholderTime
			//
			this.linkLabelEditNewPlaceholderTime.AutoSize = true;
			this.linkLabelEditNewPlaceholderTime.Location = new System.Drawing.Point(10, 16);
			this.linkLabelEditNewPlaceholderTime.Margin = new Padding(10, 0, 0, 3);
			this.linkLabelEditNewPlaceholderTime.Name = "linkLabelEditNewPlaceholderTime";
			this.linkLabelEditNewPlaceholderTime.Size = new System.Drawing.Size(63, 13);
			this.linkLabelEditNewPlaceholderTime.TabIndex = 2010;
			this.linkLabelEditNewPlaceholderTime.TabStop = true;
			this.linkLabelEditNewPlaceholderTime.Tag = "%t";
			this.linkLabelEditNewPlaceholderTime.Text = "%t = Uhrzeit";
			this.linkLabelEditNewPlaceholderTime.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelEditNewPlaceholder_LinkClicked);
			//
			// tableLayoutPanelStampAnnotations
			//
			this.tableLayoutPanelStampAnnotations.BackColor = System.Drawing.SystemColors.Control;
			this.tableLayoutPanelStampAnnotations.ColumnCount = 4;
			this.tableLayoutPanelStampAnnotations.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanelStampAnnotations.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanelStampAnnotations.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanelStampAnnotations.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanelStampAnnotations.Controls.Add(this.buttonDelete, 3, 2);
			this.tableLayoutPanelStampAnnotations.Controls.Add(this.buttonEdit, 2, 2);
			this.tableLayoutPanelStampAnnotations.Controls.Add(this.buttonNew, 1, 2);
			this.tableLayoutPanelStampAnnotations.Controls.Add(this.listView, 0, 1);
			this.tableLayoutPanelStampAnnotations.Controls.Add(this.labelStampAnnotations, 0, 0);
			this.tableLayoutPanelStampAnnotations.Location = new System.Drawing.Point(63, 11);
			this.tableLayoutPanelStampAnnotations.Name = "tableLayoutPanelStampAnnotations";
			this.tableLayoutPanelStampAnnotations.RowCount = 3;
			this.tableLayoutPanelStampAnnotations.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelStampAnnotations.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanelStampAnnotations.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelStampAnnotations.Size = new System.Drawing.Size(431, 268);
			this.tableLayoutPanelStampAnnotations.TabIndex = 1000;
			//
			// FormStampAnnotations
			//
			this.AcceptButton = this.buttonNew;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(501, 285);
			this.Controls.Add(this.pictureBoxStampAnnotation);
			this.Controls.Add(this.tableLayoutPanelEditNew);
			this.Controls.Add(this.tableLayoutPanelStampAnnotations);
			this.Name = "FormStampAnnotations";
			this.Load += new EventHandler(this.FormStampAnnotations_Load);
			this.Shown += new EventHandler(this.FormStampAnnotations_Shown);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxStampAnnotation)).EndInit();
			this.tableLayoutPanelEditNew.ResumeLayout(false);
			this.tableLayoutPanelEditNew.PerformLayout();
			this.flowLayoutPanelEditNewPlaceholder.ResumeLayout(false);
			this.flowLayoutPanelEditNewPlaceholder.PerformLayout();
			this.tableLayoutPanelStampAnnotations.ResumeLayout(false);
			this.tableLayoutPanelStampAnnotations.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
