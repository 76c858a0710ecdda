using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Rss.View {

	/// <summary>Custom statusbar panel that implements a list box.</summary>
	[DescriptionAttribute("A StatusPanel ListBox")]
	public class StatusBarListPanel : System.Windows.Forms.StatusBarPanel {

		/// <summary>
		/// Backing delegate for Changed; it stays null until a handler is added.
		/// </summary>
		private EventHandler uiChangedEventHandler = null;
		public event EventHandler Changed {
			add { uiChangedEventHandler += value; }
			remove { uiChangedEventHandler -= value; }
		}

		private System.Windows.Forms.ComboBox listBox;
		private System.Windows.Forms.Panel backdrop;

		/// <summary>Create a new StatusBarListPanel.</summary>
		/// <param name="parent">The StatusBar to which the panel belongs.</param>
		public StatusBarListPanel(System.Windows.Forms.StatusBar parent)
			: base() {
			listBox = new System.Windows.Forms.ComboBox();
			backdrop = new System.Windows.Forms.Panel();

			// configure panel
			base.BeginInit();
			this.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			// Width starts at MinWidth, so the panel opens at its smallest size.
			this.MinWidth = 110;
			this.Width = 110;
			this.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			this.Text = "choicePanel";

			// configure list
			listBox.Dock = System.Windows.Forms.DockStyle.Fill;
			// DropDownList lets the user pick only from the items; nothing can be typed in.
			listBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			listBox.Name = "listBox";
			listBox.TabIndex = 1;
			listBox.SelectionChangeCommitted += new EventHandler(this.OnSelectionChangeCommitted);
			
			base.EndInit();

			// configure backdrop
			backdrop.Name = "StatusBarchoicePanel.backdrop";
			// The backdrop takes the list's colours so any gap around the docked list matches it.
			backdrop.BackColor = listBox.BackColor;
			backdrop.ForeColor = listBox.ForeColor;
			// Stays hidden until the first owner-draw for this panel sizes and shows it.
			backdrop.Visible = false;
			backdrop.Controls.Add(listBox);

			parent.Controls.Add(backdrop); // allows control to process messages
			// DrawItem fires for every owner-drawn panel on the status bar, not just this one.
			parent.DrawItem += new StatusBarDrawItemEventHandler(this.OnDrawItem);

			this.InitializeComponent();
		}

		// bogus code to quell C# compiler warning
		private System.ComponentModel.Container components = null;

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>Required method for Designer support - do not modify
		/// the contents of this method with the code editor.</summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}



		// event processing

		/// <summary>Drawing.</summary>
		private void OnDrawItem(object sender, StatusBarDrawItemEventArgs sbdievent) {
			// The handler is shared by every owner-drawn panel on the parent, so ignore the
			// others.
			if (sbdievent.Panel != this) {
				return;
			}

			// resize panel control to fit within panel
			System.Drawing.Graphics gr = sbdievent.Graphics;
			// The clip bounds are float; Truncate drops fractions, so an X of 10.7 becomes 10.
			System.Drawing.Rectangle vcb = System.Drawing.Rectangle.Intersect(System.Drawing.Rectangle.Truncate(gr.VisibleClipBounds), sbdievent.Bounds);	// Mono does not clip to the panel
			backdrop.Location = vcb.Location;
			backdrop.Height = vcb.Height;
			backdrop.Width = vcb.Width;

			// force draw
			if (!backdrop.Visible) {
				// Any redraw of this panel shows the backdrop again, so Visible = false lasts only
				// until the next DrawItem.
				backdrop.Visible = true;
			}
		}



		// properties

		/// <summary>Gets or sets whether the contained list is enabled.</summary>
		public bool Enabled {
			get {
				return listBox.Enabled;
			}
			set {
				listBox.Enabled = value;
			}
		}

		/// <summary>Replaces the list's items with the specified items.</summary>
		public object[] Items {
			// Write-only. This replaces the items, so don't use it while DataSource is set.
			set {
				listBox.Items.Clear();
				listBox.Items.AddRange(value);
			}
		}
		/// <summary>Gets or sets the data source for populating the list.</summary>
		public object DataSource {
			get {
				return listBox.DataSource;
			}
			set {
				listBox.DataSource = value;
			}
		}
		/// <summary>Gets or sets the name of the property to display in the control.</summary>
		public string DisplayMember {
			get {
				return listBox.DisplayMember;
			}
			set {
				listBox.DisplayMember = value;
			}
		}
		/// <summary>Gets or sets the name of the property to store in the property Value of the 
		/// control.</summary>
		public string ValueMember {
			get {
				return listBox.ValueMember;
			}
			set {
				listBox.ValueMember = value;
			}
		}

		/// <summary>Gets or sets whether the list is visible.</summary>
		public bool Visible {
			get {
				return backdrop.Visible;
			}
			set {
				backdrop.Visible = value;
			}
		}
		/// <summary>Gets or sets the background colour of the list and backdrop.</summary>
		public Color BackColor {
			get {
				return backdrop.BackColor;
			}
			set {
				backdrop.BackColor = value;
				listBox.BackColor = value;
			}
		}
		/// <summary>Gets or sets the foreground colour of the list and backdrop.</summary>
		public Color ForeColor {
			get {
				return backdrop.ForeColor;
			}
			set {
				backdrop.ForeColor = value;
				listBox.ForeColor = value;
			}
		}

		/// <summary>Gets or sets the value member of the selected item.</summary>
		public object SelectedValue {
			get {
				return listBox.SelectedValue;
			}
			set {
				listBox.SelectedValue = value;
			}
		}
		/// <summary>Gets or sets the position of the selected item in the list.</summary>
		public int SelectedIndex {
			get {
				return listBox.SelectedIndex;
			}
			set {
				listBox.SelectedIndex = value;
			}
		}
		
		

		// event processing

		/// <summary>Select a new list value.</summary>
		private void OnSelectionChangeCommitted(object sender, EventArgs e) {
			// Only commits made by the user reach here; setting SelectedIndex or SelectedValue in
			// code raises no Changed.
			this.OnChanged(System.EventArgs.Empty);
		}

		/// <summary>Raises the Changed event.</summary>
		/// <param name="e">A EventArgs that contains the event data.</param>
		private void OnChanged(EventArgs e) {
			if (uiChangedEventHandler != null) {
				uiChangedEventHandler(this, e);
			}
		}
	}
}
