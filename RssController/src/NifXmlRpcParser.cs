using System;
using System.Collections;
using Rss.Model;

namespace Rss.Controller
{

	/// <summary>
	/// This class is an internal utility class that parses the newsisfree-specific data structures
	/// into regular RSS channels. NifProxy should use this class internally, and dependent
	/// classes should never see these data structures.
	/// </summary>
	internal class NifXmlRpcParser
	{

		#region Private Fields

		private RssChannel _channel;
		
		// raw NewsIsFree channel
		private NifRpcType.ChannelInfo _channelInfo;

		#endregion

		#region Constructor

		public NifXmlRpcParser(RssChannel channel, NifRpcType.ChannelInfo info)
		{
			_channel = channel;
			_channelInfo = info;
		}

		#endregion

		#region Public Methods
		
		public void Parse()
		{
			_channel.Title = _channelInfo.title;
			_channel.Description = _channelInfo.description;
			_channel.Language = _channelInfo.language;
			_channel.Link = _channelInfo.link;
			_channel.RssLink = _channelInfo.rssfile;
			_channel.NewsIsFreeId = _channelInfo.id;
			
			// header was loaded, add new headlines to existing channel
			ArrayList headlines = new ArrayList(15);
			// Each headline's date also raises the channel's HttpLastModified, which GetHeadlines
			// compares against on the next fetch.
			foreach (NifRpcType.HeadlineInfo info in _channelInfo.items)
			{
				RssItem item = new RssItem();
				item.Title = info.title;
				item.Link = info.link;
				item.Description = info.desc;
				// The headline description also serves as the encoded content.
				item.EncodedContent = info.desc;
				item.HttpLastModified = UnixTime.ToDateTime(info.date);

				headlines.Add(item);

				// while we're in the loop remember the newest headline
				if (item.HttpLastModified > _channel.HttpLastModified)
					_channel.HttpLastModified = item.HttpLastModified;
			}

			// The header fields above are already overwritten when this throws.
			if (headlines.Count == 0)
				throw new NoHeadlinesException();

			// This actually passes ownership of these channels to the reconcile routine --
			// do not use them after returning!
			_channel.ReconcileItems(headlines);

		}

		#endregion
		
	}

	[Serializable]
	internal sealed class NoHeadlinesException : Exception
	{
		private const string NoHeadlinesMsg	=
			"Unable to find headlines in this channel.\n\n\n" +
			"This could mean the channel is publishing invalid RSS, or " +
			"it could point to NewsDesk bug. Please report this feed to support@newsdesk.example";

		public NoHeadlinesException() {}
		public NoHeadlinesException(string message) : base(message) {}
		public NoHeadlinesException(string message, Exception innerException)
			: base(message, innerException) {}
		public override string Message { get { return NoHeadlinesMsg; } }
	}

}
