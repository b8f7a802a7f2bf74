/*
 * Owner-draws TreeView nodes. Levels that the extension checks select get a hand-drawn image,
 * checkbox, background, text and focus rectangle, while every other level falls back to default
 * drawing. The caller's index function lets each checkbox node's paint reset its parent's image
 * from the siblings' check states. Drawing exceptions are reported through Out_Log_Error instead
 * of escaping the paint handler.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using AddInOutlookApp.UM.Extensions;

namespace AddInOutlookApp.UM.SearchAndResolveContacts
{
	internal class frmResolveManageTreeView
	{
		public event Action<string> Out_Log_Error;

		private const string LogPrefix = "frmResolveManageTreeView -";
		
		/// <summary>
		/// Receives whether any child of a parent is checked and returns the image index to set on
		/// that parent.
		/// </summary>
		private readonly Func<bool, int> m_getImageIndex;
		
		/// <summary>
		/// The checkbox glyph size, used both to shift the text rectangle left and to place the
		/// checkbox.
		/// </summary>
		private readonly Size m_checkBoxSize = new Size(13, 13);
		
		public frmResolveManageTreeView(Func<bool, int> a_getImageIndex)
		{
			m_getImageIndex = a_getImageIndex;
		}
		
		public void OnDrawNode(object sender, DrawTreeNodeEventArgs e, TreeView a_treeView)
		{
			Color backColor = Color.Empty;
			Color foreColor = Color.Empty;
			GetBackAndForeColor(e, (back, fore) =>
			{
				backColor = back;
				foreColor = fore;
			});
			
			Rectangle textRect = Rectangle.Empty;
			CalculateTextRectangle(e.Node, rect => textRect = rect);

			// Nodes on neither level are left to the TreeView's own drawing.
			if (!e.Node.IsNodeLevelWithCheckBoxes() &&
				!e.Node.IsNodeLevelWithImages())
			{
				e.DrawDefault = true;
				return;
			}
			
			try
			{
				e.DrawDefault = false;

				// The image sits left of textRect, so the later background fill, which covers only
				// textRect, does not paint over it.
				if (e.Node.IsNodeLevelWithImages())
				{
					DrawImage(e, textRect, a_treeView);
				}
				if (e.Node.IsNodeLevelWithCheckBoxes())
				{
					GetCheckStateAndDrawCheckbox(e, textRect);
					// Runs on each paint of a checkbox node, so the parent's image reflects the
					// check states at that paint.
					UpdateImage(e);
				}
				
				DrawBackground(e, backColor, textRect);
				DrawText(e, textRect, a_treeView);
				DrawFocusedRectangle(e, backColor, foreColor, textRect);
			}
			catch (Exception i_e)
			{
				Out_Log_Error?.Invoke(string.Format("{0} OnDrawNode Exception: {1}", LogPrefix, i_e));
			}
		}
		
		private static void GetBackAndForeColor(DrawTreeNodeEventArgs a_args, Action<Color, Color> out_backAndForeColor)
		{
			// Selected takes precedence over Hot; otherwise the node's own colors are used, which
			// are Color.Empty when unset.
			if ((a_args.State & TreeNodeStates.Selected) == TreeNodeStates.Selected)
			{
				out_backAndForeColor(SystemColors.Highlight, SystemColors.HighlightText);
			}
			else if ((a_args.State & TreeNodeStates.Hot) == TreeNodeStates.Hot)
			{
				out_backAndForeColor(SystemColors.HotTrack, SystemColors.HighlightText);
			}
			else
			{
				out_backAndForeColor(a_args.Node.BackColor, a_args.Node.ForeColor);
			}
		}
		
		private void CalculateTextRectangle(TreeNode a_args, Action<Rectangle> out_rectangle)
		{
			Rectangle rect = a_args.Bounds;
			// The single-int Point constructor splits the value into low and high 16-bit halves,
			// so -16 gives (-16, -1); with the next offset the net shift is (-15, 0).
			rect.Offset(new Point(-m_checkBoxSize.Width - 3));
			rect.Offset(1, 1);
			rect.Width -= 2;
			rect.Height -= 2;

			out_rectangle(rect);
		}

		private static void DrawImage(DrawTreeNodeEventArgs a_args, Rectangle a_textRect, TreeView a_treeView)
		{
			// Also skips the default ImageIndex of -1.
			if (a_args.Node.TreeView.ImageList == null ||
				a_args.Node.ImageIndex < 0 ||
				a_args.Node.ImageIndex >= a_args.Node.TreeView.ImageList.Images.Count)
			{
				return;
			}

			Image img = a_treeView.ImageList.Images[a_args.Node.ImageIndex];
			a_args.Graphics.DrawImage(img, new Point(a_textRect.X - img.Width - 1, a_textRect.Y + 1));
		}

		private void GetCheckStateAndDrawCheckbox(DrawTreeNodeEventArgs a_args, Rectangle a_textRect)
		{
			CheckBoxState state = a_args.Node.Checked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;
			CheckBoxRenderer.DrawCheckBox(	a_args.Graphics, new Point(a_textRect.X - m_checkBoxSize.Width - 3, a_textRect.Y + 1), state);
		}

		private void UpdateImage(DrawTreeNodeEventArgs a_args)
		{
			// Counts checked siblings including this node, and expects the node to have a parent.
			bool anyAddressSelected = a_args.Node.Parent.Nodes.Cast<TreeNode>().Where(x => x.Checked).Count() > 0;

			a_args.Node.Parent.ImageIndex = m_getImageIndex(anyAddressSelected);
		}
		
		private static void DrawBackground(DrawTreeNodeEventArgs a_args, Color a_backColor, Rectangle a_textRect)
		{
			using (SolidBrush brush = new SolidBrush(a_backColor))
			{
				a_args.Graphics.FillRectangle(brush, a_textRect);
			}
		}

		private static void DrawText(DrawTreeNodeEventArgs a_args, Rectangle a_textRect, Control a_treeView)
		{
			// Fallbacks for when GetBackAndForeColor yields the node's unset (empty) colors.
			Color backColor = Color.White;
			Color foreColor = Color.Black;
			GetBackAndForeColor(a_args, (back, fore) =>
			{
				if (!back.IsEmpty)
				{
					backColor = back;
				}
				if (!fore.IsEmpty)
				{
					foreColor = fore;
				}
			});
			TextRenderer.DrawText(a_args.Graphics, a_args.Node.Text, a_treeView.Font, a_textRect, foreColor, backColor);
		}

		private static void DrawFocusedRectangle(DrawTreeNodeEventArgs a_args, Color a_backColor, Color a_foreColor, Rectangle a_textRect)
		{
			if ((a_args.State & TreeNodeStates.Focused) == TreeNodeStates.Focused)
			{
				ControlPaint.DrawFocusRectangle(a_args.Graphics, a_textRect, a_foreColor, a_backColor);
			}
		}
	}
}
