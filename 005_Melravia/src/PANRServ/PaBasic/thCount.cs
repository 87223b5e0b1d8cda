/*
 * Gives each thCount a sequence number from a static counter that all instances share, and formats
 * it between a prefix and a suffix.
 */
namespace PANRServ.PaBasic
{
    public class thCount
    {
        public static ulong _countLast;
        public ulong _countNow;
        public string _prefix;
        public string _suffix;

        public thCount(string prefix, string suffix)
        {
            // Raises the shared counter and keeps the new value. For example, the first instance
            // gets 1 and the second gets 2.
            _countNow = _countLast = _countLast + (ulong)1;
            this._prefix = prefix;
            this._suffix = suffix;
        }

        public string Str(string prefix, string suffix)
        {
            string rzStr;

            if (_countNow >= (ulong)0)
            {
                // Arguments take priority over the stored values, and a null on both sides gives
                // an empty string. For example, with _prefix "#" and count 3, Str(null, "]")
                // returns "#3]".
                rzStr = prefix != null ? prefix : _prefix != null ? _prefix : "";
                rzStr += _countNow.ToString();
                if (suffix != null)
                    return rzStr + suffix;
                else if (_suffix != null)
                    return rzStr + _suffix;

                return rzStr;
            }
            else
            {
                return "";
            }
        }

        public string Str()
        {
            string rzStr = _prefix ?? "";
            rzStr += _countNow.ToString();

            if (_suffix != null)
                return rzStr + _suffix;

            return rzStr;
        }
    }
}
