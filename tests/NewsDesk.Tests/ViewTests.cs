/*
 * Drives the add-channel wizard, the tree drag-and-drop provider, the truncating label and the
 * command manager through real Windows Forms controls. Child controls are found by name with
 * Ui.Find and buttons are pressed with PerformClick. Wizard tests advance with the Next helper,
 * read the current step from the tab control's selected index, and wait with Ui.PumpUntil while a
 * source is being read. The drag-and-drop handlers are not public, so they are invoked by
 * reflection with hand-built event arguments.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Obvenia.Windows.Forms;
using Rss.Model;
using Rss.View;
using Xunit;

namespace NewsDesk.Tests
{
	public class ViewTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test and disposes it afterwards, so replacing the
		/// shared NewsIsFree account here undoes the Active flag set by the short-keyword test.
		/// </summary>
		public void Dispose() { NewsIsFree.Account = new NewsIsFreeAccount(); }

		/// <summary>
		/// Each wizard test starts from a list holding one service, so a newly created service is
		/// expected at index 1.
		/// </summary>
		private static Subscriptions Subs()
		{
			Subscriptions subs = new Subscriptions();
			subs.Services.Add(new RssService("Existing"));
			return subs;
		}

		private static void Next(Form wizard) { Ui.Find<Button>(wizard, "nextButton").PerformClick(); }

		/// <summary>
		/// The wizard steps are tab pages: 0 chooses the source, 1 the category and keywords, 2 the
		/// channels and 3 the target category.
		/// </summary>
		private static int Step(Form wizard) { return Ui.Find<TabControl>(wizard, "tabControl").SelectedIndex; }

		[Fact]
		public void WizardFromFileAddsPickedChannelsToNewCategory()
		{
			string opml = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".opml");
			File.WriteAllText(opml, "<opml><body><outline text='Tech'><outline text='Alpha' xmlUrl='http://a.example/rss'/>"
				+ "<outline text='Beta' xmlUrl='http://b.example/rss'/><outline text='Gamma news' xmlUrl='http://g.example/rss'/></outline>"
				+ "<outline text='Sport'><outline text='Ball' xmlUrl='http://ball.example/rss'/></outline></body></opml>");
			// A truncated OPML document that cannot be parsed, used to check that the first step
			// refuses it.
			string broken = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".opml");
			File.WriteAllText(broken, "<opml><body><outline");
			Subscriptions subs = Subs();
			using (AddChannelWizard wizard = new AddChannelWizard(subs, new Preferences(), (RssService)subs.Services[0]))
			{
				wizard.Show();
				AcwChooseSourcePage source = Ui.Find<AcwChooseSourcePage>(wizard, "acwChooseSourcePage1");
				TextBox file = Ui.Find<TextBox>(source, "fileText");
				file.Text = broken;
				// Next is pressed twice on the broken file, and each time the test waits until the
				// source page allows moving on again.
				for (int tries = 0; tries < 2; tries++)
				{
					Next(wizard);                                        // reads the file typed by hand
					Ui.PumpUntil(() => source.AllowNext);
				}
				Assert.Equal(0, Step(wizard));                           // a file that cannot be read goes no further
				file.Text = opml;
				// The first Next loads the valid file and the wait lets that finish; the second
				// Next then moves to step 1.
				Next(wizard);
				Ui.PumpUntil(() => source.AllowNext);
				Next(wizard);

				Assert.Equal(1, Step(wizard));
				ComboBox categories = Ui.Find<ComboBox>(wizard, "categoryCombo");
				// Categories follow the document order of the top-level outlines.
				Assert.Equal(new[] { "Tech", "Sport" }, new[] { categories.Items[0].ToString(), categories.Items[1].ToString() });
				Ui.Find<TextBox>(wizard, "keywordsText").Text = "A";     // capital: still matches Alpha, Beta and Gamma
				Next(wizard);

				Assert.Equal(2, Step(wizard));
				CheckedListBox channels = Ui.Find<CheckedListBox>(wizard, "channelList");
				Assert.Equal(3, channels.Items.Count);
				// Items 0 and 2 of the three matching channels are Alpha and Gamma news, which the
				// final assertion expects in that order.
				channels.SetItemChecked(0, true);
				channels.SetItemChecked(2, true);
				Next(wizard);

				Assert.Equal(3, Step(wizard));
				// Choosing a new category named Picked makes the wizard finish with OK and append
				// a service with that title to the subscriptions.
				Ui.Find<RadioButton>(wizard, "newRadio").Checked = true;
				Ui.Find<TextBox>(wizard, "newText").Text = "Picked";
				Next(wizard);

				Assert.Equal(DialogResult.OK, wizard.DialogResult);
				RssService updated = wizard.UpdatedService;
				Assert.Equal("Picked", updated.Title);
				Assert.Equal(new[] { "Alpha", "Gamma news" }, new[] { updated.Channels[0].Title, updated.Channels[1].Title });
				Assert.Same(updated, subs.Services[1]);
			}
		}

		[Fact]
		public void ShortKeywordKeepsWizardOnStepTwoAndCancelSavesNothing()
		{
			NewsIsFree.Account.Active = true;
			Subscriptions subs = Subs();
			using (AddChannelWizard wizard = new AddChannelWizard(subs, new Preferences(), null))
			{
				wizard.Show();
				Next(wizard);                                            // NewsIsFree source
				Assert.Equal(1, Step(wizard));
				// Two characters are not enough to search on, so Next leaves the wizard on step 1.
				Ui.Find<TextBox>(wizard, "keywordsText").Text = "ab";
				Next(wizard);
				Assert.Equal(1, Step(wizard));

				// Cancelling leaves UpdatedService null and adds nothing to the one existing
				// service.
				Ui.Find<Button>(wizard, "cancelButton").PerformClick();
				Assert.Null(wizard.UpdatedService);
				Assert.Single(subs.Services);
			}
		}

		private static void Raise(DragDropProvider provider, string handler, TreeView tree, EventArgs e)
		{
			// Looks up the named non-public instance handler on DragDropProvider and calls it with
			// the tree as sender, as the real event wiring would.
			typeof(DragDropProvider).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(provider, new object[] { tree, e });
		}

		private static DragEventArgs Drop(TreeView tree, TreeNode node, string data, DragDropEffects allowed)
		{
			// DragEventArgs carries screen coordinates, so a point two pixels inside the node's
			// bounds is converted from the tree's client coordinates and the event points at that
			// node.
			System.Drawing.Point at = tree.PointToScreen(new System.Drawing.Point(node.Bounds.X + 2, node.Bounds.Y + 2));
			// The payload is plain text, keyState is 0 and the starting Effect is None, which
			// leaves the handlers to set it.
			return new DragEventArgs(new DataObject(DataFormats.StringFormat, data), 0, at.X, at.Y, allowed, DragDropEffects.None);
		}

		[Fact]
		public void ChannelDraggedToAnotherTreeMovesAndDropsFollowTheSettings()
		{
			using (Form form = new Form())
			{
				TreeView from = new TreeView(), to = new TreeView();
				// Shifting the second tree keeps the two trees from overlapping on screen.
				to.Left = 200;
				form.Controls.AddRange(new Control[] { from, to });
				RssService source = new RssService("Source"), target = new RssService("Target");
				RssChannel channel = new RssChannel("Moved");
				source.Channels.Add(channel);
				TreeNode sourceNode = from.Nodes.Add("Source"), channelNode = sourceNode.Nodes.Add("Moved"), targetNode = to.Nodes.Add("Target");
				sourceNode.Tag = source;
				channelNode.Tag = channel;
				targetNode.Tag = target;
				from.ExpandAll();
				// The provider's constructor is not public, so the nonPublic flag is needed to
				// create it.
				DragDropProvider provider = (DragDropProvider)Activator.CreateInstance(typeof(DragDropProvider), true);
				foreach (TreeView tree in new[] { from, to })
					provider.SetAllowMoveChannel(tree, true);
				// Both trees accept channel moves, and only the target tree is told to refuse
				// dropped addresses.
				provider.SetAllowDropChannelUrl(to, false);
				form.Show();

				// A left press on the channel node starts the drag, and the DragOver and DragDrop
				// that follow on the target node move both the channel object and its tree node.
				Raise(provider, "OnMouseDown", from, new MouseEventArgs(MouseButtons.Left, 1, channelNode.Bounds.X + 2, channelNode.Bounds.Y + 2, 0));
				DragEventArgs move = Drop(to, targetNode, "RssChannel", DragDropEffects.Move);
				Raise(provider, "OnDragOver", to, move);
				Raise(provider, "OnDragDrop", to, move);
				Assert.Same(channel, Assert.Single(target.Channels));
				Assert.Empty(source.Channels);
				Assert.Same(channelNode, Assert.Single(targetNode.Nodes.Cast<TreeNode>()));

				DragEventArgs url = Drop(to, targetNode, "http://127.0.0.1:9/feed.xml", DragDropEffects.Copy);
				Raise(provider, "OnDragEnter", to, url);
				// DragEnter sets no effect because this tree does not allow address drops.
				Assert.Equal(DragDropEffects.None, url.Effect);
				Raise(provider, "OnDragOver", to, url);
				Raise(provider, "OnDragDrop", to, url);
				Assert.Single(target.Channels);                          // this tree takes no dropped addresses
			}
		}

		[Fact]
		public void TruncatingLabelDrawsItsTextInsideItself()
		{
			using (Form form = new Form())
			using (System.Drawing.Bitmap drawn = new System.Drawing.Bitmap(120, 30))
			{
				TruncatingLabel label = new TruncatingLabel();
				label.Text = "WWWWWWWW";
				label.SetBounds(200, 100, 120, 30);                     // away from the form's corner
				form.BackColor = System.Drawing.Color.White;
				label.ForeColor = System.Drawing.Color.Black;
				form.Controls.Add(label);
				form.Show();
				// Only the label is rendered into the bitmap, and any pixel below half brightness
				// counts as text drawn in the black fore colour.
				label.DrawToBitmap(drawn, new System.Drawing.Rectangle(0, 0, 120, 30));
				bool inked = false;
				for (int x = 0; x < drawn.Width; x++)
					for (int y = 0; y < drawn.Height; y++)
						inked |= drawn.GetPixel(x, y).GetBrightness() < 0.5f;
				Assert.True(inked);
			}
		}

		[Fact]
		public void CommandManagerUpdatesInstancesAndMenuClickExecutes()
		{
			using (Form form = new Form())
			{
				MenuItem item = new MenuItem("Do");
				form.Menu = new MainMenu(new MenuItem[] { new MenuItem("File", new MenuItem[] { item }) });
				ToolBar toolBar = new ToolBar();
				ToolBarButton button = new ToolBarButton("Do");
				toolBar.Buttons.Add(button);
				form.Controls.Add(toolBar);

				bool allowed = true;
				int runs = 0;
				CommandManager manager = new CommandManager();
				// The update delegate reads the captured allowed flag, so changing that flag
				// between ProcessUpdates calls switches Enabled on every registered instance.
				manager.Commands.Add(new Command("CmdDo", delegate { runs++; }, delegate(Command c) { c.Enabled = allowed; }));
				// One command drives both a menu item and a toolbar button.
				manager.Commands["CmdDo"].CommandInstances.Add(new object[] { item, button });

				allowed = false;
				manager.ProcessUpdates();
				Assert.False(item.Enabled);
				Assert.False(button.Enabled);

				allowed = true;
				manager.ProcessUpdates();
				Assert.True(item.Enabled && button.Enabled);
				// Clicking the menu item runs the command's execute delegate once.
				item.PerformClick();
				Assert.Equal(1, runs);
			}
		}
	}
}
