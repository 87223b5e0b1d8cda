/*
 * Looks up platform camera items in two ways: by walking an XML tree for a device whose name
 * matches a search string, then resolving that device's parent camera node in the platform
 * configuration; and by listing every camera reachable from the configuration roots. The XML walk
 * passes the camera node's guid or name to findItemOfType. That method runs a depth-first search
 * through traverseTryingToFindItem, whose partial-name test reuses keyWordFound_NoExtraDigits. The
 * listing path recurses through server and folder items and can drop repeated ObjectIds. Status
 * tags go back to the caller through the ref _returnMsg string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Xml;

using VideoOS.Platform.Data;
using VideoOS.Platform.UI;
using VideoOS.Platform;
using VideoOS.Platform.Login;
using VideoOS.Platform.SDK;
using VideoOS.Platform.SDK.UI;
using VideoOS.Platform.SDK.UI.LoginDialog;
using VideoOS.Platform.Util;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.ConfigurationItems;
using VideoOS.Platform.Background;
using System.Windows.Forms;
using VideoOS.Platform.Client;

namespace MXPBridge
{
    class MipFindItem
    {
        /// <summary>
        /// Match modes for findItemOfType and traverseTryingToFindItem. Mode 3 is acted on only by
        /// fndCamByNodDvcCamGuidOrFullNam, which tries the guid first and then the full name.
        /// Passed straight to the finder methods, mode 3 matches nothing and sets no message.
        /// </summary>
        public const Int32 _matchPartialName = 0;
        public const Int32 _matchFullName = 1;
        public const Int32 _matchGuid = 2;
        public const Int32 _matchTestBothGuidAndFullName = 3;

        public const Boolean _device_BY_SUB_STR = true;    public const Boolean _device_BY_WHOLE_STR = false;

        public static Boolean _deviceFindMode = _device_BY_WHOLE_STR;  // default - exact string name matching
        /// <summary>Finds the camera by node, device, and camera guid.</summary>
        /// <param name="lowNode">The low node.</param>
        /// <param name="substr">The substr.</param>
        /// <param name="findBySubstr">if set to <c>true</c> [find by substring].</param>
        /// <param name="matchGuidOrFullName">Which camera match to try: guid, full name or both.</param>
        public VideoOS.Platform.Item fndCamByNodDvcCamGuidOrFullNam(XmlNode lowNode, string substr, bool findBySubstr, int matchGuidOrFullName, ref bool devMatches, ref int devicesTested, ref int devicesNotTested, ref string _returnMsg)
        {  
            // A null return always comes with devMatches false, because a true value returns from
            // inside the loop.
            devMatches = false;
            // Walks lowNode and its following siblings and searches only those named "TcpCameras".
            // Each child of such a node is treated as a camera node, and each grandchild as a
            // device node.
            while (lowNode != null)
            {
                if (lowNode.Name.Equals("TcpCameras"))
                {
                    XmlNode lowCamera = lowNode.FirstChild;
                    while (lowCamera != null)
                    {
                        XmlNode lowDevice = lowCamera.FirstChild;
                        // we found the camera item, find it's brothers
                        devMatches = false;
                        while (lowDevice != null)
                        {
                            // The device cap carries across calls through the ref counters. Once
                            // devicesTested reaches Program._devicesAllowed, every further device
                            // only increments devicesNotTested and is never compared, so the
                            // result can be null even when a later device would match.
                            if (devicesTested >= Program._devicesAllowed)
                            {
                                ++devicesNotTested;
                            }
                            else
                            {
                                ++devicesTested;
                                // Each device node needs a "name" attribute. GetNamedItem returns
                                // null when it is missing, and the resulting exception is not
                                // caught here.
                                String foundStr = lowDevice.Attributes.GetNamedItem("name").Value;


                                // To check string names
                                if (findBySubstr)
                                {
                                    // Substring mode rejects a match followed by a digit.
                                    // Searching "Door1" matches "Door1" and "door1 west" but not
                                    // "Door12".
                                    devMatches = keyWordFound_NoExtraDigits(foundStr,substr);
                                }
                                else
                                {
                                    // Whole-name mode compares case-insensitively by upper-casing
                                    // both sides.
                                    devMatches = foundStr.ToUpper().Equals(substr.ToUpper());
                                }
                                if (devMatches)
                                {
                                    break;
                                }
                            }
                            lowDevice = lowDevice.NextSibling;
                        }
                        // The first matching device ends the whole search. The method returns here
                        // even when neither lookup finds the camera, so later cameras with
                        // matching devices are never tried.
                        if (devMatches)
                        {
                            VideoOS.Platform.Item retVidOSItm = null;
                            if (matchGuidOrFullName == _matchGuid || matchGuidOrFullName == _matchTestBothGuidAndFullName)
                            {
                                try
                                {
                                    // The guid is read from the camera node, the parent of the
                                    // matching device, not from the device itself. A missing
                                    // attribute or a throwing lookup lands in the catch below and
                                    // leaves the result null.
                                    String foundCamGuid = lowCamera.Attributes.GetNamedItem("guid").Value;
                                    // This failure tag is preset; findItemOfType replaces it with
                                    // its own found or not-found tag when it runs to completion.
                                    _returnMsg = "FD_FailedFindCamGuid" + "(" + foundCamGuid + ")";
                                    retVidOSItm = findItemOfType(_matchGuid, foundCamGuid, VideoOS.Platform.Kind.Camera, ref _returnMsg);
                                }
                                catch
                                {
                                    retVidOSItm = null;
                                }
                            }

                            // In mode 3 the full-name lookup runs only when the guid lookup
                            // returned null or threw.
                            if (retVidOSItm == null)
                            {
                                if (matchGuidOrFullName == _matchFullName || matchGuidOrFullName == _matchTestBothGuidAndFullName)
                                {
                                    String foundCamFullNam = lowCamera.Attributes.GetNamedItem("name").Value;
                                    _returnMsg = "FD_FailedFindCamFullCameraName" + "(" + foundCamFullNam + ")";
                                    retVidOSItm = findItemOfType(_matchFullName, foundCamFullNam, VideoOS.Platform.Kind.Camera, ref _returnMsg);
                                }
                            }
                            return retVidOSItm;
                        }

                        lowCamera = lowCamera.NextSibling;
                    }
                }
                lowNode = lowNode.NextSibling;
            }

            return null;
        }

        /// <summary>
        /// Case-insensitive test that searchFor occurs in searchIn and is not immediately followed
        /// by a digit. Only the first occurrence is checked, so searching "Cam12 Cam1" for "Cam1"
        /// gives false. The next character is compared as a one-character string against "0" and
        /// "9".
        /// </summary>
        public Boolean keyWordFound_NoExtraDigits(String searchIn, String searchFor)
        {
            Int32 keyDx = searchIn.ToUpper().IndexOf(searchFor.ToUpper());

            if (keyDx < 0)
            {
                return false;
            }

            // if match is whole and the same length or no extra digits following, we each a match
            return ((keyDx + searchFor.Length == searchIn.Length) || (searchIn.Substring(keyDx + searchFor.Length, 1).CompareTo("0") < 0 || searchIn.Substring(keyDx + searchFor.Length, 1).CompareTo("9") > 0));
        }

        public VideoOS.Platform.Item findItemOfType(Int32 matchType, String substr, Guid guidKind, ref string _returnMsg)
        {
            // Roots come from the SystemDefined hierarchy for the given kind. Each root is
            // searched depth-first, and the first hit across all roots wins.
            List<VideoOS.Platform.Item> items = Configuration.Instance.GetItemsByKind(guidKind, VideoOS.Platform.ItemHierarchy.SystemDefined);
            VideoOS.Platform.Item retVal = null;
            foreach (VideoOS.Platform.Item item in items)
            {
                retVal = traverseTryingToFindItem(matchType, item, substr, guidKind);
                if (retVal != null)
                {
                    break;
                }
            }

            // The tag records the outcome and the search string; for example, a guid lookup that
            // finds nothing leaves "FD_NotFindGuid(<guid>)". For any other matchType the caller's
            // _returnMsg is left as it was.
            if (retVal != null)
            {
                if (matchType == _matchFullName)
                {
                    _returnMsg = "FD_FoundCamFullName" + "(" + substr + ")";
                }
                else if (matchType == _matchPartialName)
                {
                    _returnMsg = "FD_FoundCamPartialName" + "(" + substr + ")";
                }
                else if (matchType == _matchGuid)
                {
                     _returnMsg = "FD_FoundCamGuid" + "(" + substr + ")";
                }
            }
            else
            {
                if (matchType == _matchFullName)
                {
                    _returnMsg = "FD_NotFindFullName" + "(" + substr + ")";
                }
                else if (matchType == _matchPartialName)
                {
                    _returnMsg = "FD_NotFindPartialName" + "(" + substr + ")";
                }
                else if (matchType == _matchGuid)
                {
                    _returnMsg = "FD_NotFindGuid" + "(" + substr + ")";
                }
            }
            return retVal;
        }

        /// <summary>
        /// Depth-first search that tests children before the item itself, so a matching descendant
        /// wins over a matching ancestor. Any HasChildren value other than No triggers GetChildren.
        /// </summary>
        public VideoOS.Platform.Item traverseTryingToFindItem(Int32 matchType, VideoOS.Platform.Item maybeTheItem, String substr, Guid guidKind)
        {
            VideoOS.Platform.Item retVal = null;
            if (maybeTheItem.HasChildren != HasChildren.No)
            {
                List<VideoOS.Platform.Item> children = maybeTheItem.GetChildren();
                foreach (VideoOS.Platform.Item item in children)
                {
                    retVal = traverseTryingToFindItem(matchType, item, substr, guidKind);
                    if (retVal != null)
                    {
                        return retVal;
                    }
                }
            }

            if (matchType == _matchFullName)
            {
                if (maybeTheItem.Name.ToUpper().Equals(substr.ToUpper()))
                {
                    return maybeTheItem;
                }
            }
            else if (matchType == _matchPartialName)
            {
                if (keyWordFound_NoExtraDigits(maybeTheItem.Name, substr))
                {
                    return maybeTheItem;
                }
            }
            else if (matchType == _matchGuid)
            {
                // ObjectId.ToString() gives the hyphenated form without braces, so substr must use
                // that form. The true argument makes the comparison ignore case.
                String itmGuid = maybeTheItem.FQID.ObjectId.ToString();
                if (String.Compare(itmGuid, substr, true) == (Int32)0)
                {
                    return maybeTheItem;
                }
            }
            return null;
        }

        /// <summary>Gets the camera items list.</summary>
        public List<VideoOS.Platform.Item> getCameraItemsList()
        {
            // The parameterless overload always removes duplicates.
            Boolean removeDuplicates = true;
            return getCameraItemsList(removeDuplicates);
        }
        public static List<VideoOS.Platform.Item> getCameraItemsList(Boolean removeDuplicates)
        {
            // Without a loaded configuration, an empty list is returned rather than null.
            if (Configuration.Instance != null)
            {
                List<VideoOS.Platform.Item> folders = Configuration.Instance.GetItemsByKind(VideoOS.Platform.Kind.Camera);
                List<VideoOS.Platform.Item> l = FindAllCameras(folders);
                if (removeDuplicates)
                {
                    List<VideoOS.Platform.Item> allCameraSources = RemoveDuplicates(l);
                    return allCameraSources;
                }
                return l;
            }
            return new List<VideoOS.Platform.Item>();
        }

        /// <summary>Finds all cameras.</summary>
        private static List<VideoOS.Platform.Item> FindAllCameras(List<VideoOS.Platform.Item> folders)
        {
            List<VideoOS.Platform.Item> sources = new List<VideoOS.Platform.Item>();
            foreach (VideoOS.Platform.Item it in folders)
            {
                // Non-folder items are kept only when they are cameras. Folder items are descended
                // only when their kind is server, camera or folder, so other folder kinds and
                // everything under them are skipped.
                if (it.FQID.FolderType == VideoOS.Platform.FolderType.No)
                {
                    if (it.FQID.Kind == VideoOS.Platform.Kind.Camera)
                        sources.Add(it);
                }
                else
                {
                    if (it.FQID.Kind == VideoOS.Platform.Kind.Server || it.FQID.Kind == VideoOS.Platform.Kind.Camera || it.FQID.Kind == VideoOS.Platform.Kind.Folder)
                        sources.AddRange(FindAllCameras(it.GetChildren()));
                }
            }
            return sources;
        }

        /// <summary>Removes the duplicates.</summary>
        private static List<VideoOS.Platform.Item> RemoveDuplicates(List<VideoOS.Platform.Item> list)
        {
            // Keeps the first item seen for each ObjectId and preserves input order. The stored
            // string only serves as a non-null marker for the lookup.
            Hashtable ht = new Hashtable();  // keep track of already added cameras
            List<VideoOS.Platform.Item> myArr = new List<VideoOS.Platform.Item>();
            foreach (VideoOS.Platform.Item it in list)
            {
                if (ht[it.FQID.ObjectId] == null)
                {
                    ht[it.FQID.ObjectId] = "AllReadyAdded";
                    myArr.Add(it);
                }
            }
            return myArr;
        }

    }
}
