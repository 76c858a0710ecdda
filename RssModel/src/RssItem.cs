namespace Rss.Model
{
	using System;
	using System.Windows.Forms;
	using System.Text;
	using System.Xml.Serialization;

	/// <summary>
	/// Summary description for RssItem.
	/// </summary>
	public class RssItem : RssEntity
	{
			
		// instance variables populated from the RSS feed
		protected bool unread;			// read/unread flag (orthagonal to items.HttpLastModified
		protected bool changed;			// Does this item have a title that is the same as a previous
										// item, but different description? This is useful for notifying
										// the user that somthing has  'changed'.
		protected string commentsLink;

		/// <summary>
		/// New items start unread and unchanged, and CommentsLink is empty rather than null.
		/// </summary>
		public RssItem()
		{
			unread = true;
			changed = false;
			commentsLink = "";
		}

		/// <summary>
		/// Chains to the default constructor so the flags are set before the content.
		/// </summary>
		public RssItem(String strTitle, String strLink, String strDescription) : this()
		{
			this.Title = strTitle;
			this.Link = strLink;
			this.Description = strDescription;
		}
		
		public bool Unread
		{
			get { return unread; }
			set { unread = value; }
		}

		public bool Changed
		{
			get { return changed; }
			set { changed = value; }
		}

		public string CommentsLink
		{
			get { return commentsLink; }
			set { commentsLink = value; }
		}

		public string ToRtfString()
		{
			string rtfSource = RtfTemplateLoader.GetInstance().ItemRtf;
			// Each Replace substitutes every occurrence of a template placeholder with the raw
			// field value.
			string html = rtfSource.Replace("NewsDesk.Headline.Title", this.Title);
			// Both date parts use the current culture's formats.
			html = html.Replace("NewsDesk.Headline.DateTime", this.HttpLastModified.ToLongDateString() + ", " + this.HttpLastModified.ToShortTimeString());
			html = html.Replace("NewsDesk.Headline.Description", this.Description);
			return html;
		}
		
		public virtual bool SatisfiesCriteria(GeneralPrefs criteria)
		{
			// With filtering off, read state, age and keywords are all ignored.
			if (!criteria.Filtered)
			{
				return true;
			}
			if (!this.Unread && criteria.ViewState == GeneralPrefs.ViewStates.HideRead)
			{
				return false;
			}
			// Note that we don't provide a qualifier criteria per age item per
			// service or channel. All items globally qualified.
			if (!this.PublishedSince(criteria.FilterAgeGroup))
			{
				return false;
			}
			// Keywords are matched as one case-insensitive phrase. A hit in either title or
			// description is enough. If neither SearchTitle nor SearchDescription is set, nothing
			// can match, so the item is rejected.
			if (criteria.SearchCriteria.SearchHeadline && criteria.SearchCriteria.Keywords.Length > 0) 
			{
				// Intentionally down-cast for faster local collation
				String keywords = criteria.SearchCriteria.Keywords.ToLower();
				bool keywordsFound = false;

				if (criteria.SearchCriteria.SearchTitle && this.Title.ToLower().IndexOf(keywords) != -1) 
				{
					// Title has match within the title of item.
					keywordsFound = true;
				}

				if (criteria.SearchCriteria.SearchDescription && this.Description.ToLower().IndexOf(keywords) != -1)
				{
					keywordsFound = true;
				}
				
				if (!keywordsFound)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		///		A description of this entity.
		/// </summary>
		/// <returns>A formatted string describing this RssItem instance.</returns>
		public override string ToString()
		{
			return this.AgedTitle();
		}

		public string ToHtml(RssChannel channel)
		{
			StringBuilder html = new StringBuilder();
			// Link, title and the byline fields are HTML-encoded before being placed in attributes
			// and text.
			html.AppendFormat(@"<p class='title'><a class='title' href='{0}'>{1}</a></p>", System.Net.WebUtility.HtmlEncode(this.Link), System.Net.WebUtility.HtmlEncode(this.Title));
			html.AppendFormat(@"<p class='byline'><a class='byline' href='{0}'>{1}</a>, {2}</p>", System.Net.WebUtility.HtmlEncode(channel.Link), System.Net.WebUtility.HtmlEncode(channel.Title), System.Net.WebUtility.HtmlEncode(this.HttpLastModified.ToString()));
			html.AppendFormat("<p class='text'>{0}</p>", this.BestDescription());
			return html.ToString();
		}

	}
}
