using System.Collections.Generic;
using System.Text;


namespace MXPBridge
{
    public class EncodeStru
        {
        public Encoding encoding;
        public string name;

        public EncodeStru(Encoding encoding, string name)
            {
            this.encoding = encoding;
            this.name     = name;
            }

        public override string ToString()
            {
            return name;
            }
        }

    internal class EncodingUtil
        {
        public static List<EncodeStru> _EncodeStruList              = new List<EncodeStru>();
        public static int              _EncodeStruListSelectedIndex = -1;
        public static Encoding         _reader_streamEncoding       = Encoding.GetEncoding(1252);
        public static Encoding         _writer_streamEncoding       = Encoding.GetEncoding(1252);
        public static Encoding         Encode_switchTo              = Encoding.UTF8;
        public static readonly Encoding _EncodingUTF8               = Encoding.UTF8;
        public static readonly Encoding _EncodingASCII              = Encoding.ASCII;

        public static void initEncodeStruList(int EncodeStruListSelectedIndex)
            {
            _EncodeStruList.Add(new EncodeStru(Encoding.UTF8, "UTF8"));
            _EncodeStruList.Add(new EncodeStru(Encoding.GetEncoding(1252), "1252 (ANSI)"));
            _EncodeStruList.Add(new EncodeStru(Encoding.GetEncoding("iso-8859-1"), "iso-8859-1"));
            _EncodeStruList.Add(new EncodeStru(Encoding.ASCII, "ASCII"));
            _EncodeStruList.Add(new EncodeStru(Encoding.Unicode, "Unicode"));
            _EncodeStruList.Add(new EncodeStru(Encoding.BigEndianUnicode, "BigEndianUnicode"));
            _EncodeStruList.Add(new EncodeStru(Encoding.UTF32, "UTF32"));
            _EncodeStruList.Add(new EncodeStru(Encoding.UTF7, "UTF7"));

            _EncodeStruListSelectedIndex = EncodeStruListSelectedIndex;
            }
        }



}
