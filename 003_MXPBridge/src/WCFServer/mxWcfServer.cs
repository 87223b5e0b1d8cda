/*
 * Hosts a WCF service that hands images and license keys to a client, and reports each step
 * through the static relay _xRelay. mxWcfSrvrHost starts a background thread that opens a
 * ServiceHost for mxWcfServer on an HTTP and a named-pipe base address. That thread marks the
 * shared state as on and polls it every second until stopMxWcfSrvrHostThread sets it off, then
 * closes the host. mxWcfServer keeps its image data in static fields, so that state outlives any
 * single service instance and lets successive mxImageFromFile calls page through one Base64 image.
 * _xRelay must be assigned before any of this runs, since almost every path writes status lines to
 * it.
 */
namespace WCFServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Runtime.Serialization;
    using System.IO;
    using System.ServiceModel;
    using System.Threading;

    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.Drawing.Text;
    using System.Drawing;

    using MXPBridge;
    using K83Rqrd2023Aug4;


    /// <summary>
    /// Service implementation of IWcfServer; its bitmap methods turn missing or unreadable files
    /// into a drawn 85x85 placeholder rather than an exception.
    /// </summary>
    [DataContract]
    public class mxWcfServer : IWcfServer
    {
        /// <summary>
        /// Instance property over a static field, so an image set on one instance is seen by every
        /// instance.
        /// </summary>
        public Image MxImage
        {
            get { return _MxImage; }
            set { _MxImage = value; }
        }
        /// <summary>
        /// Base64 JPEG text of the last image loaded by mxImageFromFile; later calls with an empty
        /// path read slices of it by character offset.
        /// </summary>
        private static StringBuilder _bigString = new StringBuilder();
        /// <summary>
        /// Largest number of characters mxImageFromFile returns per call; a 15000-char image string
        /// comes back as 6400, 6400 and then 2200 characters.
        /// </summary>
        private static int _blockLimit = 6400;
        private static Image _MxImage = null;
        private System.Messaging.MessageQueue _MessageQueue1;

        public Encoding getDesktopEncoding()
        {
            return EncodingUtil._writer_streamEncoding;
        }

        public Bitmap mxBitmapFromFile(string imagePathAndFileName)
        {
            return mxBitmapFromFileEx(imagePathAndFileName, null);
        }

        /// <summary>
        /// The file is copied into a new Bitmap and the loaded Image is disposed, so the returned
        /// bitmap does not keep the file open as an Image from Image.FromFile does.
        /// </summary>
        public Bitmap mxBitmapFromFileEx(string imagePathAndFileName, string defaultText)
        {
            mxWcfSrvrHost._xRelay.UpdateStatus(900, "WCF_ON");
            mxWcfSrvrHost._xRelay.UpdateStatLine(5, "Service Channel \"Working\"... ");
            // Records the last step reached, so the exception status line shows where the failure
            // happened; "0" means File.Exists or Image.FromFile threw, "1" means the Bitmap copy
            // or the Dispose threw.
            string lastLineNoOK = "0";
            try
            {
                if (File.Exists(imagePathAndFileName))
                {
                    Image img = Image.FromFile(imagePathAndFileName);
                    lastLineNoOK = "1";
                    Bitmap emptyBitmap = new Bitmap(img);
                    img.Dispose();
                    lastLineNoOK = "2";
                    mxWcfSrvrHost._xRelay.UpdateStatLine(3, "Service Channel Bitmap From File(" + imagePathAndFileName + ") to plugin.");
                    lastLineNoOK = "3";
                    mxWcfSrvrHost._xRelay.UpdateStatus(900, "WCF_Ready");
                    lastLineNoOK = "4";
                    mxWcfSrvrHost._xRelay.UpdateStatLine(4, "Service Channel \"Ready\"... ");
                    lastLineNoOK = "5";

                    return emptyBitmap;
                }
                else
                {
                    mxWcfSrvrHost._xRelay.UpdateStatus(900, "WCF_OFF");
                    mxWcfSrvrHost._xRelay.UpdateStatLine(3, "Service Channel Bitmap, File Not Found(" + imagePathAndFileName + ")");

                    // A null defaultText gives the file-name placeholder, any other value is drawn
                    // as the placeholder text; the catch below always uses the file-name
                    // placeholder, whatever defaultText is.
                    if (defaultText == null)
                    {
                        return createImgFileNotFoundBitmap(imagePathAndFileName);
                    }
                    else
                    {
                        return createBitmapWithText(defaultText);
                    }
                }
            }
            catch (System.Exception ex)
            {
                mxWcfSrvrHost._xRelay.UpdateStatus(900, "WCF_OFF");
                mxWcfSrvrHost._xRelay.UpdateStatLine(3, "Service Channel Bitmap from file(" + imagePathAndFileName + ")(lineNo:" + lastLineNoOK + ") Exception: " + ex.Message + System.Environment.NewLine);

                return createImgFileNotFoundBitmap(imagePathAndFileName);
            }
        }
        /// <summary>
        /// Uses only the part after the last backslash: "C:\img\a.jpg" gives "a.jpg image file not
        /// found during import.". A null path or a path with no backslash, such as "a.jpg", gives
        /// the generic message.
        /// </summary>
        public Bitmap createImgFileNotFoundBitmap(string imagePathAndFileName)
        {
            int idxOf = -1;
            if (imagePathAndFileName != null)
            {
                idxOf = imagePathAndFileName.LastIndexOf("\\");
            }
            string txt;
            if (idxOf >= 0 && imagePathAndFileName.Length > 0)
            {
                string tmp = imagePathAndFileName.Substring(idxOf + 1);
                txt = tmp + " image file not found during import.";
            }
            else
            {
                txt = "Image file not found during import.";
            }
            Bitmap emptyBitmap = CreateDefaultBitmap(85, 85, Color.White, Color.Maroon, txt);
            return emptyBitmap;
        }

        public Bitmap createBitmapWithText(string textToDisplay)
        {
            string txt = textToDisplay;
            Bitmap emptyBitmap = CreateDefaultBitmap(85, 85, Color.White, Color.Maroon, txt);
            return emptyBitmap;
        }
        /// <summary>
        /// Fills the background pixel by pixel. A null text draws a diagonal from the top-left
        /// corner instead. Any other text is drawn centred in 9pt italic Arial, and DrawString
        /// wraps it inside the bitmap rectangle.
        /// </summary>
        private Bitmap CreateDefaultBitmap(int width, int height, Color BackColor, Color ForeColor, string text)
        {
            Bitmap emptyBitmap = new Bitmap(width, height);

            for (int x = 0; x < emptyBitmap.Width; x++)
            {
                for (int y = 0; y < emptyBitmap.Height; y++)
                {
                    emptyBitmap.SetPixel(x, y, BackColor);
                }
            }

            if (text == null)
            {
                // For 85x85, i runs 0..84 and row i gets columns i-1, i and i+1, clipped at the
                // edges, giving a line three pixels wide. On a non-square bitmap the line stops at
                // the smaller side.
                for (int i = 0; i < Math.Min(emptyBitmap.Width, emptyBitmap.Height); i++)
                {
                    emptyBitmap.SetPixel(i, i, ForeColor);

                    if (i - 1 >= 0)
                    {
                        emptyBitmap.SetPixel(i - 1, i, ForeColor);
                    }

                    if (i + 1 < Math.Min(emptyBitmap.Width, emptyBitmap.Height))
                    {
                        emptyBitmap.SetPixel(i + 1, i, ForeColor);
                    }
                }
            }
            else
            {
                using (StringFormat sf = new StringFormat()
                {
                    // Set the text bounds to the center of the rectangle
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                })
                {
                    Graphics g = Graphics.FromImage(emptyBitmap);
                    // Draw the text to our image
                    g.DrawString(text, new Font("Arial", 9, FontStyle.Italic), new SolidBrush(ForeColor), new Rectangle(0, 0, emptyBitmap.Width, emptyBitmap.Height), sf);
                }
            }
            return emptyBitmap;
        }
        // one time for GetMxImage from file which we'll GetMxImageStep at a time
        public string mxSetMxImageFromFile(string imagePathAndFileName)
        {
            // Failure comes back as the text "Exception: " plus the message rather than as a
            // thrown exception, so callers must check for "OK". The stored Image keeps its file
            // open while it is held.
            try
            {
                MxImage = Image.FromFile(imagePathAndFileName);
                return "OK";
            }
            catch (System.Exception ex)
            {
                return "Exception: " + ex.Message;
            }
        }
        /// <summary>
        /// Returns macAdr, a colon, then the key from regKey2.makeRegistrationKeyLimit for the
        /// given device count and day count; the licComment text built below is not part of the
        /// result.
        /// </summary>
        public string mxGetMxLicenseKey(string macAdr, int devicesAllowed, double daysAllowed)
        {
            bool isExpiredKey = false;
            string newKey = regKey2.makeRegistrationKeyLimit(macAdr, devicesAllowed, daysAllowed, ref isExpiredKey);
            string licKey = macAdr + ":" + newKey;

            string licComment = "";
            if (daysAllowed == 1564)
            {
                licComment = licComment + "' Expiration Date: (always active)" + Environment.NewLine;
            }
            else
            {
                DateTime expirationDate = DateTime.Now.AddDays(daysAllowed);
                licComment = licComment + "' Expiration Date: " + expirationDate.ToShortDateString() + Environment.NewLine;
            }
            licComment = licComment + "' Maximum Device Mappings: " + devicesAllowed + Environment.NewLine;
            byte[] Bytes = regKey2.strToByteAy(regKey2._nonRestrictedMAC);
            string sResult = BitConverter.ToString(Bytes).Replace("-", string.Empty);
            if (macAdr.Equals(sResult))
            {
                licComment = licComment + "' This License Key is valid for any MAC Address." + Environment.NewLine;
            }
            else
            {
                licComment = licComment + "' PW generated lic key from MAC Address: " + macAdr + Environment.NewLine;
            }
            licComment = licComment + licKey + Environment.NewLine;

            return licKey;
        }
        // or the option to transfer stream over to plugin
        public Stream mxImageStreamFromFile(string imagePathAndFileName)
        {
            // Re-encodes the image in its own format, so the client receives the same format as
            // the file. Load errors are not caught here and reach the caller as a service fault.
            using (Image image = Image.FromFile(imagePathAndFileName))
            {
                // The stream is the caller's to read and close.
                MemoryStream memoryStream = new MemoryStream();
                // Save the image to the stream in its own format
                image.Save(memoryStream, image.RawFormat);
                // Ensure the memory stream points to the start of the data
                memoryStream.Position = 0;
                return memoryStream;
            }
        }

        /// <summary>
        /// Two modes share _bigString. A non-empty path loads the file, converts it to Base64 JPEG
        /// and returns the first block. An empty or null path returns the next slice starting at
        /// numBytesDone, a character offset the caller advances by each returned length. Example
        /// with 15000 chars: (path, 0) gives 0..6399, (null, 6400) gives 6400..12799, (null, 12800)
        /// gives the last 2200, and (null, 15000) gives "".
        /// </summary>
        public string mxImageFromFile(string imagePathAndFileName, int numBytesDone)
        {
            if (imagePathAndFileName != null && imagePathAndFileName.Length > 0)
            {
                mxWcfSrvrHost._xRelay.UpdateStatLine(3, "Image From File(" + imagePathAndFileName + ") to plugin.");

                Image img = Image.FromFile(imagePathAndFileName);

                // prepare the whole image as bigString to slice and dice as needed.
                _bigString = new StringBuilder();

                // Loading a new path replaces the whole buffer, so the offsets of any earlier
                // image stop applying.
                _bigString.Append(toBase64.ImageToBase64(img, System.Drawing.Imaging.ImageFormat.Jpeg));
                img.Dispose();

                // max length check, then do some slicing.
                if (_bigString.Length > _blockLimit)
                {
                    // need to slice only number of bytes allowed to be sent, _blockLimit
                    char[] destination = new char[_blockLimit];

                    _bigString.CopyTo(
                        0, // start at beginning of _bigString
                        destination, 0, // start at destination char[] at position zero
                        _blockLimit);

                    // image is larger than _blockLimit, will send set of this size back to plugin based on numBytesDone
                    mxWcfSrvrHost._xRelay.UpdateStatLine(4, "1. destination=" + destination.Length + " : _bigString.Length(" + _bigString.Length + ") - numBytesDone(" + numBytesDone + ") >? _blockLimit(" + _blockLimit + ")");
                    return new string(destination);
                }
                // The whole string fits in one block; with numBytesDone of 0 a 5000-char string is
                // returned as all 5000 characters.
                char[] destination2 = new char[_bigString.Length];

                _bigString.CopyTo(
                    numBytesDone,
                    destination2, 0, // start at destination char[] at position zero
                    _bigString.Length); // end of string

                mxWcfSrvrHost._xRelay.UpdateStatLine(4, "1. destination=" + destination2.Length + " : _bigString.Length(" + _bigString.Length + ") - numBytesDone(" + numBytesDone + ") >? _blockLimit(" + _blockLimit + ")");
                return new string(destination2);
            }

            // Strictly greater: with exactly 6400 characters left this branch is skipped and the
            // next one returns the same 6400 as the tail.
            if (_bigString.Length - numBytesDone > _blockLimit)
            {
                // need to slice only number of bytes allowed to be sent, _blockLimit
                char[] destination = new char[_blockLimit];

                _bigString.CopyTo(
                    numBytesDone, // send to next block on each call to mxImageFromFile
                    destination, 0, // start at destination char[] at position zero
                    _blockLimit);

                // image is larger than _blockLimit, will send set of this size back to plugin based on numBytesDone
                mxWcfSrvrHost._xRelay.UpdateStatLine(4, "destination=" + destination.Length + " : _bigString.Length(" + _bigString.Length + ") - numBytesDone(" + numBytesDone + ") >? _blockLimit(" + _blockLimit + ")");
                return new string(destination);
            }
            // Returns whatever is left, from numBytesDone to the end, so the final block can be
            // shorter than _blockLimit.
            if (_bigString.Length - numBytesDone > 0)
            {
                char[] destination = new char[_bigString.Length - numBytesDone];

                _bigString.CopyTo(
                    numBytesDone, // send to next block on each call to mxImageFromFile
                    destination, 0, // start at destination char[] at position zero
                    _bigString.Length - numBytesDone); // use exactly what is left, 

                mxWcfSrvrHost._xRelay.UpdateStatLine(4, "destination=" + destination.Length + " : _bigString.Length(" + _bigString.Length + ") - numBytesDone(" + numBytesDone + ") >? _blockLimit(" + _blockLimit + ")");
                return new string(destination);
            }
            // An empty string marks the end of the data. It is also returned when nothing was ever
            // loaded or numBytesDone is past the end, because both differences above are then zero
            // or negative.
            return "";
        }

        public string HiThere()
        {
            return "(This msg from im-acx Service Channel)";
        }
    }

    /// <summary>
    /// Static lifecycle controller for the one ServiceHost; _wcfServiceState moves from off to
    /// starting to on, and back to off when stopped or after any caught failure.
    /// </summary>
    public class mxWcfSrvrHost
    {
        private const int slp_900 = 900;
        private const int slp_1000 = 1000;
        private const int slp_3000 = 3000;

        public const int _wcfServiceIsOff = 0;
        public const int _wcfServiceIsStarting = 1;
        public const int _wcfServiceIsOn = 2;

        /// <summary>
        /// Shared status sink used by both classes; it must be set before runMxWcfSrvrHostThread or
        /// any service call runs.
        /// </summary>
        public static MXPBridge.XRelay _xRelay;
        private static Thread _listening_thread = null;
        public static int _wcfServiceState = _wcfServiceIsOff;
        /// <summary>
        /// True while runMxWcfSrvrHost is executing; cleared on exit after a normal close and after
        /// every caught exception.
        /// </summary>
        public static bool _runMxWcfSrvrHost_isActive;
        private static ServiceHost _host;

        /// <summary>
        /// Setting the state to off ends the poll loop in runMxWcfSrvrHost, which then closes the
        /// host. The 900 ms sleep gives that loop a chance to see the change before the thread is
        /// aborted.
        /// </summary>
        public static void stopMxWcfSrvrHostThread()
        {
            _xRelay.UpdateStatus(slp_900, "WCF_OFF");
            _xRelay.UpdateStatLine(3, "Service Channel \"Stopped\"... " + System.Environment.NewLine);
            _wcfServiceState = _wcfServiceIsOff;

            Thread.Sleep(slp_900);
            if (_listening_thread != null)
            {
                _listening_thread.Abort();
                _listening_thread = null;
            }
        }

        /// <summary>
        /// Does nothing and returns true unless the state is off, so repeated calls never start a
        /// second host. The state becomes starting before the thread is created, so a call made
        /// during startup also returns early. True only means the thread started; whether the host
        /// opened is reported through _xRelay.
        /// </summary>
        public static bool runMxWcfSrvrHostThread()
        {
            if (_wcfServiceState != _wcfServiceIsOff)
            {
                return true;
            }
            _xRelay.UpdateStatus(slp_900, "WCF_Starting");
            _xRelay.UpdateStatLine(1, "Service Channel \"Starting\" (port:" + _xRelay.thread_getStr(27) + ")... ");
            _wcfServiceState = _wcfServiceIsStarting;
            if (_listening_thread != null && _wcfServiceState == _wcfServiceIsOn)
            {
                return true;
            }
            _listening_thread = new System.Threading.Thread(new ThreadStart(runMxWcfSrvrHost));
            if (_listening_thread != null)
            {
                _listening_thread.Start();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only reports the fault; _wcfServiceState is left unchanged.
        /// </summary>
        static void myHost_Faulted(object sender, EventArgs e)
        {
            _xRelay.UpdateStatus(3, "**** Service Channel Faulted");
        }

        public static void runMxWcfSrvrHost()
        {
            _xRelay.UpdateStatus(slp_900, "01");

            _runMxWcfSrvrHost_isActive = true;
            try
            {
                if (_xRelay == null) { MessageBox.Show("runMxWcfSrvrHost() Error: (_xRelay == null)", "Internal Error"); }
                _xRelay.UpdateStatus(slp_900, "02");

                // Create a ServiceHost for the mxWcfServer type and provide the base addresses.
                using (_host = new ServiceHost(typeof(mxWcfServer),
                    new Uri("http://localhost:" + _xRelay.thread_getStr(27)),
                    new Uri("net.pipe://localhost")))
                {
                    _host.Faulted += new EventHandler(myHost_Faulted);

                    _xRelay.UpdateStatus(slp_900, "03");
                    // Add a service endpoint on the connected host via basic http binding.
                    _host.AddServiceEndpoint(typeof(IWcfServer), new BasicHttpBinding(), "mxServer");

                    _xRelay.UpdateStatus(slp_900, "04");
                    // Add a service endpoint on the connected pipe
                    _host.AddServiceEndpoint(typeof(IWcfServer), new NetNamedPipeBinding(), "PipeMxServer");

                    _xRelay.UpdateStatus(slp_900, "05");
                    // An exception from Open that no specific catch below matches reaches the
                    // general catch with the state still starting, and is reported as "While
                    // Starting".
                    _host.Open();

                    _xRelay.UpdateStatus(slp_900, "WCF_Ready");
                    _xRelay.UpdateStatLine(1, "Service Channel \"Ready\"... ");

                    _wcfServiceState = _wcfServiceIsOn;

                    // Ends only when another thread sets the state to something other than on,
                    // normally stopMxWcfSrvrHostThread; the delay before noticing is at most about
                    // one second.
                    while (_wcfServiceState == _wcfServiceIsOn)
                    {
                        Thread.Sleep(slp_1000);
                    }

                    _xRelay.UpdateStatus(slp_900, "WCF_Stopping");
                    _xRelay.UpdateStatLine(1, "Service Channel \"Stopping\"... ");

                    // Closing a faulted host throws CommunicationObjectFaultedException, and a
                    // slow close can throw TimeoutException; both land in the catches below and
                    // leave the state off.
                    _host.Close();

                    _xRelay.UpdateStatus(slp_900, "Closed");
                }

            }

            catch (System.ObjectDisposedException ex)
            {
                // Each catch waits 3 s before setting the state to off. Until then
                // runMxWcfSrvrHostThread still sees a non-off state and returns true without
                // starting anything.
                Thread.Sleep(slp_3000);
                _xRelay.UpdateStatus(slp_900, "WCF_OFF");
                _xRelay.UpdateStatLine(1, "Service Channel \"Off\"... " + System.Environment.NewLine);
                _wcfServiceState = _wcfServiceIsOff;
                _xRelay.UpdateStatLine(1, "Service Channel ObjectDisposedException: " + ex.Message + System.Environment.NewLine);
            }
            catch (System.InvalidOperationException ex)
            {
                Thread.Sleep(slp_3000);
                _xRelay.UpdateStatus(slp_900, "WCF_OFF");
                _xRelay.UpdateStatLine(1, "Service Channel \"Off\"... " + System.Environment.NewLine);
                _wcfServiceState = _wcfServiceIsOff;
                _xRelay.UpdateStatLine(1, "Service Channel InvalidOperationException: " + ex.Message + System.Environment.NewLine);
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException ex)
            {
                Thread.Sleep(slp_3000);
                _xRelay.UpdateStatus(slp_900, "WCF_OFF");
                _xRelay.UpdateStatLine(1, "Service Channel \"Off\"... " + System.Environment.NewLine);
                _wcfServiceState = _wcfServiceIsOff;
                _xRelay.UpdateStatLine(1, "Service Channel CommunicationObjectFaultedException: " + ex.Message + System.Environment.NewLine);
            }
            catch (System.TimeoutException ex)
            {
                Thread.Sleep(slp_3000);
                _xRelay.UpdateStatus(slp_900, "WCF_OFF");
                _xRelay.UpdateStatLine(1, "Service Channel \"Off\"... " + System.Environment.NewLine);
                _wcfServiceState = _wcfServiceIsOff;
                _xRelay.UpdateStatLine(1, "Service Channel TimeoutException: " + ex.Message + System.Environment.NewLine);
            }
            catch (System.Exception ex)
            {
                // Reports which phase failed from the state at that moment; every branch ends with
                // the state off, so a later start call can open a new host.
                if (_wcfServiceState == _wcfServiceIsStarting)
                {
                    Thread.Sleep(slp_3000);
                    _xRelay.UpdateStatus(slp_900, "WCF_OFF");
                    _xRelay.UpdateStatLine(1, "Service Channel \"Off\"... " + System.Environment.NewLine);
                    _wcfServiceState = _wcfServiceIsOff;
                    _xRelay.UpdateStatLine(1, "While Starting: Service Channel Exception: " + ex.Message + System.Environment.NewLine);
                }
                else if (_wcfServiceState == _wcfServiceIsOn)
                {
                    Thread.Sleep(slp_3000);
                    _xRelay.UpdateStatus(slp_900, "WCF_OFF");
                    _xRelay.UpdateStatLine(1, "Service Channel \"Off\"... " + System.Environment.NewLine);
                    _wcfServiceState = _wcfServiceIsOff;
                    _xRelay.UpdateStatLine(1, "While Started: Service Channel Exception: " + ex.Message + System.Environment.NewLine);
                }
                else if (_wcfServiceState == _wcfServiceIsOff)
                {
                    Thread.Sleep(slp_3000);
                    _xRelay.UpdateStatus(slp_900, "WCF_OFF");
                    _xRelay.UpdateStatLine(1, "Service Channel \"Off\"... " + System.Environment.NewLine);
                    _xRelay.UpdateStatLine(1, "While Off: Service Channel Exception: " + ex.Message + System.Environment.NewLine);
                    _wcfServiceState = _wcfServiceIsOff;
                }
            }

            // Reached after a normal close and after any caught exception.
            _runMxWcfSrvrHost_isActive = false;
        }
    }
}
