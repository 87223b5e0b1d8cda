using System;
using System.ServiceModel;
using System.Text;
using System.Drawing;
using System.ServiceModel.Channels;

namespace DRAVAVEX.Plugin
{

    class mxWfcClient
    {

      public static string getTestMxLicense(  string macAdr, int devicesAllowed, double daysAllowed, String hostName, int port)
      {
        EndpointAddress epAddr = new EndpointAddress("http://" + hostName + ":" + port.ToString() + "/mxServer");

        BasicHttpBinding bhb = new BasicHttpBinding();

        // In the default buffered transfer mode, BasicHttpBinding requires MaxBufferSize to equal
        // MaxReceivedMessageSize, so both are raised together to let large replies through.
        bhb.MaxReceivedMessageSize = 64000000;
        bhb.MaxBufferSize = 64000000;

        // A new quota object is assigned so that MaxArrayLength can be raised, which lets large
        // byte arrays such as image data be deserialized.
        bhb.ReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas();
        bhb.ReaderQuotas.MaxArrayLength = 64000000; // 64 Mb
        ChannelFactory<IWcfServer> cf = new ChannelFactory<IWcfServer>(bhb, epAddr);

        IWcfServer wcfServer = cf.CreateChannel();
        return wcfServer.mxGetMxLicenseKey(macAdr,devicesAllowed,daysAllowed);
      }

      /// <summary>
      /// Makes the same license call as above but over the local named pipe; hostName and port are
      /// not used here.
      /// </summary>
      public static string pipeTest_getTestMxLicense(string macAdr, int devicesAllowed, double daysAllowed, string hostName, int port)
      {
          EndpointAddress epAddr = new EndpointAddress("net.pipe://localhost/PipeMxServer");

          NetNamedPipeBinding nnpb = new NetNamedPipeBinding();

          ChannelFactory<IWcfServer> cf = new ChannelFactory<IWcfServer>(nnpb, epAddr);

          IWcfServer wcfServer = cf.CreateChannel();
          return wcfServer.mxGetMxLicenseKey(macAdr, devicesAllowed, daysAllowed);
      }
      /// <summary>
      /// The encoding comes back from the service through the HTTP channel; the named pipe channel
      /// is created but no call is made on it.
      /// </summary>
      public static Encoding call_getDesktopEncoding(string hostName, int port)
      {
          EndpointAddress epAddr = new EndpointAddress("http://" + hostName + ":" + port.ToString() + "/mxServer");

          // Set Up the Pipe Binding...
          EndpointAddress namedPipeAdr = new EndpointAddress("net.pipe://localhost/PipeMxServer");

          BasicHttpBinding bhb = new BasicHttpBinding();

          bhb.MaxReceivedMessageSize = 64000000;
          bhb.MaxBufferSize = 64000000;

          bhb.ReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas();
          bhb.ReaderQuotas.MaxArrayLength = 64000000; // 64 Mb
          ChannelFactory<IWcfServer> cf = new ChannelFactory<IWcfServer>(bhb, epAddr);

          // Set up the Named Pipe...
          NetNamedPipeBinding nnpb = new NetNamedPipeBinding();
          ChannelFactory<IWcfServer> cfNamedPipe 
              = new ChannelFactory<IWcfServer>(nnpb, namedPipeAdr);

          IWcfServer wcfServer = cf.CreateChannel();
          cfNamedPipe.CreateChannel();
          return wcfServer.getDesktopEncoding();
      }

      public static Image getImageFromMX(String fileAndPath, string hostName, int port)
      {
          return getImageFromMX(fileAndPath, hostName, port, null);
      }

      public static Image getImageFromMX(String fileAndPath,  string hostName, int port, string defaultImageText)
      {
        EndpointAddress epAddr = new EndpointAddress("http://" + hostName + ":" + port.ToString() + "/mxServer");

        // Setup the NamedPipe First:
        EndpointAddress namedPipeAdr = new EndpointAddress("net.pipe://localhost/PipeMxServer");

        BasicHttpBinding bhb = new BasicHttpBinding();

        bhb.MaxReceivedMessageSize = 64000000;
        bhb.MaxBufferSize = 64000000;

        bhb.ReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas();
        bhb.ReaderQuotas.MaxArrayLength = 64000000; // 64 Mb
        ChannelFactory<IWcfServer> cf = new ChannelFactory<IWcfServer>(bhb, epAddr);

        // Set up the Named Pipe...
        NetNamedPipeBinding nnpb = new NetNamedPipeBinding();
        ChannelFactory<IWcfServer> cfNamedPipe = new ChannelFactory<IWcfServer>(nnpb, namedPipeAdr);

        IWcfServer wcfServer;
        wcfServer = cf.CreateChannel();
        Bitmap theBm;
        // A non-empty path equal to "NULL" in any letter case is drawn locally from
        // defaultImageText. Any other non-empty path is requested from the service. A null or
        // empty path requests a fixed file path from the service instead.
        if (fileAndPath != null && fileAndPath.Length > 0)
        {
            if (fileAndPath.ToUpper().Equals("NULL"))
                theBm = createBitmapWithText(defaultImageText);
            else
                theBm = wcfServer.mxBitmapFromFileEx(fileAndPath, defaultImageText);
        }
        else
        {

            theBm = wcfServer.mxBitmapFromFileEx("H:\\dev\\MXPBridge-user\\bigpic.jpg", defaultImageText);
       }
		Image _theImg = theBm;
        return _theImg;
      }

      /// <summary>
      /// Produces an 85x85 image with maroon text on white; null text gives a diagonal line instead
      /// of text.
      /// </summary>
      public static Bitmap createBitmapWithText(string textToDisplay)
      {
            string text = textToDisplay;
            Bitmap bm = CreateDefaultBitmap(85, 85, Color.White, Color.Maroon,  text);
            return bm;
      }

      private static Bitmap CreateDefaultBitmap(int width, int height, Color BackColor, Color ForeColor, string text)
      {
        Bitmap b = new Bitmap(width, height);

        // Color the background
        for (int w = 0; w < b.Width; w++)
        {
          // Every pixel is painted with the background colour first, because a new Bitmap starts
          // out transparent.
          for (int h = 0; h < b.Height; h++)
          {
            b.SetPixel(w, h, BackColor);
          }
        }

        // With no text, a line three pixels wide runs from the top-left corner down the diagonal.
        // The l-1 and l+1 checks keep the side pixels inside the square, so for 85x85, l runs from
        // 0 to 84.
        if (text == null)
        {
          // Backslash
          for (int l = 0; l < Math.Min(b.Width, b.Height); l++)
          {
            b.SetPixel(l, l, ForeColor);
            if (l - 1 >= 0) b.SetPixel(l - 1, l, ForeColor);
            if (l + 1 < Math.Min(b.Width, b.Height)) b.SetPixel(l + 1, l, ForeColor);
          }

        }
        else
        {

          // Centering on both axes within the full bitmap rectangle places the 9-point italic
          // Arial text in the middle, wrapping it if it is too wide.
          using (StringFormat format = new StringFormat())
          {
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            Graphics graph = Graphics.FromImage(b);
            graph.DrawString(text, new Font("Arial", 9,System.Drawing.FontStyle.Italic), new SolidBrush(ForeColor), new Rectangle(0, 0, b.Width, b.Height), format);
          }
        }

        return b;

      }

    }
}
