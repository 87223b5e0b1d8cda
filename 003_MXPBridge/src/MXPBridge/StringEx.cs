/*
 * Wraps one string and splits it on a separator of any length, counting the matches first so the
 * result array is sized exactly.
 */
using System;

namespace MXPBridge
{
    class doorSrvc
    {
    }
    class StringEx
    {
        string _thisStr;

        public StringEx(String srcStr)
        {
            _thisStr = srcStr;
        }

        public override string ToString()
        {
            return _thisStr;
        }

        /// <summary>
        /// The first pass only counts matches so the array can hold count + 1 pieces; the second
        /// pass fills it. Empty pieces are kept: "a,,b" split on "," gives "a", "", "b". A string
        /// without the separator gives a single element holding the whole string.
        /// </summary>
        public String[] Split(string seperatorString)
        {
            int count = 0;
            int lastOfString = 0;
            int nextIndex = _thisStr.IndexOf(seperatorString);
            while (nextIndex > -1)
            {
                lastOfString = nextIndex + seperatorString.Length;
                count++;
                nextIndex = _thisStr.IndexOf(seperatorString, lastOfString);
            }
            String[] returnStrings = new string[count + 1];
            count = 0;
            lastOfString = 0;
            nextIndex = _thisStr.IndexOf(seperatorString);
            while (nextIndex > -1)
            {
                returnStrings[count] = _thisStr.Substring(lastOfString, (nextIndex - lastOfString));
                lastOfString = nextIndex + seperatorString.Length;
                count++;
                nextIndex = _thisStr.IndexOf(seperatorString, lastOfString);
            }
            // The piece after the last separator is added here. It is empty when the string ends
            // with the separator.
            returnStrings[count] = _thisStr.Substring(lastOfString);


            return returnStrings;
        }
    }
}
