/*
 * Supplies fixed branding values to the UI through BrandInterface: logo file and layout, About-box
 * title, address, site and email link texts and URLs, fonts, paddings, and whether two further
 * logos are shown. Each method returns a constant or builds a new object on every call. Nothing is
 * cached or shared between calls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Platform;

namespace MXPBridge
{
	class BrandMXPB : BrandInterface
	{
        public string imageLogo1_FileName() { return "IM-ACX_logo.jpg"; }
        public int imageLogo1_Width() { return 368; }
        public int imageLogo1_TopPad() { return 6; }
        public PictureBoxSizeMode imageTopLogo_SizeMode() { return PictureBoxSizeMode.Normal; }

        public string labelAboutTitle_Text() { return "Milestone to MELRAVIA Access Control"; }
        /// <summary>
        /// Each call creates a new Font, which is disposable. A caller that calls this repeatedly
        /// gets a separate object every time.
        /// </summary>
        public Font labelAboutTitle_Font() { return new Font("Tahoma", 16F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0))); }
		public string labelAboutAddress_Text() 
		{ return "© 2014 Example Systems Corporation" + Environment.NewLine + "100 Sample Street, Springfield  00000 * 555-0100" + Environment.NewLine + "All rights reserved."; }

		public Font labelAboutAddress_Font() { return new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))); }
		
		public string linkLabelAboutSite_Text() { return "www.examplesystems.example"; }
		public string linkLabelAboutSite_Url() { return "http://www.examplesystems.example/"; }
		public int linkLabelAboutSite_LPad() { return 40; }

		public string linkLabelAboutEmail_Text() { return "sales@examplesystems.example"; }
		public string linkLabelAboutEmail_Url() { return "mailto:sales@examplesystems.example"; }

		public string labelAboutVersion_Text() { return "Version " + System.Reflection.Assembly.GetAssembly(typeof(FormMain)).GetName().Version; }
		public Font labelAboutVersion_Font() { return new Font("Tahoma", 9.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0))); }
		public int linkLabelAboutVersion_RightPad() { return 20; }

        public bool displayLogo2() { return true; }
        public bool displayLogo3() { return true; }
    }
}
