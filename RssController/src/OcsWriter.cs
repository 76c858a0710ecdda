/*
 * Serializes an RssService and its channels as an OCS directory document. Write sets indentation,
 * opens an rdf:RDF root that declares the ocs and dc prefixes, adds notice comments, then calls
 * WriteService. WriteService writes one rdf:description for the service and calls WriteChannel for
 * each channel. WriteChannel then calls WriteChannelFormat, which adds a third nested
 * rdf:description. Each level closes the element it opened, and Write does not flush or close the
 * writer.
 */
using System.Xml;
using Rss.Model;

namespace Rss.Controller
{
	public class OcsWriter
	{

		public OcsWriter(RssService service, XmlTextWriter writer)
		{
			this.service = service;
			this.writer = writer;
		}

		public void Write(Feedback feedback)
		{
			writer.Formatting = Formatting.Indented;

			// Feedback is called once, before writing starts. Per-channel feedback is never
			// raised.
			if (feedback != null)
				feedback(service);
			writer.WriteStartDocument();
			// Later elements written with only rdfNS take this in-scope rdf prefix, so they come
			// out as rdf:description, the name OcsParser matches after lower-casing.
			writer.WriteStartElement("rdf", "RDF", rdfNS);

			// specify namespaces
			writer.WriteAttributeString("xmlns", "ocs", null, ocsNS);
			writer.WriteAttributeString("xmlns", "dc", null, dcNS);

			writer.WriteComment("If this file contains channels obtained");
			writer.WriteComment("from Moreover or NewsIsFree, those channels");
			writer.WriteComment("are for personal and non-commercial use only.");
			writer.WriteComment("Do not distribute Moreover and NewsIsFree channels.");

			this.WriteService(writer, service, feedback);
			writer.WriteEndElement(); // rdf:RDF
			writer.WriteEndDocument(); 
		}

		public delegate void Feedback(RssService service);

		protected virtual void WriteService(XmlTextWriter writer, RssService service, Feedback feedback)
		{

			// write
			writer.WriteStartElement("description", rdfNS);
			if (service.RssLink != null && service.RssLink.Length > 0)
				writer.WriteAttributeString("about", service.RssLink);
			// The title element is always written, even when the title is empty, while creator and
			// description are left out when empty.
			writer.WriteElementString("title", dcNS, service.Title);
			if (service.DcCreator != null && service.DcCreator.Length > 0)
				writer.WriteElementString("creator", dcNS, service.DcCreator);
			if (service.Description != null && service.Description.Length > 0)
				writer.WriteElementString("description", dcNS, service.Description);

			// write channels
			foreach (RssChannel channel in service.Channels)
			{
				WriteChannel(writer, channel);
			}
			writer.WriteEndElement(); // rdf:Description

		}

		protected virtual void WriteChannel(XmlTextWriter writer, RssChannel channel)
		{

			// write
			writer.WriteStartElement("description", rdfNS);
			// The about attribute is where OcsParser reads the channel link and, from it, the
			// NewsIsFree id, so an empty link leaves both unset on reading.
			if (channel.Link != null && channel.Link.Length > 0)
				writer.WriteAttributeString("about", channel.Link);
			writer.WriteElementString("title", dcNS, channel.Title);
			if (channel.DcCreator != null && channel.DcCreator.Length > 0)
				writer.WriteElementString("creator", dcNS, channel.DcCreator);
			if (channel.Description != null && channel.Description.Length > 0)
				writer.WriteElementString("description", dcNS, channel.Description);

			// write format
			WriteChannelFormat(writer, channel);
			writer.WriteEndElement(); // rdf:description
		}

		protected virtual void WriteChannelFormat(XmlTextWriter writer, RssChannel channel)
		{

			// write
			writer.WriteStartElement("description", rdfNS);
			if (channel.RssLink != null && channel.RssLink.Length > 0)
				writer.WriteAttributeString("about", channel.RssLink);
			if (channel.Language != null && channel.Language.Length > 0)
				writer.WriteElementString("language", dcNS, channel.Language);
			// Format, updatePeriod and updateFrequency are always written, even when empty. The
			// OCS parser reads them back by local name.
			writer.WriteElementString("format", ocsNS, RssUtil.ToRssNamespace(channel.Format));
			string updatePeriod, updateFrequency;
			// Converts the channel's update interval into the OCS period and frequency strings
			// through the two out parameters.
			RssChannel.PublishIntervalToRss(channel.UpdateInterval, out updatePeriod, out updateFrequency);
			writer.WriteElementString("updatePeriod", ocsNS, updatePeriod);
			writer.WriteElementString("updateFrequency", ocsNS, updateFrequency);

			writer.WriteEndElement(); // rdf:Description

		}

		protected RssService service;
		protected XmlTextWriter writer;
		protected string rdfNS = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
		protected string ocsNS = "http://alchemy.openjava.org/ocs/directory#";
		protected string dcNS = "http://purl.org/metadata/dublin_core#";
		protected string creator = "Jalberel NewsDesk";

	}
}
