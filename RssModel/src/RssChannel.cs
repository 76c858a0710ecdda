using System;
using System.Windows.Forms;
using System.Text;
using System.Xml.Serialization;

namespace Rss.Model
{
	public class RssChannel : RssEntity
	{
		/// <summary>
		///		Publish interval options.
		/// </summary>
		public enum PublishInterval { 
			Every10Min, 
			Every15Min, 
			Every30Min, 
			Hourly, 
			TwoHours, 
			ThreeHours, 
			FourHours, 
			SixHours, 
			EightHours, 
			TwelveHours, 
			Daily, 
			Weekly, 
			Monthly,
			None };

		/// <summary>
		///		Describes names of each publication interval for query configuration.
		/// </summary>
		private static string[] PublishIntervalNames = { "Every 10 minutes", 
			"Every 15 minutes", 
			"Every 30 minutes", 
			"Hourly",
			"Every two hours", 
			"Every three hours", 
			"Every four hours", 
			"Every six hours", 
			"Every eight hours", 
			"Every twelve hours", 
			"Daily",
			"Weekly", 
			"Monthly",
			"None"};

		public static string ToIntervalName(PublishInterval interval)
		{
			return PublishIntervalNames[(int)interval];
		}

		// instance variables populated from the RSS feed
		private string				strLanguage;
		private RssUtil.RssStandard	format;
		private DateTime			lastUpdate;
		private PublishInterval		updateInterval;
		private RssEntityCollection	items;
		private string				lastError;
		private int					newsIsFreeId;
							
		public RssChannel()
		{
			lastUpdate = DateTime.MinValue;
			updateInterval = PublishInterval.Hourly;
			items = new RssEntityCollection();
		}

		public RssChannel(String strTitle) : this()
		{
			this.Title = strTitle;
			this.RssLink = "";
			this.Link = "";
			this.Description = "";
		}
														  
		public RssChannel(String strTitle, String strRssLink, String strLink, String strDescription) : this()
		{
			this.Title = strTitle;
			this.RssLink = strRssLink;
			this.Link = strLink;
			this.Description = strDescription;
		}
		
		// Accessors
		
		public virtual string Language
		{
			get { return strLanguage; }
			set { strLanguage = value; }
		}

		public virtual PublishInterval UpdateInterval
		{
			get { return updateInterval; }
			set { updateInterval = value; }
		}
		
		public virtual RssUtil.RssStandard Format
		{
			get { return format; }
			set { format = value; }
		}

		/// <summary>
		///		Implmented in RssSavedChannel; default is subscribed.
		/// </summary>
		public virtual bool IsSubscribed
		{
			get { return true; }
		}

		[XmlArrayItem(Type = typeof(RssItem))]
		public virtual RssEntityCollection Items
		{
			get { return items; }
			set { items = value; }
		}

		public virtual string LastError
		{
			get { return lastError; }
			set { lastError = value; }
		}

		public virtual DateTime LastUpdate
		{
			get { return lastUpdate; }
			set { lastUpdate = value; }
		}
		
		/// <summary>
		///		The Id that the NewsIsFree webservice keeps its info under in its own feeds database.
		/// </summary>
		public virtual int NewsIsFreeId
		{
			get { return newsIsFreeId; }
			set { newsIsFreeId = value; }
		}

		/// <summary>
		///		Determines if this channel has any unread items.
		/// </summary>
		public bool Unread
		{
			get
			{
				foreach (RssItem item in this.Items)
				{
					if (item.Unread)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		///		Adds a count of unread channel items to the name of this channel to
		///		tell the user how many unread items there are.
		/// </summary>
		public string AnnotatedTitle
		{
			get
			{
				int unreadCount = 0;
				foreach (RssItem item in this.Items)
				{
					if (item.Unread)
					{
						++ unreadCount;
					}
				}
				if (unreadCount == 0)
				{
					return Title;
				}
				else
				{
					System.Text.StringBuilder sb = new System.Text.StringBuilder(Title);
					sb.AppendFormat(" ({0})    ", unreadCount);
					return sb.ToString();
				}
			}
		}

		/// <summary>
		///		Returns true if this channel's http.LastModified date is older
		///		than its update duration.
		/// </summary>
		public virtual bool IsStale()
		{
			if (LastError != null && LastError != String.Empty)
			{
				return true; // Try again...
			}
			DateTime nextUpdate = HttpLastModified.AddMinutes(IntervalToMinutes(updateInterval));
			return DateTime.Now >= nextUpdate;
		}

		/// <summary>
		/// Tests the due time the NewsDesk should pull new items from this channel.
		/// </summary>
		public virtual bool IsDueForUpdate()
		{
			DateTime nextRefreshTime = this.LastUpdate.AddMinutes(IntervalToMinutes(updateInterval));
			return DateTime.Now >= nextRefreshTime;
		}

		public static int IntervalToMinutes(PublishInterval interval)
		{
			int result = 60;
			switch (interval)
			{
				case PublishInterval.Every10Min:
					result = 10;
					break;
				case PublishInterval.Every15Min:
					result = 15;
					break;
				case PublishInterval.Every30Min:
					result = 30;
					break;
				case PublishInterval.Hourly:
					result = 60;
					break;
				case PublishInterval.TwoHours:
					result = 120;
					break;
				case PublishInterval.ThreeHours:
					result = 180;
					break;
				case PublishInterval.FourHours:
					result = 240;
					break;
				case PublishInterval.SixHours:
					result = 360;
					break;
				case PublishInterval.EightHours:
					result = 480;
					break;
				case PublishInterval.TwelveHours:
					result = 720;
					break;
				case PublishInterval.Daily:
					result = 24 * 60;
					break;
				case PublishInterval.Weekly:
					result = 7 * 24 * 60;
					break;
				case PublishInterval.Monthly:
					result = 30 * 24 * 60;
					break;
			}
			return result;
		}
		
		/// <summary>
		///		Describe this channel to a human reader.
		/// </summary>
		public override string ToString()
		{
			StringBuilder result = new StringBuilder(Title);
			if (items.Count > 0)
			{
				result.AppendFormat(" ({0})", items.Count);
			}
			return result.ToString();
		}


		public string ToHtml()
		{
			StringBuilder html = new StringBuilder();
			html.AppendFormat(@"<hr><p class='title'>{0}</p>", System.Net.WebUtility.HtmlEncode(this.Title));
			html.AppendFormat("<p class='byline'>{0}</p><br>", System.Net.WebUtility.HtmlEncode(this.Description));
			return html.ToString();
		}

		public string ToRtfString()
		{
			string rtfSource = RtfTemplateLoader.GetInstance().ChannelRtf;
			string html = rtfSource.Replace("NewsDesk.Channel.Title", this.Title);
			html = html.Replace("NewsDesk.Channel.Description", this.Description);
			return html;
		}

		/// <summary>
		///		Marks all items of this channel as read.
		/// </summary>
		public void MarkRead()
		{
			foreach (RssItem item in this.Items)
			{
				item.Unread = false;
			}
		}

		public void MarkUnread()
		{
			foreach (RssItem item in this.Items)
			{
				item.Unread = true;
			}
		}

		/// <summary>
		///		Collects all items that have not expired.
		/// </summary>
		public RssEntityCollection GetFilteredItems(AgeGroup ageGroup, string keywords, bool hideReadItems)
		{
			RssEntityCollection activeItems = new RssEntityCollection();
			foreach (RssItem item in Items)
			{
				if (hideReadItems && !item.Unread)
				{
					continue;
				}
				if (item.PublishedSince(ageGroup))
				{
					if (keywords.Length == 0 || item.Title.ToLower().IndexOf(keywords.ToLower()) != -1)
					{
						activeItems.Add(item);
					}
				}
			}
			return activeItems;
		}

		/// <summary>
		///		Collects all unread items and returns them in an collection.
		/// </summary>
		public RssEntityCollection GetUnreadItems()
		{
			RssEntityCollection unreadItems = new RssEntityCollection();
			foreach (RssItem item in Items)
			{
				if (item.Unread) 
				{
					unreadItems.Add(item);
				}
			}
			return unreadItems;
		}

		/// <summary>
		///		A utility for parsing the updatePeriod and updateFrequency fields.
		///		Assumes hourly on error.
		/// </summary>
		public static PublishInterval RssToPublishInterval(string updatePeriod, string updateFrequency)
		{
			PublishInterval result = PublishInterval.Hourly;
			if (updatePeriod == null || updatePeriod == String.Empty)
			{
				return result;
			}
			switch (string.IsInterned(updatePeriod))
			{
				case "hourly": 
					if (updateFrequency == "2")
					{
						result = PublishInterval.Every30Min;				
					}
					else if (updateFrequency == "4")
					{
						result = PublishInterval.Every15Min;
					}
					else
					{
						result = PublishInterval.Hourly;
					}
					break;
				case "daily":
					if (updateFrequency == "2")
					{
						result = PublishInterval.TwelveHours;				
					}
					else if (updateFrequency == "3")
					{
						result = PublishInterval.EightHours;
					}
					else if (updateFrequency == "4")
					{
						result = PublishInterval.SixHours;
					}
					else if (updateFrequency == "6")
					{
						result = PublishInterval.FourHours;
					}
					else if (updateFrequency == "8")
					{
						result = PublishInterval.ThreeHours;
					}
					else if (updateFrequency == "12")
					{
						result = PublishInterval.TwoHours;
					}
					else 
					{
						result = PublishInterval.Daily;
					}
					break;
				case "weekly":
					result = PublishInterval.Weekly;				
					break;
				case "monthly":
					result = PublishInterval.Monthly;				
					break;
				case "yearly":
					result = PublishInterval.Monthly;				
					break;
			}
			return result;
		}

		/// <summary>
		///		A utility for parsing the ttl field, which specifies the time
		///		that a feed is valid. TTL has a range of 10 minutes to 12 hours. 
		///		Assumes hourly on error.
		/// </summary>
		public static PublishInterval TtlToPublishInterval(string ttl)
		{
			int minutes;
			try
			{
				minutes = Int32.Parse(ttl);
			}
			catch(FormatException)
			{
				minutes = 60;
			}
			
			PublishInterval result;
			if (minutes <= 10)
			{
				result = PublishInterval.Every10Min;
			}
			else if (minutes <= 15)
			{
				result = PublishInterval.Every15Min;
			}
			else if (minutes <= 30)
			{
				result = PublishInterval.Every30Min;
			}
			else if (minutes <= 60)
			{
				result = PublishInterval.Hourly;
			}
			else if (minutes <= 2 * 60)
			{
				result = PublishInterval.TwoHours;
			}
			else if (minutes <= 3 * 60)
			{
				result = PublishInterval.ThreeHours;
			}
			else if (minutes <= 4 * 60)
			{
				result = PublishInterval.FourHours;
			}
			else if (minutes <= 6 * 60)
			{
				result = PublishInterval.SixHours;
			}
			else if (minutes <= 8 * 60)
			{
				result = PublishInterval.EightHours;
			}
			else if (minutes <= 12 * 60)
			{
				result = PublishInterval.TwelveHours;
			}
			else 
			{
				result = PublishInterval.Hourly;
			}
			return result;
		}

		/// <summary>
		///		A utility for marshalling to RSS format.
		/// </summary>
		public static void PublishIntervalToRss(PublishInterval interval, out string updatePeriod, out string updateFrequency)
		{
			updateFrequency = "1";
			switch (interval)
			{
				case PublishInterval.Every10Min:
					updatePeriod = "hourly";
					updateFrequency = "6";
					break;
				case PublishInterval.Every15Min:
					updatePeriod = "hourly";
					updateFrequency = "4";
					break;
				case PublishInterval.Every30Min:
					updatePeriod = "hourly";
					updateFrequency = "2";
					break;
				case PublishInterval.Hourly:
					updatePeriod = "hourly";
					break;
				case PublishInterval.TwoHours:
					updatePeriod = "daily";
					updateFrequency = "12";
					break;
				case PublishInterval.ThreeHours:
					updatePeriod = "daily";
					updateFrequency = "8";
					break;
				case PublishInterval.FourHours:
					updatePeriod = "daily";
					updateFrequency = "6";
					break;
				case PublishInterval.SixHours:
					updatePeriod = "daily";
					updateFrequency = "4";
					break;
				case PublishInterval.EightHours:
					updatePeriod = "daily";
					updateFrequency = "3";
					break;
				case PublishInterval.TwelveHours:
					updatePeriod = "daily";
					updateFrequency = "2";
					break;
				case PublishInterval.Daily:
					updatePeriod = "daily";
					break;
				case PublishInterval.Weekly:
					updatePeriod = "weekly";
					break;
				case PublishInterval.Monthly:
					updatePeriod = "monthly";
					break;
				default:
					updatePeriod = "daily";
					break;
			}
		}

		/// <summary>
		///		Reconciles new items with previous items for state transition
		///		logic like read/newly_read/changed.
		/// </summary>
		public virtual void ReconcileItems(System.Collections.ArrayList newItems)
		{
			foreach (RssItem item in newItems)
			{
				foreach (RssItem oldItem in this.Items)
				{
					if (item.Title == oldItem.Title)
					{
						item.HttpLastModified = oldItem.HttpLastModified;
						item.Unread = oldItem.Unread;
						if (item.Description != oldItem.Description)
						{
							item.Changed = true;
						}
						break;
					}
				}
			}

			// The newItems hide the old items that are still on the remote
			// server and hiding those that expired. So, from a business perspective,
			// we're just interested in the new items.
			this.Items.Clear();
			this.Items.AddRange(newItems);
		}

		/// <summary>
		///		Empties the channel. Clears the http cache so it will be refreshed.
		/// </summary>
		public virtual void Reset()
		{
			Items.Clear();
			LastError = null;
			MarkForUpdate();
		}

		/// <summary>
		///		Forces the next refresh to retrieve a new copy from the remote server,
		///		flushing both http-level and app-level caches.
		/// </summary>
		public virtual void MarkForUpdate()
		{
			LastUpdate = DateTime.MinValue;
			HttpLastModified = DateTime.MinValue;
			HttpEtag = null;
		}

		/// <summary>
		///		Tests the channel based on keywords, age group, 
		///		whether or not to hide read items.
		///		
		///		Channels are empty when there has been no reason to collect them.
		///		In this case, satisfy the query so they initialize.
		///		In instances where the channel has been retrieved, but all items filtered away,
		///		don't satisfy. 
		/// </summary>
		public virtual bool SatisfiesCriteria(GeneralPrefs criteria)
		{
			if (!criteria.Filtered)
			{
				return true;
			}
			if (criteria.SearchCriteria.SearchChannel && criteria.SearchCriteria.Keywords.Length > 0)
			{
				// Intentionally down-cast for faster local collation
				String keywords = criteria.SearchCriteria.Keywords.ToLower();
				if (this.Title.ToLower().IndexOf(keywords) == -1)
				{
					return false;
				}
			}

			if (Items.Count == 0 && criteria.ViewState != GeneralPrefs.ViewStates.HideRead)
			{
				return true;
			}
			foreach (RssItem item in Items)
			{
				if (item.SatisfiesCriteria(criteria))
				{
					return true;
				}
			}
			return false;
		}

	}
}
