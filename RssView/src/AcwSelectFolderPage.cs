/*
 * A wizard page that chooses where the selected channels go: an existing category from the
 * subscriptions, or a newly named one. Each radio button enables its own input through
 * OnRadioChanged. SavePage creates the new category when asked, adds every selected channel to the
 * destination and records the destination in the wizard state.
 */
using System;
using System.Windows.Forms;
using Rss.Model;

namespace Rss.View
{
	/// <summary>
	/// Add Channel Wizard page where the user picks the category that receives the channels, or
	/// names a new one.
	/// </summary>
	public class AcwSelectFolderPage : WizardPage
	{
		private RadioButton existingRadio;
		private ComboBox categoryCombo;
		private RadioButton newRadio;
		private TextBox newText;
		private ErrorProvider errorProvider;

		public AcwSelectFolderPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.existingRadio = new RadioButton();
			this.categoryCombo = new ComboBox();
			this.newRadio = new RadioButton();
			this.newText = new TextBox();
			this.errorProvider = new ErrorProvider();
			this.SuspendLayout();
			this.existingRadio.Location = new System.Drawing.Point(16, 16);
			this.existingRadio.Size = new System.Drawing.Size(300, 20);
			this.existingRadio.Text = "Add the channels to this category:";
			this.existingRadio.Name = "existingRadio";
			this.existingRadio.CheckedChanged += new EventHandler(this.OnRadioChanged);
			this.categoryCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this.categoryCombo.Location = new System.Drawing.Point(36, 40);
			this.categoryCombo.Size = new System.Drawing.Size(300, 21);
			this.categoryCombo.Name = "categoryCombo";
			this.newRadio.Location = new System.Drawing.Point(16, 80);
			this.newRadio.Size = new System.Drawing.Size(300, 20);
			this.newRadio.Text = "Create a new category named:";
			this.newRadio.Name = "newRadio";
			this.newRadio.CheckedChanged += new EventHandler(this.OnRadioChanged);
			this.newText.Location = new System.Drawing.Point(36, 104);
			this.newText.Size = new System.Drawing.Size(300, 20);
			this.newText.Name = "newText";
			this.errorProvider.ContainerControl = this;
			this.Controls.AddRange(new Control[] { existingRadio, categoryCombo, newRadio, newText });
			this.Name = "AcwSelectFolderPage";
			this.ResumeLayout(false);
		}

		private AddChannelWizard.AcwState State
		{
			get { return (AddChannelWizard.AcwState)_state; }
		}

		protected internal override void UpdatePage()
		{
			categoryCombo.Items.Clear();
			foreach (RssService service in State.Subscriptions.Services)
				categoryCombo.Items.Add(service);
			if (categoryCombo.Items.Count > 0)
			{
				int index = State.DestinationFolder == null ? -1 : categoryCombo.Items.IndexOf(State.DestinationFolder);
				// On a return to the page the earlier destination is selected again; otherwise the
				// first category is.
				categoryCombo.SelectedIndex = index < 0 ? 0 : index;
				existingRadio.Checked = true;
			}
			else
				newRadio.Checked = true;
			existingRadio.Enabled = categoryCombo.Items.Count > 0;
			// Called directly because setting Checked to its current value raises no
			// CheckedChanged, which would leave the enabled states unchanged.
			OnRadioChanged(this, EventArgs.Empty);
		}

		private void OnRadioChanged(object sender, EventArgs e)
		{
			categoryCombo.Enabled = existingRadio.Checked;
			newText.Enabled = newRadio.Checked;
			errorProvider.SetError(newText, "");
		}

		protected internal override bool ValidatePage()
		{
			if (newRadio.Checked && newText.Text.Trim() == string.Empty)
			{
				errorProvider.SetError(newText, "Enter a name for the new category");
				return false;
			}
			return true;
		}

		/// <summary>Adds the selected channels to the chosen or the new category.</summary>
		protected internal override bool SavePage()
		{
			RssService destination;
			if (newRadio.Checked)
			{
				destination = new RssService(newText.Text.Trim());
				State.Subscriptions.Services.Add(destination);
			}
			else
				destination = (RssService)categoryCombo.SelectedItem;
			foreach (RssChannel channel in State.SelectedChannels)
				destination.Channels.Add(channel);
			State.DestinationFolder = destination;
			return true;
		}
	}
}
