/*
 * Parses RSS 0.91 and RSS 1.0 documents from an XmlReader into an RssChannel, using the base
 * class's ReadItem and ReconcileItems. Each parser takes the format from attributes on the current
 * root element. It then walks child elements by lowercase local name, skips unknown ones, and
 * collects items into a list that is reconciled into the channel at the end. In 0.91 items sit
 * inside channel, while in 1.0 they are siblings of channel, so Rss100Parser.Parse collects them
 * itself. In 0.91 the update interval comes from ttl if present; otherwise, as in 1.0, it is a
 * fixed 30 minutes for channels with a positive NewsIsFreeId, or else updateperiod and
 * updatefrequency.
 */
using System;
using System.Xml;
using System.Collections;
using Rss.Model;

namespace Rss.Controller
{
	/// <summary>
	/// Parses RSS 0.91 channel.
	/// </summary>
	internal class Rss091Parser : AbstractRssParser
	{
		public Rss091Parser (RssChannel channel, XmlReader reader, bool pedantic)
			: base (channel, reader, pedantic)
		{
		}

		public override void Parse ()
		{
		    channel.Format = RssUtil.ParseChannelFormat (reader.GetAttribute ("version"), false);	
			
			// Advances until a node named channel is found; if the document ends first, no channel
			// content is read.
			while (reader.Read () && reader.Name.ToLower () != "channel")
				/* empty */ ;
			
			if (reader.Name.ToLower () == "channel") {
				ReadChannel ();
			}
		}
		
		protected override void ReadChannel ()
		{
			string udPeriod = null;
			string udFrequency = null;
			string ttl = null;
			
			// Steps past the channel start tag. Every case below must consume its whole element
			// (ReadElementString, ReadItem, Skip), or the loop would never reach the channel's end
			// tag.
			reader.Read ();
			ArrayList items = new ArrayList (15);
			
			while (reader.NodeType != XmlNodeType.EndElement) {
				string nodeName = reader.LocalName.ToLower ();
				RssItem item;
				switch (nodeName) {
				
				case "title":
					if (pedantic)
						channel.Title = reader.ReadElementString ();
					else
						channel.Title = RssUtil.ReadPlainText (reader);
					break;
					
				case "description":
					if (pedantic)
						channel.Description = reader.ReadElementString ();
					else
						channel.Description = RssUtil.ReadPlainText (reader);
					break;

                case "encoded":
                    channel.EncodedContent = reader.ReadElementString();
                    break;

				case "language":
					channel.Language = reader.ReadElementString ().Trim();
					break;
					
				case "link":
					channel.Link = reader.ReadElementString ().Trim();
					break;
					
				case "item":
					item = ReadItem ();
					// An untitled item gets its description, decoded and cut to 80 characters, as
					// a title.
					if (item.Title == null || item.Title.Length == 0)
						item.Title = SummarizeString (item.Description);
					items.Add (item);
					break;
					
				case "updateperiod":
					udPeriod = reader.ReadElementString ();
					break;
					
				case "updatefrequency":
					udFrequency = reader.ReadElementString ();
					break;
					
				case "ttl":
					ttl = reader.ReadElementString ();
					break;
					
				default:
					reader.Skip ();
					break;
				}
			}
			// Consumes the channel end tag.
			reader.Read ();

			// ttl wins over both the 30-minute rule and updateperiod/updatefrequency.
			if (ttl != null)
				channel.UpdateInterval = RssChannel.TtlToPublishInterval (ttl);
            else if(channel.NewsIsFreeId > 0)
            {
                // If this is a newsisfree channel, ALWAYS refesh every half hour
                channel.UpdateInterval = RssChannel.PublishInterval.Every30Min;
            }
			else
				channel.UpdateInterval = RssChannel.RssToPublishInterval (udPeriod, udFrequency);
			
			ReconcileItems (channel, items);
		}

		private string SummarizeString (string str)
		{
			// Example: a decoded description of 100 characters becomes its first 80 plus "...", 83
			// in total; 80 or fewer come back unchanged.
			string normStr = RssUtil.Decode (str, true);
			if (normStr.Length > 80) {
				return normStr.Substring (0, 80) + "...";
				// 80 chars, not including ellipsis chars
			} else {
				return normStr;
			}
		}
	}
	
	
	/// <summary>
	/// Parses RSS 1.0 channel.
	/// </summary>
	internal class Rss100Parser : AbstractRssParser
	{
		public Rss100Parser (RssChannel channel, XmlReader reader, bool pedantic)
			: base (channel, reader, pedantic)
		{
		}

		public override void Parse ()
		{
			string nsURI = reader.GetAttribute ("xmlns");
			// Falls back to the prefixed rss namespace declaration when there is no default
			// namespace.
			if (nsURI == null) nsURI = reader.GetAttribute ("xmlns:rss");
			channel.Format = RssUtil.ParseChannelFormat (nsURI, false);
			
			// Moves into the root's children; the loop ends at the root's end tag, which the Read
			// after it consumes.
			reader.Read();
			ArrayList items = new ArrayList (15);
			
			while (reader.NodeType != XmlNodeType.EndElement) {
				string nodeName = reader.LocalName.ToLower ();
				RssItem item;
				switch (nodeName) {
				case "channel":
					ReadChannel ();
					break;
				case "item":
					item = ReadItem ();
					if (item.Title == null || item.Title.Length == 0)
						item.Title = RssUtil.GetTextContent(item.Description);
					items.Add (item);
					break;
				default:
					reader.Skip ();
					break;
				}
			}
			reader.Read ();
			
			ReconcileItems (channel, items);
		}

		protected override void ReadChannel ()
		{
			string uPeriod = null;
			string uFrequency = null;

			reader.Read ();
			while (reader.NodeType != XmlNodeType.EndElement) {
				string nodeName = reader.LocalName.ToLower ();
				switch (nodeName) {
				case "title":
					if (pedantic)
						channel.Title = reader.ReadElementString ();
					else
						channel.Title = RssUtil.ReadPlainText (reader);
					break;
				case "description":
					if (pedantic)
						channel.Description = reader.ReadElementString ();
					else
						channel.Description = RssUtil.ReadPlainText (reader);
					break;
                case "encoded":
                    channel.EncodedContent = reader.ReadElementString();
                    break;
				case "language":
					channel.Language = reader.ReadElementString ();
					break;
				case "link":
					channel.Link = reader.ReadElementString ();
					break;
				case "updateperiod":
					uPeriod = reader.ReadElementString ();
					break;
				case "updatefrequency":
					uFrequency = reader.ReadElementString ();
					break;
				case "creator":
					// The creator is read as inner XML and reduced to text, so markup nested
					// inside it does not break the read.
					string xml = reader.ReadInnerXml ();
					channel.DcCreator = RssUtil.GetTextContent(xml);
					break;
				case "publisher":
					channel.DcPublisher = reader.ReadElementString ();
					break;
				case "rights":
					channel.DcRights = reader.ReadElementString ();
					break;
				default:
					reader.Skip ();
					break;
				}
			}
			reader.Read ();
            // RSS 1.0 has no ttl case, so only the 30-minute rule or updateperiod/updatefrequency
            // apply.
            if (channel.NewsIsFreeId > 0)
            {
                // If this is a newsisfree channel, ALWAYS refesh every half hour
                channel.UpdateInterval = RssChannel.PublishInterval.Every30Min;
            }
            else
            {
                channel.UpdateInterval = RssChannel.RssToPublishInterval(uPeriod, uFrequency);
            }
			
		}
		
		/// <summary>
		/// Advances the reader, adding one per Element node and subtracting one per EndElement
		/// node. It stops after the Read that follows the node where the count returns to zero.
		/// </summary>
		private void ShowNodes ()
		{
			int depth=0;
			bool done = false;
			
			while (!done) {
				if (reader.NodeType == XmlNodeType.EndElement) depth--;
				if (reader.NodeType == XmlNodeType.Element) depth++;
				
				done = (depth == 0);
				
				reader.Read ();
			}
		}
		
		private void ReadNodeAsText ()
		{
			string xml = reader.ReadInnerXml ();
		}
		
	}

	/// <summary>
	/// Channel Unrecognized Format Exception
	/// </summary>
	[Serializable]
	sealed class UnrecognizedFormatException : Exception
	{
		private const string UnrecognizedFormatMsg = "NewsDesk does not recognize the RSS version of this channel. Please report this feed to support@newsdesk.example";

		public UnrecognizedFormatException () : base () {}
		public UnrecognizedFormatException (string message) : base (message) {}
		public UnrecognizedFormatException (string message, Exception innerException) : base (message, innerException) {}

		/// <summary>
		/// Always returns the fixed text, whatever message was passed to the constructor.
		/// </summary>
		public override string Message
		{
			get{return UnrecognizedFormatMsg;}
		}
	}
}
