/*
 * Shows a channel's title and feed link read-only and lets the user pick or type a category. The
 * Check delegate turns the trimmed category text into an existing RssService whose Title matches,
 * or a new RssService of that name. The caller reads the result from Service and IsNewService once
 * the check has passed.
 */
using System.Windows.Forms;
using Rss.Model;

namespace Rss.View
{
	/// <summary>
	/// Asks where a channel that a web page sent should go: an existing category, or a new one
	/// named in the category box.
	/// </summary>
	public class WebSubscribeDialog : FieldsDialog
	{
		private RssService service;
		private bool isNewService;

		public WebSubscribeDialog(RssChannel channel, RssEntityCollection services)
			: this(channel, services, new TextBox(), new TextBox(), new ComboBox())
		{
		}

		private WebSubscribeDialog(RssChannel channel, RssEntityCollection services, TextBox title, TextBox rssLink, ComboBox category)
			: base("Subscribe", new string[] { "Channel:", "Feed URL:", "Category:" }, new Control[] { title, rssLink, category })
		{
			title.Text = channel.Title;
			title.ReadOnly = true;
			rssLink.Text = channel.RssLink;
			rssLink.ReadOnly = true;
			foreach (RssService s in services)
				category.Items.Add(s);
			// With no services the box starts empty, so the user must type a new category name.
			if (category.Items.Count > 0)
				category.SelectedIndex = 0;
			Check = delegate
			{
				string name = category.Text.Trim();
				if (!Require(category, name != string.Empty, "Pick a category or name a new one"))
					return false;
				service = null;
				// The match is an exact, case-sensitive comparison with Title; if two services
				// share a title, the last one wins.
				foreach (RssService s in services)
					if (s.Title == name)
						service = s;
				isNewService = service == null;
				if (isNewService)
					service = new RssService(name);
				return true;
			};
		}

		public bool IsNewService
		{
			get { return isNewService; }
		}

		public RssService Service
		{
			get { return service; }
		}
	}
}
