using System;
using System.IO;
using Microsoft.Win32;
using System.Management;   // For MAC_ADDR

using K83Rqrd2023Aug4;

namespace MXPBridge
{
    public class regKey2Aid
    {
        static string _altFileOutName = "";
        static FileStream _fs = null;
        public static StreamWriter _streamWritr = null;

        /// <summary>
        /// Shared static fields: concurrent callers would overwrite each other's query and
        /// searcher.
        /// </summary>
        static ManagementObjectSearcher mosDisks;
        static string wqlQuery;

        public static void MessageBoxCP_Show(string text, string caption)
        {
            MessageBoxCP.Show(text, caption);
        }

        public static void do_MAC_ADDR_Output()
        {
            wqlQuery = "SELECT MACAddress, Caption FROM Win32_NetworkAdapterConfiguration where MACAddress IS NOT NULL";
            mosDisks = new ManagementObjectSearcher(wqlQuery);

            foreach (ManagementObject moDisk in mosDisks.Get())
            {
                // Colons are removed, so a caller of found_MAC_ADDR must pass the address as bare
                // hex digits in the same letter case.
                string macAddr = moDisk["MACAddress"].ToString().Replace(":", "");
                // Output goes to the console unless openRedirectOutputTo has set up a file writer.
                if (_streamWritr == null)
                    System.Console.WriteLine(macAddr + " : " + moDisk["Caption"].ToString());
                else
                    _streamWritr.WriteLine(macAddr + " : " + moDisk["Caption"].ToString());
            }
        }

        public static bool found_MAC_ADDR(string macAddr)
        {
            wqlQuery = "SELECT MACAddress FROM Win32_NetworkAdapterConfiguration where MACAddress IS NOT NULL";
            mosDisks = new ManagementObjectSearcher(wqlQuery);

            foreach (ManagementObject moDisk in mosDisks.Get())
            {
                string aMacAddr = moDisk["MACAddress"].ToString().Replace(":", "");
                if (macAddr.Equals(aMacAddr))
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
        
        public static bool openRedirectOutputTo(string altFileOutName, bool forceNew)
        {
            try
            {
                _altFileOutName = altFileOutName;
                // With forceNew the old file is deleted first, so output starts empty; without it,
                // existing files are appended to.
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
                    // CreateNew fails if the file appears between the check and the open; the
                    // catch then resets all redirect state and returns false.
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
            // The writer is created outside the try, so an error here is not turned into a false
            // return.
            _streamWritr = new StreamWriter(_fs, EncodingUtil._writer_streamEncoding);  
            return true;
        }

        public static void closeRedirectOutputTo()
        {
            // Expects a prior successful open; both fields are reset to null so output goes back
            // to the console.
            _streamWritr.Close();
            _fs.Close();
            _fs = null;
            _streamWritr = null;
        }
    }
}
