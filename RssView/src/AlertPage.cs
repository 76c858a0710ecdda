using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Rss.View
{
	/// <summary>
	/// Summary description for AlertPage.
	/// </summary>
	public class AlertPage : TabPageBase
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Settings tab that adds no behaviour of its own beyond TabPageBase; only its name and
		/// size are set.
		/// </summary>
		public AlertPage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Disposes only its own designer container and then lets the base class release the rest.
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Name = "AlertPage";
			this.Size = new System.Drawing.Size(440, 256);
		}
		#endregion
	}
}
