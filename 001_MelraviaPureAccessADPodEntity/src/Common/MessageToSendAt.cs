/*
 * Pairs a message string with the DateTime at which it is meant to be sent.
 */
using System;

namespace Melravia.PureAccess.ADPod.Entity.Common
{
    public struct MessageToSendAt
    {
        public MessageToSendAt(DateTime sendAt, String msgToSend)
        {
            this.sendAt = sendAt;
            this.msgToSend = msgToSend;
        }
        public DateTime sendAt;
        public String msgToSend;
    }
}
