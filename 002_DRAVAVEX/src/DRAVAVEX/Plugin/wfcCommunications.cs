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
                // The loop bound is _BUFSIZ, so at most 500 of the 2000 buffer bytes are read.
                while (++readedChar < _BUFSIZ)
                {
                    Byte tmpByte = this.ReadByte();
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
                while (++readedChar < _BUFSIZ)
                {
                    // Each byte becomes one char with no decoding, and writing starts at 0
                    // whatever index and count say.
                    buffer[readedChar] = (char)this.ReadByte();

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
            // This relies on BinaryWriter.Write(string), which puts a length prefix before the
            // text and the CR terminator.
            this.Write(value + _lineTerminator);
        }
    }

}
