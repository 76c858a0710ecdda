/*
 * Reads an OPML document into a list of RssService categories. Parse walks the children of the
 * root: head supplies the title of a default category, and each top-level outline becomes either a
 * channel in that default category, when it carries an xmlUrl, or a new group category whose
 * direct child outlines with an xmlUrl become its channels. Outlines nested more deeply are
 * skipped. The default category is appended after all groups, and only if it received at least one
 * channel.
 */
using System;
using System.Collections;
using System.Xml;
using Rss.Model;

namespace Rss.Controller
{

	public class OpmlParser
	{

		public OpmlParser(ArrayList categories, XmlReader reader)
		{
			this.categories = categories;
			this.reader = reader;

			defaultCategory = new RssService("Default Category");
		}

		public void Parse(Feedback feedback)
		{
			reader.MoveToContent();
			reader.Read(); // read inside <opml>
			while (reader.NodeType != XmlNodeType.EndElement)
			{
				switch(reader.Name.ToLower())
				{
					case "head":
						ReadHead(reader);
						break;
					case "body":
						// Reading into body lets its outline children be handled by this same loop
						// as top-level outlines.
						reader.Read();
						break; // read inside <body>
					case "outline":
						ReadOutline(reader);
						break;
					default:
						reader.Skip();
						break;
				}
			}
			reader.Read(); // get past end opml element
			if (defaultCategory.Channels.Count > 0)
			{
				categories.Add(defaultCategory);
			}
		}

		protected virtual void ReadHead(XmlReader reader)
		{
			reader.Read(); // read inside <head>
			while (reader.NodeType != XmlNodeType.EndElement)
			{
				switch(reader.Name.ToLower())
				{
					case "title":
						defaultCategory.Title = reader.ReadElementString();
						break;
					default:
						reader.Skip();
						break;
				}
			}
			reader.Read();
		}

		protected virtual void ReadOutline(XmlReader reader)
		{
			Outline outline = GetOutlineAttributes(reader);
			// GetOutlineAttributes turns a missing xmlUrl into string.Empty, so this test
			// separates channels from groups; an outline with no attributes at all becomes a group
			// with an empty title.
			if (outline.XmlUrl != string.Empty)
			{
				// outline defines a channel
				defaultCategory.Channels.Add(CreateChannelFromOutline(outline));
			}
			else
			{
				// outline defines a group
				RssService group = new RssService(outline.Title);
				// A self-closing group has no children, and the Read below steps straight past it;
				// otherwise the nested loop stops on the group's end element, which that Read then
				// consumes.
				if (!reader.IsEmptyElement)
				{
					this.ReadNestedOutlinesAsChannels(group);
				}
				categories.Add(group);
			}
			reader.Read();
		}

		protected virtual void ReadNestedOutlinesAsChannels(RssService category)
		{
			reader.Read();
			while (reader.NodeType != XmlNodeType.EndElement)
			{
				switch(reader.Name.ToLower())
				{
					case "outline":
						Outline outline = GetOutlineAttributes(reader);
						if (outline.XmlUrl != string.Empty)
						{
							category.Channels.Add(CreateChannelFromOutline(outline));
						} // nesting not recommended practice
						// Moves past the outline and any children it has.
						reader.Skip();
						break;
					default:
						reader.Skip();
						break;
				}
			}
		}

		protected virtual Outline GetOutlineAttributes(XmlReader reader)
		{
			Outline outline = new Outline();
			if (reader.HasAttributes)
			{
				// The title falls back from text to title to the fixed name Unnamed Channel; the
				// url attributes are tried in camel case, then in lowercase, and end as
				// string.Empty when absent.
				outline.Title = reader.GetAttribute("text");
				if (outline.Title == null)
				{
					outline.Title = reader.GetAttribute("title");
				}
				if (outline.Title == null)
				{
					outline.Title = "Unnamed Channel";
				}
				outline.Description = reader.GetAttribute("description");
				if (outline.Description == null)
				{
					outline.Description = "";
				}
				outline.XmlUrl = reader.GetAttribute("xmlUrl");
				outline.HtmlUrl = reader.GetAttribute("htmlUrl");
				if (outline.XmlUrl == null)
				{
					outline.XmlUrl = reader.GetAttribute("xmlurl");
				}
				if (outline.HtmlUrl == null)
				{
					outline.HtmlUrl = reader.GetAttribute("htmlurl");
				}
				if (outline.XmlUrl == null)
				{
					outline.XmlUrl = string.Empty;
				}
				if (outline.HtmlUrl == null)
				{
					outline.HtmlUrl = string.Empty;
				}
			}
			return outline;
		}

		protected RssChannel CreateChannelFromOutline(Outline outline)
		{
			RssChannel channel = new RssChannel();
			channel.Title = outline.Title;
			channel.Description = outline.Description;
			channel.RssLink = outline.XmlUrl;
			channel.Link = outline.HtmlUrl;
			return channel;
		}

		protected class Outline
		{
			public Outline()
			{
				Title = string.Empty;
				XmlUrl = string.Empty;
				HtmlUrl = string.Empty;
				Description = string.Empty;
			}

			public string Title;
			public string XmlUrl;
			public string HtmlUrl;
			public string Description;
		}

		public delegate void Feedback(RssService service);
		protected RssService defaultCategory;
		protected ArrayList categories;
		protected XmlReader reader;

	}
}
