/*
 * Provides shared helpers for annotation editing: a fixed per-user folder under local application
 * data, fitting a rich text box inside the image viewer, and loading and saving the stamp list as
 * StandardStampAnnotations.xml in that folder. Loading goes through StandardStampAnnotationRoot
 * and falls back to an empty list on any failure. Saving writes the ListView items' Tag objects,
 * in item order, to the same file that loading reads.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml;

using Vintasoft.Imaging.UI;

namespace CALBEREL.XpFaxViewDotNet.Annotations
{
	public class Util
	{
		/// <summary>
		/// Gets annotations path.
		/// </summary>
		public static string AnnotationsPath { get { return annotationsPath; } }
		static string annotationsPath;

		static Util ()
		{
            annotationsPath = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), 
				@"CALBEREL\Fax\FaxAnnotations");
		}

		/// <summary>
		/// Adjust text box position and size to current width and height of image viewer.
		/// </summary>
		/// <param name="textBox">Instance of <see cref="RichTextBox"/>.</param>
		/// <param name="viewer">Instance of <see cref="ImageViewer"/> class.</param>
		public static void AdjustTextBoxPositionAndSize(RichTextBox textBox, ImageViewer viewer)
		{
			int positionX = textBox.Location.X, positionY = textBox.Location.Y;
			// The usable area leaves out the scroll bar and a 5-pixel margin.
			int viewerHeight = viewer.Height - SystemInformation.HorizontalScrollBarHeight - 5;
			int viewerWidth = viewer.Width - SystemInformation.VerticalScrollBarWidth - 5;

			// If the box sticks out past the right or bottom edge, it is shifted back so its far
			// edge meets the limit. For example, with viewerWidth 378, X 300 and width 120, the
			// sum 420 exceeds 378, so X becomes 258.
			if (positionX + textBox.Size.Width > viewerWidth)
				positionX = -textBox.Size.Width + viewerWidth;
			if (positionY + textBox.Size.Height > viewerHeight)
				positionY = -textBox.Size.Height + viewerHeight;

			// The 5-pixel margin is applied after the shift, so a box larger than the area ends up
			// still past the limit and is shrunk below.
			if (positionX < 5)
				positionX = 5;
			if (positionY < 5)
				positionY = 5;

			if (positionX + textBox.Size.Width > viewerWidth)
				textBox.Width = viewerWidth;
			if (positionY + textBox.Size.Height > viewerHeight)
				textBox.Height = viewerHeight;

			// The 50-pixel minimum is applied last, so it overrides the viewer limit on very small
			// viewers.
			if (textBox.Width < 50)
				textBox.Width = 50;
			if (textBox.Height < 50)
				textBox.Height = 50;

			textBox.Location = new System.Drawing.Point(positionX, positionY);
		}

		public static StandardStampAnnotations LoadStandardStampAnnotations()
		{
			try
			{
				string filename = Path.Combine(AnnotationsPath, @"StandardStampAnnotations.xml");
				
				// A missing file, unreadable XML or a null root all end at the empty list returned
				// below.
				if (File.Exists(filename))
				{
					using (FileStream f = File.Open(filename,FileMode.Open,FileAccess.Read))
					{
						XmlSerializer dm = new XmlSerializer(typeof(StandardStampAnnotationRoot));
						StandardStampAnnotationRoot root = (dm.Deserialize(f) as StandardStampAnnotationRoot);
						f.Close();
						return root.StandardStampAnnotations;
					}
				}
			}
			catch { }
			return new StandardStampAnnotations();
		}
		/// <summary>
		/// Saves StandardStampAnnotation from ListView to file.
		/// </summary>
		/// <param name="listView"><see cref="ListView"/> that contains <see cref="StandardStampAnnotation"/>.</param>
		public static void SaveStandardStampAnnotations(ListView listView)
		{
			try
			{
				if (!Directory.Exists(AnnotationsPath))
				{
					Directory.CreateDirectory(AnnotationsPath);
				}
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Indent = true;
				// Entitize writes line breaks as character references, so multi-line stamp text
				// keeps them when read back.
				settings.NewLineHandling = NewLineHandling.Entitize;

				// Each item's Tag must be a StandardStampAnnotation. Any other type throws and
				// goes to the message box.
				StandardStampAnnotationRoot root = new StandardStampAnnotationRoot(
					new StandardStampAnnotations((from ListViewItem i in listView.Items
												  orderby i.Index
												  select (StandardStampAnnotation)i.Tag).ToArray()));

				// FileMode.Create replaces any existing file.
				using (FileStream f = File.Open(Path.Combine(AnnotationsPath, @"StandardStampAnnotations.xml"),FileMode.Create,FileAccess.Write))
				{
					using(XmlWriter writer = XmlWriter.Create(f, settings))
					{
						XmlSerializer ser = new XmlSerializer(typeof(StandardStampAnnotationRoot));
						ser.Serialize(writer, root);
						writer.Close();
					}
					f.Close();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, Resource.XpFax, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
