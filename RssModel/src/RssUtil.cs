using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Security.Cryptography;

namespace Rss.Model
{
	public class RssUtil
	{
		// Sorry, sloppy name to make following code readable
		private const string XmlDocTypeName = "anything";
		private const string XmlSysId = "xml-rpc.dtd";
		private static XmlParserContext _parserContext;


		private RssUtil()
		{
		}

		/// <summary>
		/// XmlParserContext used by Decode() to parse strings containing entity
		/// references, such as converting &#8220; to a smartquote.
		/// 
		/// In order for an entity to be recongized, the parser context needs
		/// a DTD object with a mapping from entity names to values. When setting 
		/// up the parser context, use the XmlSysId constant for the DTD system
		/// URI.  The XmlDocTypeName constant is the name of the Document Type Definition - 
		/// in this case it doesn't matter what the name is so we use a name
		/// that is inoffensive and convenient, "anything". 
		/// </summary>
		private static XmlParserContext ParserContext
		{
			get 
			{
				if (_parserContext == null)
				{
					string currentDirectory = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);

					_parserContext = new XmlParserContext(
						null, 
						null, 
						XmlDocTypeName, 
						"", // ExternalID unused
						currentDirectory + "\\" + XmlSysId, // Dtd.SystemID 
						"", // context.InternalSubset - tag, 
						"", // Prefix unused
						"", // Namespace unused 
						XmlSpace.Default);
				}

				return _parserContext;
			}
		}


		/// <summary>
		/// Mostly for RSS 2.0, the description contains an entity-escpaed HTML
		/// fragment.  Decode() wraps the fragment in an element and reads it
		/// back, so that the entity references are replaced by the text they stand for.
		/// If the fragment cannot be parsed, it is returned unchanged.
		/// </summary>
		/// <param name="xmlFragment">a (possibly) mixedcontent string; (.*)<element>Hello & welcome</element>(.*)</param>
		/// <param name="ignoreHtmlTags">ignore Xml tags and de-escape all text</param>
		/// <returns>a plain text string</returns>
		/// <example kind="example">
		///    in: &lt;p&gt;This &amp;lt;i&amp;gt;is &amp;lt;b&amp;gt;a&amp;lt;/b&amp;gt; 
		///        &lt;i&gt;description element&amp;lt;/i&amp;gt; containing 
		///        &amp;lt;a href="..."&amp;gt;HTML-escaped&amp;lt;/a&amp;gt; 
		///        entities.&lt;/p&gt;&lt;br /&gt;
		///   out: &lt;p&gt;This &lt;i&gt;is &lt;b&gt;a&lt;/b&gt; &lt;i&gt;description element&lt;/i&gt; containing &lt;a href="..."&gt;HTML-escaped&lt;/a&gt; entities.&lt;/p&gt;&lt;br /&gt;
		/// </example>
		public static string Decode(string xmlFragment, bool ignoreHtmlTags)
		{
			string output;
			string escapeAndMakeGood = "<x>" + xmlFragment + "</x>";
			XmlValidatingReader reader = new XmlValidatingReader(escapeAndMakeGood, XmlNodeType.Element, ParserContext);
			reader.ValidationType = ValidationType.None;
			reader.XmlResolver = new XmlUrlResolver();	// Mono's reader has no resolver by default, so the DTD would not load

			try
			{
				reader.Read();
				if (ignoreHtmlTags)
				{
					output = ReadPlainText(reader);
				}
				else
				{
					output = reader.ReadElementString();
				}
			}
			catch (XmlException)
			{
				output = xmlFragment;
			}
			finally
			{
				reader.Close();
			}

			return output;
		}

		public static string Decode(string xmlFragment)
		{
			return Decode(xmlFragment, false);
		}

		public enum RssStandard
		{
			RSS_090,
			RSS_091,
			RSS_092,
			RSS_100,
			RSS_200,
			Unrecognized	// when classification ambiguous
		}

		static private string RssStandard090 = "http://my.netscape.com/rdf/simple/0.9";
		static private string RssStandard091 = "http://my.netscape.com/publish/formats/rss-0.91.dtd";
		static private string RssStandard092 = "http://my.netscape.com/publish/formats/rss-0.91.dtd";
		static private string RssStandard100 = "http://my.netscape.com/publish/formats/schema-1.0.dtd";
		static private string RssStandard200 = "";
		static string[] RssStandardNames = new string[] 
		  { "RSS 0.9", "RSS 0.91", "RSS 0.92", "RSS 1.0", "RSS 2.0", "Unrecognized" };

		public static RssStandard ParseChannelFormat(string xmlNamespace, bool strict)
		{
			RssStandard standard = RssStandard.Unrecognized;

			switch (xmlNamespace)
			{
				case "http://purl.org/rss/1.0/":
				case "http://purl.org/rss/1.0":
				case "http://my.netscape.com/publish/formats/schema-1.0.dtd/":
				case "http://my.netscape.com/publish/formats/schema-1.0.dtd":
					return RssStandard.RSS_100;

				case "http://my.netscape.com/rdf/simple/0.9/":
				case "http://my.netscape.com/rdf/simple/0.9":
					return RssStandard.RSS_090;

				case "0.91":
				case "http://my.netscape.com/publish/formats/rss-0.91.dtd/":
				case "http://my.netscape.com/publish/formats/rss-0.91.dtd":
					return RssStandard.RSS_091;

				case "0.92":
					return RssStandard.RSS_092;

				case "":
				case "2.0":
					return RssStandard.RSS_200;

				default:
					break;
			}

			// when not strict, whatever is not a known standard is
			// assumed to be a 0.9...
			if (!strict)
				standard = RssStandard.RSS_090;
			
			return standard;
		}


		public static DateTime ParseIso8601Date(string isoDate)
		{
			DateTime dateTime = DateTime.MinValue;

			try
			{
				if (isoDate.Length == 22)
				{
					//
					// This insanity is to solve a rush of bad iso8601 data format 
					// with no seconds field, which is required.  Much horror, as 
					// the ease of failure here is out of proportion to the 
					// normality of the invalid format.
					// 
					isoDate = isoDate.Insert(16, ":00");
				}
				dateTime = DateTime.Parse(isoDate);
			}
			catch (FormatException)
			{
				int offset = ToUtcWithOffset(ref isoDate);
                
				if (offset != 0)
				{
					try 
					{
						dateTime = DateTime.Parse(isoDate);
						dateTime = dateTime.AddHours(offset);
					} 
					catch (FormatException)
					{
						// Xml with incorrectly formatted dates, such as
						// 2002-10-29Thh:mm-08:00
					}
				}
			}

			return dateTime;
		}

		private static int ToUtcWithOffset(ref string strDate)
		{
			string[] tzAbbreviations = new string[] {"EST", "EDT", "CST", "CDT", "MST", "MDT", "PST", "PDT"};
			int[] timeZoneModifier = new int[] {5, 4, 6, 5, 7, 6, 8, 7};

			for (int i = 0; i < tzAbbreviations.Length; i++)
			{
				if (strDate.IndexOf(tzAbbreviations[i]) >= 0)
				{
					strDate = strDate.Replace(tzAbbreviations[i], "GMT");
					return timeZoneModifier[i];
				}
			}

			return 0;
		}


		public static string ToRssNamespace(RssStandard standard)
		{
			switch (standard)
			{
				case RssStandard.RSS_090:
					return RssStandard090;
				case RssStandard.RSS_091:
					return RssStandard091;
				case RssStandard.RSS_092:
					return RssStandard092;
				case RssStandard.RSS_100:
					return RssStandard100;
				case RssStandard.RSS_200:
					return RssStandard200;
				default:
					return RssStandard090;
			}
		}

		public static string ToRssStandardName(RssStandard standard)
		{
			return RssStandardNames[(int)standard];
		}


		// take a potentially styled text tagged fragment, and make the
		// ignoreHtmlTags option work
		// eg: <item>this is plain text, no matter what style the html tag is</item>
		public static string ReadPlainText(XmlReader reader)
		{
			StringBuilder text = new StringBuilder();

			reader.Read();
			int ignore = 1;
			while (ignore > 0)
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.EntityReference:
						reader.Skip();
						break;

					case XmlNodeType.Element: 
						reader.Read(); 
						ignore++;
						break;

					case XmlNodeType.EndElement:  
						reader.Read(); 
						ignore--;
						break;

					case XmlNodeType.Text:        
						text.Append(reader.ReadString()); 
						break;

					default:                      
						reader.Read(); 
						break;
				}
			}

			return text.ToString();
		}


		// take a potentially styled text tagged fragment, and make the
		// ignoreHtmlTags option work
		// eg: <item>this is plain text, no matter what style the html tag is</item>
		public static string ReadPlainText(XmlValidatingReader reader)
		{
			StringBuilder text = new StringBuilder();

			reader.Read();
			int ignore = 1;
			while (ignore > 0)
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						if (!reader.IsEmptyElement)
							ignore++;
						reader.Read(); 
						break;

					case XmlNodeType.EndElement:  
						reader.Read(); 
						ignore--;
						break;

					case XmlNodeType.Text:        
					case XmlNodeType.EntityReference:        
						text.Append(reader.ReadString()); 
						break;

					default:                      
						reader.Read(); 
						break;
				}
			}

			return text.ToString();
		}

		public static string ToFileName(string text)
		{
			return text.Replace(":", "-");
		}

		public static string Md5Hash(string text)
		{
			byte[] bytes = System.Text.Encoding.ASCII.GetBytes(text);
			byte[] hashBytes = ((HashAlgorithm)CryptoConfig.CreateFromName("MD5")).ComputeHash(bytes);
			string hash = BitConverter.ToString(hashBytes);

			// for example: 53-AB-4C-F5-B9-CF-B0-17-B4-EC-C7-58-21-DF-F0-4A :(  ugly
			hash  = hash.Replace("-", "");
			return hash.ToLower();
		}


		public static string GetTextContent(string description)
		{
			string contents = description.Trim();
			while (contents.Length > 0)
			{
				int found = contents.IndexOf('<');
				if (found == -1)
				{
					return contents.Substring(0, Math.Min(contents.Length, 60));
				}
				else if (found > 0)
				{
					string text = contents.Substring(0, Math.Min(found, 60));
					if (text.Trim().Length > 0)
						return text;
					else
						contents = contents.Substring(found + 1);
				}

				found = contents.IndexOf('>');
				if (found == -1)
					contents = "";
				else
					contents = contents.Substring(found + 1);
			}
			return "Anonymous headline (channel did not provide a <title>)";
		}



		public static string FormatError(RssChannel channel, System.Exception e)
		{
			return FormatError(channel, e.Message);
		}

		public static string FormatError(RssChannel channel, string reason)
		{
			StringBuilder text = new StringBuilder();
			text.Append("\nUnable to update this channel\n\n\n");
			text.AppendFormat("Reason: {0}\n\n", reason);
			text.AppendFormat("Channel URL: {0}\n\n\n", channel.RssLink);

			return text.ToString();
		}
	}
}
