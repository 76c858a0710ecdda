/*
 * Refreshes one channel's headlines. A channel with a NewsIsFreeId is first fetched through
 * NifProxy while the shared account is active. Only when that call reports a missing account or an
 * expired premium service is the account turned off and the channel fetched from its RssLink
 * instead. The web fetch uses a timeout, gzip and the validators saved from the previous response,
 * then picks an RSS 0.9x or 1.0 parser from the root element: a strict pass first and, after an
 * XmlException, a fresh download with a lenient pass. Failures in the web path end up in
 * channel.LastError rather than being thrown.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;

using ICSharpCode.SharpZipLib.GZip;

using Rss.Controller;
using Rss.Model;

namespace Rss.Controller
{
	public class NewsParser
	{
		public NewsParser()
		{
		}

		/// <summary>
		/// Seconds, shared by all instances. GetWebResponse multiplies by 1000, so the default 15
		/// becomes a WebRequest.Timeout of 15000 ms.
		/// </summary>
		private static int _requestTimeout = 15;
		public static int RequestTimeout
		{
			set { _requestTimeout = value; }
			get { return _requestTimeout; }
		}

		private static bool _useHttp1 = false;
		public static bool UseHttp1
		{
			set { _useHttp1 = value; }
			get { return _useHttp1; }
		}

		public virtual void ParseChannel(RssChannel channel)
		{
			DateTime start = DateTime.Now;
			try
			{
				if (channel.NewsIsFreeId != 0)
				{
					if (NewsIsFree.Account.Active)
					{
						// Every result besides the two listed returns here, so the RSS link is not
						// used for those channels. The two listed turn the shared account off and
						// fall through to the web fetch, and later channels skip the proxy while
						// the account stays inactive.
						switch (NifProxy.GetHeadlines(channel))
						{
							case NifProxy.GetHeadlinesResult.AccountNotFound:
								NewsIsFree.Account.Active = false;
								break;
							case NifProxy.GetHeadlinesResult.PremiumServiceExpired:
								NewsIsFree.Account.Active = false;
								break;
							default:
								return;
						}
					}
				}
				if (channel.RssLink == null || channel.RssLink == string.Empty)
					channel.LastError = RssUtil.FormatError(channel, "You must enter a URL for this channel. See the Link field in channel properties");
				else
					ParseRssWebChannel(channel);
			}
			finally
			{
				TimeSpan t = DateTime.Now - start;
			}
		}

		protected void ParseRssWebChannel(RssChannel channel)
		{
			WebResponse webResponse = null;
			StreamReader sr = null;
			XmlTextReader reader = null;
			try
			{
				// Stamped before fetching, so a failed attempt still records when it was tried.
				channel.LastUpdate = DateTime.Now;

				webResponse = GetWebResponse(channel);
				// Null means either a 304 Not Modified, where the channel keeps its items and
				// LastError is untouched, or a failure already written to LastError.
				if (webResponse == null)
					return;

				reader = new XmlTextReader(GetResponseStream(webResponse));
				reader.XmlResolver = null;
				reader.Normalization = false;							// attribute values normalization is less strict if set to false
				reader.WhitespaceHandling = WhitespaceHandling.None;	// gets rid of whitespace where possible
				// 1st pass parse as pedantic parser
				try
				{
					InternalParse(channel, reader, true);
				}
				catch (XmlException)
				{
					// If we get an error, the RSS may not be syntactically valid but still usable,
					//  so retry with a non pedantic parser.

					// mark feed as needing re-validation
					channel.HttpLastModified = DateTime.MinValue;
					// The first response stream has already been consumed, so the feed is fetched
					// again. With the ETag cleared, the retry sends no If-None-Match header, and
					// If-Modified-Since carries DateTime.MinValue.
					channel.HttpEtag = "";
					reader.Close();
					webResponse.Close();

					webResponse = GetWebResponse(channel);
					if (webResponse == null)
						return;

					sr = new StreamReader(GetResponseStream(webResponse));

					reader = new XmlTextReader(sr);
					reader.XmlResolver = null;
					reader.Normalization = false;							// attribute values normalization is less strict if set to false
					reader.WhitespaceHandling = WhitespaceHandling.None;	// gets rid of whitespace where possible
					// An XmlException from this lenient pass is not caught here and falls to the
					// outer handler below.
					InternalParse(channel, reader, false);
				}
			}
			catch (NoHeadlinesException e)
			{
				channel.LastError = RssUtil.FormatError(channel, e);
			}
			catch (UnrecognizedFormatException e)
			{
				channel.LastError = RssUtil.FormatError(channel, e);
			}
			catch (UriFormatException e)
			{
				channel.LastError = RssUtil.FormatError(channel, e);
			}
			catch (WebException e)
			{
				channel.LastError = RssUtil.FormatError(channel, e);
			}
			catch (XmlException)
			{
				channel.LastError = RssUtil.FormatError(channel, "This channel may be publishing invalid " +
					"RSS, or you may have discovered a bug in NewsDesk. Please submit this channel to support@vendor.example.");
			}
			catch (Exception ex)
			{
				channel.LastError = RssUtil.FormatError(channel, ex);
			}
			finally
			{
				if (sr != null)
					sr.Close();
				if (webResponse != null)
					webResponse.Close();
				if (reader != null)
					reader.Close();
			}
		}

		private void InternalParse(RssChannel channel, XmlReader reader, bool pedantic)
		{
			// Skips the declaration, comments and whitespace to reach the root element, whose
			// local name picks the parser without regard to case. An rss root selects the 0.9x
			// parser; the RDF root of RSS 1.0, with its prefix ignored, selects the 1.0 parser.
			reader.MoveToContent();
			if (reader.LocalName.ToUpper() == "RSS")	// Version 0.9x
			{
				Rss091Parser parser = new Rss091Parser(channel, reader, pedantic);
				parser.Parse();
				// LastError is cleared only after a parse completes.
				channel.LastError = "";
			}
			else if (reader.LocalName.ToUpper() == "RDF")		// 1.0
			{
				Rss100Parser parser = new Rss100Parser(channel, reader, pedantic);
				parser.Parse();
				channel.LastError = "";
			}
			else
				throw new UnrecognizedFormatException();
			
		}

		/// <summary>
		/// gzip was requested in PrepareHttpRequest, so a gzip-encoded body is unwrapped here
		/// before XML parsing.
		/// </summary>
		private static Stream GetResponseStream(WebResponse response)
		{
			Stream stream = response.GetResponseStream();
			// The comparison is exact, so only a header value of exactly "gzip" is unwrapped.
			if (response is HttpWebResponse && ((HttpWebResponse) response).ContentEncoding.Equals("gzip"))
				stream = new GZipInputStream(stream);
			return stream;
		}

		private WebResponse GetWebResponse(RssChannel channel)
		{
			WebRequest wreq = WebRequest.Create(channel.RssLink);
			wreq.Timeout = _requestTimeout * 1000;

			if (wreq is HttpWebRequest)
			{
				PrepareHttpRequest((HttpWebRequest) wreq, channel);
			}
			try
			{
				WebResponse resp = wreq.GetResponse();
				if (resp is HttpWebResponse)
				{
					ProcessHttpResponse((HttpWebResponse) resp, channel);
				}
				return resp;
			}
			catch (WebException e)
			{
				// HttpWebRequest reports a 304 as a WebException. That case returns null without
				// setting LastError, so an unchanged feed is not shown as failing, and the error
				// response is disposed either way.
				using (e.Response)
				{
					if	(e.Response is HttpWebResponse)
					{
						HttpWebResponse hr = (HttpWebResponse) e.Response;
						if (hr.StatusCode == HttpStatusCode.NotModified)
							return null;
					}
				}
				channel.LastError = RssUtil.FormatError(channel, e);
			}
			return null;
		}

		private void PrepareHttpRequest(HttpWebRequest request, RssChannel channel)
		{
			if (_useHttp1)
				request.ProtocolVersion = new Version("1.0");

			string appVersion = System.Windows.Forms.Application.ProductVersion;
			string[] arr = appVersion.Split('.');
			request.UserAgent = string.Format("Jalberel NewsDesk/{0}.{1}", arr[0], arr[1]);

			request.Headers.Set("Accept-Encoding","gzip");

			// Validators are sent only when the previous attempt left no error, so a channel in
			// error always gets a full download.
			if (channel.LastError == null || channel.LastError == string.Empty)
			{
				request.IfModifiedSince = channel.HttpLastModified;
				if (channel.HttpEtag != string.Empty)
					request.Headers.Set("If-None-Match",channel.HttpEtag);
			}
		}

		private void ProcessHttpResponse(HttpWebResponse response, RssChannel channel)
		{
			// Saved for the next request's If-Modified-Since and If-None-Match headers.
			channel.HttpLastModified = response.LastModified;
			channel.HttpEtag = response.Headers.Get("ETag");
		}
	}
}
