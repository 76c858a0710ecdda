/*
 * Serializable copy of a Font's family name, size, style and unit, held in public fields that
 * XmlSerializer writes as elements. ToFont rebuilds an equivalent Font from them.
 */
using System.Drawing;
using System.Xml.Serialization;

namespace Rss.Model {
	public struct XmlFont {
		#region Properties
		public string FontFamily;
		public GraphicsUnit GraphicsUnit;
		public float Size;
		public FontStyle Style;
		#endregion

		#region Constructors
		public XmlFont(Font f) {
			FontFamily	= f.FontFamily.Name;
			GraphicsUnit= f.Unit;
			// Font.Size is measured in the font's own Unit, so storing the unit alongside it lets
			// ToFont restore the same size.
			Size		= f.Size;
			Style		= f.Style;
		}
		#endregion

		#region Methods
		public Font ToFont() {
			return new Font(FontFamily, Size, Style, GraphicsUnit);
		}
		#endregion
	}
}
