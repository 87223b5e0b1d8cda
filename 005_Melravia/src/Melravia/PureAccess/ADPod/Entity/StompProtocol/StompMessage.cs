using System.Collections.Generic;

namespace Melravia.PureAccess.ADPod.Entity.StompProtocol
{
    /// <summary>
    /// One STOMP frame: command, headers (set through the indexer) and body.
    /// </summary>
    public class StompMessage
    {
        public string Command { get; private set; }
        public string Body { get; private set; }
        public Dictionary<string, string> Headers { get; private set; }

        public StompMessage(string command)
            : this(command, string.Empty)
        {
        }

        public StompMessage(string command, string body)
            : this(command, body, new Dictionary<string, string>())
        {
        }

        public StompMessage(string command, string body, Dictionary<string, string> headers)
        {
            Command = command;
            Body = body;
            Headers = headers;
        }

        public string this[string header]
        {
            get { return Headers.ContainsKey(header) ? Headers[header] : string.Empty; }
            set { Headers[header] = value; }
        }
    }
}
