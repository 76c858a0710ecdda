/*
 * Runs a news refresh as an AsyncOperation. The refresh covers every subscribed service, one
 * service or one channel, depending on which constructor was used. The whole refresh runs while
 * holding a lock on the Subscriptions object, with one NewsParser reused across channels. Progress
 * and channel-updated notifications are raised through FireAsync to the ISynchronizeInvoke target
 * given to the base class. Cancellation is checked between services and between channels, and
 * acknowledged once the refresh returns.
 */
using System;
using System.Windows.Forms;

using Rss.Model;
using Obvenia.Threading;

namespace Rss.Controller
{
	public sealed class NewsWorker : AsyncOperation
	{
		private Subscriptions subscriptions;

		#region Events

		public delegate void ProgressEvent(RssEntity entity);

		private event ProgressEvent _progressEvent;

		public event ProgressEvent Progress
		{
			add { lock(this) _progressEvent += value; }
			remove { lock(this) _progressEvent -= value; }
		}

		public delegate void ChannelUpdateEvent(RssService service, RssChannel channel);

		private event ChannelUpdateEvent _channelUpdateEvent;

		public event ChannelUpdateEvent ChannelUpdated
		{
			add { lock(this) _channelUpdateEvent += value; }
			remove { lock(this) _channelUpdateEvent -= value; }
		}

		#endregion

		private RssChannel channelToRefresh;
		private RssService serviceToRefresh;
		private bool _isForced;

		private enum RefreshType { All, Service, Channel };
		private RefreshType refreshMode;

		public NewsWorker(System.ComponentModel.ISynchronizeInvoke isi, Subscriptions subs, bool force) : base(isi)
		{
			subscriptions = subs;
			refreshMode = RefreshType.All;
			_isForced = force;
		}
		public NewsWorker(System.ComponentModel.ISynchronizeInvoke isi, Subscriptions subs, RssService service, bool force) : this(isi, subs, force)
		{
			refreshMode = RefreshType.Service;
			serviceToRefresh = service;
		}
		/// <summary>
		/// Refreshing a single channel is always forced, so the channel is parsed whether or not it
		/// is due.
		/// </summary>
		public NewsWorker(System.ComponentModel.ISynchronizeInvoke isi, Subscriptions subs, RssChannel channel) : this(isi, subs, true)
		{
			refreshMode = RefreshType.Channel;
			channelToRefresh = channel;
		}
		protected override void DoWork()
		{
			if (subscriptions == null)
				return;

			if (!SystemInformation.Network)
				return;
			
			switch (refreshMode)
			{
				case RefreshType.All:
					RefreshAllServices();
					break;
				case RefreshType.Service:
					RefreshService();
					break;
				case RefreshType.Channel:
					RefreshChannel();
					break;
			}
			// Reached after the refresh stops, whether it ran to the end or broke off early at a
			// cancel check.
			if (this.CancelRequested)
				AcknowledgeCancel();
		}

		private void OnProgress(RssEntity entity)
		{
			lock(this)
				FireAsync(_progressEvent, new object[] { entity });
		}
		private void OnChannelUpdated(RssService service, RssChannel channel)
		{
			lock(this)
				FireAsync(_channelUpdateEvent, new object[] { service, channel });
		}
		private void RefreshAllServices()
		{
			NewsParser news = new NewsParser();
			lock(subscriptions)
			{
				foreach (RssService s in subscriptions.Services)
				{
					if (CancelRequested)
						break;
					UpdateService(s, news);
				}
			}
		}
		private void RefreshService()
		{
			NewsParser news;
			lock(subscriptions)
			{
				news = new NewsParser();
				UpdateService(serviceToRefresh, news);
			}
		}
		private void RefreshChannel()
		{
			NewsParser news;
			lock(subscriptions)
			{
				news = new NewsParser();
				UpdateChannel(channelToRefresh, news);
			}
		}
		// Update a service by querying all its chanels.  If _isForced == true, all channels are queried, otherwise, the channels
		//	must be due for updating to be queried.
		//
		// Returns the number of channels that were updated.
		//
		private int UpdateService(RssService service, NewsParser parser)
		{
			OnProgress(service);
			int updateCount = 0;
			// Cancellation is checked only between channels, so a channel already being parsed
			// finishes first.
			foreach (RssChannel channel in service.Channels)
			{
				if (CancelRequested)
					break;
				if (_isForced || channel.IsDueForUpdate())
				{
					UpdateChannel(channel, parser);
					// Raised only for channels that were actually parsed; skipped channels produce
					// no event.
					OnChannelUpdated(service, channel);
					updateCount++;
				}
			}
			return updateCount;
		}
		private void UpdateChannel(RssChannel channel, NewsParser parser)
		{
			// Progress is reported before parsing, so listeners see which channel is being worked
			// on. Errors from the web fetch are recorded in channel.LastError rather than thrown.
			OnProgress(channel);

			parser.ParseChannel(channel);
		}
	}
}
