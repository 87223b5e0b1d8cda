using System.IO;

namespace MXPBridge
{
    /// <summary>
    /// BinaryWriter that adds a carriage-return terminator to written lines.
    /// </summary>
    class myBinaryWriter : BinaryWriter
    {
        const int _BUFSIZ = 260;
        const int _BIGBUFSIZ = 2000;

        public string _lineTerminator = ((char)13).ToString();
        public myBinaryWriter(Stream networkStream) : base(networkStream)
        {
        }
        public void WriteLine(string value)
        {
            // BinaryWriter.Write(string) writes a length prefix before the text, so the characters
            // are written directly to keep the stream plain CR-terminated text.
            Write((value + _lineTerminator).ToCharArray());
        }
    }
}
