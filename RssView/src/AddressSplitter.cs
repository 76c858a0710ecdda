/*
 * Paints the splitter as a small outlined bar on the parent's background color rather than as a
 * filled strip.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Rss.View
{
	/// <summary>
	/// Summary description for AddressSplitter.
	/// </summary>
	public class AddressSplitter : Splitter
	{
		public AddressSplitter()
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(Parent.BackColor);
			e.Graphics.DrawRectangle(Pens.GhostWhite, 0, 3, 3, 14);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}
	}
}
