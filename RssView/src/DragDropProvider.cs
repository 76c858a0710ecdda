/*
 * Adds drag-and-drop to TreeView controls as an extender provider: channel nodes can be moved
 * between service nodes, and dropped URLs become new channels under a service. Per-tree state
 * lives in a HostSettings object that GetSettings creates on first use, and that first call also
 * attaches the tree's mouse and drag handlers. A mouse press records the node under the cursor and
 * makes that tree the drag source. A left-button move then starts a drag carrying only a marker
 * string. Drag-over tracks the drop node, and drop either moves the channel in both model and tree
 * or builds a channel from the URL.
 */
using System;
using System.Collections;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Rss.Model;
using Rss.Controller;

namespace Rss.View
{
	[ProvideProperty("AllowMoveChannel", typeof(TreeView)),
	ProvideProperty("AllowDropServiceUrl", typeof(TreeView)),
	ProvideProperty("AllowDropChannelUrl", typeof(TreeView))
	]
	public class DragDropProvider : Component, IExtenderProvider
	{
		protected int			httpRequestTimeout = 3;
		protected bool			_useHttp1 = false;
		/// <summary>
		/// Maps each extended TreeView to its HostSettings; entries are added by GetSettings and
		/// never removed.
		/// </summary>
		protected Hashtable		hosts;
		/// <summary>
		/// The settings of the tree last pressed, where a dragged channel comes from.
		/// </summary>
		private HostSettings	dragSource;

		internal DragDropProvider()
		{
			hosts = new Hashtable();
		}

		#region Properties
		public int HttpRequestTimeout
		{
			get { return httpRequestTimeout; }
			set { httpRequestTimeout = value; }
		}

		public bool UseHttp1
		{
			get { return _useHttp1; }
			set { _useHttp1 = value; }
		}
		#endregion


		#region IExtenderProvider Interface
		bool IExtenderProvider.CanExtend(object target)
		{
			return target is TreeView;
		}

		public bool GetAllowMoveChannel(object target)
		{
			return GetSettings(target).AllowMoveChannel;
		}

		public bool GetAllowDropChannelUrl(object target)
		{
			return GetSettings(target).AllowDropChannelUrl;
		}

		public void SetAllowMoveChannel(object target, bool allow)
		{
			GetSettings(target).AllowMoveChannel = allow;
		}

		public void SetAllowDropChannelUrl(object target, bool allow)
		{
			GetSettings(target).AllowDropChannelUrl = allow;
		}

        #endregion

        #region Hosts
		/// <summary>
		/// Handlers are attached only when a tree's settings are first created, so each tree is
		/// hooked once however often its properties are read; CanExtend limits targets to TreeView,
		/// which the cast below relies on.
		/// </summary>
		private HostSettings GetSettings(object target)
		{
			if(hosts.Contains(target))
				return hosts[target] as HostSettings;

			HostSettings hs = new HostSettings();
			hosts.Add(target, hs);

			TreeView host = target as TreeView;

			host.MouseDown += new MouseEventHandler(OnMouseDown);
			host.MouseMove += new MouseEventHandler(OnMouseMove);
			host.DragEnter += new DragEventHandler(OnDragEnter);
			host.DragOver += new DragEventHandler(OnDragOver);
			host.DragDrop += new DragEventHandler(OnDragDrop);
			host.DragLeave += new EventHandler(OnDragLeave);

			return hs;
		}
	
		private void OnMouseDown(object sender, MouseEventArgs mea)
		{
			TreeView host = sender as TreeView;
			HostSettings settings = GetSettings(host);

			// dragSource is replaced on every press, even when no node is hit; only nodes with a
			// parent stay draggable, so top-level nodes are cleared.
			settings.DragNode = host.GetNodeAt(mea.X, mea.Y);
			dragSource = settings;

			if(settings.DragNode != null && settings.DragNode.Parent != null)
			{
				// Remembered so selection can return to the source service after a move.
				settings.ParentOfDragNode = settings.DragNode.Parent;
				return;
			}
			settings.DragNode = null;
		}

		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			TreeView host = sender as TreeView;
			HostSettings settings = GetSettings(host);

			// if user is dragging
			if(e.Button == MouseButtons.Left)
			{
				// if the node being dragged is a channel
				if(settings.AllowMoveChannel && settings.DragNode != null && settings.DragNode.Tag is RssChannel)
				{
					// The drag data is just a marker; the actual channel node is recovered through
					// dragSource at drop time.
					host.DoDragDrop("RssChannel", DragDropEffects.Move);
				}
			}
		}

		private void OnDragEnter(object sender, DragEventArgs e)
		{
			TreeView host = sender as TreeView;
			HostSettings settings = GetSettings(host);

			if(e.Data.GetDataPresent(DataFormats.StringFormat))
			{
				string dragData = (string) e.Data.GetData(DataFormats.StringFormat);
				// The marker string and valid request URLs both set Copy here, where the tree
				// allows them; OnDragOver may then change the effect for drags that allow moving.
				if((dragData == "RssChannel" && settings.AllowMoveChannel) ||
					(settings.AllowDropChannelUrl && HttpListener.IsValidRequestUrl(dragData)))
				{
					e.Effect = DragDropEffects.Copy;
				}
			}
		}

		private void OnDragOver(object sender, DragEventArgs e)
		{
			TreeView host = sender as TreeView;
			HostSettings settings = GetSettings(host);

			// Retrieve the client coordinates of the drop location.
			Point targetPoint = host.PointToClient(new Point(e.X, e.Y));
			// Select the node at the mouse position.
			settings.DropNode = host.GetNodeAt(targetPoint);
			// Selecting the hovered node gives visual feedback; OnDragLeave puts the selection
			// back on the drag node.
			host.SelectedNode = settings.DropNode;

			// For drags whose source allows Move, the effect is Move over a service node and None
			// elsewhere; other drags keep the effect set in OnDragEnter.
			if((e.AllowedEffect & DragDropEffects.Move) != 0)
			{
				if(settings.DropNode != null && settings.DropNode.Tag is RssService)
				{
					e.Effect = DragDropEffects.Move;
				}
				else
				{
					e.Effect = DragDropEffects.None;
				}
			}
		}

		private void OnDragDrop(object sender, DragEventArgs e)
		{		
			TreeView host = sender as TreeView;
			HostSettings settings = GetSettings(host);

			if(e.Data.GetDataPresent(DataFormats.StringFormat))
			{
				string dragSubject = (string) e.Data.GetData(DataFormats.StringFormat);

				// The move marker is checked first; otherwise a string starting with "http:"
				// creates a channel when URL drops are allowed.
				if(dragSubject == "RssChannel" && settings.AllowMoveChannel)
				{
					DropMoveChannel(host, settings, dragSubject);
				}
				else if(settings.AllowDropChannelUrl && dragSubject.StartsWith("http:"))
				{
					DropUrl(host, settings, dragSubject);
				}
			}
		}

		private void OnDragLeave(object sender, EventArgs e)
		{
			TreeView host = sender as TreeView;
			HostSettings settings = GetSettings(host);

			// restore selection
			host.SelectedNode = settings.DragNode;
		}

		private void DropMoveChannel(TreeView host, HostSettings settings, string dragSubject)
		{
			// DropNode comes from the last OnDragOver on this tree, while dragSource comes from
			// the last press on any extended tree.
			if(settings.DropNode == null || dragSource == null)
			{
				return;
			}
			// The channel may come from another tree.
			settings.DragNode = dragSource.DragNode;
			// Dropping on the channel's current service changes nothing.
			if(settings.DropNode == settings.DragNode.Parent)	// If the source node is already there
			{
				return;
			}
			if(!(settings.DropNode.Tag is RssService))	    // If this is not a service
			{
				return;
			}

			TreeNode sourceNode = settings.DragNode.Parent;
			TreeNode targetNode = settings.DropNode;
			RssChannel c = settings.DragNode.Tag as RssChannel;
			RssService sourceService = sourceNode.Tag as RssService;
			RssService targetService = targetNode.Tag as RssService;
			// The model lists are updated before the tree nodes so both show the same parent;
			// BeginUpdate and EndUpdate hold off repainting while the node moves.
			sourceService.Channels.Remove(c);
			targetService.Channels.Add(c);

			host.BeginUpdate();
			sourceNode.Nodes.Remove(settings.DragNode);
			targetNode.Nodes.Add(settings.DragNode);

			host.SelectedNode = settings.ParentOfDragNode;
			host.EndUpdate();
		}

		private void DropUrl(TreeView host, HostSettings settings, string dragSubject)
		{
			if (settings.DropNode == null)
			{
				return;
			}

			if (!(settings.DropNode.Tag is RssService))	    // If this is not a service
			{
				return;
			}

			TreeNode targetNode = settings.DropNode;
			RssService targetService = targetNode.Tag as RssService;

			// Create the channel
			RssChannel c = GetChannel(dragSubject);
			// The channel is added even if parsing failed, in which case its title is still the
			// URL.
			targetService.Channels.Add(c);

			// Update tree
			host.BeginUpdate();
			TreeNode channelNode = new TreeNode(c.Title);
			channelNode.Tag = c;
			settings.DropNode.Nodes.Add(channelNode);
			host.SelectedNode = channelNode;
			host.EndUpdate();

		}

		/// <summary>
		/// Per-tree state: DragNode and ParentOfDragNode are set on mouse press, DropNode on drag
		/// over.
		/// </summary>
		private class HostSettings
		{
			public bool AllowMoveChannel;
			public bool AllowDropChannelUrl;
			public TreeNode DragNode;
			public TreeNode ParentOfDragNode;
			public TreeNode DropNode;
		}
		#endregion


		/// <summary>
		/// Link and title both start as the URL; a parse that throws XmlException leaves those
		/// values, while any other exception reaches the caller.
		/// </summary>
		private RssChannel GetChannel(string url)
		{
			RssChannel c = new RssChannel();
			c.RssLink = url;
			c.Title = url;

			try
			{
				NewsParser parser = new NewsParser();
				parser.ParseChannel( c );
			}
			catch(XmlException)
			{
				// Silently ignore invalid results.
			}

			return c;
		}
	}
}
