/*
 * Turns a StompMessage into a text frame and parses such a frame back: the command line, then one
 * key:value line per header, a blank line, the body and a closing NUL character.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Melravia.PureAccess.ADPod.Entity.StompProtocol
{
    public class StompMessageSerializer
    {
        public string Serialize(StompMessage message)
        {
            var serializedMessage = new StringBuilder();
            serializedMessage.Append(message.Command + "\n");
            
			if (message.Headers != null)
			{
				foreach (KeyValuePair<string, string> header in message.Headers)
				{
					serializedMessage.Append(header.Key + ":" + header.Value + "\n");
				}
			}
			
			serializedMessage.Append("\n");
            serializedMessage.Append(message.Body);
            serializedMessage.Append('\0');
            return serializedMessage.ToString();
        }

        public StompMessage Deserialize(string message)
        {
            var stream = new StringReader(message);

            var firstLine = stream.ReadLine();

            var nextLine = stream.ReadLine();
            var dictionary = new Dictionary<string, string>();
            // Headers end at the first empty line; end of input also ends the loop, because a null
            // read is turned into an empty string.
            while (!String.IsNullOrEmpty(nextLine))
            {
                // Each line is split at its first colon; lines with no colon are dropped, and a
                // repeated key keeps its last value.
                string[] pair = nextLine.Split(new[] { ':' }, 2);
                if (pair.Length == 2)
                {
                    dictionary[pair[0].Trim()] = pair[1].Trim();
                }
                nextLine = stream.ReadLine() ?? string.Empty;
            }

            var body = stream.ReadToEnd() ?? string.Empty;
            
            // Strips the NUL terminator that Serialize adds, plus any trailing CR or LF; a body
            // that itself ends in those characters loses them too.
            body = body.TrimEnd('\r', '\n', '\0');

            return new StompMessage(firstLine, body, dictionary);
        }
    }
}
