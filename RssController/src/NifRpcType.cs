/*
 * Plain structs that carry search results, channel details with their headlines, and source
 * details through XML-RPC calls.
 */
using CookComputing.XmlRpc;
using Rss.Model;

using System.Windows.Forms;

namespace Rss.Controller
{
	public class NifRpcType {
		public struct SearchResult {
			public string id;
			public string name;
			public string description;
			public string category;
			public string info;
		}
		public struct ChannelInfo {
			public int id;
			public string title;
			public string link;
			public string description;
			public string language;
			public string encoding;
			public int itemcount;
			public int syndic8id;
			public HeadlineInfo[] items;
			public string dmoz;
			/// <summary>
			/// MappingAction.Ignore lets a struct lacking rssfile still map, leaving the field
			/// null.
			/// </summary>
			[XmlRpcMissingMapping(MappingAction.Ignore)]
			public string rssfile;
			public string info;
			public int ttl;
		}
		public struct HeadlineInfo {
			public string title;
			public string link;
			/// <summary>
			/// desc may likewise be absent from a headline and is then left null.
			/// </summary>
			[XmlRpcMissingMapping(MappingAction.Ignore)]
			public string desc;
			public int date;
		}
		public struct SourceInfo {
			public string title;
			public string link;
			public string description;
			public int ttl;
		}
	}
}
