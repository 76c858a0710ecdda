namespace Rss.View
{
	public partial class WindowSettings
	{
		/// <summary>Used by XmlSerializer and by the constructor that takes a form.</summary>
		public WindowSettings()
		{
			windowState = System.Windows.Forms.FormWindowState.Normal;
		}
	}
}
