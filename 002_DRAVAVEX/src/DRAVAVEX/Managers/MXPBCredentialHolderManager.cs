/*
 * Keeps a cache of access-control credential holders loaded over the bridge TCP client, and serves
 * them by id and by name search. CredentialHolderStart waits for configuration and the listener,
 * connects if needed, and asks for the user list or reuses a reply it was given. It hands the
 * reply to processGetUsersResults, which splits it into backtick-separated records, builds holders
 * with name, role, picture and properties, caches them and fires a change event.
 * GetCredentialHolder reads the cache and, on a miss, requests that single user and parses the
 * reply the same way. A reader-writer lock guards the cache, and every path that fills it holds
 * the write lock while parsing. The file ends with small static classes that expose shared empty
 * sequences.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DRAVAVEX.Plugin;
using DRAVAVEX.Resources;
using VideoOS.Platform.AccessControl.Plugin;

namespace DRAVAVEX.Managers
{

    public class MXPBridgeCredentialHolderManager : VideoOS.Platform.AccessControl.Plugin.ACCredentialHolderManager
    {
        /// <summary>
        /// Field positions inside one backtick-split user record. Position 3 holds the picture
        /// reference and position 4 the deep link; the parser reads those two by literal number.
        /// </summary>
        public enum credIdx
        {
            id = 0,
            fname = 1,
            lname = 2
        }

        private DRAVAVEX.Plugin.ISystem _system;

        /// <summary>
        /// Always true.
        /// </summary>
        public override bool CredentialHolderImageOverrideEnabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Always true; SearchCredentialHolders below answers the searches.
        /// </summary>
        public override bool CredentialHolderSearchSupported
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// Guards _credentialCache. Writers are CredentialHolderStart and the miss path of
        /// GetCredentialHolder, which upgrades from its upgradeable read lock.
        /// </summary>
        private readonly System.Threading.ReaderWriterLockSlim _credentialCacheLock = new System.Threading.ReaderWriterLockSlim();

        /// <summary>
        /// Keyed by holder id. Dictionary.Add throws on a duplicate id, and processGetUsersResults
        /// catches that to skip the holder.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<System.String, ACCredentialHolder> _credentialCache = new System.Collections.Generic.Dictionary<System.String, ACCredentialHolder>();
        /// <summary>
        /// Static, so one list is shared by every instance. This list is what
        /// FireCredentialHoldersChanged receives, and the parser appends to it only after the cache
        /// add succeeds.
        /// </summary>
        private static System.Collections.Generic.List<ACCredentialHolder> _credentialList = new List<ACCredentialHolder>();

        /// <summary>
        /// The stored system supplies connection state and the configured address and port used for
        /// connecting and for picture requests.
        /// </summary>
        internal MXPBridgeCredentialHolderManager(DRAVAVEX.Plugin.ISystem system)
        {
            _system = system;
        }

        /// <summary>
        /// Runs a full load with no prior reply, so users come over TCP only when
        /// GetCredentialHolders_viaMXPB is set.
        /// </summary>
        public void Start()
        {
            LogFile.ACUtil_Log(1, "MXPBCredentialHolderManager", "Start(line1)");
            CredentialHolderStart(null);
        }

        /// <summary>
        /// A non-null alreadyHaveREQUSERS_results is parsed instead of a new request and forces the
        /// TCP branch even when GetCredentialHolders_viaMXPB is false.
        /// </summary>
        public void CredentialHolderStart(String alreadyHaveREQUSERS_results)
        {
            // PROTECTIVE CODE: Wait before executing this code
            System.DateTime errWait = System.DateTime.Now.AddSeconds(100);
            // Polls once a second while a configuration fetch is running or the listener is not
            // ready. After 100 seconds it stops waiting and carries on regardless.
            while ((MXPBridgeConfigurationManager._in_FetchConfig || 
							!MXPBridgeConfigurationManager._tcpListenerReady ||
							MXPBridgeConfigurationManager._in_FetchConfgMX)
						&& errWait > System.DateTime.Now) 
            {
                VideoOS.Platform.AccessControl.Plugin.ACUtil.Log(false, "MXPBridgeCredentialHolderManager", "*** Waiting to do CredentialHolderStart(" + 
									MXPBridgeConfigurationManager._in_FetchConfig + ", " + 
									!MXPBridgeConfigurationManager._tcpListenerReady + ", " +
									MXPBridgeConfigurationManager._in_FetchConfgMX +
                	") **********");
                System.Threading.Thread.Sleep(1000);
            }
			// END PROTECTIVE CODE

            _credentialCacheLock.EnterWriteLock();
						// Passed to the parser as attempt_crAy_credId, so afterwards it holds the
						// id field of the last record the parser reached.
						String errMsg= null;
            try
            {
                System.Collections.Generic.List<System.String> roles = new System.Collections.Generic.List<System.String> { "Admin" };
                
                // Five entries shared as a template. Index 4 is the manage-cardholder entry
                // matching the manageCardPropertyIdx argument of 4, and the parser overwrites
                // indices 2 and 3 for each holder.
                List<ACProperty> propertyAy = new List<ACProperty> {
                    new ACProperty(StringResources.Property_ValidFrom, System.DateTime.Now.ToShortDateString()),
                    new ACProperty(StringResources.Property_ValidTo, StringResources.PropertyValue_NotSet),
                    new ACProperty(StringResources.Property_CardNr, "00001"),
                    new ACProperty(StringResources.Property_Card, "2342178901"),
                    new ACProperty("Manage cardholder", "http://www.google.com")
                };
                
                roles = new System.Collections.Generic.List<System.String> { "Staff" };

                VideoOS.Platform.AccessControl.Plugin.ACUtil.Log(false, "MXPBridgeCredentialHolderManager", "*** GetCredentialHolders_viaMXPB:" + 
									MXPBridgeConfigurationManager.GetCredentialHolders_viaMXPB.ToString() +  " **********");
                if (alreadyHaveREQUSERS_results != null ||
									MXPBridgeConfigurationManager.GetCredentialHolders_viaMXPB)
                {
                    LogFile.ACUtil_Log(3, "MXPBridgeCredentialHolderManager", "******* INITIALIZING ACM **********************");
                    String serverMessageC = "";
                  
                    // Recorded before any connect below, so it reflects whether a connection
                    // thread existed on entry.
                    bool opened_locally = (MyTcpClient._connectionThreadNew == null);

                    // If the connection manager is down, it reconnects everything. If only the
                    // client socket is down, the client reconnects directly to the configured
                    // address and port.
                    if (!_system.ConnectionManager.IsConnected)
                    {
                        DRAVAVEX.Plugin.LogFile.ACUtil_Log(3, "MXPBridgeConnectionManager", "ELROTOR(credentials): _system.ConnectionManager.Connect()");
                        _system.ConnectionManager.Connect();
                    }
                    else if (!DRAVAVEX.Plugin.MyTcpClient.isConnected())
                    {
                        DRAVAVEX.Plugin.LogFile.ACUtil_Log(3, "MXPBridgeConnectionManager", "*** NOT MyTcpClient.isConnected() (Before Req User Credentials)");
                        String addr = _system.ConfigurationManager.Address;
                        int port = _system.ConfigurationManager.Port;
                        MXPBridgeConnectionManager.set_sys_Ports(port, "credHoldStart");
                        DRAVAVEX.Plugin.MyTcpClient.Connect(addr, port, _system, "CredHoldStart");
                    }
                    DRAVAVEX.Plugin.LogFile.ACUtil_Log(3, "MXPBridgeConnectionManager", "Requesting User Credentials...");
                    String errMsgC = "";
                    if (alreadyHaveREQUSERS_results != null)
                    {
                        // This is used when we processed the REQ USERS command earlier in order
                        // to determine the System description to use. So use the results we have.
                        serverMessageC = alreadyHaveREQUSERS_results;
                        // A reply that opens a fresh user list empties both collections before
                        // parsing, so ids from an earlier load don't make Dictionary.Add throw.
                        if (alreadyHaveREQUSERS_results.Contains("xPro.start.reqUsers"))
                        {
                            LogFile.ACUtil_Log(3, "ClearUsers", "CredentialHolderStart()");
                            _credentialCache.Clear();
                            _credentialList.Clear();
                        }
                    }
                    else if (!MyTcpClient.reqDataFromTcp("reqUsers", ref serverMessageC, ref errMsgC))
                    {
                        DRAVAVEX.Plugin.LogFile.ACUtil_Log(3, "MXPBridgeCredentialHolderManager", "Req User Credentials: FAILED: " + errMsgC);
                    }
		                
		                // Parsing runs even after a failed request. An empty reply adds no
		                // holders, fires no event and returns null.
		                processGetUsersResults(serverMessageC, true, ref errMsg, 
											propertyAy, 4, roles, ref errMsgC);

	                  // Only disconnect stream we opened above
		                if (opened_locally)
		                {
              				MyTcpClient.Disconnect(false);
      		          }
                }
                else
                {
                    try
                    {
                        // Fallback sample data: three fixed holders with ids MF, RT and AH go into
                        // the cache only, not into the static list, and no event fires. A second
                        // run without clearing throws on the first Add, and the catch ends the
                        // block.
                        String lastName = string.Format(CultureInfo.InvariantCulture, "{1}, {0}", "John", "D.");
                        lastName = string.Format(CultureInfo.InvariantCulture, "{1}, {0}", "Mike", "F.");
                        propertyAy[2] = new ACProperty(StringResources.Property_CardNr, "00002");
                        propertyAy[3] = new ACProperty(StringResources.Property_Card, "2342178902");
                        ACCredentialHolder acCredentialHolder = new ACCredentialHolder("MF", lastName, roles, null, propertyAy);
                        _credentialCache.Add(acCredentialHolder.Id, acCredentialHolder);

                        lastName = string.Format(CultureInfo.InvariantCulture, "{1}, {0}", "Ryan", "T.");
                        propertyAy[2] = new ACProperty(StringResources.Property_CardNr, "00003");
                        propertyAy[3] = new ACProperty(StringResources.Property_Card, "2342178903");
                        acCredentialHolder = new ACCredentialHolder("RT", lastName, roles, null, propertyAy);
                        _credentialCache.Add(acCredentialHolder.Id, acCredentialHolder);

                        lastName = string.Format(CultureInfo.InvariantCulture, "{1}, {0}", "Andrew", "H.");
                        propertyAy[2] = new ACProperty(StringResources.Property_CardNr, "00004");
                        propertyAy[3] = new ACProperty(StringResources.Property_Card, "2342178904");
                        acCredentialHolder = new ACCredentialHolder("AH", lastName, roles, null, propertyAy);
                        _credentialCache.Add(acCredentialHolder.Id, acCredentialHolder);
                    }
                    catch (System.Exception) { /* skip*/ }
                }
                // Sleeps two seconds while still holding the write lock, so lookups and searches
                // wait until it ends.
                System.Threading.Thread.Sleep(2000);
            }
            catch (System.Exception exc)
            {
                // Exceptions are only logged, and the finally block releases the write lock on
                // every path.
                DRAVAVEX.Plugin.LogFile.ACUtil_Err("MXPBridgeCredentialHolderManager", "...Getting User Credentials. Exception: " + exc.Message);
            }
            finally
            {
                DRAVAVEX.Plugin.LogFile.ACUtil_Log(4, "MXPBridgeCredentialHolderManager", "'finally' reached");
                _credentialCacheLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Turns a reply into holders and returns the first one created, or null if none was. With
        /// addToCache set, a holder counts only if its cache add succeeded. Callers hold the write
        /// lock around this call.
        /// </summary>
        private ACCredentialHolder processGetUsersResults(String results, 
					bool addToCache,
                    ref String attempt_crAy_credId,
                    List<ACProperty> properties,
                    int manageCardPropertyIdx,
                    List<String> roles,
                    ref String errMsg)
        {
            // A default only; each record that becomes a holder replaces it before use.
            String name         = string.Format(CultureInfo.InvariantCulture, "{1}, {0}", "John", "D.");
            ACCredentialHolder rtn = null;
            ACCredentialHolder rtnAdded = null;
            bool             more = false;
            // Each pass parses results. A more marker sets more, and results is replaced by the
            // continuation reply for the next pass.
            do
            {
                more = false;  // Assume there is no more

                if (results.Length > 0)
                {
										// These reset each pass. "100002".Substring(1) gives
										// "00002", the next holder gets "00003", and cardSeq
										// likewise yields 2342178902, 2342178903, so holders in
										// one pass get distinct card values.
										int cardIdSeq = 100002;
										long cardSeq = 2342178902;

                    int _tmpIdx = 0;
                    String[] credentialsAy = DRAVAVEX.Plugin.MyTcpClient.serverMessage_Split(results, ref _tmpIdx);
                    DRAVAVEX.Plugin.LogFile.ACUtil_Log(4, "MXPBridgeCredentialHolderManager", "credentialsAy.Length: " + credentialsAy.Length);
                    for (int credC = 0; credC < credentialsAy.Length; credC++)
                    {
                        // Reset for each record and then set from field 0, which exists for every
                        // record since Split returns at least one element. Marker records set it
                        // too.
                        attempt_crAy_credId = null;
                        String deepLinkUrl = "";

                        String credNameAttribs = credentialsAy[credC];
                        String[] cred_Attribs = credNameAttribs.Split("`".ToCharArray());
                        int cred_AttribCt = cred_Attribs.Length;
                        if (cred_AttribCt > (int)credIdx.id)
                        {
                            attempt_crAy_credId = cred_Attribs[(int)credIdx.id];
                        }
                        if (cred_AttribCt > 4)
                        {
                            deepLinkUrl = cred_Attribs[4];
                        }
                        
                        // Start markers are skipped. "xPro.stop.more" must be tested before
                        // "xPro.stop", because the shorter marker is contained in the longer one;
                        // the reverse order would end without fetching the rest.
                        if (credNameAttribs.Contains("xPro.start"))
                        {
                            continue;
                        }

                        if (credNameAttribs.Contains("xPro.stop.more"))
                        {
                            more = true;
                            DRAVAVEX.Plugin.LogFile.ACUtil_Log(3, "MXPBridgeCredentialHolderManager", "Requesting User Credentials: MORE.");
                            break;
                        }

                        if (credNameAttribs.Contains("xPro.stop"))
                        {
                            DRAVAVEX.Plugin.LogFile.ACUtil_Log(3, "MXPBridgeCredentialHolderManager", "Requesting User Credentials: SUCCESSFUL.");
                            break;
                        }
                        DRAVAVEX.Plugin.LogFile.ACUtil_Log(3, "MXPBridgeCredentialHolderManager", "ProcessingUser: " + credNameAttribs);

                        System.Text.StringBuilder sb = new System.Text.StringBuilder(10);
                        sb.Append("ADD-USERC:");
                        if (cred_Attribs.Length > 0) sb.Append(" Id:" + cred_Attribs[(int)credIdx.id]);
                        if (cred_Attribs.Length > 1) sb.Append(" FName:" + cred_Attribs[(int)credIdx.fname]);
                        if (cred_Attribs.Length > 2) sb.Append(" LName:" + cred_Attribs[(int)credIdx.lname]);
                        if (cred_Attribs.Length > 3) sb.Append(" Pictr:" + cred_Attribs[3]);
												if (cred_Attribs.Length > 4) sb.Append(" DeepLink:" + cred_Attribs[4]);
                        DRAVAVEX.Plugin.LogFile.ACUtil_Log(2, "MXPBridgeCredentialHolderManager", sb.ToString());

                        // Records with fewer than three fields are logged but never become
                        // holders.
                        if (cred_Attribs.Length > (int)credIdx.lname)
                        {
                            // Last name first. For example, last name "B" and first name "A" give
                            // "B, A".
                            name = string.Format(CultureInfo.InvariantCulture, "{0}, {1}", cred_Attribs[(int)credIdx.lname], cred_Attribs[(int)credIdx.fname]);
                            // Increment, so the Property Name doesn't match another Card Holder Id
                            // Replace the Card Holders Name Property with the real name
                            String cardIdStr = "" + cardIdSeq++;
                            properties[2] = new ACProperty(StringResources.Property_CardNr, cardIdStr.Substring(1));
														properties[3] = new ACProperty(StringResources.Property_Card, "" + cardSeq++);  // Just do anything different
                            // Placeholders in the link are filled in. With id 42,
                            // "x?a=1[AMP]u=[USERID]" becomes "x?a=1&u=42".
                            if (deepLinkUrl.Contains("[AMP]"))
                            {
                                deepLinkUrl = deepLinkUrl.Replace("[AMP]","&");
                            }
                            if (deepLinkUrl.Contains("[USERID]") &&
                                attempt_crAy_credId != null)
                            {
                                deepLinkUrl = deepLinkUrl.Replace("[USERID]",attempt_crAy_credId);
                            }
                            // Overwrites the template entry, so each holder carries its own link.
                            properties[manageCardPropertyIdx] = 
                                new ACProperty("Manage cardholder", deepLinkUrl);

                            // Get a picture for the credential holder
                            System.Drawing.Image credPictrImg = null;
                            try
                            {
                                // The last name is used alone, with ", " and the first name added
                                // only when the first name is not blank.
                                String nameForPictr = cred_Attribs[(int)credIdx.lname];
                                if (cred_Attribs[(int)credIdx.fname].Trim().Length > 0)
                                {
                                    nameForPictr += ", " + cred_Attribs[(int)credIdx.fname];
                                }
                                // Choosing the picture: a non-blank reference other than "NULL"
                                // (any case) is fetched, "NULL" gets a text bitmap of the name,
                                // and a blank or missing field means no picture.
                                if (cred_Attribs.Length > 3 && cred_Attribs[3].Trim().Length > 0)
                                {
                                    if (!cred_Attribs[3].ToUpper().Equals("NULL"))
                                    {
                                        // Pictures come from the configured address on the port
                                        // two above the configured one.
                                        credPictrImg = DRAVAVEX.Plugin.mxWfcClient.getImageFromMX(
                                            cred_Attribs[3],
                                            _system.ConfigurationManager.Address, 
                                            _system.ConfigurationManager.Port + 2, 
                                            nameForPictr);
									} else {
	                                   credPictrImg = DRAVAVEX.Plugin.mxWfcClient.createBitmapWithText(nameForPictr);
									}
                                }
                                else
                                {
                                    credPictrImg = null;
                                }
                                DRAVAVEX.Plugin.LogFile.ACUtil_Log(3, "Credential", "Picture of(" + name + ": " + (cred_Attribs.Length > 3 ? cred_Attribs[3] : "") + ") Success.");
                            }
                            catch (Exception exPix)
                            {
                                DRAVAVEX.Plugin.LogFile.ACUtil_Err("Credential", "Picture of(" + name + ": " + (cred_Attribs.Length > 3 ? cred_Attribs[3] : "") + ") Exception: " + exPix.Message);
                                credPictrImg = null;   // If there was an exception, we do not have a picture
                            }
                            // A last name beginning with "~" marks the holder Internal; all others
                            // become Staff. This replaces whatever roles the caller passed.
                            if (cred_Attribs[(int)credIdx.lname].Length > 0 && 
                                cred_Attribs[(int)credIdx.lname].Substring(0,1).Equals("~"))
                            {
                                roles = new System.Collections.Generic.List<System.String> { "Internal" };
                            }
                            else
                            {
                                roles = new System.Collections.Generic.List<System.String> { "Staff" };
                            }
                            DRAVAVEX.Plugin.LogFile.ACUtil_Log(3, "MXPBridgeCredentialHolderManager", "credId(" + cred_Attribs[(int)credIdx.id] + "), name(" + name + ") roles:" + roles.Count + " properties:" + properties.Count);
                            DRAVAVEX.Plugin.LogFile.ACUtil_Log(2, 
                                "MXPBridgeCredentialHolderManager",
                                "USERC2LIST(id:" + (cred_Attribs[(int)credIdx.id] ?? "null") 
                                + " name:" + (name ?? "null") 
                                + " roles:" + ((object)roles ?? "null") 
                                + " pictr:" + ((object)credPictrImg ?? "null") 
                                + " proprtys:" + ((object)properties ?? "null") + ")");
							// The name always has at least the ", " separator, so in practice only
							// an empty id prevents creating the holder.
							if (cred_Attribs[(int)credIdx.id].Length > 0 &&
								name.Length > 0)
							{
                            	
                            	rtnAdded = 
                                	new ACCredentialHolder(cred_Attribs[(int)credIdx.id], name, 
                                    roles, credPictrImg, properties);
                            bool ch_added = true;
                            // The cache add comes first. On a duplicate id it throws before the
                            // list add, so the list is not appended and the holder is not
                            // returned.
                            if (addToCache)
                            {
                                try
                                {
                                    _credentialCache.Add(rtnAdded.Id,   rtnAdded);
                                    _credentialList.Add(rtnAdded);

                                }
                                catch (Exception)
                                {
                                    ch_added  = false;
                                }
                            }
                            // Only the first holder counts toward the result. When addToCache is
                            // false, ch_added stays true, so the first holder created is returned.
                            if (rtn == null)
                            {
                                if (ch_added) 
                                {
                                    rtn = rtnAdded;
                                }
                            }
                        	}
                        }
                    }
                    // Fires once per pass whenever caching is on, even if that pass added no
                    // holder.
                    if (addToCache)
                    {
                        FireCredentialHoldersChanged(_credentialList);
                    }
                }
                // Asks the server to continue the previous request, writing the reply into results
                // for the next pass.
                if (more && !MyTcpClient.reqDataFromTcp("continueLastReq", ref results, ref errMsg))
                {
                    DRAVAVEX.Plugin.LogFile.ACUtil_Log(3, "MXPBridgeCredentialHolderManager", "Req User Credentials: FAILED: " + errMsg);
                }
            } while (more);
            return rtn;
        }

        /// <summary>
        /// Empties both collections. Because the list is static, this clears it for every instance.
        /// </summary>
        public void Stop()
        {
            LogFile.ACUtil_Log(1, "MXPBCredentialHolderManager", "Stop(line1)");
            DRAVAVEX.Plugin.LogFile.ACUtil_Log(3, "ClearUsers", "CredentialHolderMngr.Stop()");
            _credentialCache.Clear();
            _credentialList.Clear();
        }

        /// <summary>
        /// Serves from the cache when possible. On a miss with a non-blank id, it asks the server
        /// for that one user, caches the parsed result and returns the first holder added.
        /// </summary>
        public override ACCredentialHolder GetCredentialHolder(System.String credentialHolderId)
        {
            ACCredentialHolder result = null;
			LogFile.ACUtil_Log(1, "MXPBCredentialHolderManager", "GetCredentialHolder(" + credentialHolderId + ")");
			DRAVAVEX.Plugin.LogFile.ACUtil_Log(4, "MXPBridgeCredentialHolderManager", "0061: CredentialHolderManager.GetCredentialHolder");
            // Upgradeable so that the miss path can take the write lock without releasing this one
            // first.
            _credentialCacheLock.EnterUpgradeableReadLock();
            try
            {
            	try {
					// A null id makes TryGetValue throw ArgumentNullException. The catch below
					// absorbs it, the blank-id test then skips the request, and the method returns
					// null.
					_credentialCache.TryGetValue(credentialHolderId, out result);
	                if (result == null)
		                LogFile.ACUtil_Log(3, "MXPBCredentialHolderManager", "GetCredentialHolder_out(credentialHolder == null)");
	                else
		                LogFile.ACUtil_Log(3, "MXPBCredentialHolderManager", "GetCredentialHolder_out(" + result.Name + ")");
					if (result != null) {
					 return result;
					}
				} catch (Exception exE) {
					LogFile.ACUtil_Log(3, "MXPBCredentialHolderManager", "GetCredentialHolder(ExceptionA: " + exE.Message + ")");
					result = null;
				}
                if (credentialHolderId != null && credentialHolderId.Trim().Length > 0)
                {
                	// Get from TCP
                	String serverMessageC = "";
                    String errMsgC = "";
                    // On a failed request it returns null, and the finally block still releases
                    // the upgradeable lock.
                    if (!MyTcpClient.reqDataFromTcp("reqUser1:" + credentialHolderId, ref serverMessageC, ref errMsgC))
                    {
                        LogFile.ACUtil_Log(3, "MXPBridgeCredentialHolderManager", "Req User (" + credentialHolderId +  ") Credential: FAILED: " + errMsgC);
                        return null;
                    }
                    String errMsg = null;

                    String name         = string.Format(CultureInfo.InvariantCulture, "{1}, {0}", "John", "D.");
                    // A fresh template for this call, copied into a new list so the parser's
                    // overwrites stay local.
                    ACProperty[] propertyAy = new ACProperty[] {
                            new ACProperty(StringResources.Property_ValidFrom, System.DateTime.Now.ToShortDateString()),
                            new ACProperty(StringResources.Property_ValidTo, StringResources.PropertyValue_NotSet),
                            new ACProperty(StringResources.Property_CardNr, "00001"),
                            new ACProperty(StringResources.Property_Card, "2342178901"),
                            new ACProperty("Manage cardholder", "http://www.google.com")};
                    
                    List<String> roles = new System.Collections.Generic.List<System.String> { "Admin" };

                    // True, so the fetched holder is both cached and returned.
                    bool addToCache_DidNotWork_add_yourself = true;
                    // Upgrades the lock for the cache write. It is released before the upgradeable
                    // lock in the outer finally, as the lock requires.
                    _credentialCacheLock.EnterWriteLock();
                    try
                    {
                        result = processGetUsersResults(serverMessageC, addToCache_DidNotWork_add_yourself,  ref errMsg,
                            new List<ACProperty>(propertyAy), 4, roles, ref errMsgC);
                    }
                    finally
                    {
                        _credentialCacheLock.ExitWriteLock();
                    }
                    return result;
                }
            }
            catch (Exception exF)
            {
                LogFile.ACUtil_Log(3, "MXPBCredentialHolderManager", "GetCredentialHolder(ExceptionB: " + exF.Message + ")");
                result = null;
            }
            finally
            {
                _credentialCacheLock.ExitUpgradeableReadLock();
            }
            return result;
        }

        /// <summary>
        /// Matches by name. The search string is split on commas and spaces, upper-cased, and every
        /// term must appear in the upper-cased name.
        /// </summary>
        public override ACCredentialHolderSearchResults SearchCredentialHolders(
            System.String searchString,
            System.Int32 searchLimit)
        {
            LogFile.ACUtil_Log(1, "MXPBCredentialHolderManager", "SearchCredentialHolders(line1)");
            _credentialCacheLock.EnterReadLock();
            try
            {
                // Example: "smith, a" becomes ["SMITH", "A"]. An empty or blank string gives no
                // terms, so every holder matches. A null string throws.
                var searchStrings = searchString.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.ToUpperInvariant()).ToArray();
                // Takes one more than the limit, only to learn whether further matches exist.
                var credentialHolders = _credentialCache.Values.Where(user => searchStrings.All(s => user.Name.ToUpperInvariant().Contains(s))).Take(searchLimit + 1).
                    Select(ch => new ACCredentialHolderSearchResult(ch.Id, ch.Name, ch.CredentialHolderRoles)).
                    ToList();
                // With limit 10, finding 11 matches drops the eleventh and reports more. With
                // limit 0, a single match yields an empty result flagged as having more.
                bool hasMoreCredentialHolders = credentialHolders.Count == searchLimit + 1;
                if (hasMoreCredentialHolders)
                {
                    credentialHolders.RemoveAt(credentialHolders.Count - 1);
                }
                return new ACCredentialHolderSearchResults(credentialHolders.ToArray(), hasMoreCredentialHolders);
            }
            finally
            {
                _credentialCacheLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Releases the lock, after which any call that takes it throws ObjectDisposedException.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }       

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _credentialCacheLock.Dispose();
            }
        }
    }
}
namespace DRAVAVEX.Plugin
{
    /// <summary>
    /// Shared empty sequences to pass wherever no items apply.
    /// </summary>
    internal static class Properties
    {
        public static IEnumerable<ACProperty> Empty = new ACProperty[0];
    }

    internal static class Categories
    {
        public static IEnumerable<string> Empty = new string[0];
    }

    internal static class StateTypeIds
    {
        public static IEnumerable<string> Empty = new string[0];
    }

    internal static class EventTypeIds
    {
        public static IEnumerable<string> Empty = new string[0];
    }

    internal static class CommandTypeIds
    {
        public static IEnumerable<string> Empty = new string[0];
    }

}
