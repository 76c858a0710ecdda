/*
 * Holds one tip: an ID, title and text with no checks on them, plus an Ignore flag that starts
 * false.
 */
namespace Rss.View {
	/// <summary>Holds tip content.</summary>
	public class Tip {

		private string id;
		private string title;
		private string text;
		private bool ignore;

		public Tip() {
			this.ignore = false;
		}
		public Tip(string id, string title, string text)
			: this() {
			ID = id;
			Title = title;
			Text = text;
		}

		public string ID {
			get {
				return id;
			}
			set {
				id = value;
			}
		}

		public string Title {
			get {
				return title;
			}
			set {
				title = value;
			}
		}

		public string Text {
			get {
				return text;
			}
			set {
				text = value;
			}
		}

		public bool Ignore {
			get {
				return ignore;
			}
			set {
				ignore = value;
			}
		}
	}
}
