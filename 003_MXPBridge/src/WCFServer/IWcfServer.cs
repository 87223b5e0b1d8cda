/*
 * WCF service contract for the desktop encoding, loading bitmaps and images from file paths,
 * generating license keys, and a parameterless string call.
 */
using System.ServiceModel;
using System.Drawing;
using System.Text;

namespace WCFServer
    {
    [ServiceContract]
    public interface IWcfServer
        {
        [OperationContract]
        Encoding getDesktopEncoding();

        [OperationContract]
        Bitmap mxBitmapFromFile(string imagePathAndFileName);
        [OperationContract]
        Bitmap mxBitmapFromFileEx(string imagePathAndFileName, string defaultText);
        [OperationContract]
        string mxImageFromFile(string imagePathAndFileName, int numBytesDone);
        [OperationContract]
        string mxSetMxImageFromFile(string imagePathAndFileName);

        /// <summary>
        /// Takes macAdr as a string, the device count as an int and the day count as a double, so
        /// fractional days can be passed.
        /// </summary>
        [OperationContract]
        string mxGetMxLicenseKey(string macAdr, int devicesAllowed, double daysAllowed);
        [OperationContract]
        string HiThere();

        }
    }
