/*
 * Writes a list of RssService categories as an indented OPML 1.0 document. The head holds the
 * given title and the current UTC time as an RFC 1123 string. The body holds one outline per
 * category, with one nested outline per channel, the two-level shape that OpmlParser reads back as
 * groups of channels.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using Rss.Model;

namespace Rss.Controller
{

	public class OpmlWriter
	{

		public OpmlWriter(string title, ArrayList categories, XmlTextWriter writer)
		{
			this.title = title;
			this.categories = categories;
			this.writer = writer;
		}

		public void Write(Feedback feedback)
		{
			writer.Formatting = Formatting.Indented;
			writer.WriteStartDocument();
			writer.WriteComment("Exported from Jalberel NewsDesk " + Application.ProductVersion);
			writer.WriteStartElement("opml");
			writer.WriteAttributeString("version", "1.0");
			writer.WriteStartElement("head");
			writer.WriteElementString("title", title);
			writer.WriteElementString("dateCreated", DateTime.Now.ToUniversalTime().ToString("r"));
			writer.WriteEndElement(); // head
			writer.WriteStartElement("body");

			foreach (RssService category in categories)
			{
				WriteCategory(writer, category, feedback);
			}

			writer.WriteEndElement(); // body
			writer.WriteEndElement(); // opml 
			writer.WriteEndDocument(); 
		}

		public delegate void Feedback(RssService service);

		protected virtual void WriteCategory(XmlTextWriter writer, RssService category, Feedback feedback)
		{

			// write
			writer.WriteStartElement("outline");
			// Category outlines get only a text attribute and never an xmlUrl, so they read back
			// as groups.
			writer.WriteAttributeString("text", category.Title);
			foreach (RssChannel channel in category.Channels)
			{
				WriteChannel(writer, channel);
			}
			writer.WriteEndElement(); // outline
		}


		protected virtual void WriteChannel(XmlTextWriter writer, RssChannel channel)
		{

			// write
			writer.WriteStartElement("outline");
			// Null or empty fields are left out rather than written as empty attributes; a channel
			// without an RssLink therefore gets no xmlUrl, and OpmlParser ignores such nested
			// outlines.
			if (channel.Title != null && channel.Title.Length > 0)
				writer.WriteAttributeString("text", channel.Title);
			if (channel.Description != null && channel.Description.Length > 0)
				writer.WriteAttributeString("description", channel.Description);
			if (channel.RssLink != null && channel.RssLink.Length > 0)
				writer.WriteAttributeString("xmlUrl", channel.RssLink);
			if (channel.Link != null && channel.Link.Length > 0)
				writer.WriteAttributeString("htmlUrl", channel.Link);
			writer.WriteEndElement(); // outline
		}

		protected ArrayList categories;
		private string title;
		protected XmlTextWriter writer;
	}
}
