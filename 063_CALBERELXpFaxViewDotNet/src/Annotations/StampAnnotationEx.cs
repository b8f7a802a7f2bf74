/*
 * Adds edit handling to a stamp annotation. A double click records the viewer and the text as it
 * was when editing began, clearing the text first if it equals the hint text. The key-up handler
 * restores that recorded text on Escape.
 */
using System;
using System.Windows.Forms;
using Vintasoft.Imaging.Annotation.UI;

namespace CALBEREL.XpFaxViewDotNet.Annotations
{
	/// <summary>
	/// Represents an stamp annotation. 
	/// </summary>
	public class StampAnnotationEx : Vintasoft.Imaging.Annotation.StampAnnotationData
	{
		#region Fields
		string text;
		AnnotationViewer viewer;
		#endregion
		#region Methods
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		protected void OnDoubleClick(AnnotationViewer viewer, MouseEventArgs e)
		{
			this.viewer = viewer;
			viewer.SuspendLayout();
			// When the hint text is cleared, the empty string is what Escape later restores.
			if (this.Text.Equals(Resource.AnnotationHintText))
				this.Text = string.Empty;
			text = this.Text;
			viewer.ResumeLayout();
		}
		private void TextBox_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape && this.viewer != null)
				this.Text = text;
		}
		private void TextBox_LostFocus(object sender, EventArgs e)
		{
			this.Text = this.Text;
		}
		#endregion
	}
}
