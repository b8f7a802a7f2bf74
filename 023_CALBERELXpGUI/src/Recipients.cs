using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace CALBEREL.XpGUI
{
	/// <summary>
	/// Recipients handler with various possibilities, e.g. tool-tip, valid recipients or not, recipients added from an external application.
	/// </summary>
	public class Recipients : UserControl
	{
		/// <summary>
		/// Delegate used by AddEntry() to call it via Control.BeginInvoke().
		/// </summary>
		/// <param name="focusTextBox">Indicator that the actual TextBox should be selected (true) or not (false).</param>
		private delegate void AddEntryHandler(bool focusTextBox);


		//////////////////////////////////////////////////
		// Constants to draw FlowLayoutPanel's scroll panel.
		//////////////////////////////////////////////////
		/// <summary>
		/// GetDeviceCaps()'s index to get the height of the desktop's graphics area in scan lines.
		/// </summary>
		private const int DEVICECAP_DESKTOPVERTRES = 117;

		/// <summary>
		/// GetDeviceCaps()'s index to get the number of pixels per logical inch along the screen's height.
		/// </summary>
		private const int DEVICECAP_LOGPIXELSY = 90;

		/// <summary>
		/// GetDeviceCaps()'s index to get the height of the screen in raster lines.
		/// </summary>
		private const int DEVICECAP_VERTRES = 10;


		/// <summary>
		/// Maximum rows of the FlowLayoutPanel without scrolling.
		/// </summary>
		private const int MAX_ROWS = 3;

		/// <summary>
		/// Padding for better win32 user interface.
		/// </summary>
		private const int PADDING = 1;


		//////////////////////////////////////////////////
		// Constants used to scroll to the end of the FlowLayoutPanel.
		//////////////////////////////////////////////////
		/// <summary>
		/// SendMessage() for scrolling a FlowLayoutPanel's vertical scrollbar to the bottom.
		/// </summary>
		private const int SB_BOTTOM = 7;


		//////////////////////////////////////////////////
		// Constants used to process keys with the control's ProcessKeyPreview() method.
		//////////////////////////////////////////////////
		/// <summary>
		/// Windows message ID for basic keys down.
		/// </summary>
		private const int WM_KEYDOWN = 0x0100;

		/// <summary>
		/// Windows message ID for basic keys up.
		/// </summary>
		private const int WM_KEYUP = 0x0101;

		/// <summary>
		/// Windows message ID for basic characters.
		/// </summary>
		private const int WM_CHAR = 0x0102;


		/// <summary>
		/// Windows message ID for system keys down.
		/// </summary>
		private const int WM_SYSKEYDOWN = 0x0104;

		/// <summary>
		/// Windows message ID for system keys up.
		/// </summary>
		private const int WM_SYSKEYUP = 0x0105;

		/// <summary>
		/// Windows message ID for system characters.
		/// </summary>
		private const int WM_SYSCHAR = 0x0106;


		/// <summary>
		/// Windows message ID for characters composed by an input method editor (IME).
		/// </summary>
		private const int WM_IME_CHAR = 0x0286;

		/// <summary>
		/// Windows message ID for scrolling the FlowLayoutPanel vertically.
		/// </summary>
		private const int WM_VSCROLL = 0x0115;


		//////////////////////////////////////////////////
		// Other members
		//////////////////////////////////////////////////
		/// <summary>
		/// Special boolean for deleting a RecipientLabel in recipientLabel_Click(),
		/// because FlowLayoutPanel is updating too.
		/// </summary>
		private bool deleteEntry;

		/// <summary>
		/// Special boolean that indicates, if the TextBox should get the focus or not in AddEntry().
		/// </summary>
		private bool focusTextBox;


		/// <summary>
		/// Special boolean for temporary disabling DeleteSelectedEntries() with next WM_KEYUP.
		/// </summary>
		private bool handleDeleteSelectedEntries;

		/// <summary>
		/// Special boolean for OnLoad() looping.
		/// </summary>
		private bool handleOnLoad;

		/// <summary>
		/// Special boolean for resizing flowLayoutPanel in ResizeFlowLayoutPanel().
		/// </summary>
		private bool handleResizeFlowLayoutPanel;


		/// <summary>
		/// For calculating the actual height of the RecipientLabel and TextBox controls
		/// depending on the acutal font height.
		/// </summary>
		private float heightControls;


		/// <summary>
		/// Start left, actual top of the Rectangle, which marks the selceted entries.
		/// </summary>
		private Point point;

		/// <summary>
		/// Screen point of the flowLayoutPanel.
		/// Used by timer_Tick() and flowLayoutPanel_MouseMove().
		/// </summary>
		private Point pointFlowLayoutPanel;


		/// <summary>
		/// Clicked recipient label to invert selection from.
		/// </summary>
		private RecipientLabel recipientLabelClicked;


		/// <summary>
		/// Regex pattern for getting numbers from a string.
		/// </summary>
		private Regex regexCallNumber;


		private IContainer components;

		private ToolTip toolTip;

		private Timer timer;

		private FlowLayoutPanel flowLayoutPanel;

		private Timer timerResize;


		/// <summary>
		/// Invoked after a new recipient was added to the end of the actual control entries.
		/// </summary>
		public event EventHandler<RecipientInfo> RecipientAdded;

		/// <summary>
		/// Invoked before a new recipient is added to the actual control entries.
		/// </summary>
		public event EventHandler<RecipientInfo> RecipientAdding;

		/// <summary>
		/// Invoked by editing the actual RecipientInfo contained by the RecipientLabel.
		/// </summary>
		public event EventHandler<RecipientInfo> RecipientEdit;

		/// <summary>
		/// Invoked by deleting recipients from control via keyboard or mouse.
		/// </summary>
		public event EventHandler RecipientsRemoved;

		/// <summary>
		/// Invoked by showing a tool-tip to one of the actual recipients.
		/// </summary>
		public event EventHandler<RecipientInfo> RecipientToolTipShowing;


		/// <summary>
		/// Creates a new Recipients control.
		/// </summary>
		public Recipients()
		{
			InitializeComponent();

			this.deleteEntry = false;
			this.focusTextBox = true;
			this.handleDeleteSelectedEntries = true;
			this.handleOnLoad = true;
			this.handleResizeFlowLayoutPanel = true;
			this.heightControls = 0;
			this.point = Point.Empty;
			this.pointFlowLayoutPanel = Point.Empty;
			this.recipientLabelClicked = null;
			this.regexCallNumber = new Regex(@"([<\(\[]{0,1})([0-9\(\[\+]{1}[0-9 \/\(\)\[\]\\\*#\.\-]*[0-9#]{1})([>\)\]]{0,1})", RegexOptions.Compiled);
		}


		/// <summary>
		/// Background color of a RecipientLabel.
		/// </summary>
		private readonly Color ENTRY_BACKCOLOR = Color.LightGray;

		/// <summary>
		/// Background color of an invalid RecipientLabel.
		/// </summary>
		private readonly Color ENTRY_BACKCOLOR_INVALID = Color.LightGray;

		/// <summary>
		/// Background color of a selected RecipientLabel.
		/// </summary>
		private readonly Color ENTRY_BACKCOLOR_SELECTED = SystemColors.Highlight;

		/// <summary>
		/// Background color of an invalid selected RecipientLabel.
		/// </summary>
		private readonly Color ENTRY_BACKCOLOR_SELECTED_INVALID = SystemColors.Highlight;


		/// <summary>
		/// Foreground color of a RecipientLabel.
		/// </summary>
		private readonly Color ENTRY_FORECOLOR = Color.Black;

		/// <summary>
		/// Foreground color of an invalid RecipientLabel.
		/// </summary>
		private readonly Color ENTRY_FORECOLOR_INVALID = Color.Red;

		/// <summary>
		/// Foreground color of a selected RecipientLabel.
		/// </summary>
		private readonly Color ENTRY_FORECOLOR_SELECTED = SystemColors.HighlightText;

		/// <summary>
		/// Foreground color of an invalid selected RecipientLabel.
		/// </summary>
		private readonly Color ENTRY_FORECOLOR_SELECTED_INVALID = SystemColors.HighlightText;


		/// <summary>
		/// Gets the index of the first RecipientLabel selected or -1, if none is selected.
		/// </summary>
		private int IndexOfFirstSelectedEntry
		{
			get
			{
				Control.ControlCollection controlsCollection = this.flowLayoutPanel.Controls;
				int index = -1;
				for (int i = 0; i < controlsCollection.Count - 1; i++)
				{
					RecipientLabel entry = (controlsCollection[i] as RecipientLabel);
					if (null != entry && entry.Selected)
					{
						index = i;
						break;
					}
				}
				return (index);
			}
		}


		/// <summary>
		/// Gets a new RecipientLabel with the actual font of the control.
		/// </summary>
		private RecipientLabel NewRecipientLabel
		{
			get
			{
				RecipientLabel recipientLabel = new RecipientLabel();
				recipientLabel.AutoSize = true;

				recipientLabel.BackColorNotSelected = this.ENTRY_BACKCOLOR;
				recipientLabel.BackColorNotSelectedInvalid = this.ENTRY_BACKCOLOR_INVALID;
				recipientLabel.BackColorSelected = this.ENTRY_BACKCOLOR_SELECTED;
				recipientLabel.BackColorSelectedInvalid = this.ENTRY_BACKCOLOR_SELECTED_INVALID;
				recipientLabel.ForeColorNotSelected = this.ENTRY_FORECOLOR;
				recipientLabel.ForeColorNotSelectedInvalid = this.ENTRY_FORECOLOR_INVALID;
				recipientLabel.ForeColorSelected = this.ENTRY_FORECOLOR_SELECTED;
				recipientLabel.ForeColorSelectedInvalid = this.ENTRY_FORECOLOR_SELECTED_INVALID;

				recipientLabel.Margin = new Padding(PADDING);
				recipientLabel.Padding = new Padding(recipientLabel.Height / 2, 0, recipientLabel.Height, 0);
				recipientLabel.TextAlign = ContentAlignment.MiddleCenter;

				return (recipientLabel);
			}
		}

		/// <summary>
		/// Gets a new TextBox with the actual font of the control.
		/// </summary>
		private TextBox NewTextBox
		{
			get
			{
				TextBox textBox = new TextBox();
				textBox.BackColor = this.flowLayoutPanel.BackColor;
				textBox.BorderStyle = BorderStyle.None;
				textBox.Margin = new Padding(PADDING);
				textBox.ClientSize = new Size(SystemInformation.CaretWidth + PADDING, textBox.ClientSize.Height);

				return (textBox);
			}
		}


		/// <summary>
		/// Gets all of the current recipient's RecipientInfo-objects.
		/// </summary>
		public RecipientInfo[] RecipientInfos
		{
			get
			{
				List<RecipientInfo> recipientInfos = new List<RecipientInfo>();
				foreach (Control control in this.flowLayoutPanel.Controls)
				{
					RecipientLabel label = null;
					if (null != (label = (control as RecipientLabel)))
					{
						recipientInfos.Add((RecipientInfo) label.RecipientInfo.Clone());
					}
				}
				return (recipientInfos.ToArray());
			}
		}


		/// <summary>
		/// Gets the offset value for scrolling the FlowLayoutPanel depending on the actual mouse position.
		/// </summary>
		private int ScrollOffset
		{
			get
			{
				int scroll = 0;
				if (Cursor.Position.Y < this.pointFlowLayoutPanel.Y)
				{
					scroll = 3 * (Cursor.Position.Y - this.pointFlowLayoutPanel.Y);
				}
				else if (Cursor.Position.Y > this.pointFlowLayoutPanel.Y + this.flowLayoutPanel.Height)
				{
					scroll = 3 * (Cursor.Position.Y - this.pointFlowLayoutPanel.Y - this.flowLayoutPanel.Height);
				}
				if (scroll < -DEVICECAP_LOGPIXELSY)
				{
					scroll = -DEVICECAP_LOGPIXELSY;
				}
				else if (scroll > DEVICECAP_LOGPIXELSY)
				{
					scroll = DEVICECAP_LOGPIXELSY;
				}
				return (scroll);
			}
		}


		/// <summary>
		/// Adds a RecipientLabel to the actual control entries.
		/// </summary>
		/// <param name="recipientInfo">Added RecipientInfo-object.</param>
		public void AddEntry(RecipientInfo recipientInfo)
		{
			Control.ControlCollection controlsCollection = this.flowLayoutPanel.Controls;
			this.AddEntry(-1, recipientInfo, (TextBox) controlsCollection[controlsCollection.Count - 1], false);
		}

		/// <summary>
		/// Adds a RecipientLabel to the end of the actual control entries.
		/// </summary>
		/// <param name="focusTextBox">Indicator that the actual TextBox should be selected (true) or not (false).</param>
		private void AddEntry(bool focusTextBox)
		{
			Control.ControlCollection controlsCollection = this.flowLayoutPanel.Controls;
			this.AddEntry(-1, null, (TextBox) controlsCollection[controlsCollection.Count - 1], focusTextBox);
		}

		/// <summary>
		/// Adds a RecipientLabel to the end of the actual control entries from a TextBox.
		/// </summary>
		/// <param name="textBox">RecipientLabel's source TextBox.</param>
		/// <param name="focusTextBox">Indicator that the actual TextBox should be selected (true) or not (false).</param>
		private void AddEntry(TextBox textBox, bool focusTextBox)
		{
			this.AddEntry(-1, null, textBox, focusTextBox);
		}

		/// <summary>
		/// Adds a RecipientLabel into the actual control entries from a TextBox and optional with a RecipientInfo-object.
		/// </summary>
		/// <param name="index">Index of the new RecipientLabel.</param>
		/// <param name="recipientInfo">Given RecipientInfo-object or null for none.</param>
		/// <param name="textBox">RecipientLabel's source TextBox.</param>
		/// <param name="focusTextBox">Indicator that the actual TextBox should be selected (true) or not (false).</param>
		private void AddEntry(int index, RecipientInfo recipientInfo, TextBox textBox, bool focusTextBox)
		{
			this.focusTextBox = focusTextBox;
			string displayText = String.Empty;
			if (null != recipientInfo)
			{
				displayText = String.IsNullOrEmpty(recipientInfo.DisplayText) ? "?" : recipientInfo.DisplayText;
			}
			else if (null != textBox)
			{
				displayText = textBox.Text.Trim();
			}
			if (false == displayText.Equals(String.Empty))
			{
				Control.ControlCollection controlsCollection = this.flowLayoutPanel.Controls;
				RecipientLabel recipientLabel = NewRecipientLabel;
				recipientLabel.Text = displayText;
				if (null != recipientInfo)
				{
					recipientLabel.RecipientInfo.Data = recipientInfo.Data;
				}
				recipientLabel.RecipientInfo.DisplayText = displayText;
				if (null != this.RecipientAdding)
				{
					recipientLabel.RecipientInfo.Valid = recipientLabel.Valid;
					this.RecipientAdding(this, recipientLabel.RecipientInfo);
					recipientLabel.Valid = recipientLabel.RecipientInfo.Valid;
				}
				if (false == recipientLabel.Text.Equals(recipientLabel.RecipientInfo.DisplayText))
				{
					recipientLabel.Text = recipientLabel.RecipientInfo.DisplayText;
				}
				recipientLabel.Click += new EventHandler(this.recipientLabel_Click);
				recipientLabel.DoubleClick += new EventHandler(this.recipientLabel_DoubleClick);
				recipientLabel.MouseEnter += new EventHandler(this.recipientLabel_MouseEnter);
				recipientLabel.MouseMove += new MouseEventHandler(this.recipientLabel_MouseMove);
				recipientLabel.MouseEnter += new EventHandler(this.recipientLabel_MouseEnter);
				recipientLabel.Paint += new PaintEventHandler(this.recipientLabel_Paint);
				this.handleResizeFlowLayoutPanel = false;
				controlsCollection.Add(recipientLabel);
				this.handleResizeFlowLayoutPanel = true;
				textBox.GotFocus -= new EventHandler(this.textBox_GotFocus);
				textBox.KeyPress -= new KeyPressEventHandler(this.textBox_KeyPress);
				textBox.TextChanged -= new EventHandler(this.textBox_TextChanged);
				controlsCollection.Remove(textBox);
				if (-1 != index)
				{
					controlsCollection.SetChildIndex(recipientLabel, index);
				}
				this.InsertTextBox();
				if (null != this.RecipientAdded)
				{
					recipientLabel.RecipientInfo.Valid = recipientLabel.Valid;
					this.RecipientAdded(this, recipientLabel.RecipientInfo);
					recipientLabel.Valid = recipientLabel.RecipientInfo.Valid;
				}
			}
		}


		/// <summary>
		/// Copies selected RecipientLabel's "data" properties to clipboard.
		/// </summary>
		private void CopyToClipboard()
		{
			try
			{
				List<RecipientInfo> recipientInfos = new List<RecipientInfo>();
				Control.ControlCollection controlsCollection = this.flowLayoutPanel.Controls;
				if (controlsCollection.Count > 1 && false == controlsCollection[controlsCollection.Count - 1].Focused)
				{
					for (int i = controlsCollection.Count - 2; i >= 0; i--)
					{
						RecipientLabel entry = null;
						if (null != (entry = (controlsCollection[i] as RecipientLabel)))
						{
							if (entry.Selected)
							{
								recipientInfos.Add((RecipientInfo) entry.RecipientInfo.Clone());
							}
						}
					}
				}
				if (0 < recipientInfos.Count)
				{
					BinaryFormatter serializeFormatter = new BinaryFormatter();
					using (MemoryStream ms = new MemoryStream())
					{
						serializeFormatter.Serialize(ms, recipientInfos);
						Clipboard.SetData("CALBEREL.XpFaxDotNet.RecipientInfos", Convert.ToBase64String(ms.ToArray()));
					}
				}
			}
			catch
			{
			}
		}


		/// <summary>
		/// Handles the deletion of a clicked RecipientLabel.
		/// </summary>
		/// <param name="recipientLabel">RecipientLabel for deletion.</param>
		private void DeleteEntry(RecipientLabel recipientLabel)
		{
			try
			{
				Control.ControlCollection controlsCollection = this.flowLayoutPanel.Controls;

				if (this.recipientLabelClicked == recipientLabel)
				{
					this.recipientLabelClicked = null;
				}

				recipientLabel.Click -= new EventHandler(this.recipientLabel_Click);
				recipientLabel.DoubleClick -= new EventHandler(this.recipientLabel_DoubleClick);
				recipientLabel.MouseEnter -= new EventHandler(this.recipientLabel_MouseEnter);
				recipientLabel.MouseMove -= new MouseEventHandler(this.recipientLabel_MouseMove);
				recipientLabel.MouseEnter -= new EventHandler(this.recipientLabel_MouseEnter);
				recipientLabel.Paint -= new PaintEventHandler(this.recipientLabel_Paint);
				controlsCollection.Remove(recipientLabel);
				if (null != this.RecipientsRemoved)
				{
					this.RecipientsRemoved(this, new EventArgs());
				}
			}
			finally
			{
				this.ResizeFlowLayoutPanel();
			}
		}


		/// <summary>
		/// Handles the deletion of selected RecipientLabel's won't returning if none is selected. 
		/// </summary>
		/// <param name="selectToLeft">
		/// Select the RecipientLabel to the left of the deleted selection (true) or 
		/// to the right (false) after deleting selected RecipientLabels.
		/// </param>
		private void DeleteSelectedEntries(bool selectToLeft)
		{
			if (this.handleDeleteSelectedEntries)
			{
				bool entriesDeleted = false;
				try
				{
					this.handleResizeFlowLayoutPanel = false;
					Control.ControlCollection controlsCollection = flowLayoutPanel.Controls;
					if (controlsCollection.Count > 1 && false == controlsCollection[controlsCollection.Count - 1].Focused)
					{
						int indexStartRecipientLabelSelected = this.IndexOfFirstSelectedEntry;
						if (0 < indexStartRecipientLabelSelected && selectToLeft)
						{
							// if there are selected RecipientLabel's, select the RecipientLabel to the left hand side
							indexStartRecipientLabelSelected--;
						}
						// delete selected RecipientLabel's
						for (int i = controlsCollection.Count - 2; i >= 0; i--)
						{
							RecipientLabel entry = null;
							if (null != (entry = (controlsCollection[i] as RecipientLabel)))
							{
								if (entry.Selected)
								{
									if (this.recipientLabelClicked == entry)
									{
										this.recipientLabelClicked = null;
									}

									entry.Click -= new EventHandler(this.recipientLabel_Click);
									entry.DoubleClick -= new EventHandler(this.recipientLabel_DoubleClick);
									entry.MouseEnter -= new EventHandler(this.recipientLabel_MouseEnter);
									entry.MouseMove -= new MouseEventHandler(this.recipientLabel_MouseMove);
									entry.MouseEnter -= new EventHandler(this.recipientLabel_MouseEnter);
									entry.Paint -= new PaintEventHandler(this.recipientLabel_Paint);
									controlsCollection.Remove(entry);
								}
							}
						}
						// select the left hand side RecipientLabel or select TextBox
						if (-1 == indexStartRecipientLabelSelected || indexStartRecipientLabelSelected > controlsCollection.Count - 2)
						{
							this.SelectTextBox();
						}
						else
						{
							this.SelectEntry(controlsCollection[indexStartRecipientLabelSelected], true);
						}
						entriesDeleted = true;
						if (null != this.RecipientsRemoved)
						{
							this.RecipientsRemoved(this, new EventArgs());
						}
					}
				}
				finally
				{
					this.handleResizeFlowLayoutPanel = true;
					if (entriesDeleted)
					{
						this.ResizeFlowLayoutPanel();
					}
				}
			}
			else
			{
				this.handleDeleteSelectedEntries = true;
			}
		}


		/// <summary>
		/// Allow editing a recipient's state, if it's selected in control and another RecipientEdit-eventhandler is set.
		/// </summary>
		private void EditSelectedEntry()
		{
			this.EditSelectedEntry(null);
		}
		
		/// <summary>
		/// Occurs by double click on a RecipientLabel when a RecipientEdit-eventhandler is set.
		/// </summary>
		/// <param name="recipientLabel">Mouse-clicked RecipientLabel.</param>
		private void EditSelectedEntry(RecipientLabel recipientLabel)
		{
			if (null != this.RecipientEdit)
			{
				Control.ControlCollection flowLayoutPanelControls = this.flowLayoutPanel.Controls;
				RecipientLabel recipientLabelUsed = null;
				if (null == recipientLabel)
				{
					if (flowLayoutPanelControls.Count > 1 &&
						false == flowLayoutPanelControls[flowLayoutPanelControls.Count - 1].Focused)
					{
						int selected = 0;
						for (int i = 0; i < flowLayoutPanelControls.Count - 1; i++)
						{
							RecipientLabel label = (flowLayoutPanelControls[i] as RecipientLabel);
							recipientLabel = label;
							if (null != label && recipientLabel.Selected)
							{
								selected++;
								if (null == recipientLabelUsed)
								{
									recipientLabelUsed = recipientLabel;
								}
							}
						}
						if (false == selected.Equals(1))
						{
							recipientLabelUsed = null;
						}
					}
				}
				else
				{
					recipientLabelUsed = recipientLabel;
				}
				if (null != recipientLabelUsed)
				{
					RecipientInfo recipientInfo = recipientLabelUsed.RecipientInfo;
					string displayText = recipientInfo.DisplayText;
					recipientInfo.Valid = recipientLabelUsed.Valid;
					this.RecipientEdit(this, recipientInfo);
					if (false == displayText.Equals(recipientInfo.DisplayText))
					{
						recipientLabelUsed.Text = recipientInfo.DisplayText;
					}
					recipientLabelUsed.Valid = recipientInfo.Valid;
				}
			}
		}


		/// <summary>
		/// Gets the intersection width of two controls on the x-axis.
		/// </summary>
		/// <param name="first">First control.</param>
		/// <param name="second">Second control.</param>
		/// <returns>Width of the intersection or -1, if the controls don't intersect.</returns>
		private int GetIntersectX(Control first, Control second)
		{
			int width = -1;
			// totally enclosing
			if ((first.Left <= second.Left && first.Right >= second.Right) || (first.Left >= second.Left && first.Right <= second.Right))
			{
				width = first.Width;
			}
			// first left inside of second
			else if (first.Left >= second.Left && first.Left <= second.Right)
			{
				width = second.Right - first.Left;
			}
			// first right inside of second
			else if (first.Right >= second.Left && first.Right <= second.Right)
			{
				width = first.Right - second.Left;
			}
			return (width);
		}


		/// <summary>
		/// Pastes RecipientLabel's "data" properties from clipboard or numbers from text.
		/// </summary>
		private void InsertFromClipboard()
		{
			try
			{
				Control.ControlCollection controlsCollection = flowLayoutPanel.Controls;
				int indexStartRecipientLabelInsert = -1;
				int indexStartRecipientLabelSelected = -1;
				indexStartRecipientLabelInsert = indexStartRecipientLabelSelected = this.IndexOfFirstSelectedEntry;
				if (Clipboard.ContainsData("CALBEREL.XpFaxDotNet.RecipientInfos"))
				{
					byte[] convertedBytes = Convert.FromBase64String((string) Clipboard.GetData("CALBEREL.XpFaxDotNet.RecipientInfos"));
					BinaryFormatter deserializeFormatter = new BinaryFormatter() { Binder = new RecipientInfosBinder() };
					using (MemoryStream ms = new MemoryStream(convertedBytes))
					{
						List<RecipientInfo> recipientInfos = (deserializeFormatter.Deserialize(ms) as List<RecipientInfo>);
						if (null != recipientInfos && 0 < recipientInfos.Count)
						{
							this.DeleteSelectedEntries(false);
							for (int i = recipientInfos.Count - 1; i >= 0; i--)
							{
								this.AddEntry(indexStartRecipientLabelInsert.Equals(-1) ? indexStartRecipientLabelInsert : indexStartRecipientLabelInsert++, recipientInfos[i], (TextBox) controlsCollection[controlsCollection.Count - 1], false);
							}
							// selecting right hand side RecipientLabel's, it was lefthand side selected before
							if (-1 == indexStartRecipientLabelSelected || indexStartRecipientLabelSelected + recipientInfos.Count > controlsCollection.Count - 2)
							{
								this.SelectTextBox();
							}
							else
							{
								this.ResetSelection(true);
								this.SelectEntry(controlsCollection[indexStartRecipientLabelSelected + recipientInfos.Count], true);
							}
						}
					}
				}
				else if (true == Clipboard.ContainsData(DataFormats.Text) ||
					true == Clipboard.ContainsData(DataFormats.UnicodeText))
				{
					TextBox textBox = (TextBox) controlsCollection[controlsCollection.Count - 1];
					if (false == textBox.Focused)
					{
						Match match = regexCallNumber.Match(Clipboard.GetText());
						if (match.Success)
						{
							textBox.Text = match.Groups[2].Value;
							this.DeleteSelectedEntries(false);
							this.AddEntry(indexStartRecipientLabelInsert, null, textBox, false);
							this.ResetSelection(true);
							this.SelectEntry(controlsCollection[indexStartRecipientLabelSelected], true);
						}
					}
				}
			}
			catch
			{
			}
		}


		/// <summary>
		/// Inserts a TextBox to the actual control entries.
		/// </summary>
		private void InsertTextBox()
		{
			TextBox textBox = NewTextBox;
			this.flowLayoutPanel.Controls.Add(textBox);
			if (this.focusTextBox)
			{
				textBox.Focus();
			}
			else
			{
				this.focusTextBox = true;
			}
			textBox.GotFocus += new EventHandler(this.textBox_GotFocus);
			textBox.KeyPress += new KeyPressEventHandler(this.textBox_KeyPress);
			textBox.TextChanged += new EventHandler(this.textBox_TextChanged);
		}


		/// <summary>
		/// Modifies the selection of RecipientLabel controls.
		/// </summary>
		/// <param name="indexStart">Selection's starting index.</param>
		/// <param name="indexEnd">Selection's ending index.</param>
		private void ModifySelection(int indexStart, int indexEnd)
		{
			Control.ControlCollection controlsCollection = flowLayoutPanel.Controls;
			foreach (Control control in controlsCollection)
			{
				RecipientLabel entry = null;
				if (null != (entry = (control as RecipientLabel)))
				{
					int index = controlsCollection.GetChildIndex(entry);
					entry.Selected = (index >= indexStart && index <= indexEnd);
				}
			}
			this.SelectEntry(controlsCollection[indexEnd], false);
		}


		/// <summary>
		/// Initializes script variables depending on the font height.
		/// </summary>
		/// <param name="e">Not used.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (this.handleOnLoad)
			{
				this.handleOnLoad = false;
				using (RecipientLabel recipientLabel = this.NewRecipientLabel)
				{
					using (TextBox textBox = this.NewTextBox)
					{
						this.flowLayoutPanel.Controls.Add(recipientLabel);
						this.flowLayoutPanel.Controls.Add(textBox);
						this.heightControls = Math.Max(textBox.Height, recipientLabel.Height);
						this.flowLayoutPanel.Controls.RemoveAt(this.flowLayoutPanel.Controls.Count - 1);
						this.flowLayoutPanel.Controls.RemoveAt(this.flowLayoutPanel.Controls.Count - 1);
					}
				}
				if (false == this.DesignMode)
				{
					this.InsertTextBox();
					this.Disposed += new EventHandler(this.Recipients_Disposed);
					this.flowLayoutPanel.Click += new EventHandler(this.flowLayoutPanel_Click);
					this.flowLayoutPanel.ControlAdded += new ControlEventHandler(this.flowLayoutPanel_ControlAdded);
					this.flowLayoutPanel.ControlRemoved += new ControlEventHandler(this.flowLayoutPanel_ControlRemoved);
					this.flowLayoutPanel.MouseDown += new MouseEventHandler(this.flowLayoutPanel_MouseDown);
					this.flowLayoutPanel.MouseMove += new MouseEventHandler(this.flowLayoutPanel_MouseMove);
					this.flowLayoutPanel.MouseUp += new MouseEventHandler(this.flowLayoutPanel_MouseUp);
				}
			}
		}


		/// <summary>
		/// Preview keyboard message and value of a Message and can be overriden in derived classes for preprocessing actions.
		/// </summary>
		/// <param name="m">A Message, passed by reference, that represents the window message to process.</param>
		/// <returns>Result of the base class's key preview processing.</returns>
		protected override bool ProcessKeyPreview(ref Message m)
		{
			if (false == m.Msg.Equals(WM_CHAR) && false == m.Msg.Equals(WM_SYSCHAR) && false == m.Msg.Equals(WM_IME_CHAR))
			{
				Keys key = (Keys) (int) m.WParam;
				if (m.Msg.Equals(WM_KEYDOWN) || m.Msg.Equals(WM_SYSKEYDOWN))
				{
					if (key == Keys.A && ModifierKeys == Keys.Control)
					{
						this.SelectAllEntries();
					}
					else if (key == Keys.C && ModifierKeys == Keys.Control)
					{
						this.CopyToClipboard();
					}
					else if (key == Keys.V && ModifierKeys == Keys.Control)
					{
						this.InsertFromClipboard();
					}
					else if (key == Keys.X && ModifierKeys == Keys.Control)
					{
						this.CopyToClipboard();
						this.DeleteSelectedEntries(false);
					}
					else if (key == Keys.Enter || key == Keys.Return)
					{
						this.EditSelectedEntry();
					}
					else if (key == Keys.Down || key == Keys.End || key == Keys.Home || key == Keys.Left || key == Keys.Right || key == Keys.Up)
					{
						this.SelectEntry(key);
					}
				}
				else if (m.Msg.Equals(WM_KEYUP) || m.Msg.Equals(WM_SYSKEYUP))
				{
					if (key == Keys.Back || key == Keys.Delete)
					{
						this.DeleteSelectedEntries(key == Keys.Back);
					}
				}
			}
			return(base.ProcessKeyPreview(ref m));
		}


		/// <summary>
		/// Resets the selection of RecipientLabel controls.
		/// </summary>
		/// <param name="resetRecipientLabelClicked">Resetting variable "recipientLabelClicked" too (true) or not (false).</param>
		private void ResetSelection(bool resetRecipientLabelClicked)
		{
			foreach (Control control in this.flowLayoutPanel.Controls)
			{
				RecipientLabel entry = null;
				if (null != (entry = (control as RecipientLabel)))
				{
					entry.Selected = false;
				}
			}
			if (resetRecipientLabelClicked)
			{
				this.recipientLabelClicked = null;
			}
		}


		/// <summary>
		/// Resizes the FlowLayoutPanel height or it's visible area height to be equal to one row or to three rows.
		/// </summary>
		private void ResizeFlowLayoutPanel()
		{
			// for DPI scaling (Graphics.DpiY: Mono's WinForms has no Control.DeviceDpi)
			double k;
			using (Graphics graphics = this.CreateGraphics())
			{
				k = (double) graphics.DpiY / 96;
			}
			if (this.handleResizeFlowLayoutPanel)
			{
				this.handleResizeFlowLayoutPanel = false;
				Control.ControlCollection controlsCollection = this.flowLayoutPanel.Controls;
				double newHeight = 0;
				int rows = 0;
				int top = -this.flowLayoutPanel.DisplayRectangle.Top;
				// set rows to the rows, bigger than -1 of control with the biggest top-coordinate,
				// where moving up 1 px or more leads to the same row
				int rowControl = -1;
				foreach (Control control in controlsCollection)
				{
					if (rowControl < (control.Top + top))
					{
						rowControl = (control.Top + top);
						rows++;
					}
				}
				if (rows <= 3)
				{
					newHeight = this.Padding.Top + this.Padding.Bottom + rows * this.heightControls * k + (rows - 1) * 2 + 2 * SystemInformation.BorderSize.Height;
					if (false == this.Height.Equals(newHeight))
					{
						this.Height = (int) newHeight;
						this.flowLayoutPanel.AutoScroll = false;
						this.flowLayoutPanel.Padding = new Padding(0);
					}
				}
				else
				{
					if (false == this.flowLayoutPanel.AutoScroll)
					{
						newHeight = this.Padding.Top + this.Padding.Bottom + 3 * this.heightControls * k + 4 + 2 * SystemInformation.BorderSize.Height;
						this.Height = (int) newHeight;
						this.flowLayoutPanel.AutoScroll = true;
						this.flowLayoutPanel.Padding = new Padding(0, 0, SystemInformation.VerticalScrollBarWidth, 0);
					}
				}
				this.handleResizeFlowLayoutPanel = true;
			}
		}


		/// <summary>
		/// Selects all RecipientLabel controls.
		/// </summary>
		private void SelectAllEntries()
		{
			foreach (Control control in this.flowLayoutPanel.Controls)
			{
				RecipientLabel entry = null;
				if (null != (entry = (control as RecipientLabel)))
				{
					entry.Selected = true;
					entry.Focus();
				}
			}
		}


		/// <summary>
		/// Selects the given control.
		/// </summary>
		/// <param name="control">Control to select.</param>
		/// <param name="setRecipientLabelClicked">Selecting a RecipientLabel as new reference (true) or don't need it (false).</param>
		private void SelectEntry(Control control, bool setRecipientLabelClicked)
		{
			RecipientLabel entry = null;
			if (null != (entry = (control as RecipientLabel)))
			{
				if (setRecipientLabelClicked)
				{
					this.recipientLabelClicked = entry;
				}
				entry.Selected = true;
				entry.Focus();
			}
		}


		/// <summary>
		/// Selects a RecipientLabel or TextBox control by VCK_KEY.
		/// </summary>
		/// <param name="key">VCK_KEY of the pressed key.</param>
		private void SelectEntry(Keys key)
		{
			Control.ControlCollection reusableControls = flowLayoutPanel.Controls;
			if (reusableControls.Count > 1)
			{
				// active RecipientLabel
				int active = (null == this.recipientLabelClicked ? -1 : reusableControls.GetChildIndex(this.recipientLabelClicked));

				// start / stop values to select
				int start = -1;
				int stop = -1;

				// the actual TextBox at the end
				TextBox textBox = (TextBox) reusableControls[reusableControls.Count - 1];

				switch (key)
				{
					case Keys.Down:
						if (false == textBox.Focused)
						{
							for (int i = 0; i <= reusableControls.Count - 2; i++)
							{
								if (((RecipientLabel) reusableControls[i]).Selected)
								{
									// first hit on the way to down
									start = i;
									if (active.Equals(-1) || start < active)
									{
										// we got the starting index
										break;
									}
								}
							}
							if (start < reusableControls.Count - 2)
							{
								if (reusableControls[start].Bottom - this.flowLayoutPanel.DisplayRectangle.Bottom < this.flowLayoutPanel.Height - 1)
								{
									for (int i = start + 1; i <= reusableControls.Count - 2; i++)
									{
										if (reusableControls[i].Top > reusableControls[start].Top)
										{
											int max = -1;
											for (int j = i; j <= reusableControls.Count - 2; j++)
											{
												if (reusableControls[j].Top > reusableControls[i].Top)
												{
													// RecipientLabel doesn't match in top position
													break;
												}
												int intersect = this.GetIntersectX(reusableControls[j], reusableControls[start]);
												if (max < intersect)
												{
													max = intersect;
													stop = j;
												}
											}
											if (false == stop.Equals(-1))
											{
												// we got one match
												break;
											}
											stop = reusableControls.Count - 2;
											break;
										}
									}
								}
							}
						}
						break;
					case Keys.End:
						if (false == textBox.Focused)
						{
							stop = reusableControls.Count - 2;
						}
						break;
					case Keys.Home:
						if (false == textBox.Focused)
						{
							stop = 0;
						}
						break;
					case Keys.Left:
						if (textBox.Focused)
						{
							if (textBox.SelectionStart.Equals(0) && (ModifierKeys & Keys.Control) != Keys.Control && (ModifierKeys & Keys.Shift) != Keys.Shift)
							{
								// beyond textBox left side means back to last RecipientLabel
								stop = reusableControls.Count - 2;
								break;
							}
						}
						for (int i = reusableControls.Count - 2; i >= 0; i--)
						{
							if (((RecipientLabel) reusableControls[i]).Selected)
							{
								// first hit reaching left hand side
								start = i;
								if (active.Equals(-1) || start > active)
								{
									// we got the starting index
									break;
								}
							}
						}
						if (start > 0)
						{
							stop = start - 1;
						}
						break;
					case Keys.Right:
						if (false == textBox.Focused)
						{
							for (int i = 0; i <= reusableControls.Count - 2; i++)
							{
								if (((RecipientLabel) reusableControls[i]).Selected)
								{
									// first hit reaching right hand side
									start = i;
									if (active.Equals(-1) || start < active)
									{
										// we got the starting index
										break;
									}
								}
							}
							if (start < reusableControls.Count - 2)
							{
								stop = start + 1;
							}
							else if ((ModifierKeys & Keys.Control) != Keys.Control && (ModifierKeys & Keys.Shift) != Keys.Shift) 
							{
								// beyond textBox right side means forward to textBox
								SelectTextBox();
							}
						}
						break;
					case Keys.Up:
						if (textBox.Focused)
						{
							start = reusableControls.Count - 1;
						}
						else
						{
							for (int i = reusableControls.Count - 2; i >= 0; i--)
							{
								if (((RecipientLabel) reusableControls[i]).Selected)
								{
									// first hit on the way to top
									start = i;
									if (active.Equals(-1) || start > active)
									{
										// we got the starting index
										break;
									}
								}
							}
						}
						if (start > 0)
						{
							if (reusableControls[start].Top - this.flowLayoutPanel.DisplayRectangle.Top > 1)
							{
								for (int i = start - 1; i >= 0; i--)
								{
									if (reusableControls[i].Top < reusableControls[start].Top)
									{
										int max = -1;
										for (int j = i; j >= 0; j--)
										{
											if (reusableControls[j].Top < reusableControls[i].Top)
											{
												// RecipientLabel doesn't match in top position
												break;
											}
											int intersect = this.GetIntersectX(reusableControls[j], reusableControls[start]);
											if (max < intersect)
											{
												max = intersect;
												stop = j;
											}
										}
										if (false == stop.Equals(-1))
										{
											// we got one match
											break;
										}
										stop = 0;
										break;
									}
								}
							}
						}
						break;
				}
				if (-1 != stop)
				{
					// if Shift nor Control are pressed, remove active "clicked" RecipientLabel from actual control's active index.
					if ((ModifierKeys & Keys.Control) != Keys.Control && (ModifierKeys & Keys.Shift) != Keys.Shift)
					{
						this.recipientLabelClicked = (RecipientLabel) reusableControls[stop];
						active = stop;
					}
					// selecting between
					int startIndex = Math.Min(active, stop);
					int endIndex = Math.Max(active, stop);
					this.ModifySelection(startIndex, endIndex);
					if (this.flowLayoutPanel.AutoScroll)
					{
						this.flowLayoutPanel.ScrollControlIntoView(reusableControls[stop]);
					}
				}
			}
		}

		/// <summary>
		/// Selects the TextBox control at the end of the current RecipientLabel's.
		/// </summary>
		private void SelectTextBox()
		{
			this.recipientLabelClicked = null;
			Control.ControlCollection controlsCollection = this.flowLayoutPanel.Controls;
			if (0 < controlsCollection.Count && controlsCollection[controlsCollection.Count - 1] is TextBox)
			{
				controlsCollection[controlsCollection.Count - 1].Focus();
			}
		}


		/// <summary>
		/// Releasing all event handlers and timers, when disposing.
		/// </summary>
		/// <param name="sender">Not used.</param>
		/// <param name="e">Not used.</param>
		private void Recipients_Disposed(object sender, EventArgs e)
		{
			this.Leave -= new EventHandler(this.Recipients_Leave);
			this.Resize -= new EventHandler(this.Recipients_Resize);
			this.flowLayoutPanel.Click -= new EventHandler(this.flowLayoutPanel_Click);
			this.flowLayoutPanel.ControlAdded -= new ControlEventHandler(this.flowLayoutPanel_ControlAdded);
			this.flowLayoutPanel.ControlRemoved -= new ControlEventHandler(this.flowLayoutPanel_ControlRemoved);
			this.flowLayoutPanel.MouseDown -= new MouseEventHandler(this.flowLayoutPanel_MouseDown);
			this.flowLayoutPanel.MouseMove -= new MouseEventHandler(this.flowLayoutPanel_MouseMove);
			this.flowLayoutPanel.MouseUp -= new MouseEventHandler(this.flowLayoutPanel_MouseUp);
			this.timer.Tick -= new EventHandler(this.timer_Tick);
			this.timerResize.Tick -= new EventHandler(this.timerResize_Tick);
		}


		/// <summary>
		/// Invokes the current TextBox value to generate a new Recipient and remaining Recipients's generation.
		/// </summary>
		/// <param name="sender">Not used.</param>
		/// <param name="e">Not used.</param>
		private void Recipients_Leave(object sender, EventArgs e)
		{
			if (false == this.DesignMode)
			{
				this.BeginInvoke(new AddEntryHandler(this.AddEntry), new object[]{false});
			}
		}

		/// <summary>
		/// Starts timer for invoking ResizeFlowLayoutPanel delayed by resize activity.
		/// </summary>
		/// <param name="sender">Not used.</param>
		/// <param name="e">Not used.</param>
		private void Recipients_Resize(object sender, EventArgs e)
		{
			if (false == this.DesignMode)
			{
				this.timerResize.Stop();
				this.timerResize.Start();
			}
		}


		/// <summary>
		/// Controls that will be clicked, will be forwarded to the actual TextBox and will get the focus.
		/// </summary>
		/// <param name="sender">Not used.</param>
		/// <param name="e">Not used.</param>
		private void flowLayoutPanel_Click(object sender, EventArgs e)
		{
			Control.ControlCollection controlsCollection = this.flowLayoutPanel.Controls;
			if (0 < controlsCollection.Count)
			{
				controlsCollection[controlsCollection.Count - 1].Focus();
			}
		}

		/// <summary>
		/// Updates the size of the panel while controls are added.
		/// </summary>
		/// <param name="sender">Not used.</param>
		/// <param name="e">Not used.</param>
		private void flowLayoutPanel_ControlAdded(object sender, ControlEventArgs e)
		{
			this.ResizeFlowLayoutPanel();
		}

		/// <summary>
		/// Updates the size of the panel while controls are removed.
		/// </summary>
		/// <param name="sender">Not used.</param>
		/// <param name="e">Not used.</param>
		private void flowLayoutPanel_ControlRemoved(object sender, ControlEventArgs e)
		{
			this.ResizeFlowLayoutPanel();
		}


		/// <summary>
		/// New Recipients selection starting at left mouse button click.
		/// </summary>
		/// <param name="sender">Not used.</param>
		/// <param name="e">EventArgs, which provide the mouse button used.</param>
		private void flowLayoutPanel_MouseDown(object sender, MouseEventArgs e)
		{
			if (MouseButtons.Left == e.Button)
			{
				this.flowLayoutPanel.Focus();
				this.ResetSelection(true);
				this.point = new Point(e.X - this.flowLayoutPanel.DisplayRectangle.Left, e.Y - this.flowLayoutPanel.DisplayRectangle.Top);
				this.pointFlowLayoutPanel = this.flowLayoutPanel.PointToScreen(new Point(this.flowLayoutPanel.Left, this.flowLayoutPanel.Top));
			}
		}

		/// <summary>
		/// Dynamically selects Recipient's in actual size of the rectangle the mouse forms.
		/// </summary>
		/// <param name="sender">Not used.</param>
		/// <param name="e">EventArgs that providing the actual position of the mouse.</param>
		private void flowLayoutPanel_MouseMove(object sender, MouseEventArgs e)
		{
			if (false == this.point.Equals(Point.Empty))
			{
				// attention, panel could be scrolled, so this offsets are needed for coordinates
				int flowLayoutPanelLeft = this.flowLayoutPanel.DisplayRectangle.Left;
				int flowLayoutPanelTop = this.flowLayoutPanel.DisplayRectangle.Top;
				// start
				int left = Math.Min(this.point.X, e.X - flowLayoutPanelLeft);
				int top = Math.Min(this.point.Y, e.Y - flowLayoutPanelTop);
				// end
				int right = Math.Max(this.point.X, e.X - flowLayoutPanelLeft);
				int bottom = Math.Max(this.point.Y, e.Y - flowLayoutPanelTop);
				// marked rectanlge
				Rectangle clickedRectangle = new Rectangle(left, top, right - left + 1, bottom - top + 1);
				if (this.flowLayoutPanel.AutoScroll)
				{
					if (this.ScrollOffset.Equals(0))
					{
						this.timer.Interval = DEVICECAP_VERTRES;
						this.timer.Stop();
					}
					else if (!this.timer.Enabled)
					{
						this.timer.Start();
					}
				}
				foreach (Control control in this.flowLayoutPanel.Controls)
				{
					RecipientLabel entry = null;
					if (null != (entry = (control as RecipientLabel)))
					{
						Rectangle rectangle = entry.Bounds;
						// remove flowLayoutPanel scrolling
						rectangle.Offset(-flowLayoutPanelLeft, -flowLayoutPanelTop);
						// set or unselect recipients in actual marked rectangle
						entry.Selected = (rectangle.IntersectsWith(clickedRectangle));
					}
				}
			}
		}

		/// <summary>
		/// Resets coordinates and timer after mouse button is released.
		/// </summary>
		/// <param name="sender">Not used.</param>
		/// <param name="e">Not used.</param>
		private void flowLayoutPanel_MouseUp(object sender, MouseEventArgs e)
		{
			this.point = Point.Empty;
			this.pointFlowLayoutPanel = Point.Empty;
			this.timer.Interval = DEVICECAP_VERTRES;
			this.timer.Stop();
		}


		/// <summary>
		/// Deletes the clicked RecipientLabel, or invert the selection of clicked RecipientLabel.
		/// </summary>
		/// <param name="sender">Clicked RecipientLabel.</param>
		/// <param name="e">Not used.</param>
		private void recipientLabel_Click(object sender, EventArgs e)
		{
			RecipientLabel entry = (RecipientLabel) sender;
			if (this.deleteEntry)
			{
				this.DeleteEntry(entry);
			}
			else
			{
				if ((Control.ModifierKeys & Keys.Control) != Keys.Control && (Control.ModifierKeys & Keys.Shift) != Keys.Shift)
				{
					this.ResetSelection(true);
				}
				if (false == Control.ModifierKeys.Equals(Keys.Shift))
				{
					this.recipientLabelClicked = entry;
				}
				if (Control.ModifierKeys.Equals(Keys.Shift))
				{
					int i = 0;
					int start = -1;
					int end = -1;
					foreach (Control control in this.flowLayoutPanel.Controls)
					{
						if (control is RecipientLabel)
						{
							if (control.Equals(this.recipientLabelClicked))
							{
								start = i;
							}
							if (control.Equals(entry))
							{
								end = i;
							}
						}
						i++;
					}
					if (start == -1)
					{
						start = 0;
					}
					if (end != -1)
					{
						if (start > end)
						{
							int m = start;
							start = end;
							end = m;
						}
						for (i = start; i <= end; i++)
						{
							this.SelectEntry(this.flowLayoutPanel.Controls[i], false);
						}
						return;
					}
				}
				else
				{
					this.SelectEntry(entry, false);
				}
			}
		}

		/// <summary>
		/// If there is an eventhandler set to edit the clicked RecipientLabel.
		/// </summary>
		/// <param name="sender">Clicked RecipientLabel.</param>
		/// <param name="e">Not used.</param>
		private void recipientLabel_DoubleClick(object sender, EventArgs e)
		{
			this.EditSelectedEntry((RecipientLabel) sender);
		}


		/// <summary>
		/// Displays a tool-tip for the underlying RecipientLabel by a mouse hover action.
		/// </summary>
		/// <param name="sender">Contains RecipientInfo with overriden ToolTipText.</param>
		/// <param name="e">Not used.</param>
		private void recipientLabel_MouseEnter(object sender, EventArgs e)
		{
			if (null != this.RecipientToolTipShowing)
			{
				RecipientLabel recipientLabel = (RecipientLabel) sender;
				recipientLabel.RecipientInfo.Valid = recipientLabel.Valid;
				this.RecipientToolTipShowing(this, recipientLabel.RecipientInfo);
				if (null != recipientLabel.RecipientInfo.ToolTipText && false == recipientLabel.RecipientInfo.ToolTipText.Trim().Equals(String.Empty))
				{
					this.toolTip.SetToolTip(recipientLabel, recipientLabel.RecipientInfo.ToolTipText);
				}
				recipientLabel.Valid = recipientLabel.RecipientInfo.Valid;
			}
		}

		/// <summary>
		/// Eliminates the ToolTip for the underlying RecipientLabel.
		/// </summary>
		/// <param name="sender">RecipientLabel used for the tool-tip before.</param>
		/// <param name="e">Not used.</param>
		private void recipientLabel_MouseLeave(object sender, EventArgs e)
		{
			this.toolTip.SetToolTip((RecipientLabel) sender, null);
		}

		/// <summary>
		/// Sets a deletion boolean value if the mouse is over the delete button of the dynaminc RecipientLable created region.
		/// </summary>
		/// <param name="sender">RecipientLabel that raised the event.</param>
		/// <param name="e">EventArgs that provide the mouse position.</param>
		private void recipientLabel_MouseMove(object sender, MouseEventArgs e)
		{
			RecipientLabel recipientLabel = (RecipientLabel) sender;
			recipientLabel.Cursor = Cursors.Default;
			if (e.Button == MouseButtons.None)
			{
				float left = 1f + recipientLabel.Width - recipientLabel.Height;
				float marginDelete = 2;
				float delete = recipientLabel.Height - ((marginDelete + 1f) * 2);
				if (e.X >= left && e.X <= left + delete && e.Y >= marginDelete && e.Y <= marginDelete + delete)
				{
					recipientLabel.Cursor = Cursors.Hand;
					deleteEntry = true;
				}
				else
				{
					deleteEntry = false;
				}
			}
		}

		/// <summary>
		/// Trims the RecipientLabel to a rounded region with "Gdi32" and draws its delete icon, an ellipse with an X.
		/// </summary>
		/// <param name="sender">RecipientLabels.</param>
		/// <param name="e">EventArgs that provide the graphics to draw on.</param>
		private void recipientLabel_Paint(object sender, PaintEventArgs e)
		{
			RecipientLabel recipientLabel = (RecipientLabel) sender;
			IntPtr region = IntPtr.Zero;
			try
			{
				region = CreateRoundRectRgn(0, 0, recipientLabel.Width, recipientLabel.Height, recipientLabel.Height / 2, recipientLabel.Height / 2);
				recipientLabel.Region = System.Drawing.Region.FromHrgn(region);
			}
			catch
			{
			}
			finally
			{
				if (false == region.Equals(IntPtr.Zero))
				{
					DeleteObject(region);
				}
			}
			// close it
			Pen pen = new Pen(new SolidBrush(recipientLabel.ForeColor));
			pen.Width = SystemFonts.DefaultFont.Size < 10 ? 1 : 2;
			float iconRectangleLeft = 1f + recipientLabel.Width - recipientLabel.Height;
			float iconRectangleTop = 2f;
			// circle width
			float iconWidth = recipientLabel.Height - ((iconRectangleTop + 1f) * 2);
			// circle radius
			float iconRadius = iconWidth / 2;
			// circle center compared with rectangle left
			float leftCenter = iconRectangleLeft + iconRadius;
			// circle center compared with rectangle top
			float topCenter = iconRectangleTop + iconRadius;
			// draw the background ellipse
			e.Graphics.FillEllipse(new SolidBrush((recipientLabel.Selected ? (recipientLabel.Valid ? recipientLabel.BackColorSelected : recipientLabel.BackColorSelectedInvalid) : (recipientLabel.Valid ? recipientLabel.BackColorNotSelected : recipientLabel.BackColorNotSelectedInvalid))), iconRectangleLeft, iconRectangleTop, iconWidth, iconWidth);
			// draw the X
			e.Graphics.DrawLine(pen, leftCenter + (float) Math.Cos(+5.0 * Math.PI / 4.0) * iconRadius + 1f, topCenter + (float) Math.Sin(+5.0 * Math.PI / 4.0) * iconRadius + 1f,
									 leftCenter + (float) Math.Cos(+1.0 * Math.PI / 4.0) * iconRadius - 1f, topCenter + (float) Math.Sin(+1.0 * Math.PI / 4.0) * iconRadius - 1f);
			e.Graphics.DrawLine(pen, leftCenter + (float) Math.Cos(+7.0 * Math.PI / 4.0) * iconRadius - 1f, topCenter + (float) Math.Sin(+7.0 * Math.PI / 4.0) * iconRadius + 1f,
									 leftCenter + (float) Math.Cos(+3.0 * Math.PI / 4.0) * iconRadius + 1f, topCenter + (float) Math.Sin(+3.0 * Math.PI / 4.0) * iconRadius - 1f);
		}

		/// <summary>
		/// The actual RecipientLabel is reset.
		/// </summary>
		/// <param name="sender">Not used.</param>
		/// <param name="e">Not used.</param>
		private void textBox_GotFocus(object sender, EventArgs e)
		{
			this.ResetSelection(true);
		}


		/// <summary>
		/// Handles a pressed key to mark the actual text having an entry or not having one.
		/// </summary>
		/// <param name="sender">Actual TextBox.</param>
		/// <param name="e">KeyPressEventArgs, that provide the pressed key character.</param>
		private void textBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			Control.ControlCollection controlsCollection = this.flowLayoutPanel.Controls;
			TextBox textBox = (TextBox) sender;
			if (e.KeyChar == 8)
			{
				// backspace
				if (controlsCollection.Count > 1)
				{
					if (textBox.SelectionStart.Equals(0))
					{
						e.Handled = true;
						this.SelectEntry(controlsCollection[controlsCollection.Count - 2], true);
						this.handleDeleteSelectedEntries = false;
					}
				}
			}
			else if (e.KeyChar == '\r' || e.KeyChar == '\r' || e.KeyChar == 59) // 59 == ';'
			{
				// return / semicolon
				e.Handled = true;
				this.AddEntry(textBox, true);
			}
		}

		/// <summary>
		/// On text changed resizess the actual TextBox with recalulating the selection by selection start too.
		/// </summary>
		/// <param name="sender">Actual TextBox</param>
		/// <param name="e">Not used.</param>
		private void textBox_TextChanged(object sender, EventArgs e)
		{
			TextBox textBox = (TextBox) sender;
			using (Graphics graphics = textBox.CreateGraphics())
			{
				textBox.ClientSize = new Size(SystemInformation.CaretWidth + (int) graphics.MeasureString(textBox.Text, textBox.Font).Width, textBox.Height);
				// recalculate selection
				int selectionStart = textBox.SelectionStart;
				textBox.SelectionStart = 0;
				textBox.SelectionStart = selectionStart;
				this.ResizeFlowLayoutPanel();
				this.flowLayoutPanel.ScrollControlIntoView(textBox);
			}
		}


		/// <summary>
		/// Scrolls flowLayoutPanel with changing of the delta depending on the selection's position and with resetting when sum value is zero.
		/// </summary>
		/// <param name="sender">Not used.</param>
		/// <param name="e">Not used.</param>
		private void timer_Tick(object sender, EventArgs e)
		{
			int scroll = this.ScrollOffset;
			this.timer.Interval = DEVICECAP_VERTRES * 10 - Math.Abs(scroll);
			if (scroll < 0)
			{
				SendMessage(this.flowLayoutPanel.Handle, WM_VSCROLL, (IntPtr) 0, IntPtr.Zero);
			}
			else if (scroll > 0)
			{
				SendMessage(this.flowLayoutPanel.Handle, WM_VSCROLL, (IntPtr) 1, IntPtr.Zero);
			}
		}


		/// <summary>
		/// Stops timer and then invokes ResizeFlowLayoutPanel method.
		/// </summary>
		/// <param name="sender">Not used.</param>
		/// <param name="e">Not used.</param>
		private void timerResize_Tick(object sender, EventArgs e)
		{
			this.timerResize.Stop();
			this.ResizeFlowLayoutPanel();
		}


		/// <summary>
		/// Deletes all objects in the actual control.
		/// </summary>
		/// <param name="disposing">Indicates to dispose managed resources too.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}


		/// <summary>
		/// Required method for designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.toolTip = new ToolTip(this.components);
			this.timer = new Timer(this.components);
			this.flowLayoutPanel = new FlowLayoutPanel();
			this.timerResize = new Timer(this.components);
			this.SuspendLayout();
			// 
			// toolTip
			// 
			this.toolTip.AutoPopDelay = 5000;
			this.toolTip.InitialDelay = 500;
			this.toolTip.ReshowDelay = 500;
			// 
			// timer
			// 
			this.timer.Interval = 10;
			this.timer.Tick += new EventHandler(this.timer_Tick);
			// 
			// flowLayoutPanel
			// 
			this.flowLayoutPanel.BackColor = SystemColors.Window;
			this.flowLayoutPanel.Dock = DockStyle.Fill;
			this.flowLayoutPanel.Location = new Point(0, 0);
			this.flowLayoutPanel.Name = "flowLayoutPanel";
			this.flowLayoutPanel.Size = new Size(120, 20);
			this.flowLayoutPanel.TabIndex = 1002;
			// 
			// timerResize
			// 
			this.timerResize.Interval = 25;
			this.timerResize.Tick += new EventHandler(this.timerResize_Tick);
			// 
			// Recipients
			// 
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.BorderStyle = BorderStyle.FixedSingle;
			this.Controls.Add(this.flowLayoutPanel);
			this.Name = "Recipients";
			this.Size = new Size(120, 20);
			this.Leave += new EventHandler(this.Recipients_Leave);
			this.Resize += new EventHandler(this.Recipients_Resize);
			this.ResumeLayout(false);
		}


		/// <summary>
		/// This method is needed for releasing the Win32 API region created with "Gdi32".
		/// </summary>
		/// <param name="hObject">Area's handle of the created region.</param>
		/// <returns>Returns value indicating if deleting object succeeded.</returns>
		[DllImport("Gdi32.dll")]
		private static extern bool DeleteObject(IntPtr hObject);

		/// <summary>
		/// This method is needed for providing the Win32 API region "Gdi32".
		/// </summary>
		/// <param name="nLeftRect">Left border's RecipientLabel's position.</param>
		/// <param name="nTopRect">Top border's RecipientLabel's position.</param>
		/// <param name="nRightRect">Right border's RecipientLabel's position.</param>
		/// <param name="nBottomRect">Bottom border's RecipientLabel's position.</param>
		/// <param name="nWidthEllipse">Ellipse width.</param>
		/// <param name="nHeightEllipse">Ellipse height.</param>
		/// <returns>Returns pointer to the new Gdi32 Region.</returns>
		[DllImport("Gdi32.dll")]
		private static extern IntPtr CreateRoundRectRgn(int nLeftRect, int nTopRect, int nRightRect, int nBottomRect, int nWidthEllipse, int nHeightEllipse);

		/// <summary>
		/// Sends a Win32 API message to a window, used to scroll the FlowLayoutPanel.
		/// </summary>
		/// <param name="hWnd">Win32 API handler.</param>
		/// <param name="wMsg">Win32 API message.</param>
		/// <param name="wParam">Win32 API control.</param>
		/// <param name="lParam">Not Used.</param>
		/// <returns>Win32 API result of the message processing.</returns>
		[DllImport("USER32.dll", CharSet = CharSet.Auto)]
		private static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// Gets device specific information, e.g. the device's scalability for x or y axis.
		/// </summary>
		/// <param name="hdc">Win32 API handled device context.</param>
		/// <param name="nIndex">Win32 API handled constant.</param>
		/// <returns>Win32 API result: the value of the requested capability.</returns>
		[DllImport("gdi32.dll")]
		private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

		/// <summary>
		/// Lets pasted clipboard data bring only the recipient list and the suite's own types (the recipients' data).
		/// </summary>
		private sealed class RecipientInfosBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType(typeName + ", " + assemblyName, false);
				if (type == typeof(List<RecipientInfo>) || (null != type && type.FullName.StartsWith("CALBEREL.")))
				{
					return type;
				}
				throw new SerializationException(typeName);
			}
		}
	}
}
