/*
 * Wraps a string so it can be split on a separator that may be several characters long.
 */
using System;

namespace MXPBridge {
  class StringEx {
    string _thisStr;
    public StringEx(string srcStr) {
      _thisStr = srcStr;
    }
    public override string ToString() {
      return _thisStr;
    }
    /// <summary>
    /// Counts the separators in a first pass to size the array, then cuts the pieces in a second
    /// pass. Matches don't overlap, because each search resumes after the last separator. Example:
    /// "a,,b" split on "," gives "a", "" and "b"; with no match the result is the whole string.
    /// </summary>
    public string[] Split(string seperatorString) {
      int ctElements = 0;
      int lastPos = 0;
      int position = _thisStr.IndexOf(seperatorString);
      while (position > -1) {
        lastPos = position + seperatorString.Length;
        ctElements++;
        position = _thisStr.IndexOf(seperatorString, lastPos);
      }
      string[] retItems = new string[ctElements + 1];
      ctElements = 0;
      lastPos = 0;
      position = _thisStr.IndexOf(seperatorString);
      while (position > -1) {
        retItems[ctElements] = _thisStr.Substring(lastPos, position - lastPos);
        lastPos = position + seperatorString.Length;
        ctElements++;
        position = _thisStr.IndexOf(seperatorString, lastPos);
      }
      retItems[ctElements] = _thisStr.Substring(lastPos);
      return retItems;
    }
  }
}
