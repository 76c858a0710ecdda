/*
 * Draws a header strip with a bold, ellipsis-trimmed title on the left and an "Address" label plus
 * a combo box on the right, split by an AddressSplitter docked right. Dragging the splitter sets
 * the URL panel width directly. Double-clicking animates the split position toward 0 or the full
 * width. Resizing the control narrows the URL panel so the title keeps room. A Copy URL menu item
 * puts the combo's text on the clipboard.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Rss.View
{
	/// <summary>
	/// Summary description for AddressBar.
	/// </summary>
	public class AddressBar : UserControl
	{
		public AddressSplitter splitter;
		Label urlLabel;
		Panel urlPanel;

		ContextMenu urlMenu;
		MenuItem menuCopyUrl;
		ComboBox addressCombo;
		TruncatingLabel name;

		private System.ComponentModel.Container components = null;

		public AddressBar()
		{
			InitializeComponent();
			// Starts the splitter at its minimum size, which InitializeComponent sets to 58.
			this.splitter.SplitPosition = this.splitter.MinSize;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.splitter = new AddressSplitter();
			this.urlPanel = new Panel();
			this.addressCombo = new ComboBox();
			this.urlLabel = new Label();
			this.urlMenu = new ContextMenu();
			this.menuCopyUrl = new MenuItem();
			this.name = new TruncatingLabel();
			this.urlPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitter
			// 
			this.splitter.BackColor = SystemColors.ActiveBorder;
			this.splitter.Cursor = System.Windows.Forms.Cursors.SizeWE;
			this.splitter.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter.Location = new System.Drawing.Point(196, 1);
			this.splitter.MinExtra = 8;
			this.splitter.MinSize = 58;
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(5, 20);
			this.splitter.TabIndex = 1;
			this.splitter.TabStop = false;
			this.splitter.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.OnSplitterMoved);
			this.splitter.DoubleClick += new System.EventHandler(this.OnSplitterDoubleClick);
			this.splitter.SplitterMoving += new System.Windows.Forms.SplitterEventHandler(this.OnSplitterMoving);
			// 
			// urlPanel
			// 
			this.urlPanel.BackColor = Color.Transparent;
			this.urlPanel.Controls.Add(this.addressCombo);
			this.urlPanel.Controls.Add(this.urlLabel);
			this.urlPanel.Dock = System.Windows.Forms.DockStyle.Right;
			this.urlPanel.DockPadding.Right = 2;
			this.urlPanel.Location = new System.Drawing.Point(201, 1);
			this.urlPanel.Name = "urlPanel";
			this.urlPanel.Size = new System.Drawing.Size(237, 20);
			this.urlPanel.TabIndex = 2;
			// 
			// addressCombo
			// 
			this.addressCombo.AccessibleDescription = "";
			this.addressCombo.AccessibleName = "Browser address";
			this.addressCombo.BackColor = Color.White;
			this.addressCombo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.addressCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
			this.addressCombo.Location = new System.Drawing.Point(60, 0);
			this.addressCombo.Name = "addressCombo";
			this.addressCombo.Size = new System.Drawing.Size(175, 20);
			this.addressCombo.TabIndex = 1;
			// 
			// urlLabel
			// 
			this.urlLabel.BackColor = System.Drawing.Color.Transparent;
			this.urlLabel.Dock = System.Windows.Forms.DockStyle.Left;
			this.urlLabel.Location = new System.Drawing.Point(0, 0);
			this.urlLabel.Name = "urlLabel";
			this.urlLabel.Size = new System.Drawing.Size(60, 20);
			this.urlLabel.TabIndex = 0;
			this.urlLabel.Text = "Address";
			this.urlLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// urlMenu
			// 
			this.urlMenu.MenuItems.AddRange(new MenuItem[] {this.menuCopyUrl});
			// 
			// menuCopyUrl
			// 
			this.menuCopyUrl.Index = 0;
			this.menuCopyUrl.Text = "Copy URL";
			this.menuCopyUrl.Click += new System.EventHandler(this.menuCopyUrl_Click);
			// 
			// name
			// 
			this.name.Dock = System.Windows.Forms.DockStyle.Fill;
			this.name.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.name.Location = new System.Drawing.Point(4, 1);
			this.name.Name = "name";
			this.name.Size = new System.Drawing.Size(192, 20);
			this.name.TabIndex = 3;
			this.name.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// AddressBar
			// 
			this.BackColor = System.Drawing.SystemColors.ControlDark;
			this.Controls.Add(this.name);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.urlPanel);
			this.DockPadding.Bottom = 1;
			this.DockPadding.Left = 4;
			this.DockPadding.Right = 2;
			this.DockPadding.Top = 1;
			this.ForeColor = Color.White;
			this.Name = "AddressBar";
			this.Size = new System.Drawing.Size(440, 22);
			this.Resize += new System.EventHandler(this.OnResize);
			this.urlPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		public string Title
		{
			set
			{
				this.name.Text = value;
			}
		}

		public string Address
		{
			set
			{
				this.addressCombo.Text = value;
			}
		}

		/// <summary>
		/// Values below the splitter's MinSize are silently ignored: 40 leaves the position
		/// unchanged, while 120 is applied.
		/// </summary>
		public int SplitPosition
		{
			get
			{
				return this.splitter.SplitPosition;
			}
			set
			{
				if(value >= this.splitter.MinSize)
				{
					this.splitter.SplitPosition = value;
				}
			}
		}

		/// <summary>
		/// The 7 is the splitter's 5-pixel width plus the 2-pixel right inset. With Width 440 and
		/// SplitX 200, w = 233, which lies between MinSize 58 and 440 - 6 - 8 = 426, so the URL
		/// panel becomes 233 wide.
		/// </summary>
		private void OnSplitterMoving(object sender, SplitterEventArgs e)
		{
			// Width = splitX + splitterWidth + urlWidth + rightInset
			int w = this.Width - (e.SplitX + 7);
			if(w < this.Width - (DockPadding.Left + DockPadding.Right) - this.splitter.MinExtra &&
				w > this.splitter.MinSize)
			{
				this.urlPanel.Width = w;
			}
			this.Refresh();
		}

		private void OnSplitterMoved(object sender, SplitterEventArgs e)
		{
			this.Refresh();
		}

		private void menuCopyUrl_Click(object sender, EventArgs e)
		{
			Clipboard.SetDataObject(addressCombo.Text, true);
		}

		/// <summary>
		/// A URL panel wider than MinSize slides toward position 0; otherwise it slides toward the
		/// full control width.
		/// </summary>
		private void OnSplitterDoubleClick(object sender, EventArgs e)
		{
			if(this.urlPanel.Width > this.splitter.MinSize)
				AnimateSplitter(this.splitter.SplitPosition, 0);
			else
				AnimateSplitter(this.splitter.SplitPosition, Width);
		}

		/// <summary>
		/// Runs synchronously and counts upward, swapping the ends when moving down. Steps are 20
		/// pixels, then 6 past the last sixth, then 2 with a 4 ms sleep in the final 24. For 0 to
		/// 240, slowBegin is 200 and positions go 20 through 220 by 20, then 222 onward by 2.
		/// </summary>
		private void AnimateSplitter(int start, int end)
		{
			bool right = start > end;
			if(right)
			{
				int temp = start;
				start = end;
				end = temp;
			}

			int inc = 20;
			int slowBegin = end - (end - start) / 6;
			for(int i = start; i < end;)
			{
				if(i > slowBegin)
				{
					inc = 6;
				}
				if(i > end - 24)
				{
					inc = 2;
					System.Threading.Thread.Sleep(4);
				}
				i += inc;
				if(right)
				{
					this.splitter.SplitPosition = Math.Max(end - i, start);
				}
				else
				{
					this.splitter.SplitPosition = Math.Min(i, end);
				}
			}
		}

		/// <summary>
		/// The available width is Width - 21: 4 + 2 padding, 8 MinExtra and 7 splitter. For 440
		/// that is 419. At Width 79 or less nothing changes.
		/// </summary>
		private void OnResize(object sender, System.EventArgs e)
		{
			const int splitterWidth = 7;
			// try to keep width of URL pane fixed when possible
			// keep at least the minSize visible
			int w = this.Width - DockPadding.Left - DockPadding.Right - this.splitter.MinExtra - splitterWidth;
			if(w <= this.splitter.MinSize)
			{
				return;
			}
			if(this.splitter.SplitPosition > w)
			{
				this.urlPanel.Width = w;
			}
		}

		private void OnLabelResize(object sender, System.EventArgs e)
		{
		}

		private void OnLabelPaint(object sender, PaintEventArgs e)
		{
			e.Graphics.MeasureString(name.Text, name.Font);
			
		}
		
	}
}
