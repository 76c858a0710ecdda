using System;
using System.Xml;
using System.Net.Security;
using System.Collections;
using Rss.Model;
using FENRIREL.Threading;

namespace Rss.Controller
{
	internal abstract class AbstractRssParser
	{
		protected RssChannel channel;
		protected XmlReader reader;
		protected bool pedantic;

		public abstract void Parse ();
		protected abstract void ReadChannel ();

		public AbstractRssParser (RssChannel channel, XmlReader reader, bool pedantic)
		{
			this.channel = channel;
			this.reader = reader;
			this.pedantic = pedantic;
		}
		static HashTableLoader RSSRSSLoader = new HashTableLoader(
			new string[] {"title", "link", "description", "encoded", "author", "category", "comments", "enclosure", "guid", "pubdate", "source"},
			new object[]  { RSSRssItemAttributeType.Title, RSSRssItemAttributeType.Link, RSSRssItemAttributeType.Description,RSSRssItemAttributeType.EncodedContent,
							RSSRssItemAttributeType.Authors, RSSRssItemAttributeType.Category, RSSRssItemAttributeType.CommentsLink, RSSRssItemAttributeType.EnclosureLink,
							RSSRssItemAttributeType.Identifier, RSSRssItemAttributeType.Date, RSSRssItemAttributeType.Source});

		protected RssItem ReadItem ()
		{
			RssItem item = new RssItem (channel);
			System.Collections.Hashtable table = RSSRSSLoader.Table;

			reader.Read();
			while (reader.NodeType != XmlNodeType.EndElement) {

				string nodeName = reader.LocalName.ToLower ();
				string mimeType;

				object obj = nodeName;
				if(obj != null)
				{
					obj = table[obj];
					if(obj != null)
					{
						switch((RSSRssItemAttributeType)obj)
						{
								case RSSRssItemAttributeType.Title:
									if(pedantic)
										item.Title = reader.ReadElementString();
									else
										item.Title = RssUtil.ReadPlainText(reader);
									break;
								
								case RSSRssItemAttributeType.Link:
									item.Link = reader.ReadElementString ().Trim();
									break;
			
								case RSSRssItemAttributeType.Description:
									item.Description = pedantic ? reader.ReadElementString () : RssUtil.ReadPlainText(reader);
									break;                

								case RSSRssItemAttributeType.EncodedContent:
									item.EncodedContent = reader.ReadElementString ();
									break;

								case RSSRssItemAttributeType.Authors:
									item.Authors = reader.ReadElementString ();
									break;

								// This is the SLASH module element
								case RSSRssItemAttributeType.Category:
									item.Category = reader.ReadElementString ();
									break;
					
								case RSSRssItemAttributeType.CommentsLink:
									item.CommentsLink = reader.ReadElementString ().Trim();
									break;
					
								case RSSRssItemAttributeType.EnclosureLink:
									item.EnclosureLink = RssUtil.ValidateUri(reader.GetAttribute ("url"));
									mimeType = reader.GetAttribute ("type");
									if (mimeType != null) {
										item.EnclosureMimeType = mimeType;
									} else {
										item.EnclosureMimeType = "unknown/unknown";
									}
									reader.Read ();
									break;
					
								case RSSRssItemAttributeType.Identifier:
									string isPermaLink = reader.GetAttribute ("ispermalink");
									if (isPermaLink != "false")
										item.Link = reader.ReadElementString ();
									else {
										item.Identifier = reader.ReadElementString ().Trim();
									}
									break;
					
								case RSSRssItemAttributeType.Date:
									string dtString = reader.ReadElementString ();
									try {
										item.Date = DateTime.Parse (dtString).ToUniversalTime ();
									} catch(Exception e) {
										Jalberel.Diag.DiagLog.LogWarn (e.Message, "Malformed Date");
										Jalberel.Diag.DiagLog.LogWarn (e.ToString(), "data");
										item.Date = DateTime.Now.ToUniversalTime ();
										item.Title += String.Format(" ({0}, {1}: \"{2}\")", 
											channel.Resource, e.Message, dtString);
									}
									break;
					
								// This is the Dublin Core element (/4)
								case RSSRssItemAttributeType.Source:
									item.SourceName = reader.ReadElementString ();
									break;
						}
					}
					else
						reader.Skip ();
				}

			}
			reader.Read ();
			
			return item;

		}

		protected void ReconcileItems (RssChannel channel, ArrayList items)
		{
			channel.NewItemCount = 0;
			for(int b=0; b<items.Count; b++) {
				RssItem newItem = (RssItem) items[b];
				RssItem oldMatch = null;
				newItem.IsNew = true;
				foreach (RssItem oldItem in channel.Items)
					if (oldItem.Title == newItem.Title
					  && oldItem.Link == newItem.Link
					  && oldItem.Description == newItem.Description)
					{
						oldMatch = oldItem;
						break;
					}
				if (oldMatch != null)
				{
					newItem.IsNew = oldMatch.IsNew;
					newItem.IsBookmarked = oldMatch.IsBookmarked;
					newItem.IsShown = oldMatch.IsShown;
					newItem.IsRead = oldMatch.IsRead;
				}
				if (newItem.IsNew)
					++channel.NewItemCount;
			}
            channel.SetItems (items);
		}
	}

}
