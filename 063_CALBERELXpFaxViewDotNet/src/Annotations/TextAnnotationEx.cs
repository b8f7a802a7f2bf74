using System;
using System.Drawing;
using System.Windows.Forms;

using Vintasoft.Imaging;
using Vintasoft.Imaging.Annotation;
using Vintasoft.Imaging.UI;
using Vintasoft.Imaging.UI.VisualTools;

namespace CALBEREL.XpFaxViewDotNet.Annotations
{
	/// <summary>
	/// Represents extended text annotation.
	/// </summary>
	public class TextAnnotationEx : TextAnnotationData
	{
		#region Fields

		string text = null;
		ImageViewer viewer = null;
        
		#endregion



		#region Methods

		/// <summary>
		/// Releases the unmanaged resources that are used by the object and, optionally, releases the managed resources.
		/// </summary>
		/// <param name="disposing">
		/// <b>True</b> to release both managed and unmanaged resources; <b>false</b> to releases only unmanaged resources.
		/// </param>
		protected override void Dispose(bool disposing)
		{
		    base.Dispose(disposing);
		}

		/// <summary>
		/// Called when left mouse button is double clicked.
		/// </summary>
		/// <param name="e">Left mouse button double click parameters.</param>
		protected void OnDoubleClick(VisualToolMouseEventArgs e)
		{
            // Layout is suspended while the text and alignment change.
            viewer = e.Viewer;
            viewer.SuspendLayout();
            
            // The hint text is cleared on the first edit and alignment reset to top-left, so the
            // user starts from an empty note.
            if (this.Text.Equals(Resource.AnnotationHintText))
            {
                this.Text = string.Empty;
                this.TextAlign = ContentAlignment.TopLeft;
            }

		    // Captured after the hint is cleared, so Escape restores this value, not the hint.
		    text = this.Text;
		    viewer.ResumeLayout();
		}

        void TextBox_KeyUp(object sender, KeyEventArgs e)
        {           
            // The viewer is set only by a double click, so Escape does nothing before an edit has
            // started.
            if (e.KeyCode == Keys.Escape && viewer != null)
            {
                this.Text = text;
            }
        }

        void TextBox_LostFocus(object sender, EventArgs e)
        {
        }

		#endregion

	}
}
