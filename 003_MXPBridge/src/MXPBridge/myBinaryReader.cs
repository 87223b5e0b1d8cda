/*
 * Extends BinaryReader with text-style reads that take raw bytes until a terminator, a byte limit
 * or the end of the stream. The end-of-stream exception is swallowed, so the bytes read so far are
 * returned. ReadLine and ReadToEnd decode those bytes as UTF-8, and ReadBlock stores one char per
 * byte.
 */
using System;
using System.IO;
using System.Text;

namespace MXPBridge
{
    public class myBinaryReader : BinaryReader
    {
        const int _BUFSIZ = 500;
        const int _BIGBUFSIZ = 2000;

        public myBinaryReader(Stream networkStream) : base(networkStream)
        {
        }
        public string ReadLine()
        {
            var retArray = new byte[_BUFSIZ];
            var index = -1;
            try
            {
                while (++index < _BUFSIZ)
                {
                    var b = ReadByte();
                    // A CR or form feed ends the line and is not stored; for input "AB\r", index
                    // stops at 2 and "AB" is returned. Without a terminator the line is cut at 500
                    // bytes.
                    if (b == '\r' || b == '\f') break;  // 13 or 12
                    retArray[index] = b;
                }
            }
            catch (Exception) { }
            return System.Text.Encoding.UTF8.GetString(retArray, 0, index);
        }
        public int Peek() { return PeekChar(); }
        public string ReadToEnd()
        {
            var retArray = new byte[_BIGBUFSIZ];
            var index = -1;
            try
            {
                while (++index < _BIGBUFSIZ)
                {
                    var b = ReadByte();
                    retArray[index] = b;
                }
            }
            catch (Exception) { }

            return System.Text.Encoding.UTF8.GetString(retArray, 0, index);
        }

        /// <summary>
        /// Each byte is cast to one char with no decoding; returns the number stored, which is less
        /// than count if the stream ends or the buffer is full.
        /// </summary>
        public int ReadBlock(char[] buffer, int index, int count)
        {
            var index_ = -1;
            try
            {
                while (++index_ < count && index + index_ < buffer.Length)
                {
                    buffer[index + index_] = (char)ReadByte();
                }
            }
            catch (Exception) { }

            return index_;

        }
    }
}
