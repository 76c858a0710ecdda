/*
 * Keeps the list of subscribed services and saves it to, or loads it from, an XML file with
 * XmlSerializer. When the file is missing or holds bad XML, FromFile returns a new instance with
 * one built-in service and channel instead. A read-only file is still read, but ToFile then skips
 * writing, so changes are not saved. OnSubscribe and OnUnsubscribe raise the events for listeners;
 * the delete methods do not raise them.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Rss.Model
{
	/// <summary>
	/// In dotnet, DataSources should implement IBindingList which defines the
	/// events ListChanged [out] and ResetBindings [in]; however warnings: do not
	/// formally implement this type unless you support both.
	/// </summary>
	public class Subscriptions
	{
		private RssEntityCollection services = new RssEntityCollection();

		public Subscriptions()
		{
		}

		public event SubscribeEventHandler Subscribed;
		public event UnsubscribeEventHandler Unsubscribed;

		public void OnSubscribe(SubscriptionEventArgs sea)
		{
			if (Subscribed != null)
 				Subscribed(this, sea);
		}

		public void OnUnsubscribe(SubscriptionEventArgs sea)
		{
			if (Unsubscribed != null)
				Unsubscribed(this, sea);
		}

		/// <summary>
		/// Removes the service, then empties each channel's items and the channel list, so the
		/// removed objects keep nothing.
		/// </summary>
		public virtual void DeleteService(RssService service)
		{
			services.Remove(service);
			foreach (RssChannel channel in service.Channels)
			{
				channel.Items.Clear();
			}
			service.Channels.Clear();
		}

		public virtual void DeleteChannel(RssService service, RssChannel channel)
		{
			service.Channels.Remove(channel);
			channel.Items.Clear();
		}


		public static Subscriptions FromFile(string file)
		{
			Subscriptions subscriptions = null;
			FileInfo infile = new FileInfo(file);

			// no problem if file doesn't exist - create a new one later.
			if (!infile.Exists)
			{
				subscriptions = new Subscriptions();

				subscriptions.AddBasicChannels();
				return subscriptions;
			}

			// A read-only file only triggers a notice; loading goes on as usual.
			if ((infile.Attributes & FileAttributes.ReadOnly) != 0)
			{
				MessageBox.Show(
					"Your subscription settings file is marked Read-only. You may read news\n" +
					"and change subscriptions, however your changes will not be saved.\n\n" +
					"To correct this problem, remove the Read-only attribute from your\n" +
					"subscription settings file:\n\n" +
					infile.FullName,
					"NewsReader",
					MessageBoxButtons.OK,
					MessageBoxIcon.Information);
			}

			TextReader reader = null;
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(Subscriptions));
				reader = new StreamReader(file);
				subscriptions = (Subscriptions)serializer.Deserialize(reader);
			}
			catch (Exception e) when (e is XmlException || e is InvalidOperationException)	// the serializer wraps errors in the XML
			{
				// Parse errors arrive either as XmlException or wrapped in
				// InvalidOperationException. Either one discards the file content and starts over
				// with the default set.
				subscriptions = new Subscriptions();
				subscriptions.AddBasicChannels();
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}

			return subscriptions;
		}


		/// <summary>
		/// An existing read-only file makes this return without writing; otherwise StreamWriter
		/// replaces the file's contents.
		/// </summary>
		public static void ToFile(string file, Subscriptions s)
		{
			FileInfo infile = new FileInfo(file);

			// subscription file is marked read-only, discard modification
			if (infile.Exists && ((infile.Attributes & FileAttributes.ReadOnly) != 0))
			{
				return;
			}

			TextWriter writer = null;
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(Subscriptions));
				writer = new StreamWriter(file);
				serializer.Serialize(writer, s);
			}
			catch (XmlException)
			{
			}
			finally
			{
				if (writer != null)
					writer.Close();
			}
		}

		/// <summary>
		/// The attribute makes the serializer write and read each entry as an RssService element.
		/// </summary>
		[XmlArrayItem(typeof(RssService))]
		virtual public RssEntityCollection Services
		{
			get { return services; }
			set { services = value; }
		}


		/// <summary>
		/// For two services, for example, this gives "Rss.Model.Subscriptions[2 services]".
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder(this.GetType().ToString());
			sb.AppendFormat("[{0} services]", services.Count);
            
			return sb.ToString();
		}

		/// <summary>
		/// Builds one service with one channel as the starting set when no usable file exists. It
		/// is virtual, so a subclass can supply a different set.
		/// </summary>
		protected virtual void AddBasicChannels()
		{
			RssService ws = new RssService();
			ws.Title = "Jalberel.net";
			ws.Description = "The latest news, tips, and bugs from Jalberel.net";
			ws.Link = "http://www.jalberel.net";

			RssChannel channel = new RssChannel();
			channel.Title = "NewsDesk Updates";
			channel.RssLink = "http://www.jalberel.net/rss/news.xml";
			channel.Link = "http://www.jalberel.net";
			channel.Description = "Product updates";
			ws.Channels.Add(channel);
			services.Add(ws);	
		}

	}
}
