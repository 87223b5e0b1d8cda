/*
 * Supplies branding values for a Windows Forms UI: logo file name, widths and padding, about texts
 * and fonts, link texts and URLs, and whether two extra logos are shown.
 */
using System.Windows.Forms;
using System.Drawing;

namespace MXPBridge
    {
    public interface BrandInterface
        {
        string imageLogo1_FileName();
        int imageLogo1_Width();
        int imageLogo1_TopPad();
        /// <summary>
        /// Returns the WinForms PictureBoxSizeMode enum directly, so every implementer depends on
        /// System.Windows.Forms.
        /// </summary>
        PictureBoxSizeMode imageTopLogo_SizeMode();
        string labelAboutTitle_Text();
        Font labelAboutTitle_Font();
        string labelAboutAddress_Text();
        Font labelAboutAddress_Font();
        string linkLabelAboutSite_Text();
        string linkLabelAboutSite_Url();
        int linkLabelAboutSite_LPad();
        string linkLabelAboutEmail_Text();
        string linkLabelAboutEmail_Url();
        string labelAboutVersion_Text();
        Font labelAboutVersion_Font();
        int linkLabelAboutVersion_RightPad();
        bool displayLogo2();
        bool displayLogo3();

        }
    }
