/*
 * Loads three RTF template texts into one shared instance. Each file is looked for first in the
 * per-user local application data folder, then in the startup folder; if neither has it, a fixed
 * placeholder string is used.
 */
using System.Windows.Forms;
using System.IO;

namespace Rss.Model
{
	public class RtfTemplateLoader
	{
		private static RtfTemplateLoader singleton;

		private string serviceRtf;
		private string channelRtf;
		private string itemRtf;

		private RtfTemplateLoader()
		{
			LoadTemplates();
		}

		/// <summary>
		/// The first call builds the instance, which reads all the templates; later calls return
		/// that same instance without touching the disk.
		/// </summary>
		public static RtfTemplateLoader GetInstance()
		{
			lock (typeof(RtfTemplateLoader))
			{
				if (singleton == null)
				{
					singleton = new RtfTemplateLoader();
				}
			}
			return singleton;
		}

		/// <summary>
		/// Can be called again on the shared instance to reread the files.
		/// </summary>
		public void LoadTemplates()
		{
			serviceRtf = LoadRtfTemplate("Service.rtf");
			if (serviceRtf == null)
				serviceRtf = "NewsDesk.Service.Description";

			channelRtf = LoadRtfTemplate("Channel.rtf");
			if (channelRtf == null)
				channelRtf = "NewsDesk.Channel.Description";

			itemRtf = LoadRtfTemplate("Headline.rtf");
			if (itemRtf == null)
				itemRtf = "NewsDesk.Headline.Description";
		}

		public string ServiceRtf
		{
			get { return serviceRtf; }
		}

		public string ChannelRtf
		{
			get { return channelRtf; }
		}

		public string ItemRtf
		{
			get { return itemRtf; }
		}



		private string LoadRtfTemplate(string templateFile)
		{
			string rtfPath;
			string rtfContent = null;

			rtfPath = Application.LocalUserAppDataPath + "\\" + templateFile;
			// A file in the user folder takes precedence over one in the startup folder.
			if (!File.Exists(rtfPath))
			{
				rtfPath = Application.StartupPath + "\\" + templateFile;
				if (!File.Exists(rtfPath))
				{
					return null;
				}
			}
					
			try
			{
				using (StreamReader sr = new StreamReader(rtfPath))
					rtfContent = sr.ReadToEnd();
			}
			catch (FileNotFoundException)
			{
			}

			return rtfContent;			
		}		
	}


}
