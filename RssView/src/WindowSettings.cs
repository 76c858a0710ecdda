/*
 * Saves a form's bounds and window state as XML and reads them back. FromFile deserializes a saved
 * file, or builds settings from the form's current bounds when the file is missing or its XML is
 * malformed. ToFile writes the settings out unless the existing file is read-only. The serializer
 * ignores Rectangle-typed WindowBounds and WindowSize, so the XmlRectangle property carries
 * location and size under the WindowBounds element.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Rss.View
{
	// This structure is just for saving a Rectangle.
	public struct XmlRectangle 
	{
		public Point Location;
		public Size Size;

		public XmlRectangle(Rectangle r) 
		{
			this.Location = r.Location;
			this.Size = r.Size;
		}
		public Rectangle ToRectangle() 
		{
			return new Rectangle(this.Location, this.Size);
		}
	}

	public partial class WindowSettings 
	{
		protected Rectangle windowBounds; 
		protected FormWindowState windowState;

		public WindowSettings(Form f) : this() 
		{
			// These bounds are what FromFile falls back to.
			this.windowBounds = f.Bounds;
		}

		public static WindowSettings FromFile(Form f, string file) 
		{
			WindowSettings settings = null;

			FileInfo settingsFile = new FileInfo(file);
			if (!settingsFile.Exists) 
			{
				return new WindowSettings(f);
			}

			TextReader reader = null;
			try 
			{
				// Create a new serializer
				XmlSerializer xml = new XmlSerializer(typeof(WindowSettings));

				reader = new StreamReader(file);
				settings = (WindowSettings)xml.Deserialize(reader);
			} 
			catch(System.Exception e) when (e is System.Xml.XmlException || e is System.InvalidOperationException)	// the serializer wraps errors in the XML
			{ 
				settings = new WindowSettings(f);
			}
			finally 
			{
				if (reader != null) 
				{
					reader.Close();
				}
			}

			return settings;
		}

		public static void ToFile(string file, WindowSettings settings) 
		{

			FileInfo settingsFile = new FileInfo(file);
			// An existing read-only file is left untouched and nothing is reported.
			if (settingsFile.Exists && (settingsFile.Attributes & FileAttributes.ReadOnly) > 0) 
			{
				return;
			}

			TextWriter writer = null;
			try 
			{
				// Create a new serializer
				XmlSerializer xml = new XmlSerializer(typeof(WindowSettings));

				writer = new StreamWriter(file);
				xml.Serialize(writer , settings);
			}
			catch (System.Xml.XmlException) 
			{ 
			}
			finally 
			{
				if (writer != null) 
				{
					writer.Close();
				}
			}
		}

		#region Properties

		public virtual FormWindowState WindowState 
		{ 
			get { return this.windowState; } 
			set { this.windowState = value; } 
		}

		[XmlIgnore] 
		public virtual Rectangle WindowBounds 
		{
			get { return this.windowBounds; } 
			set { this.windowBounds = value; } 
		}

		[XmlIgnore] 
		public virtual Size WindowSize 
		{
			get { return this.windowBounds.Size; } 
			// Only the size changes and the location is kept, so bounds (10,20,300,200) given size
			// (400,250) become (10,20,400,250).
			set { this.windowBounds.Size = value; } 
		}

		#region Xml Getters / Setters

		// Properties used for XML Serialization
		[XmlElement("WindowBounds")]
		public XmlRectangle XmlRectangle 
		{
			// The getter returns a new copy, so on load the bounds are applied only through the
			// setter.
			get { return new XmlRectangle(this.WindowBounds); }
			set { this.WindowBounds = value.ToRectangle(); }
		}

		#endregion

		#endregion
	}
}
