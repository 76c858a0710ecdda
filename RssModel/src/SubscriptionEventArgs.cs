/*
 * Carries the service and channel that a subscribe or unsubscribe event refers to. The
 * parameterless constructor and the shared Empty instance leave both null, so handlers must check
 * before using them.
 */
using System;

namespace Rss.Model
{
	public class SubscriptionEventArgs : EventArgs
	{
		public SubscriptionEventArgs()
		{
			this.service = null;
			this.channel = null;
		}

		public SubscriptionEventArgs(RssService s, RssChannel c)
		{
			this.service = s;
			this.channel = c;
		}

		private static SubscriptionEventArgs emptyEvent;


		static public SubscriptionEventArgs Empty
		{
			get
			{
				if (emptyEvent == null)
				{
					lock (typeof(SubscriptionEventArgs)) 
					{
						emptyEvent = new SubscriptionEventArgs();
					}
				}
				return emptyEvent;
			}
		}

		private RssService service;
		private RssChannel channel;

		public RssService Service
		{
			get { return service; }
		}

		public RssChannel Channel
		{
			get { return channel; }
		}
	}
}
