using System.Windows.Forms;
using Rss.Model;

namespace Rss.View
{
	/// <summary>
	/// The main window's status bar: a spring message panel, the age filter list and the search box.
	/// </summary>
	public class StatusBar : System.Windows.Forms.StatusBar
	{
		private StatusBarPanel messagePanel;
		private StatusBarListPanel agePanel;
		private StatusBarSearchPanel searchPanel;

		public StatusBar()
		{
			messagePanel = new StatusBarPanel();
			messagePanel.AutoSize = StatusBarPanelAutoSize.Spring;
			agePanel = new StatusBarListPanel(this);
			agePanel.Items = RssEntity.AgeGroupNames;
			searchPanel = new StatusBarSearchPanel(this);
			Panels.AddRange(new StatusBarPanel[] { messagePanel, agePanel, searchPanel });
			ShowPanels = true;
		}

		public StatusBarPanel MessagePanel { get { return messagePanel; } }
		public StatusBarListPanel AgePanel { get { return agePanel; } }
		public StatusBarSearchPanel SearchPanel { get { return searchPanel; } }
	}
}
