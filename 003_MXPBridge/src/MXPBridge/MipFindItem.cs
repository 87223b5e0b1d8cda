/*
 * Finds a camera in an XML device list and maps it to a VideoOS platform Item, and also builds a
 * flat list of every camera Item in the platform configuration. The XML search scans the "name"
 * attribute of each camera's child nodes and stops at the first camera that matches. It then
 * resolves that camera node by its "guid" attribute, its "name" attribute, or both in turn,
 * through a depth-first walk of the configuration tree. The ref counters carry across calls, and
 * Program._devicesAllowed caps how many nodes get tested. The camera list flattens folders and can
 * drop repeated ObjectIds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ServiceModel;
using System.Xml;
using VideoOS.Platform;
using VideoOS.Platform.Util;
using VideoOS.Platform.Messaging;

namespace MXPBridge
{
    internal class MipFindItem
    {
        /// <summary>
        /// Match modes for findItemOfType and traverseTryingToFindItem; the XML search also uses
        /// _matchTestBothGuidAndFullName to try the GUID first and then the full name.
        /// </summary>
        public const int _matchPartialName = 0;
        public const int _matchFullName = 1;
        public const int _matchGuid = 2;
        public const int _matchTestBothGuidAndFullName = 3;
        public const bool _device_BY_SUB_STR = true;
        public const bool _device_BY_WHOLE_STR = false;
        /// <summary>
        /// Shared static setting that callers can pass as findBySubstr; true means a substring
        /// match (keyWordFound_NoExtraDigits) and false means a whole-name match that ignores case.
        /// </summary>
        public static bool _deviceFindMode = _device_BY_WHOLE_STR;     // desired default mode

        /// <summary>
        /// Walks lowNode and its following siblings, and only looks inside nodes named
        /// "TcpCameras". It returns on the first camera node that has a matching child, even if
        /// resolving it gives null, so later cameras are never tried.
        /// </summary>
        public VideoOS.Platform.Item fndCamByNodDvcCamGuidOrFullNam(XmlNode lowNode, string substr, bool findBySubstr, int matchGuidOrFullName, ref bool devMatches, ref Int32 devicesTested, ref Int32 devicesNotTested, ref string _returnMsg)
        {
            devMatches = false;

            while (lowNode != null)
            {
                if (lowNode.Name.Equals("TcpCameras"))
                {
                    for (XmlNode cameraNode = lowNode.FirstChild; cameraNode != null; cameraNode = cameraNode.NextSibling)
                    {
                        XmlNode innerNode = cameraNode.FirstChild;
                        // Reset for each camera so that a camera whose children were all skipped
                        // by the device cap counts as no match.
                        devMatches = false;
                        while (innerNode != null)
                        {
                            // Once the running total reaches the cap, each further child node only
                            // raises devicesNotTested, and no camera after that point can match.
                            if (devicesTested >= Program._devicesAllowed)
                                devicesNotTested++;
                            else
                            {
                                devicesTested++;
                                string cameraName = innerNode.Attributes.GetNamedItem("name").Value;
                                if (findBySubstr)
                                    devMatches = keyWordFound_NoExtraDigits(cameraName, substr);
                                else
                                    devMatches = cameraName.ToUpper().Equals(substr.ToUpper());
                                if (devMatches)
                                    break;
                            }
                            innerNode = innerNode.NextSibling;
                        }


                        if (devMatches)
                        {
                            // at this point, we know that there are cameras devMatching the criteria of the search
                            // now see if the criteria met by GUID or FullName
                            VideoOS.Platform.Item devItem = null;
                            if (matchGuidOrFullName == _matchGuid || matchGuidOrFullName == _matchTestBothGuidAndFullName)
                            {
                                try
                                {
                                    string camGuid = cameraNode.Attributes.GetNamedItem("guid").Value;
                                    // The failure text is set before the lookup, and
                                    // findItemOfType replaces it with a found or not-found
                                    // message. If reading the attribute throws, _returnMsg is left
                                    // as it was.
                                    _returnMsg = "FD_FailedFindCamGuid(" + camGuid + ")";
                                    devItem = findItemOfType(_matchGuid, camGuid, VideoOS.Platform.Kind.Camera, ref _returnMsg);
                                }
                                catch (System.Exception)
                                {
                                    devItem = null;
                                }
                            }

                            // Fallback when the GUID step was not requested, threw, or found
                            // nothing. In _matchPartialName mode neither step runs, so the result
                            // is null.
                            if (devItem == null)
                            {
                                if (matchGuidOrFullName == _matchFullName || matchGuidOrFullName == _matchTestBothGuidAndFullName)
                                {
                                    string camFullName = cameraNode.Attributes.GetNamedItem("name").Value;
                                    _returnMsg = "FD_FailedFindCamFullCameraName(" + camFullName + ")";
                                    devItem = findItemOfType(_matchFullName, camFullName, VideoOS.Platform.Kind.Camera, ref _returnMsg);
                                }
                            }

                            return devItem;
                        }
                    }
                }
                lowNode = lowNode.NextSibling;
            }
            return null;
        }


        /// <summary>
        /// Looks only at the first case-insensitive occurrence. For "CAM_1" in "CAM_10", start is 0
        /// and the next character is '0', so the result is false. In "CAM_1 Lobby" the next
        /// character is a space, so it is true. In "CAM_12 CAM_1" it is false, because the second
        /// occurrence is never checked.
        /// </summary>
        public bool keyWordFound_NoExtraDigits(string searchIn, string searchFor)
        {
            int start = searchIn.ToUpper().IndexOf(searchFor.ToUpper());
            if (start < 0)
                return false;
            if (start + searchFor.Length == searchIn.Length)
                return true;

            //we may have found "CAM_1" when looking for "CAM_10" so now check if there is any other 
            // digits starting at start+searchFor.Length
            string test = searchIn.Substring(start + searchFor.Length, 1);

            // if we don't have another digit, then the previous match doesn't matter 
            return (test.CompareTo("0") < 0 || test.CompareTo("9") > 0);
        }

        /// <summary>
        /// Takes the top-level items of the given kind from the SystemDefined hierarchy and
        /// searches each subtree in order, stopping at the first hit. _matchTestBothGuidAndFullName
        /// has no message branch here, so it leaves _returnMsg unchanged.
        /// </summary>
        public VideoOS.Platform.Item findItemOfType(int matchType, string substr, Guid guidKind, ref string _returnMsg)
        {
            List<Item> items = VideoOS.Platform.Configuration.Instance.GetItemsByKind(guidKind, VideoOS.Platform.ItemHierarchy.SystemDefined);
            VideoOS.Platform.Item f_ItemFnd = null;

            foreach (VideoOS.Platform.Item maybeTheItem in items)
            {
                f_ItemFnd = traverseTryingToFindItem(matchType, maybeTheItem, substr, guidKind);
                if (f_ItemFnd != null)
                    break;
            }

            if (f_ItemFnd != null)
            {
                if (matchType == _matchFullName)
                    _returnMsg = "FD_FoundCamFullName(" + substr + ")";
                else if (matchType == MipFindItem._matchPartialName)
                    _returnMsg = "FD_FoundCamPartialName(" + substr + ")";
                else if (matchType == _matchGuid)
                    _returnMsg = "FD_FoundCamGuid(" + substr + ")";
            }
            else
            {
                if (matchType == _matchFullName)
                    _returnMsg = "FD_NotFindFullName(" + substr + ")";
                else if (matchType == MipFindItem._matchPartialName)
                    _returnMsg = "FD_NotFindPartialName(" + substr + ")";
                else if (matchType == _matchGuid)
                    _returnMsg = "FD_NotFindGuid(" + substr + ")";
            }
            return f_ItemFnd;
        }

        /// <summary>
        /// Searches in post-order: descendants are checked before the item itself, so a matching
        /// child is returned ahead of a matching parent.
        /// </summary>
        public VideoOS.Platform.Item traverseTryingToFindItem(int matchType, VideoOS.Platform.Item maybeTheItem, string substr, Guid guidKind)
        {
            VideoOS.Platform.Item retFndCamera = null;

            // Any value other than No is expanded, so children are fetched even when the platform
            // is unsure whether there are any.
            if (maybeTheItem.HasChildren != VideoOS.Platform.HasChildren.No)
            {
                List<VideoOS.Platform.Item> PossibleItems = maybeTheItem.GetChildren();
                foreach (VideoOS.Platform.Item maybeAlso in PossibleItems)
                {
                    retFndCamera = traverseTryingToFindItem(matchType, maybeAlso, substr, guidKind);
                    if (retFndCamera != null)
                        return retFndCamera;
                }
            }

            if (matchType == _matchFullName)
            {
                if (maybeTheItem.Name.ToUpper().Equals(substr.ToUpper()))
                    return maybeTheItem;
            }
            else if (matchType == _matchPartialName)
            {
                if (keyWordFound_NoExtraDigits(maybeTheItem.Name, substr))
                    return maybeTheItem;
            }
            else if (matchType == _matchGuid)
            {
                // The GUID is compared as text, ignoring case, so substr must use the same
                // hyphenated layout that Guid.ToString() produces.
                string s = maybeTheItem.FQID.ObjectId.ToString();
                if (String.Compare(s, (substr), true) == 0)
                    return maybeTheItem;
            }

            return null;
        }

        /// <summary>
        /// Convenience overload that always removes duplicates.
        /// </summary>
        public List<Item> getCameraItemsList()
        {
            bool removeDuplicates = true;
            return getCameraItemsList(removeDuplicates);
        }
        public static List<Item> getCameraItemsList(bool removeDuplicates)
        {
            // Returns an empty list when the platform configuration is not set up, rather than
            // failing.
            if (VideoOS.Platform.Configuration.Instance == null)
                return new List<Item>();

            // GetItemsByKind returns tree nodes such as servers and folders; FindAllCameras
            // flattens them into leaf cameras.
            List<Item> cameraItems = VideoOS.Platform.Configuration.Instance.GetItemsByKind(Kind.Camera);
            List<Item> returnList = FindAllCameras(cameraItems);

            if (removeDuplicates)
            {
                List<Item> removedDuplicateList = RemoveDuplicates(returnList);
                return removedDuplicateList;
            }
            else
            {
                return returnList;
            }
        }


        /// <summary>
        /// Keeps non-folder items only when their kind is Camera. It recurses into folder items of
        /// kind Server, Camera or Folder and skips folder items of any other kind.
        /// </summary>
        private static List<Item> FindAllCameras(List<Item> folders)
        {
            List<Item> cameras = new List<Item>();
            foreach (Item folder in folders)
            {
                if (folder.FQID.FolderType == FolderType.No)
                {
                    if (folder.FQID.Kind == Kind.Camera)
                    {
                        cameras.Add(folder);
                    }
                }
                else
                {
                    if (folder.FQID.Kind == Kind.Server || folder.FQID.Kind == Kind.Camera || folder.FQID.Kind == Kind.Folder)
                    {
                        cameras.AddRange(FindAllCameras(folder.GetChildren()));
                    }
                }
            }
            return cameras;
        }
        /// <summary>
        /// Keeps the first Item seen for each ObjectId and preserves the input order, since the
        /// same camera can appear under several folders.
        /// </summary>
        private static List<Item> RemoveDuplicates(List<Item> list)
        {
            Hashtable fnds = new Hashtable();
            List<Item> returnList = new List<Item>();
            foreach (Item item in list)
            {
                // Hashtable returns null for a key it does not hold, so a null here means this
                // ObjectId has not been added yet.
                if (fnds[item.FQID.ObjectId] == null)
                {
                    fnds[item.FQID.ObjectId] = "AllReadyAdded";
                    returnList.Add(item);
                }
            }
            return returnList;
        }
    }
}
