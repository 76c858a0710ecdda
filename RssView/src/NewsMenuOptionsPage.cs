/*
 * Edits the NewsMenu section of a Preferences object through a WinForms options page. Assigning
 * Preferences copies its values into the controls through UpdatePage, and SavePage writes the
 * control state back. Checkbox events chain together: the NewsMenu box turns the other controls on
 * or off, and the filter box further gates the age and keyword inputs. The age combo's items are
 * loaded in the constructor, before UpdatePage sets SelectedIndex from the age group value.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Rss.Model;

namespace Rss.View {
   public class NewsMenuOptionsPage : UserControl, IOptionsPage {
      #region Fields
      Preferences prefs;
      #endregion

      System.Windows.Forms.CheckBox cbShowNewsMenu;
      System.Windows.Forms.CheckBox cbShowHeadlineAge;
      System.Windows.Forms.CheckBox cbTruncateHeadlines;
      System.Windows.Forms.CheckBox cbShowUnreadOnly;
      System.Windows.Forms.ComboBox comboAgeFilter;
      System.Windows.Forms.TextBox textKeywords;
      System.Windows.Forms.Label label1;
      System.Windows.Forms.Label label2;
      System.Windows.Forms.Label label3;
      System.Windows.Forms.HelpProvider helpProvider;
      System.Windows.Forms.CheckBox cbFilterHeadlines;
      System.ComponentModel.Container components = null;

      public NewsMenuOptionsPage() {
         InitializeComponent();
         // UpdatePage and SavePage convert between combo index and AgeGroup by integer cast, so
         // this list's order must match the enum's numeric values.
         comboAgeFilter.Items.AddRange(RssEntity.AgeGroupNames);
      }

      #region Disposal
      protected override void Dispose( bool disposing ) {
         if( disposing && components != null ) components.Dispose();
         base.Dispose( disposing );
      }
      #endregion

      #region Component Designer code
      private void InitializeComponent() {
         this.cbShowHeadlineAge = new System.Windows.Forms.CheckBox();
         this.cbTruncateHeadlines = new System.Windows.Forms.CheckBox();
         this.cbShowNewsMenu = new System.Windows.Forms.CheckBox();
         this.cbShowUnreadOnly = new System.Windows.Forms.CheckBox();
         this.cbFilterHeadlines = new System.Windows.Forms.CheckBox();
         this.textKeywords = new System.Windows.Forms.TextBox();
         this.comboAgeFilter = new System.Windows.Forms.ComboBox();
         this.label1 = new System.Windows.Forms.Label();
         this.label2 = new System.Windows.Forms.Label();
         this.label3 = new System.Windows.Forms.Label();
         this.helpProvider = new System.Windows.Forms.HelpProvider();
         this.SuspendLayout();
         // 
         // cbShowHeadlineAge
         // 
         this.helpProvider.SetHelpString(this.cbShowHeadlineAge, "When this option is selected, NewsMenu will include the relative age of each hea" +
            "dline in the menu. The relative age is expressed in minutes, hours, or days.");
         this.cbShowHeadlineAge.Location = new System.Drawing.Point(24, 96);
         this.cbShowHeadlineAge.Name = "cbShowHeadlineAge";
         this.helpProvider.SetShowHelp(this.cbShowHeadlineAge, true);
         this.cbShowHeadlineAge.Size = new System.Drawing.Size(120, 18);
         this.cbShowHeadlineAge.TabIndex = 2;
         this.cbShowHeadlineAge.Text = "Show headline age";
         // 
         // cbTruncateHeadlines
         // 
         this.helpProvider.SetHelpString(this.cbTruncateHeadlines, "Some headlines are just too long. Select this option to trim headlines down to " +
            "a more comfortable size.");
         this.cbTruncateHeadlines.Location = new System.Drawing.Point(24, 72);
         this.cbTruncateHeadlines.Name = "cbTruncateHeadlines";
         this.helpProvider.SetShowHelp(this.cbTruncateHeadlines, true);
         this.cbTruncateHeadlines.Size = new System.Drawing.Size(120, 18);
         this.cbTruncateHeadlines.TabIndex = 1;
         this.cbTruncateHeadlines.Text = "Truncate headlines";
         // 
         // cbShowNewsMenu
         // 
         this.helpProvider.SetHelpString(this.cbShowNewsMenu, "NewsMenu is a great way to check headlines right from an icon in your Windows Sys" +
            "tem Tray");
         this.cbShowNewsMenu.Location = new System.Drawing.Point(8, 48);
         this.cbShowNewsMenu.Name = "cbShowNewsMenu";
         this.helpProvider.SetShowHelp(this.cbShowNewsMenu, true);
         this.cbShowNewsMenu.Size = new System.Drawing.Size(280, 16);
         this.cbShowNewsMenu.TabIndex = 0;
         this.cbShowNewsMenu.Text = "Show NewsMenu when NewsDesk is minimized";
         this.cbShowNewsMenu.CheckedChanged += new System.EventHandler(this.OnShowNewsMenuChanged);
         // 
         // cbShowUnreadOnly
         // 
         this.helpProvider.SetHelpString(this.cbShowUnreadOnly, "When this option is selected, NewsMenu will include the relative age of each hea" +
            "dline in the menu. The relative age is expressed in minutes, hours, or days.");
         this.cbShowUnreadOnly.Location = new System.Drawing.Point(24, 120);
         this.cbShowUnreadOnly.Name = "cbShowUnreadOnly";
         this.helpProvider.SetShowHelp(this.cbShowUnreadOnly, true);
         this.cbShowUnreadOnly.Size = new System.Drawing.Size(120, 18);
         this.cbShowUnreadOnly.TabIndex = 6;
         this.cbShowUnreadOnly.Text = "Show only unread headlines";
         // 
         // cbFilterHeadlines
         // 
         this.cbFilterHeadlines.Location = new System.Drawing.Point(24, 144);
         this.cbFilterHeadlines.Name = "cbFilterHeadlines";
         this.cbFilterHeadlines.Size = new System.Drawing.Size(120, 18);
         this.cbFilterHeadlines.TabIndex = 11;
         this.cbFilterHeadlines.Text = "Filter headlines";
         this.cbFilterHeadlines.CheckedChanged += new System.EventHandler(this.OnFilterHeadlinesChanged);
         // 
         // textKeywords
         // 
         this.textKeywords.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.helpProvider.SetHelpString(this.textKeywords, "Search keywords. Headlines will only appear if they match the keywords you enter" +
            " here. Search is not case-sensitive.");
         this.textKeywords.Location = new System.Drawing.Point(256, 168);
         this.textKeywords.MaxLength = 60;
         this.textKeywords.Name = "textKeywords";
         this.helpProvider.SetShowHelp(this.textKeywords, true);
         this.textKeywords.Size = new System.Drawing.Size(112, 20);
         this.textKeywords.TabIndex = 5;
         this.textKeywords.Text = "";
         // 
         // comboAgeFilter
         // 
         this.comboAgeFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.helpProvider.SetHelpString(this.comboAgeFilter, "Select one of these age groups to show only those headlines received recently. T" +
            "his is a great way to stay on top of breaking news, or stories that are updated " +
            "regularly.");
         this.comboAgeFilter.Location = new System.Drawing.Point(72, 168);
         this.comboAgeFilter.MaxLength = 60;
         this.comboAgeFilter.Name = "comboAgeFilter";
         this.helpProvider.SetShowHelp(this.comboAgeFilter, true);
         this.comboAgeFilter.Size = new System.Drawing.Size(112, 21);
         this.comboAgeFilter.TabIndex = 4;
         // 
         // label1
         // 
         this.label1.AutoSize = true;
         this.label1.BackColor = System.Drawing.Color.Transparent;
         this.label1.Location = new System.Drawing.Point(40, 170);
         this.label1.Name = "label1";
         this.label1.Size = new System.Drawing.Size(27, 16);
         this.label1.TabIndex = 8;
         this.label1.Text = "Age:";
         this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
         // 
         // label2
         // 
         this.label2.AutoSize = true;
         this.label2.BackColor = System.Drawing.Color.Transparent;
         this.label2.Location = new System.Drawing.Point(200, 170);
         this.label2.Name = "label2";
         this.label2.Size = new System.Drawing.Size(57, 16);
         this.label2.TabIndex = 9;
         this.label2.Text = "Keywords:";
         this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
         // 
         // label3
         // 
         this.label3.Location = new System.Drawing.Point(7, 8);
         this.label3.Name = "label3";
         this.label3.Size = new System.Drawing.Size(345, 32);
         this.label3.TabIndex = 10;
         this.label3.Text = "NewsMenu is an icon in your Windows System Tray. It gives you one-click access t" +
            "o the latest headlines.";
         // 
         // NewsMenuOptionsPage
         // 
         this.Controls.Add(this.cbFilterHeadlines);
         this.Controls.Add(this.textKeywords);
         this.Controls.Add(this.cbShowNewsMenu);
         this.Controls.Add(this.cbShowUnreadOnly);
         this.Controls.Add(this.label3);
         this.Controls.Add(this.label2);
         this.Controls.Add(this.label1);
         this.Controls.Add(this.comboAgeFilter);
         this.Controls.Add(this.cbTruncateHeadlines);
         this.Controls.Add(this.cbShowHeadlineAge);
         this.helpProvider.SetHelpString(this, "Determines whether items you\'ve read remain in the NewsMenu");
         this.Name = "NewsMenuOptionsPage";
         this.helpProvider.SetShowHelp(this, true);
         this.Size = new System.Drawing.Size(384, 208);
         this.ResumeLayout(false);
      }
      #endregion

      #region IOptionsPage Members
      [ Browsable( false ) ]
      public Preferences Preferences {
         get { return prefs; }
         // Each assignment refreshes the controls. If the value is null, UpdatePage returns early
         // and the controls are left unchanged.
         set {
            prefs = value;
            UpdatePage();
         }
      }

      public void UpdatePage() {
         if( prefs == null ) return;
         cbShowNewsMenu.Checked = prefs.NewsMenu.ShowNewsMenu;
         cbShowHeadlineAge.Checked = prefs.NewsMenu.ShowHeadlineAge;
         // Truncation is stored as a length, and any positive length shows as checked. SavePage
         // writes only 60 or 0, so a stored 40 becomes 60 after a save.
         cbTruncateHeadlines.Checked = prefs.NewsMenu.HeadlineMenuLength > 0;
         cbShowUnreadOnly.Checked = prefs.NewsMenu.ShowUnreadOnly;
         cbFilterHeadlines.Checked = prefs.NewsMenu.FilterHeadlines;
         comboAgeFilter.SelectedIndex = (int) prefs.NewsMenu.FilterAgeGroup;
         textKeywords.Text = prefs.NewsMenu.FilterKeywords;
         cbShowHeadlineAge.Enabled = prefs.NewsMenu.ShowNewsMenu;
         cbTruncateHeadlines.Enabled = prefs.NewsMenu.ShowNewsMenu;
         cbShowUnreadOnly.Enabled = prefs.NewsMenu.ShowNewsMenu;
         cbFilterHeadlines.Enabled = prefs.NewsMenu.ShowNewsMenu;
         comboAgeFilter.Enabled = prefs.NewsMenu.ShowNewsMenu;
         textKeywords.Enabled = prefs.NewsMenu.ShowNewsMenu;
         // Setting Checked raises CheckedChanged only when the value actually changes. This
         // explicit call reapplies the cascade either way, so the age and keyword inputs stay
         // disabled unless filtering is also checked.
         OnShowNewsMenuChanged( cbShowNewsMenu, EventArgs.Empty );
      }

      public void ValidatePage() {
         // Nothing to validate
      }

      /// <summary>
      /// Preferences must be assigned before this is called. The method always returns true.
      /// </summary>
      public bool SavePage() {
         // Update Preferences
         prefs.NewsMenu.ShowNewsMenu = cbShowNewsMenu.Checked;
         prefs.NewsMenu.ShowHeadlineAge = cbShowHeadlineAge.Checked;
         prefs.NewsMenu.ShowUnreadOnly = cbShowUnreadOnly.Checked;
         prefs.NewsMenu.HeadlineMenuLength = cbTruncateHeadlines.Checked ? 60 : 0;
         prefs.NewsMenu.FilterHeadlines = cbFilterHeadlines.Checked;
         prefs.NewsMenu.FilterKeywords = textKeywords.Text;
         // Converts the combo's selected index back into the enum type of the current
         // FilterAgeGroup.
         prefs.NewsMenu.FilterAgeGroup = (RssEntity.AgeGroup) Enum.ToObject( Preferences.NewsMenu.FilterAgeGroup.GetType(), comboAgeFilter.SelectedIndex );
         return true;
      }
      #endregion

      private void OnShowNewsMenuChanged( object sender, EventArgs e ) {
         cbShowHeadlineAge.Enabled = cbShowNewsMenu.Checked;
         cbTruncateHeadlines.Enabled = cbShowNewsMenu.Checked;
         cbShowUnreadOnly.Enabled = cbShowNewsMenu.Checked;
         comboAgeFilter.Enabled = cbShowNewsMenu.Checked;
         textKeywords.Enabled = cbShowNewsMenu.Checked;
         cbFilterHeadlines.Enabled = cbShowNewsMenu.Checked;
         // Passes a null sender, since the handler only reads the checkbox states.
         OnFilterHeadlinesChanged( null, EventArgs.Empty );
      }

      private void OnFilterHeadlinesChanged( object sender, EventArgs e ) {
         // For example, with NewsMenu checked but filtering unchecked, the age and keyword inputs
         // are disabled.
         bool enabled = cbShowNewsMenu.Checked && cbFilterHeadlines.Checked;
         comboAgeFilter.Enabled = enabled;
         textKeywords.Enabled = enabled;
      }
   }
}
