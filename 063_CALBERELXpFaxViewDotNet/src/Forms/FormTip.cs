/*
 * Shows a borderless popup bubble under a clicked item, with a close button, an optional arrow
 * pointing back at the item, and a fade-in. The caller sets the ClickedItem values before showing
 * it. OnShown then fits the window into the screen working area, decides whether the arrow fits,
 * grows the window to make room for it, and starts the fade timer. OnPaint draws the body and the
 * arrow.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;

namespace CALBEREL.XpFaxViewDotNet.Forms
{
	[Designer(typeof(FormTipDesigner))]
	public class FormTip : Form
	{
		#region Fields

		/// <summary>
		/// Arrow height and half-width in pixels. It is also the close button size and the height
		/// added for the arrow.
		/// </summary>
		private const int TIP_SIZE = 16;

		/// <summary>
		/// Fade angle in degrees, fed to the sine in timer_Tick.
		/// </summary>
		private double opacity;

		private bool paintTip;

		private PictureBox pictureBoxClose;

		private Timer timer;

		private ToolTip toolTip;
		#endregion
		#region Constructors

		public FormTip()
		{
			this.opacity = 0.0f;
			this.paintTip = false;
			this.pictureBoxClose = new PictureBox();
			this.pictureBoxClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.pictureBoxClose.BackColor = SystemColors.Control;
			this.pictureBoxClose.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("CALBEREL.XpFaxViewDotNet.Gfx." + "Close.png"));
			this.pictureBoxClose.Size = new Size(TIP_SIZE, TIP_SIZE);
			this.timer = new Timer();
			this.timer.Interval = 25;
			this.toolTip = new ToolTip();


			// BackColor and TransparencyKey are the same color, so whatever OnPaint leaves
			// unfilled, such as the strip beside the arrow, is see-through.
			base.BackColor = Color.FromArgb(0xff, 0xc0, 0xff);
			this.ClickedItemImageSize = Size.Empty;
			this.ClickedItemPoint = Point.Empty;
			this.ClickedItemSize = Size.Empty;
			base.DoubleBuffered = false;
			base.FormBorderStyle = FormBorderStyle.None;
			base.Opacity = 0;
			base.ShowInTaskbar = false;
			base.TransparencyKey = Color.FromArgb(0xff, 0xc0, 0xff);

			this.pictureBoxClose.Click += new EventHandler(this.pictureBoxClose_Click);
			this.timer.Tick += new EventHandler(this.timer_Tick);
		}
		#endregion
		#region Properties

		/// <summary>
		/// These overrides and hidden properties return fixed values and ignore writes. The
		/// constructor sets the real values through base.
		/// </summary>
		[Browsable(false)]
		public override Color BackColor
		{
			get
			{
				return Color.FromArgb(0xff, 0xc0, 0xff);
			}
			set
			{
			}
		}

		/// <summary>
		/// OnShown and OnPaint read these, so set them before showing the form. The point is
		/// compared with Left and the screen working area, so it is in screen coordinates.
		/// </summary>
		public Size ClickedItemImageSize { get; set; }

		public Point ClickedItemPoint { get; set; }

		public Size ClickedItemSize { get; set; }

		[Browsable(false)]
		protected override bool DoubleBuffered
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		[Browsable(false)]
		public new FormBorderStyle FormBorderStyle
		{
			get
			{
				return FormBorderStyle.None;
			}
			set
			{
			}
		}

		[Browsable(false)]
		public new double Opacity
		{
			get
			{
				return 0.0f;
			}
			set
			{
			}
		}

		[Browsable(false)]
		public new bool ShowInTaskbar
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		[Browsable(false)]
		public new Color TransparencyKey
		{
			get
			{
				return Color.FromArgb(0xff, 0xc0, 0xff);
			}
			set
			{
			}
		}
		#endregion
		#region Methods
		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			this.Controls.Add(this.pictureBoxClose);
		}
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			this.toolTip.SetToolTip(this.pictureBoxClose, Resource.PictureBoxClose_ToolTip);
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (!base.DesignMode)
			{
				int top = this.paintTip ? TIP_SIZE : 0;

				e.Graphics.FillRectangle(
					new SolidBrush(SystemColors.Control),
					0,
					top,
					this.Width,
					this.Height - top - 1);

				e.Graphics.DrawRectangle(
					new Pen(SystemColors.ControlDark),
					0,
					top,
					this.Width - 1,
					this.Height - top - 1);

				if (this.paintTip)
				{
					// Center of the item relative to the form's left edge; the arrow's apex sits
					// there at y 0.
					int xt = this.ClickedItemPoint.X + (this.ClickedItemSize.Width / 2) - this.Left;

					e.Graphics.FillPolygon(
						new SolidBrush(SystemColors.Control),
						new Point[] { new Point(xt - TIP_SIZE - 1, TIP_SIZE + 1), new Point(xt, 0), new Point(xt + TIP_SIZE + 1, TIP_SIZE + 1) });

					e.Graphics.DrawLines(
						new Pen(SystemColors.ControlDark),
						new Point[] { new Point(xt - TIP_SIZE, TIP_SIZE), new Point(xt, 0), new Point(xt + TIP_SIZE, TIP_SIZE) });
				}
			}
		}
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			this.pictureBoxClose.Location = new Point(this.ClientSize.Width - this.pictureBoxClose.Size.Width - 9, 9);
			this.pictureBoxClose.BringToFront();

			if (!base.DesignMode)
			{
				Form f = this.Owner == null ? this : this.Owner;

				int topworkingarea = Screen.FromControl(f).WorkingArea.Top;
				int leftworkingarea = Screen.FromControl(f).WorkingArea.Left;
				int bottomworkingarea = Screen.FromControl(f).WorkingArea.Height + topworkingarea;
				int rightworkingarea = Screen.FromControl(f).WorkingArea.Width + leftworkingarea;

				// Example: an item at X 400 and width 40 with a 200-wide form gives xl = 400 + 20
				// - 100 = 320, centering the form under the item. yt is the item's bottom edge,
				// raised by half the gap between the item height and the image height, plus 1.
				int xl = this.ClickedItemPoint.X + (this.ClickedItemSize.Width / 2) - (this.Width / 2);
				int yt = this.ClickedItemPoint.Y + this.ClickedItemSize.Height - ((this.ClickedItemSize.Height - this.ClickedItemImageSize.Height) / 2) + 1;
				int intylt = yt;

				// These checks keep a 5-pixel margin inside the working area. Right and bottom are
				// checked last, so they win when the form is too large to fit.
				if (xl < (leftworkingarea + 5))
				{
					xl = leftworkingarea + 5;
				}
				if ((xl + this.Width) > (rightworkingarea - 5))
				{
					xl = -this.Width + rightworkingarea - 5;
				}
				if (yt < (topworkingarea + 5))
				{
					yt = topworkingarea + 5;
				}
				if ((yt + this.Height) > (bottomworkingarea - 5))
				{
					yt = -this.Height + bottomworkingarea - 5;
				}

				this.Location = new Point(xl, yt);

				int xt = this.ClickedItemPoint.X + (this.ClickedItemSize.Width / 2) - this.Left;

				// The arrow is drawn only if its base fits within the form width and the bottom
				// clamp did not move yt up, which would put the form over the item.
				this.paintTip = (xt - TIP_SIZE - 1 >= 0) & (xt + TIP_SIZE + 1 <= this.Width) & (!(intylt > yt));
				if (this.paintTip)
				{
					// Anchors are set to top-left while the client area grows, so children are not
					// stretched. Each child is then moved down by TIP_SIZE and its anchor
					// restored. Child names are the keys, so Add throws if two children share a
					// name.
					var cid = new System.Collections.Generic.Dictionary<string, AnchorStyles>();

					foreach (Control c in this.Controls)
					{
						cid.Add(c.Name, c.Anchor);

						c.Anchor = (AnchorStyles.Top | AnchorStyles.Left);
					}

					this.ClientSize = new Size(this.ClientSize.Width, this.ClientSize.Height + TIP_SIZE);

					foreach (Control c in this.Controls)
					{
						c.Top += TIP_SIZE;
						c.Anchor = cid[c.Name];
					}
				}

				this.timer.Start();
			}
		}
		private void pictureBoxClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		private void timer_Tick(object sender, EventArgs e)
		{
			// The angle steps through 0, 10, ..., 90 on 25 ms ticks, and sin maps it from 0 to 1.
			// The tick at 90 stops the timer after setting full opacity, about ten ticks in all.
			if (this.opacity > 80.0f)
			{
				this.timer.Stop();
			}
			base.Opacity = Math.Sin(Math.PI * this.opacity / 180.0f);
			this.opacity += 10;
		}
		#endregion
	}
}
