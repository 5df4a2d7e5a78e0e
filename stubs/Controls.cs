// Stand-ins for the host's controls (AlnoZa.Controls): the disc-size bar, drawn against a
// dual-layer DVD, and the download list.
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.Controls
{
	public class DiscSizeBar : Control
	{
		// A dual-layer DVD (8.5 GB) and a single-layer one (4.7 GB), in KB.
		private const float DvdDlKb = 8347648f;
		private const float DvdKb = 4589843f;

		private float value;

		// What the host's flag switches is not known here; the plug-in passes false.
		public DiscSizeBar(bool flag)
		{
			Size = new Size(700, 20);
			DoubleBuffered = true;
		}

		public float Value
		{
			get { return value; }
			set { this.value = value; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(Color.White);
			int filled = (int)(Width * System.Math.Min(value / DvdDlKb, 1f));
			g.FillRectangle(value > DvdKb ? Brushes.Orange : Brushes.LimeGreen, 0, 0, filled, Height);
			int dvd = (int)(Width * DvdKb / DvdDlKb);
			g.DrawLine(Pens.Red, dvd, 0, dvd, Height);
			g.DrawRectangle(Pens.Gray, 0, 0, Width - 1, Height - 1);
		}
	}

	public class Dl2View : ListView
	{
	}
}
