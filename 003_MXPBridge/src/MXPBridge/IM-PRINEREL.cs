using System;
using System.Windows.Forms;
using System.Messaging;
using MXPBridge;
using MXPBridge.Properties;
using System.ServiceModel;
using VideoOS.Platform.Messaging;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using VideoOS.Platform.UI;
using VideoOS.Platform.Common;
using VideoOS.Platform.Config;


namespace MXPBridge
    {
    struct msgCommForMilest
        {
        public int mipType;
        public string keywordWTrailingNum;
        public string tag;
        public string msg;
        public string evntName;
        public DateTime timestamp;
        public bool reverseDevMapLookup;

        public msgCommForMilest(int mipType, string keywordWTrailingNum, string tag, string msg, string evntName, DateTime timestamp, bool reverseDevMapLookup)
            {
            this.mipType = mipType;
            this.keywordWTrailingNum = keywordWTrailingNum;
            this.tag = tag;
            this.msg = msg;
            this.evntName = evntName;
            this.timestamp = timestamp;
            this.reverseDevMapLookup = reverseDevMapLookup;
            }

        }


    /// <summary>
    /// A slot is live from occuredAt until removeAt.
    /// </summary>
    struct msgCommEvent
        {
        public DateTime occuredAt;
        public DateTime removeAt;
        public int count;
        public string id;
        public int dbOnlyDoEventOnNum;
        public int dbOnlyDoEventMillsec;
        public int scheduleRow;

        /// <summary>
        /// Equals changes the entry as a side effect; called on an array element, as msgCommunication
        /// does, it changes that element. newId must be a string, or the cast throws.
        /// </summary>
        override public bool Equals(object newId)
            {
            // DateTime.MinValue marks an empty slot, so it matches no id.
            if (occuredAt == DateTime.MinValue) 
                return false;

            if (removeAt < DateTime.Now)
                {
                if (id.Equals((string)newId))
                    {
                    if (MXPBridge.msgCommunication._showDebugMsgs)
                        { FormMain._this._xRelay.UpdateStatLine(3, "[*]: Re-Initialized msgCommEvent"); }
                    occuredAt = DateTime.Now;
                    // With dbOnlyDoEventMillsec at 5000, a repeat at t=0 sets removeAt to t=5s;
                    // repeats before then take the increment branch, and one after restarts the
                    // count at 1.
                    removeAt = occuredAt.AddMilliseconds(dbOnlyDoEventMillsec);
                    count = 1;
                    return true;
                    }
                //if occurance was expired, then clear the occuredAt elements
                else
                    {
                    if (MXPBridge.msgCommunication._showDebugMsgs)
                        { FormMain._this._xRelay.UpdateStatLine(3, "[*]: Cleared an expired msgCommEvent."); }
                    // Once emptied, the check at the top rejects the slot on every later call.
                    occuredAt = DateTime.MinValue;
                    return false;
                    }
                }
            else
                {
                if (id.Equals((string)newId))
                    {
                    if (MXPBridge.msgCommunication._showDebugMsgs)
                        { FormMain._this._xRelay.UpdateStatLine(3, "[*]: Incremented msgCommEvent.count."); }
                    // removeAt is left unchanged, so the window stays fixed from its first
                    // occurrence rather than sliding.
                    count++;
                    return true;
                    }
                else
                    return false;
                }
            }  
        }
    }
