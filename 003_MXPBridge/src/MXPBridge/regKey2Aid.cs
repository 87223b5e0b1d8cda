/*
 * Writes the MAC address and description of each network adapter to the console or to a redirect
 * file, checks whether a given MAC address belongs to this machine, and opens and closes that
 * redirect file. The static _streamWritr set by openRedirectOutputTo routes do_MAC_ADDR_Output
 * into the file until closeRedirectOutputTo closes it, so the open must succeed before the close
 * is called.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Net.NetworkInformation;   // For MAC_ADDR

using K83Rqrd2023Aug4;

namespace MXPBridge
{
    public class regKey2Aid
    {
        static string _altFileOutName = "";
        static FileStream _fs = null;
        public static StreamWriter _streamWritr = null;

        public static void MessageBoxCP_Show(string text, string caption)
        {
            MessageBoxCP.Show(text, caption);
        }

        public static void do_MAC_ADDR_Output()
        {
            foreach (NetworkInterface moDisk in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Bare upper-case hex digits, so a caller of found_MAC_ADDR must pass the address
                // the same way. Adapters without a MAC address are skipped.
                string macAddr = moDisk.GetPhysicalAddress().ToString();
                if (macAddr.Length == 0) continue;
                if (_streamWritr == null)
                    System.Console.WriteLine(macAddr + " : " + moDisk.Description);
                else
                    _streamWritr.WriteLine(macAddr + " : " + moDisk.Description);
            }
        }

        /// <summary>
        /// The comparison is exact and case-sensitive, so a lower-case or dash-separated address
        /// never matches.
        /// </summary>
        public static bool found_MAC_ADDR(string macAddr)
        {
            foreach (NetworkInterface moDisk in NetworkInterface.GetAllNetworkInterfaces())
            {
                string aMacAddr = moDisk.GetPhysicalAddress().ToString();
                if (aMacAddr.Length > 0 && macAddr.Equals(aMacAddr))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool openRedirectOutputTo(string altFileOutName)
        {
            return openRedirectOutputTo(altFileOutName, false);
        }
        
        /// <summary>
        /// With forceNew, an existing file is deleted first; otherwise text is appended to it, and
        /// a missing file is created. Any failure resets the statics and returns false.
        /// </summary>
        public static bool openRedirectOutputTo(string altFileOutName, bool forceNew)
        {
            try
            {
                _altFileOutName = altFileOutName;
                if ((forceNew == true) && (System.IO.File.Exists(_altFileOutName) == true))
                {
                    System.IO.File.Delete(_altFileOutName);
                }
                if (System.IO.File.Exists(_altFileOutName) == true)
                {
                    _fs = new FileStream(_altFileOutName, FileMode.Append);
                }
                else
                {
                    _fs = new FileStream(_altFileOutName, FileMode.CreateNew);
                }
            }
            catch
            {
                _altFileOutName = "";
                _fs = null;
                _streamWritr = null;
                return false;
            }
            // The writer is not auto-flushed, so text can reach the file only when
            // closeRedirectOutputTo runs.
            _streamWritr = new StreamWriter(_fs, EncodingUtil._writer_streamEncoding);  
            return true;
        }

        /// <summary>
        /// Requires a successful open beforehand. The writer closes before the file stream, and the
        /// file name is kept.
        /// </summary>
        public static void closeRedirectOutputTo()
        {
            _streamWritr.Close();
            _fs.Close();
            _fs = null;
            _streamWritr = null;
        }
    }
}
