/*
 * Groups channels under one titled entity and forwards read marking and filtering to each channel.
 * Services are XML-serialized, with their Channels written as RssChannel elements, and rendered as
 * plain text, HTML or RTF from their title and description.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Xml.Serialization;

namespace Rss.Model
{
	/// <summary>
	/// Summary description for RssService.
	/// </summary>
	public class RssService : RssEntity
	{

		private RssEntityCollection channels = new RssEntityCollection();

		/// <summary>
		/// XmlSerializer needs a parameterless constructor to rebuild services when loading.
		/// </summary>
		public RssService()
		{
		}

		public RssService(String strTitle)
		{
			this.Title = strTitle;
			this.RssLink = "";
			this.Link = "";
			this.Description = "";
		}
														  
		public RssService(String strTitle, String strRssLink, String strLink, String strDescription)
		{
			this.Title = strTitle;
			this.RssLink = strRssLink;
			this.Link = strLink;
			this.Description = strDescription;
		}

		/// <summary>
		/// The loops below cast every entry to RssChannel, so adding any other entity type makes
		/// them throw InvalidCastException.
		/// </summary>
		[XmlArrayItem(Type=typeof(RssChannel))]
		public virtual RssEntityCollection Channels
		{
			get { return channels; } 
			set { channels = value; }
		}

		/// <summary>
		///		Adds the number of channels to the name of this service.
		/// </summary>
		public virtual string AnnotatedTitle()
		{
			if (Channels.Count == 0)
			{
				return Title;
			}
			else
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				// Picks singular or plural wording, e.g. "Tech - 1 channel" versus "Tech - 3
				// channels".
				if (Channels.Count == 1)
				{ 
					sb.AppendFormat("{0} - 1 channel", this.Title);
				}
				else
				{
					sb.AppendFormat("{0} - {1} channels", this.Title, this.Channels.Count);
				}
 				return sb.ToString();
			}
		}

		/// <summary>
		///		Marks all items of all channels as read.
		/// </summary>
		public void MarkRead()
		{
			foreach (RssChannel channel in this.Channels)
			{
				channel.MarkRead();
			}
		}

		public void MarkUnread()
		{
			foreach (RssChannel channel in this.Channels)
			{
				channel.MarkUnread();
			}
		}

		/// <summary>
		///		Filters out any instances that aren't within range.
		/// </summary>
		/// <returns>True if instance satisfies filter criteria.</returns>
		public virtual bool SatisfiesCriteria(GeneralPrefs criteria)
		{
			// Not filtering. Leave alone...
			if (Channels.Count==0 && criteria.SearchCriteria.Keywords.Length==0 && criteria.FilterAgeGroup == RssEntity.AgeGroup.All)
			{
				// Passes only a service that has no channels and no active keyword or age filter.
				// A channel-less service under a filter skips the loop and returns false.
				return true;
			}

			// One matching channel is enough to keep the service, so the loop stops at the first
			// match.
			foreach (RssChannel channel in Channels)
			{
				if (channel.SatisfiesCriteria(criteria))
				{
					return true;
				}
			}
			return false;
		}
		
		public override string ToString()
		{
			return Title;
		}

		public string ToHtml()
		{
			StringBuilder html = new StringBuilder();
			html.AppendFormat(@"<p class='title'>{0}</p><br>", System.Net.WebUtility.HtmlEncode(this.Title));
			return html.ToString();
		}

		public string ToRtfString()
		{
			// Placeholder tokens in the service template are replaced with the title and
			// description.
			string rtfSource = RtfTemplateLoader.GetInstance().ServiceRtf;
			string html = rtfSource.Replace("NewsDesk.Service.Title", this.Title);
			html = html.Replace("NewsDesk.Service.Description", this.Description);
			return html;
		}

	}
}
