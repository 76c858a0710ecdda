/*
 * Drives two dialogs through their named controls and OK button, then checks what reached the
 * model objects they were given. In the options test, an invalid sender address leaves the dialog
 * open with DialogResult.None and the old sender in place. A valid sender then closes it with OK,
 * and every page's settings land in the Preferences object together.
 */
using System.Windows.Forms;
using Rss.Model;
using Rss.View;
using Xunit;

namespace NewsDesk.Tests
{
	public class DialogTests
	{
		[Fact]
		public void OptionsReachPreferencesAndBadSenderKeepsDialogOpen()
		{
			Preferences prefs = new Preferences();
			prefs.Email.SenderAddress = "old@mail.example";
			using (OptionsDialog dlg = new OptionsDialog())
			{
				dlg.Preferences = prefs;
				dlg.Show();
				Ui.Find<CheckBox>(dlg, "checkRefresh").Checked = true;
				// Index 2 is cast straight to the interval enum in the asserts below, so the
				// combo's item order is expected to follow the enum's numbering.
				Ui.Find<ComboBox>(dlg, "comboInterval").SelectedIndex = 2;
				Ui.Find<CheckBox>(dlg, "checkAccept").Checked = true;
				Ui.Find<CheckBox>(dlg, "checkAmphetaDesk").Checked = true;
				Ui.Find<TextBox>(dlg, "textServer").Text = "smtp.mail.example";
				Ui.Find<TextBox>(dlg, "textSender").Text = "no address";
				Ui.Find<Button>(dlg, "okButton").PerformClick();
				Assert.Equal(DialogResult.None, dlg.DialogResult);
				Assert.Equal("old@mail.example", prefs.Email.SenderAddress);

				Ui.Find<TextBox>(dlg, "textSender").Text = "me@mail.example";
				Ui.Find<Button>(dlg, "okButton").PerformClick();
				Assert.Equal(DialogResult.OK, dlg.DialogResult);
			}
			// These asserts run after the dialog is disposed, so they depend only on what the
			// successful OK wrote into prefs.
			Assert.True(prefs.General.RefreshAutomatically);
			Assert.Equal((GeneralPrefs.NewsRefreshInterval)2, prefs.General.RefreshInterval);
			Assert.True(prefs.WebSubscribe.AcceptWebSubscriptions && prefs.WebSubscribe.EmulateAmphetaDesk);
			Assert.Equal("smtp.mail.example", prefs.Email.SmtpServer);
			Assert.Equal("me@mail.example", prefs.Email.SenderAddress);
		}

		[Fact]
		public void WebSubscribeWithNewCategoryName()
		{
			RssEntityCollection services = new RssEntityCollection();
			services.Add(new RssService("News"));
			RssChannel channel = new RssChannel("Sent", "http://sent.example/rss", "", "");
			using (WebSubscribeDialog dlg = new WebSubscribeDialog(channel, services))
			{
				dlg.Show();
				Assert.Equal("http://sent.example/rss", Ui.Find<TextBox>(dlg, "FeedURL").Text);
				// The typed name matches no service in the collection, which holds only News, so
				// the dialog reports a new service carrying that title.
				Ui.Find<ComboBox>(dlg, "Category").Text = "Fresh";
				Ui.Find<Button>(dlg, "okButton").PerformClick();
				Assert.True(dlg.IsNewService);
				Assert.Equal("Fresh", dlg.Service.Title);
			}
		}
	}
}
