/*
 * Keeps a list of text encodings paired with display names, plus static encodings for reading and
 * writing streams. EncodeStru couples an Encoding with the name that its ToString returns, so a
 * list control showing the entries displays the names. EncodingUtil keeps everything in static
 * fields shared by the whole process. initEncodeStruList fills the list and records the chosen
 * index.
 */
namespace MXPBridge
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class EncodeStru
    {
        public System.Text.Encoding encoding;
        public String name;

        public EncodeStru(System.Text.Encoding encoding, String name)
        {
            this.encoding = encoding;
            this.name = name;
        }
        public override System.String ToString()
        {
            return name;
        }
    }//End 'public class EncodeStru'


    

    class EncodingUtil
    {
        public static List<EncodeStru> _EncodeStruList = new List<EncodeStru>();
        /// <summary>
        /// -1 means nothing is chosen yet. initEncodeStruList stores whatever index it is given,
        /// without a range check.
        /// </summary>
        public static int _EncodeStruListSelectedIndex = -1; // \/ Set in 'initEncodeStruList()'

        /// <summary>
        /// Reading and writing both default to code page 1252, independent of the UTF8 and ASCII
        /// fields below.
        /// </summary>
        public static System.Text.Encoding _reader_streamEncoding = System.Text.Encoding.GetEncoding(1252);

        public static System.Text.Encoding _writer_streamEncoding = System.Text.Encoding.GetEncoding(1252);
        public static System.Text.Encoding Encode_switchTo = System.Text.Encoding.UTF8;

        public static readonly System.Text.Encoding _EncodingUTF8 = System.Text.Encoding.UTF8;
        public static readonly System.Text.Encoding _EncodingASCII = System.Text.Encoding.ASCII;


        /// <summary>
        /// Appends without clearing, so a second call leaves 16 entries with the first eight
        /// repeated. Indexes run 0 UTF8, 1 1252 (ANSI), 2 iso-8859-1, on through 7 UTF7. For
        /// example, passing 1 points at "1252 (ANSI)".
        /// </summary>
        public static void initEncodeStruList(int EncodeStruListSelectedIndex)
        {
            // Populate static '_EncodeStruList[]' with system's EncodeStru(s)
            _EncodeStruList.Add(new EncodeStru(System.Text.Encoding.UTF8, "UTF8"));
            _EncodeStruList.Add(new EncodeStru(System.Text.Encoding.GetEncoding(1252), "1252 (ANSI)"));
            _EncodeStruList.Add(new EncodeStru(System.Text.Encoding.GetEncoding("iso-8859-1"), "iso-8859-1"));
            _EncodeStruList.Add(new EncodeStru(System.Text.Encoding.ASCII, "ASCII"));
            _EncodeStruList.Add(new EncodeStru(System.Text.Encoding.Unicode, "Unicode"));
            _EncodeStruList.Add(new EncodeStru(System.Text.Encoding.BigEndianUnicode, "BigEndianUnicode"));
            _EncodeStruList.Add(new EncodeStru(System.Text.Encoding.UTF32, "UTF32"));
            _EncodeStruList.Add(new EncodeStru(System.Text.Encoding.UTF7, "UTF7"));

            _EncodeStruListSelectedIndex = EncodeStruListSelectedIndex;

        }//End 'public static void initEncodeStruList()'

    }
}
