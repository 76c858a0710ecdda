using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obvenia.Windows.Forms
{
	/// <summary>The tray icon of NewsMenu: a NotifyIcon with balloon tips and explicit removal.</summary>
	public class NotifyIconEx
	{
		public enum NotifyInfoFlags { None, Info, Warning, Error }

		private NotifyIcon icon = new NotifyIcon();

		public event EventHandler DoubleClick
		{
			add { icon.DoubleClick += value; }
			remove { icon.DoubleClick -= value; }
		}

		public ContextMenu ContextMenu { get { return icon.ContextMenu; } set { icon.ContextMenu = value; } }
		public Icon Icon { get { return icon.Icon; } set { icon.Icon = value; } }
		public string Text { get { return icon.Text; } set { icon.Text = value; } }
		public bool Visible { get { return icon.Visible; } set { icon.Visible = value; } }

		public void ShowBalloon(string title, string text, NotifyInfoFlags type, int timeout)
		{
			ToolTipIcon[] icons = { ToolTipIcon.None, ToolTipIcon.Info, ToolTipIcon.Warning, ToolTipIcon.Error };
			icon.ShowBalloonTip(timeout, title, text, icons[(int)type]);
		}

		public void Remove()
		{
			icon.Visible = false;
			icon.Dispose();
		}
	}

	/// <summary>A menu item that carries the object it acts on in its Tag.</summary>
	public class TaggedMenuItem : MenuItem
	{
		public TaggedMenuItem(string text, EventHandler onClick, object tag) : base(text, onClick)
		{
			Tag = tag;
		}
	}
}
