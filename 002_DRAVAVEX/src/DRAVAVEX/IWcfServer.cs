/*
 * Declares a WCF service contract. Each method marked [OperationContract] is an operation a client
 * can call. The operations return an Encoding, strings and Bitmaps, and take file paths, text and
 * numbers as arguments.
 */
namespace DRAVAVEX
{
    using System;
    using System.ServiceModel;
    using System.Text;
    using System.Drawing;

    [ServiceContract]
    public interface IWcfServer
    {
        [OperationContract]
        Encoding getDesktopEncoding();

        [OperationContract]
        string mxImageFromFile(String imagePathAndFileName, int numBytesDone);

        [OperationContract]
        Bitmap mxBitmapFromFile(string imagePathAndFileName);

        [OperationContract]
        Bitmap mxBitmapFromFileEx(string imagePathAndFileName, string defaultText);

        [OperationContract]
        string mxGetMxLicenseKey(string macAdr, int devicesAllowed, double daysAllowed);

        [OperationContract]
        string HiThere();
    }
}
