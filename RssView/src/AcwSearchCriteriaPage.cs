/*
 * A wizard page that fills its lists from the ChannelDirectory in the shared wizard state and
 * writes the chosen language, category and keywords back to it. UpdatePage loads the directory's
 * choices and the earlier search values. ValidatePage requires a category and keywords of at least
 * the directory's minimum length, and SavePage stores all three values.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Rss.Controller;

namespace Rss.View
{
	/// <summary>
	/// Add Channel Wizard page that narrows the directory by language, category and keywords.
	/// </summary>
	public class AcwSearchCriteriaPage : WizardPage
	{
		private Label titleLabel;
		private Label languageLabel;
		private ComboBox languageCombo;
		private Label categoryLabel;
		private ComboBox categoryCombo;
		private Label keywordsLabel;
		private TextBox keywordsText;
		private ErrorProvider errorProvider;

		public AcwSearchCriteriaPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.titleLabel = new Label();
			this.languageLabel = new Label();
			this.languageCombo = new ComboBox();
			this.categoryLabel = new Label();
			this.categoryCombo = new ComboBox();
			this.keywordsLabel = new Label();
			this.keywordsText = new TextBox();
			this.errorProvider = new ErrorProvider();
			this.SuspendLayout();
			this.titleLabel.AutoSize = true;
			this.titleLabel.Location = new System.Drawing.Point(16, 8);
			this.titleLabel.Text = "Refine your search";
			this.languageLabel.Location = new System.Drawing.Point(16, 44);
			this.languageLabel.Size = new System.Drawing.Size(90, 20);
			this.languageLabel.Text = "Language:";
			this.languageCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this.languageCombo.Location = new System.Drawing.Point(110, 40);
			this.languageCombo.Size = new System.Drawing.Size(260, 21);
			this.languageCombo.Name = "languageCombo";
			this.categoryLabel.Location = new System.Drawing.Point(16, 80);
			this.categoryLabel.Size = new System.Drawing.Size(90, 20);
			this.categoryLabel.Text = "Category:";
			this.categoryCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this.categoryCombo.Location = new System.Drawing.Point(110, 76);
			this.categoryCombo.Size = new System.Drawing.Size(260, 21);
			this.categoryCombo.Name = "categoryCombo";
			this.keywordsLabel.Location = new System.Drawing.Point(16, 116);
			this.keywordsLabel.Size = new System.Drawing.Size(90, 20);
			this.keywordsLabel.Text = "Keywords:";
			this.keywordsText.Location = new System.Drawing.Point(110, 112);
			this.keywordsText.Size = new System.Drawing.Size(260, 20);
			this.keywordsText.Name = "keywordsText";
			this.errorProvider.ContainerControl = this;
			this.Controls.AddRange(new Control[] { titleLabel, languageLabel, languageCombo, categoryLabel, categoryCombo, keywordsLabel, keywordsText });
			this.Name = "AcwSearchCriteriaPage";
			this.ResumeLayout(false);
		}

		private ChannelDirectory Directory
		{
			get { return ((AddChannelWizard.AcwState)_state).Directory; }
		}

		/// <summary>Lists the directory's languages, and its categories with their sub-categories.</summary>
		protected internal override void UpdatePage()
		{
			ChannelDirectory directory = Directory;
			languageCombo.Items.Clear();
			// With no language list the combo holds only the current search language and is
			// disabled, so the selection below still finds an item.
			if (directory.Languages.Count == 0)
				languageCombo.Items.Add(directory.SearchLanguage);
			else
				languageCombo.Items.AddRange(directory.Languages.ToArray());
			languageCombo.Enabled = directory.Languages.Count > 0;
			int language = languageCombo.Items.IndexOf(directory.SearchLanguage);
			languageCombo.SelectedIndex = language < 0 ? 0 : language;

			categoryCombo.Items.Clear();
			AddCategories(directory.Categories);
			// The earlier search category is looked up in the flat list; when it is missing or was
			// never set, the first entry is chosen.
			int category = directory.SearchCategory == null ? -1 : categoryCombo.Items.IndexOf(directory.SearchCategory);
			// An empty category list leaves nothing selected, and ValidatePage then refuses the
			// page.
			if (categoryCombo.Items.Count > 0)
				categoryCombo.SelectedIndex = category < 0 ? 0 : category;
			keywordsText.Text = directory.SearchKeywords;
			errorProvider.SetError(keywordsText, "");
		}

		/// <summary>
		/// Adds categories depth first, each one followed by all of its sub-categories, so the
		/// nested tree becomes one flat combo list.
		/// </summary>
		private void AddCategories(ArrayList categories)
		{
			foreach (ChannelDirectory.Category c in categories)
			{
				categoryCombo.Items.Add(c);
				AddCategories(c.Categories);
			}
		}

		protected internal override bool ValidatePage()
		{
			if (categoryCombo.SelectedItem == null)
			{
				errorProvider.SetError(categoryCombo, "This source holds no categories");
				return false;
			}
			Directory.SearchCategory = (ChannelDirectory.Category)categoryCombo.SelectedItem;
			int min = Directory.MinKeywordLength;
			// Keywords are trimmed before they are counted; with a minimum of 3, " ab " has length
			// 2 and is refused.
			if (keywordsText.Text.Trim().Length < min)
			{
				errorProvider.SetError(keywordsText, string.Format("Enter a keyword of at least {0} characters", min));
				return false;
			}
			errorProvider.SetError(keywordsText, "");
			return true;
		}

		protected internal override bool SavePage()
		{
			Directory.SearchLanguage = (ChannelDirectory.Language)languageCombo.SelectedItem;
			Directory.SearchCategory = (ChannelDirectory.Category)categoryCombo.SelectedItem;
			Directory.SearchKeywords = keywordsText.Text.Trim();
			return true;
		}
	}
}
