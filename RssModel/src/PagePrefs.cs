/*
 * Base display preferences for text and back colors, font, and the description and status bar
 * flags. Every setter raises Changed. Color and Font are excluded from the XML and saved through
 * string and XmlFont mirror properties instead. Those mirrors' setters go back through the real
 * properties, so loading also raises Changed. SerializeColor and DeserializeColor define the text
 * form of a color.
 */
using System;
using System.Drawing;
using System.Text;
using System.Xml.Serialization;

namespace Rss.Model { 
	/// <summary>
	/// Refines the user interface display preferences by allowing customization in all colors, fonts,
	/// and UI elements of the RSS application
	/// </summary>
	public abstract class PagePrefs : IUserPreference {
		#region Protected Members
		protected Color			textColor;
		protected Color			backColor;
		protected Font			font;
		protected bool			isDescriptionEnabled;
		protected bool			isStatusBarVisible;
		#endregion
		#region Events
		public event EventHandler Changed;
		#endregion

		#region Constructors
		/// <summary>
		/// RestoreDefaults is virtual, so a subclass override runs here, before the subclass
		/// constructor body.
		/// </summary>
		public PagePrefs() {
			RestoreDefaults();
		}
		#endregion

		#region Event methods
		protected virtual void OnChanged(EventArgs e) {
			if(Changed != null) {
				Changed(this, e);
			}
		}
		#endregion

		#region Properties
		[XmlIgnore()]
		public virtual Color BackColor { 
			get { return backColor; }
			set { backColor = value; OnChanged(EventArgs.Empty); }
		}
		[XmlIgnore()]
		public virtual Color TextColor { 
			get { return textColor; }
			set { textColor = value; OnChanged(EventArgs.Empty); }
		}
		[XmlIgnore()]
		public virtual Font Font { 
			get { return font; }
			set { font = value; OnChanged(EventArgs.Empty); }
		}
		public virtual bool IsDescriptionEnabled {
			get { return isDescriptionEnabled; }
			set { isDescriptionEnabled = value; OnChanged(EventArgs.Empty); }
		}
		public virtual bool IsStatusBarVisible {
			get { return isStatusBarVisible; }
			set { isStatusBarVisible = value; OnChanged(EventArgs.Empty); }
		}
		// To serialize Color and Font, resort to XmlElement declared properties
		// These properties are mirror-images to the unSerializable properties listed earlier
		[XmlElement("BackColor")]
		public string XmlBackColor {
			get { return SerializeColor(BackColor); }
			set { BackColor = DeserializeColor(value); }
		}
		[XmlElement("TextColor")]
		public string XmlTextColor {
			get { return SerializeColor(TextColor); }
			set { TextColor  = DeserializeColor(value); }
		}
		[XmlElement("Font")]
		public XmlFont XmlFont {
			// Each get builds a new XmlFont struct copy, so editing the returned value does not
			// change Font unless it is assigned back.
			get { return new XmlFont(Font); }
			set { Font = value.ToFont(); }
		}
		#endregion

		#region Methods
		/// <summary>
		/// A named color becomes "NamedColor:Black". Any other color lists mode, alpha, red, green
		/// and blue, so FromArgb(241, 235, 190) gives "ArgbColor:255:241:235:190".
		/// </summary>
		public string SerializeColor(Color color) {
			if(color.IsNamedColor) {
				return string.Format("{0}:{1}", ColorFormat.NamedColor, color.Name);
			} 
			return string.Format("{0}:{1}:{2}:{3}:{4}", ColorFormat.ArgbColor, 
				color.A, color.R, color.G, color.B);
		}
		/// <summary>
		/// The mode name is matched case-insensitively, and an unknown mode throws from Enum.Parse.
		/// An ARGB part that is non-numeric or over 255 throws from byte.Parse. A mode the switch
		/// does not handle yields Color.Empty.
		/// </summary>
		public Color DeserializeColor(string color) {
			string[] c = color.Split(':');
			ColorFormat mode = (ColorFormat)Enum.Parse(typeof(ColorFormat), c[0], true);
			switch(mode) {
				case ColorFormat.NamedColor: {
					return Color.FromName(c[1]);
				} 
				case ColorFormat.ArgbColor: {
					byte a = byte.Parse(c[1]), r = byte.Parse(c[2]), g = byte.Parse(c[3]), b = byte.Parse(c[4]);
					return Color.FromArgb(a, r, g, b);
				}
			}
			return Color.Empty;
		}
		/// <summary>
		/// A 9-point font produces its name followed by ", 9pt".
		/// </summary>
		public static string FontToString(Font font) {
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("{0}, {1}pt", font.Name, font.SizeInPoints);
			return sb.ToString();
		}
		/// <summary>
		/// Each assignment goes through a property, so up to five Changed notifications fire when
		/// handlers are attached.
		/// </summary>
		public virtual void RestoreDefaults() {
			Font = new Font("Microsoft Sans Serif", 9F);
			TextColor = Color.Black;
			BackColor = Color.White;
			IsDescriptionEnabled = true;
			IsStatusBarVisible = true;
		}
		#endregion
	}
}
