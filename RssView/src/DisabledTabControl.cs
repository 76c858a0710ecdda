/*
 * A tab control that, outside design mode, swallows hit-test and dialog-code window messages so
 * the base control never handles them.
 */
using System.Windows.Forms;

namespace Rss.View
{
	public class DisabledTabControl : TabControl
	{
		private const int WM_NCHITTEST = 0x84;
		private const int WM_GETDLGCODE = 0x87;

		public DisabledTabControl()
		{
		}

		protected override void WndProc(ref Message m)
		{
			if(DesignMode)
			{
				base.WndProc (ref m);
				return;
			}

			if(m.Msg!=WM_NCHITTEST && m.Msg!=WM_GETDLGCODE)
			{
				base.WndProc (ref m);
			}
		}
	}
}
