/*
 * Draws its text over the parent's background color, ending it with an ellipsis when it doesn't
 * fit.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Rss.View
{
	/// <summary>
	/// Summary description for TruncatingLabel.
	/// </summary>
	public class TruncatingLabel : Label
	{
		protected override void OnPaint(PaintEventArgs e)
		{
			using (StringFormat sf = new StringFormat())
			using (SolidBrush brush = new SolidBrush(this.ForeColor))
			{
				sf.Trimming = StringTrimming.EllipsisCharacter;
				// The drawing rectangle is 4 pixels narrower than the label, so trimming begins
				// before the text reaches the right edge.
				Rectangle r = new Rectangle(0, 0, Size.Width - 4, Height);
				e.Graphics.Clear(Parent.BackColor);
				e.Graphics.DrawString(this.Text, this.Font, brush, r, sf);
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}
	}
}
