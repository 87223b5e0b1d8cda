namespace MXPBridge
{
    using System;
    using System.Windows.Forms;

    using System.Drawing;

    class BrandMXPB : BrandInterface
    {
        public string imageLogo1_FileName() { return "IM-ACX_logo.jpg"; }
        public int imageLogo1_Width() { return 368; }
        public int imageLogo1_TopPad() { return 6; }
        public PictureBoxSizeMode imageTopLogo_SizeMode() { return PictureBoxSizeMode.Normal; }
        public string labelAboutTitle_Text() { return "Milestone to MELRAVIA Access Control"; }
        /// <summary>
        /// Builds a new Font on every call rather than returning a shared instance.
        /// </summary>
        public Font labelAboutTitle_Font() { return new Font("Tahoma", (float)16, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0))); }
        public string labelAboutAddress_Text()
        {
            // Environment.NewLine joins the three parts so the label shows them as separate lines.
            return "© 2014 Sample Vendor Corporation" + System.Environment.NewLine +
            "100 Example Road, Springfield  00000 * 555-0100" + System.Environment.NewLine +
            "All rights reserved.";
        }
        public Font labelAboutAddress_Font() { return new Font("Tahoma", (float)8.25, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))); }
        public string linkLabelAboutSite_Text() { return "www.vendor.example"; }
        public string linkLabelAboutSite_Url() { return "http://www.vendor.example/"; }
        public int linkLabelAboutSite_LPad() { return 40; }

        public string linkLabelAboutEmail_Text() { return "sales@vendor.example"; }
        public string linkLabelAboutEmail_Url() { return "mailto:sales@vendor.example"; }

        public string labelAboutVersion_Text() { return "Version " + typeof(MXPBridge.FormMain).Assembly.GetName().Version.ToString(); }
        public Font labelAboutVersion_Font() { return new Font("Tahoma", (float)9.25, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0))); }
        public int linkLabelAboutVersion_RightPad() { return 20; }

        /// <summary>
        /// Both extra logos are shown for this brand.
        /// </summary>
        public bool displayLogo2() { return true; }
        public bool displayLogo3() { return true; }
    }
}
