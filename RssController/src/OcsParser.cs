/*
 * Fills an RssService from an OCS directory document. Parse skips to the first rdf:description
 * element and passes it to ReadService, which reads the service's title, description and creator
 * and turns each nested rdf:description into an RssChannel through ReadChannel. ReadChannel hands
 * nested format blocks to ReadChannelFormat. Each Read method expects the reader on its start
 * element and leaves it just past the matching end element, so the caller's loop resumes at the
 * next sibling.
 */
using System;
using System.Xml;
using Rss.Model;

namespace Rss.Controller
{

	public class OcsParser
	{

		public OcsParser(RssService service, XmlTextReader reader)
		{
			this.service = service;
			this.reader = reader;
		}

		public void Parse(Feedback feedback)
		{
			while (reader.Read() && reader.Name.ToLower() != "rdf:description");
			ReadService(reader, service, feedback);
		}

		public delegate void Feedback(RssService service);

		protected virtual void ReadService(XmlTextReader reader, RssService service, Feedback feedback)
		{

			if (reader.HasAttributes)
			{
				service.RssLink = reader.GetAttribute("about");
			}
			reader.Read();
			while (reader.NodeType != XmlNodeType.EndElement)
			{
				// Matching is on the lowercased qualified name, so the dc and rdf prefixes must be
				// spelled exactly as here; unknown elements are skipped whole, children included.
				switch(reader.Name.ToLower())
				{
					case "dc:title":
						service.Title = reader.ReadElementString().Trim();
						// Feedback runs once after the title and again after every added channel,
						// so a caller can show progress.
						if (feedback != null)
						{
							feedback(service);
						}
						break;
					case "dc:description":
						service.Description = reader.ReadElementString().Trim();
						break;
					case "dc:creator":
						service.DcCreator = reader.ReadElementString().Trim();
						break;
					case "rdf:description":

						// read channel
						RssChannel channel = new RssChannel();
						ReadChannel(reader, channel);
						service.Channels.Add(channel);
						if (feedback != null)
						{
							feedback(service);
						}
						break;
					default:
						reader.Skip();
						break;
				}
			}
			reader.Read();
		}

		protected virtual void ReadChannel(XmlTextReader reader, RssChannel channel)
		{

			if (reader.HasAttributes)
			{
				channel.Link = reader.GetAttribute("about");
				channel.NewsIsFreeId = NewsIsFree.ExtractNewsIsFreeId(channel.Link);
			}
			reader.Read();
			while (reader.NodeType != XmlNodeType.EndElement)
			{
				switch(reader.Name.ToLower())
				{
					case "dc:title":
						channel.Title = RssUtil.ReadPlainText(reader).Trim();
						break;
					case "dc:creator":
						channel.DcCreator = reader.ReadElementString().Trim();
						break;
					case "dc:description":

						try
						{
							channel.Description = RssUtil.ReadPlainText(reader).Trim();
						}
						catch (XmlException ex)
						{
							throw ex; // breakpoint
						}
						break;
					case "rdf:description":
						// Only the first format block is read in full while RssLink is still
						// string.Empty; later blocks are skipped once a link has been stored.
						if (channel.RssLink == string.Empty)
						{
							this.ReadChannelFormat(reader, channel);
						}
						else
						{
							reader.Skip();
						}
						break;
					default:
						try
						{
							reader.Skip();
						}
						catch (XmlException ex)
						{
							throw ex; // breakpoint
						}
						break;
				}
			}
			reader.Read();
		}

		protected virtual void ReadChannelFormat(XmlReader reader, RssChannel channel)
		{
			string rssLink = string.Empty,
				rssFormat = string.Empty, language = string.Empty;
			string updatePeriod = null, updateFrequency = null;
			if (reader.HasAttributes)
			{
				rssLink = reader.GetAttribute("about");
			}
			reader.Read();
			while (reader.NodeType != XmlNodeType.EndElement)
			{
				// Unlike its callers, this matches on LocalName, so any namespace prefix on the
				// language, format or update elements is accepted.
				switch(reader.LocalName.ToLower())
				{
					case "language":
						language = reader.ReadElementString().Trim();
						break;
					case "format":
						rssFormat = reader.ReadElementString().Trim();
						break;
					case "updateperiod":
						updatePeriod = reader.ReadElementString().Trim();
						break;
					case "updatefrequency":
						updateFrequency = reader.ReadElementString().Trim();
						break;
					default:
						reader.Skip();
						break;
				}
			}
			RssUtil.RssStandard format = RssUtil.ParseChannelFormat(rssFormat, true);
			if (format != RssUtil.RssStandard.Unrecognized
				&& channel.RssLink == string.Empty)
			{
				channel.RssLink = rssLink;
				channel.Format = format;
				channel.Language = language;
				// Example: with no updatePeriod and an RssLink that starts with
				// NewsIsFree.HomeUrl, the interval is PublishInterval.None; in any other case both
				// raw strings, either of which may be null, go to RssToPublishInterval.
				if (updatePeriod == null && channel.RssLink.StartsWith(NewsIsFree.HomeUrl))
					 // the default for nif channels is that there's no PublishInterval
					 // info.			
				{
					channel.UpdateInterval = RssChannel.PublishInterval.None;
				}
				else
				{
					channel.UpdateInterval = RssChannel.RssToPublishInterval(updatePeriod,
						updateFrequency);
				}
				
			}
			reader.Read();
		}

		protected RssService service;
		protected XmlTextReader reader;

	}

}
