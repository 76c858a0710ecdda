/*
 * Lists an RssEntity's Dublin Core creator, publisher and rights as rows in a two-column details
 * view. Setting Subject rebuilds the rows, and resizing the list stretches the Value column to
 * fill the remaining width.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Rss.Model;

namespace Rss.View
{
	/// <summary>
	/// Summary description for AttributeView.
	/// </summary>
	public class AttributeView : System.Windows.Forms.UserControl
	{
		ColumnHeader attributeHeader;
		ColumnHeader valueHeader;
		RssEntity subject;
		System.Windows.Forms.ListView listView;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AttributeView()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listView = new System.Windows.Forms.ListView();
			this.attributeHeader = new System.Windows.Forms.ColumnHeader();
			this.valueHeader = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// listView
			// 
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.attributeHeader,
																					   this.valueHeader});
			this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView.GridLines = true;
			this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView.HideSelection = false;
			this.listView.Location = new System.Drawing.Point(0, 0);
			this.listView.MultiSelect = false;
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(304, 288);
			this.listView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listView.TabIndex = 0;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.Resize += new System.EventHandler(this.OnResize);
			// 
			// attributeHeader
			// 
			this.attributeHeader.Text = "Attribute";
			this.attributeHeader.Width = 80;
			// 
			// valueHeader
			// 
			this.valueHeader.Text = "Value";
			this.valueHeader.Width = 200;
			// 
			// AttributeView
			// 
			this.Controls.Add(this.listView);
			this.Name = "AttributeView";
			this.Size = new System.Drawing.Size(304, 288);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// The setter rebuilds the list at once. A null subject is dereferenced in UpdateControl
		/// and throws NullReferenceException.
		/// </summary>
		internal RssEntity Subject
		{
			get
			{
				return subject;
			}
			set
			{
				subject = value;
				this.UpdateControl();
			}
		}

		/// <summary>
		/// At Width 304 with the Attribute column at 80, the Value column becomes 220.
		/// </summary>
		private void OnResize(object sender, System.EventArgs e)
		{
			valueHeader.Width = Width - attributeHeader.Width - 4;
		}

		/// <summary>
		/// Adds a row only for non-null, non-empty values, so an entity with none of the three
		/// shows an empty list. BeginUpdate and EndUpdate batch the redraw, and ascending sorting
		/// orders the rows by attribute name.
		/// </summary>
		private void UpdateControl()
		{
			this.listView.BeginUpdate();
			this.listView.Items.Clear();
			ListViewItem item = null;
			if(subject.DcCreator != null && subject.DcCreator != String.Empty)
			{
				item = new ListViewItem("dc:creator");
				item.SubItems.Add(subject.DcCreator);
				listView.Items.Add(item);
			}
			if(subject.DcPublisher != null && subject.DcPublisher != String.Empty)
			{
				item = new ListViewItem("dc:publisher");
				item.SubItems.Add(subject.DcPublisher);
				listView.Items.Add(item);
			}
			if(subject.DcRights != null && subject.DcRights != String.Empty)
			{
				item = new ListViewItem("dc:rights");
				item.SubItems.Add(subject.DcRights);
				listView.Items.Add(item);
			}
			this.listView.EndUpdate();
		}
	}
}
