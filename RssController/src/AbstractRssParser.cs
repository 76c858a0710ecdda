using System;
using System.Xml;
using System.Collections;
using Rss.Model;

namespace Rss.Controller
{
	/// <summary>
	/// Provides the base functionality for RSS parsers.
	/// </summary>
	internal abstract class AbstractRssParser
	{
		protected RssChannel channel;
		protected XmlReader reader;
		protected bool pedantic;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="channel"></param> The channel to parse.
		/// <param name="reader"></param> The reader containing the channel as an xml file.
		/// <param name="pedantic"></param> The value parsed from the xml in case should should not be modified
		public AbstractRssParser(RssChannel channel, XmlReader reader, bool pedantic) 
		{
			this.channel = channel;
			this.reader = reader;
			this.pedantic = pedantic;
		}

		/// <summary>
		/// Parses the xml stream and updates the supplied channel.
		/// </summary>
		/// <exception cref="RssException">Thrown when the Channel Element
		/// couldn't be parsed.</exception>
		public abstract void Parse();

		/// <summary>
		/// Reads the initial channel element from the xml stream.
		/// </summary>
		protected abstract void ReadChannel();

		/// <summary>
		/// Reads the item element from the xml stream.
		/// </summary>
		/// <returns>A new RssItem.</returns> 
		protected virtual RssItem ReadItem()
		{
			RssItem item = new RssItem();
			reader.Read();
			while (reader.NodeType != XmlNodeType.EndElement)
			{
				switch (reader.LocalName.ToLower())
				{
					case "title":
						if (pedantic) {
							item.Title = reader.ReadElementString().Trim();
						} else {
							item.Title = RssUtil.ReadPlainText(reader).Trim();
						}
						break;
					case "description":
						if (pedantic) {
							item.Description = reader.ReadElementString();
						} else {
							item.Description = RssUtil.ReadPlainText(reader);
						}
						break;
					case "encoded": // "content:encoded"
						item.EncodedContent = reader.ReadElementString();
						break;
					case "body":
						item.EncodedContent = reader.ReadInnerXml();
						break;
					case "date":
					case "pubdate":
						string earlyDate = reader.ReadElementString().Trim();
						item.HttpLastModified = RssUtil.ParseIso8601Date(earlyDate);
						break;
					case "link":
					case "guid":
						if (reader.GetAttribute("isPermaLink") == "false")
						{
							reader.Skip();	// a guid that is not a permalink is no link
							break;
						}
						string link = reader.ReadElementString().Trim();
                        if (item.Link == null || item.Link == String.Empty)
						    item.Link = link;
						break;
					case "comments":	
						item.CommentsLink = RssUtil.Decode(reader.ReadElementString());
						break;
					case "creator":
						item.DcCreator = reader.ReadElementString();
						break;
					case "subject":
						item.DcSubject = reader.ReadElementString();
						break;
					case "publisher":
						item.DcPublisher = reader.ReadElementString();
						break;
					case "rights":
						item.DcRights = reader.ReadElementString();
						break;
					default:
						reader.Skip();
						break;
				}
			}
			reader.Read(); // consume the end element
			if (item.HttpLastModified == DateTime.MinValue)
            {
				item.HttpLastModified = this.channel.HttpLastModified;
            }
			return item;
		}


		/// <summary>
		/// Merges and reconciles the items in the newItems collection with
		/// the items in the channel.
		/// </summary>
		/// <param name="channel">The channel into which the items will be merged.</param>
		/// <param name="newItems">The items to merge into the channel.</param>
		/// <exception cref="NoHeadlinesException">Thrown when the channel
		/// doesn't contain any items.</exception>
		/// <see cref="RssChannel">For the semantics of merging channels.</see>
		protected virtual void ReconcileItems(RssChannel channel, ArrayList newItems)
		{
			if (newItems.Count == 0)
				throw new NoHeadlinesException();

			// Merge new items into old channel
			channel.ReconcileItems(newItems);
		}
	}
}
