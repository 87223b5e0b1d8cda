using System;
using System.IO;
using System.ServiceModel;
using System.Drawing.Imaging;
using System.ServiceModel.Channels;
using System.Text;
using VideoOS.Platform;
using System.Windows;
using System.Security.Cryptography;

namespace DRAVAVEX.Plugin
{
    public class myBinaryReader : BinaryReader
    {
        const int _BUFSIZ = 500;
        const int _BIGBUFSIZ = 2000;

        // constructor of the class
        public myBinaryReader(System.IO.Stream networkStream)
            : base(networkStream)
        { }

        public string ReadLine()
        {
            Byte[] localBuffer = new Byte[_BUFSIZ];
            int readedChar = -1;
            try
            {
                // At most 500 bytes are kept; a longer line is cut and the rest stays in the
                // stream for the next call.
                while (++readedChar < _BUFSIZ)
                {
                    Byte tmpByte = this.ReadByte();
                    // Both CR (0x0D) and form feed (0x0C) end a line; the terminator is consumed
                    // and not returned.
                    if (tmpByte == 0x0D || tmpByte == 0x0C)
                    {
                        // We are done reading the line!
                        break;
                    }
                    localBuffer[readedChar] = tmpByte;
                }
            }
            catch (Exception)
            {
            }
            // readedChar is the byte count here; after end of stream the catch leaves it at the
            // number of bytes already stored.
            return System.Text.Encoding.UTF8.GetString(localBuffer,  0, readedChar);
        }

        public int Peek()
        {
            return this.PeekChar();
        }

        public string ReadToEnd()
        {
            Byte[] localBuffer = new Byte[_BIGBUFSIZ];
            int readedChar = -1;
            try
            {
                // Bytes are read until the end of the stream; the buffer grows as needed.
                while (++readedChar >= 0)
                {
                    Byte tmpByte = this.ReadByte();
                    if (readedChar == localBuffer.Length)
                        Array.Resize(ref localBuffer, localBuffer.Length * 2);
                    localBuffer[readedChar] = tmpByte;
                }
            }
            catch (Exception)
            {
            }
            return System.Text.Encoding.UTF8.GetString(localBuffer, 0, readedChar);
        }

        public int ReadBlock(char[] buffer, int index, int count)
        {
            int readedChar = -1;
            try
            {
                while (++readedChar < count && index + readedChar < buffer.Length)
                {
                    // Each byte becomes one char with no decoding, stored from index on,
                    // up to count chars.
                    buffer[index + readedChar] = (char)this.ReadByte();

                }
            }
            catch (Exception)
            {
            }
            return readedChar;
        }
    }

    class myBinaryWriter : BinaryWriter
    {
        const int _BUFSIZ = 260;
        const int _BIGBUFSIZ = 2000;

        public String _lineTerminator = ((char)13).ToString();

        // constructor of the class
        public myBinaryWriter(System.IO.Stream networkStream)
            : base(networkStream)
        { }

        public void WriteLine(String value)
        {
            // BinaryWriter.Write(string) would put a length prefix before the text, so the
            // characters are written directly to keep the stream plain CR-terminated text.
            this.Write((value + _lineTerminator).ToCharArray());
        }
    }

}
