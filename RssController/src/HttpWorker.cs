/*
 * Loops on the worker thread, waiting for local HTTP requests. It pulls a feed address out of each
 * request path, parses that feed into a new channel and raises AutoSubscribe with it. Each Listen
 * call blocks until one request arrives, so cancellation is noticed only between requests.
 */
using System;
using System.Xml;
using Obvenia.Threading;
using AsyncOperation = Obvenia.Threading.AsyncOperation;
using System.ComponentModel;
using Rss.Model;

namespace Rss.Controller
{
	public sealed class HttpWorker : AsyncOperation
	{
		// Events
		public event AutoSubscribeEvent AutoSubscribe;
		public event ProgressEvent Progress;
		public delegate void AutoSubscribeEvent(RssChannel channel);
		public delegate void ProgressEvent(RssEntity entity);

		public HttpWorker(ISynchronizeInvoke isi, int port) : base(isi)
		{
			_port = port;
		}

		protected override void DoWork()
		{
			httpListener = new HttpListener(_port);
			while (!CancelRequested)
			{	
					string request = httpListener.Listen();	
					if ((request != null) && (request != String.Empty))
					{
						// Empty and null paths are skipped above, so only answered requests are
						// parsed.
						string url = ExtractUrl(request);					
						OnAutoSubscribe(GetChannel(url));
					}
			}
			if (CancelRequested)
				AcknowledgeCancel();
		}

		private void OnAutoSubscribe(RssChannel channel)
		{
			lock (this)
				FireAsync(this.AutoSubscribe, new object[] {channel});
		}

		private void OnProgress(RssEntity entity)
		{
			lock (this)
				FireAsync(this.Progress, new object[] {entity});
		}


		private string ExtractUrl(string request)
		{
			// "/?url=http://feeds.example/rss.xml&encoding=UTF-8"
			int index = request.IndexOf("url=");
			if (index != -1)
			{
				// a further parameter ends the address, unless the address has a query of its own
				string url = request.Substring(index+4);
				int end = url.IndexOf('&');
				if (end != -1 && url.IndexOf('?') == -1)
					url = url.Substring(0, end);
				return url;
			}
			return null;
		}

		private RssChannel GetChannel(string url) 
		{
			RssChannel channel = new RssChannel();
			channel.RssLink = url;
			// The title is set to the address before parsing. An XmlException is swallowed, so a
			// feed that fails to parse still yields a channel titled with its address.
			channel.Title = url;

			try 
			{
				NewsParser parser = new NewsParser();
				parser.ParseChannel(channel);
			
			}
			catch (XmlException)
			{
			}
			return channel;
		}

		int _port;
		HttpListener httpListener;
	}
}
