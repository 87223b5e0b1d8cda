/*
 * Keeps up to 100 named, typed settings (string, bool, double or long) in memory and saves them
 * to, or loads them from, a plain text settings file. Each setting has a current value and an
 * initial value. The Add, set and get methods work on the array varAy up to lastIdx, and indexOf
 * is the lookup they all share. readAllVariables parses the file back into that array, and
 * writeAllVariables rewrites the whole file from it. Both go through the same pair of open/close
 * helpers. Those helpers share the reader and writer fields, so only one direction is open at a
 * time.
 */
using System;
using System.IO;
using System.Diagnostics;


namespace MXPBridge
{

    // **********************************
    public class iniFile
    {
        /// <summary>
        /// The stream fields are shared by every read and write path and are null whenever nothing
        /// is open; openRead and openWrite each close the other direction before opening their own.
        /// </summary>
        private FileStream inStream;     // Reader
        private FileStream outStream;    // Writer
        private StreamReader sr;
        private StreamWriter sw;

        /// <summary>
        /// Set by every indexOf call, so after a get it tells a caller whether the returned value
        /// came from a stored entry or is the empty/false/0 fallback.
        /// </summary>
        public bool _lastIniVarWasFound;

        /// <summary>
        /// A struct, so entries in varAy are edited in place through varAy[idx]; copying one to a
        /// local and changing that would leave the array untouched.
        /// </summary>
        public struct Var
        {
            public string name;
            /// <summary>
            /// Holds one of the TYPE_ constants; only the value/initial pair that matches it is
            /// written or meaningful.
            /// </summary>
            public int type;
            public string sValue;
            public string sInitialValue;
            public bool bValue;
            public bool bInitialValue;
            public double dValue;
            public double dInitialValue;
            public long lValue;
            public long lInitialValue;
        }

        /// <summary>
        /// Joins the program base directory and the default file name, adding a backslash only when
        /// the base directory does not already end in one, e.g. C:\app and C:\app\ both give
        /// C:\app\im-acx.ini.
        /// </summary>
        public string INI_DEFAULT_NAME
        {
            get
            {
                if (Program._thisBaseDir.Substring(Program._thisBaseDir.Length - 1, 1).Equals("\\"))
                    return Program._thisBaseDir + iniFile._TorvanixIni;
                else
                    return Program._thisBaseDir + "\\" + iniFile._TorvanixIni;
            }
        }

        public string INI_SCHEDULE_DEFAULT_NAME
        {
            get
            {
                return Program._thisBaseDir + "\\im-acx_schedule.ini";
            }
        }

        /// <summary>
        /// These numeric codes are stored in Var.type; typeToString and stringToType map them to
        /// and from the words STRING, BOOL, DOUBLE, LONG used in the file.
        /// </summary>
        public const int TYPE_NONE = 0;
        public const int TYPE_STR = 1;
        public const int TYPE_BOOL = 2;
        public const int TYPE_DOUBLE = 3;
        public const int TYPE_LONG = 4;

        /// <summary>
        /// Each file line is the variable name, one of these keys, then the text, e.g. "Port :TYPE:
        /// LONG", "Port :VALU: 8080", "Port :INIT: 80", followed by a blank line.
        /// </summary>
        private const string FILEKEY_TYPE = " :TYPE: ";
        private const string FILEKEY_VALU = " :VALU: ";
        private const string FILEKEY_INIT = " :INIT: ";

        public const string _TorvanixIni = "im-acx.ini";
        /// <summary>
        /// Full path used by readAllVariables, writeAllVariables and iniExists; set once by a
        /// constructor.
        /// </summary>
        public string _iniFileName = "";
        /// <summary>
        /// Static switch read by readAllVariables: when true, entries are added with AddVar*, and
        /// otherwise through the set*OrAddIt methods.
        /// </summary>
        public static bool _oldTested2015_09_18 = true;

        private bool msgOk = true;
        /// <summary>
        /// Fixed capacity of varAy; an Add beyond 100 entries returns false and stores nothing.
        /// </summary>
        private const int maxIdx = 100;
        public Var[] varAy = new Var[maxIdx];
        /// <summary>
        /// Index of the last used slot, -1 when empty; every loop and Length stop here, so slots
        /// past it are ignored even if they still hold data.
        /// </summary>
        private int lastIdx = -1;
        /// <summary>
        /// When true, getStr writes its lookups to the event log.
        /// </summary>
        public static bool _ExtraEventLogMessage = false;

        //------------------------------------------------
        public iniFile(string iniFilePathAndName)
        {
            // remove filename and if the drive used doesn't exist use 
            // the current directory

            int p = iniFilePathAndName.LastIndexOf("\\");
            // The constructor rebuilds the given path so its folder exists: if the part before the
            // last backslash is not an existing directory, the current directory is used with the
            // same file name, e.g. X:\missing\a.ini becomes <current dir>\a.ini.
            string endPath;
            string srcPath;
            if (p > -1)
            {
                endPath = iniFilePathAndName.Substring(p+1);
                srcPath = iniFilePathAndName.Substring(0, p + 1);
                if (!Directory.Exists(srcPath))
                {
                    srcPath = Directory.GetCurrentDirectory();
                    // Adds the separator only if the current directory does not already end in
                    // one, so the joined path has exactly one backslash.
                    if (!srcPath.Substring(srcPath.Length - 1).Equals("\\")) srcPath += "\\";
                }
                iniFilePathAndName = srcPath + endPath;
            }
            else
                if (iniFilePathAndName.Substring(1, 1).Equals(":"))
                {
                    // Used for names with no backslash but a colon as second character: the first
                    // two characters are tested as a drive and the text from index 3 on is kept as
                    // the file name.
                    endPath = iniFilePathAndName.Substring(3);
                    srcPath = iniFilePathAndName.Substring(0, 2);
                    if (!Directory.Exists(srcPath))
                    {
                        srcPath = Directory.GetCurrentDirectory();
                        if (!srcPath.Substring(srcPath.Length - 1).Equals("\\")) srcPath += "\\";
                    }
                    iniFilePathAndName = srcPath + endPath;
                }
                else
                {
                    // A bare name such as a.ini is placed in the current directory.
                    iniFilePathAndName = Directory.GetCurrentDirectory() + "\\" + iniFilePathAndName;
                }
            _iniFileName = iniFilePathAndName;
        }
        //-------------------------------------------------------
        public iniFile()
        {
            // Without an argument the file lives in the program's base directory under
            // _TorvanixIni.
            _iniFileName = INI_DEFAULT_NAME;
        }

        //-------------------------------------------------------
        public bool preIniLookup(string iFile, string iniVarName, ref long appMode)
        {
            // Reads a single long straight from any file without loading the variable list, so a
            // value can be known before the main settings are set up; appMode is changed only on
            // success.
            if (openRead(iFile))
            {
                string iniStr = sr.ReadLine();
                while (iniStr != null)
                {
                    // The match is on the start of the line, so a longer name that begins with
                    // iniVarName is also accepted, and the first matching VALU line that parses
                    // wins.
                    if (iniStr.StartsWith(iniVarName))
                    {
                        // A line such as "Mode :VALU: 3" splits on ':' into "Mode ", "VALU", " 3",
                        // so index 1 is the key and index 2 the number; TYPE and INIT lines fail
                        // the VALU test and are passed over.
                        string[] sAy = iniStr.Split(':');
                        if (sAy.Length >= 3 && sAy[1].ToUpper().StartsWith("VALU"))
                        {
                            long thisVal = -1;
                            // A value that does not parse as a long does not end the search; later
                            // matching lines are still tried.
                            if (long.TryParse(sAy[2].Trim(), out thisVal))
                            {
                                appMode = thisVal;
                                closeRead();
                                return true;
                            }
                        }

                    }
                    iniStr = sr.ReadLine();
                }
                closeRead();
            }
            return false;
        }

        //-------------------------------------------------------
        public bool initializeIni(bool clearIniVariables)
        {
            // Loads only when the file is present, so a missing file returns false and leaves the
            // in-memory list as it was.
            if (iniExists())
                return (readAllVariables(clearIniVariables));
            else
                return false;
        }

        //-------------------------------------------------------
        public int Length
        {
            // Number of used entries, 0 after clearVariables.
            get { return (lastIdx + 1); }
        }
        //-------------------------------------------------------
        public bool iniExists()
        {
            if (File.Exists(_iniFileName))
                return true;
            else
                return false;
        }
        //-------------------------------------------------------
        public void clearVariables()
        {
            // Only resets the counter; old structs stay in varAy but are unreachable and are
            // overwritten by later Adds.
            lastIdx = -1;
        }
        //-------------------------------------------------------
        public bool AddVarString(string varName, string value, string defaultValue)
        {
            int idx = 0;
            try
            {
                idx = indexOf(varName);
                // An existing name is left unchanged and still returns true, so Add never
                // overwrites a value or its type; use the set methods for that.
                if (idx < 0)
                {   // --- add new var record ----
                    Var var = new Var();
                    var.name = varName;
                    var.type = TYPE_STR;
                    var.sValue = value;
                    var.sInitialValue = defaultValue;
                    // Checks capacity before the pre-increment so lastIdx never passes maxIdx - 1.
                    if ((lastIdx + 1) < maxIdx)
                        varAy[++lastIdx] = var;
                    else
                        return false;
                    // else fail
                }   // else it is already in the list
                return true;
            }
            catch { return false; }
        }

        //--------------------------------
        public bool AddVarString(string varName, string value)
        {
            // With no separate default, the value also becomes the initial value.
            return AddVarString(varName, value, value);
        }

        //-------------------------------------------------------
        public bool AddVarBool(string varName, bool value, bool defaultValue)
        {
            int idx = 0;
            try
            {
                // Same add-if-missing rule as AddVarString: a duplicate name returns true without
                // change, a full array returns false.
                idx = indexOf(varName);
                if (idx < 0)
                {   // --- add new var record ----
                    Var var = new Var();
                    var.name = varName;
                    var.type = TYPE_BOOL;
                    var.bValue = value;
                    var.bInitialValue = defaultValue;
                    if ((lastIdx + 1) < maxIdx)
                        varAy[++lastIdx] = var;
                    else
                        return false;
                    // else fail
                }   // else it is already in the list
                return true;
            }
            catch { return false; }
        }
        //--------------------------------
        public bool AddVarBool(string varName, bool value)
        {
            return AddVarBool(varName, value, value);
        }

        //-------------------------------------------------------
        public bool AddVarDouble(string varName, double value, double defaultValue)
        {
            int idx = 0;
            try
            {
                // Same add-if-missing rule; an existing entry keeps its value and type.
                idx = indexOf(varName);
                if (idx < 0)
                {   // --- add new var record ----
                    Var var = new Var();
                    var.name = varName;
                    var.type = TYPE_DOUBLE;
                    var.dValue = value;
                    var.dInitialValue = defaultValue;
                    if ((lastIdx + 1) < maxIdx)
                        varAy[++lastIdx] = var;
                    else
                        return false;
                    // else fail
                }   // else it is already in the list
                return true;
            }
            catch { return false; }
        }
        //--------------------------------
        public bool AddVarDouble(string varName, double value)
        {
            return AddVarDouble(varName, value, value);
        }

        //-------------------------------------------------------
        public bool AddVarLong(string varName, long value, long defaultValue)
        {
            int idx = 0;
            try
            {
                // Same add-if-missing rule; an existing entry keeps its value and type.
                idx = indexOf(varName);
                if (idx < 0)
                {   // --- add new var record ----
                    Var var = new Var();
                    var.name = varName;
                    var.type = TYPE_LONG;
                    var.lValue = value;
                    var.lInitialValue = defaultValue;
                    if ((lastIdx + 1) < maxIdx)
                        varAy[++lastIdx] = var;
                    else
                        return false;
                    // else fail
                }   // else it is already in the list
                return true;
            }
            catch { return false; }
        }
        //--------------------------------
        public bool AddVarLong(string varName, long value)
        {
            return AddVarLong(varName, value, value);
        }

        //-------------------------------------------------------
        public string getStr(string varName)
        {
            // Returns the stored string or "" when the name is unknown; the type is not checked,
            // so a non-string entry gives its unset sValue.
            int idx = indexOf(varName);
            if ( _ExtraEventLogMessage)
                Program.EventLog_WriteEntry(EventLogEntryType.Information, "MX:INIgetStr",
                    idx + " for varName: " +varName);

            if (idx > -1)
            {
                if (_ExtraEventLogMessage)
                    Program.EventLog_WriteEntry(EventLogEntryType.Warning, "MX:INIgetStr", "RETURN(varAy[idx].sValue: " + varAy[idx].sValue + ")");
                return varAy[idx].sValue;
            }
            else
                return "";
        }
        //-------------------------------------------------------
        public bool getBool(string varName)
        {
            // Unknown names give false, the same as a stored false; check _lastIniVarWasFound to
            // tell them apart.
            int idx = indexOf(varName);
            if (idx > -1)
                return varAy[idx].bValue;
            else
                return false; // strange to mix up with true condition
        }
        //-------------------------------------------------------
        public double getDouble(string varName)
        {
            // Unknown names give 0; a stored entry of another type also gives its unset dValue.
            int idx = indexOf(varName);
            if (idx > -1)
                return varAy[idx].dValue;
            else
                return 0;
        }
        //-------------------------------------------------------
        public long getLong(string varName)
        {
            // Unknown names give 0, the same as a stored 0.
            int idx = indexOf(varName);
            if (idx > -1)
                return varAy[idx].lValue;
            else
                return 0;
        }
        //-------------------------------------------------------
        public long setLongOrAddIt(string varName, long val, long defaultValOnlyForAdd)
        {
            // An existing entry gets only its current value replaced, with its initial value and
            // type kept; the default is used only when a new entry is added.
            int idx = indexOf(varName);
            if (idx > -1)
                varAy[idx].lValue = val;
            else
                AddVarLong(varName, val, defaultValOnlyForAdd);
            // Returns val even when the add failed because the array was full.
            return val;
        }
        //-------------------------------------------------------
        public long setLong(string varName, long val)
        {
            // Like setLongOrAddIt, but a new entry takes val as its initial value too.
            int idx = indexOf(varName);
            if (idx > -1)
                varAy[idx].lValue = val;
            else
                AddVarLong(varName, val);
            return val;
        }
        //-------------------------------------------------------
        public string setStrOrAddIt(string varName, string val, string defaultValOnlyForAdd)
        {
            // An existing entry gets only sValue replaced; the default is applied only when a new
            // entry is created.
            int idx = indexOf(varName);
            if (idx > -1)
                varAy[idx].sValue = val;
            else
                AddVarString(varName, val, defaultValOnlyForAdd);
            return val;
        }
        //-------------------------------------------------------
        public string setStr(string varName, string val)
        {
            int idx = indexOf(varName);
            if (idx > -1)
                varAy[idx].sValue = val;
            else
                AddVarString(varName, val);
            return val;
        }
        //-------------------------------------------------------
        public bool setBoolOrAddIt(string varName, bool val, bool defaultValOnlyForAdd)
        {
            // An existing entry gets only bValue replaced; the default is applied only when a new
            // entry is created.
            int idx = indexOf(varName);
            if (idx > -1)
                varAy[idx].bValue = val;
            else
                AddVarBool(varName, val, defaultValOnlyForAdd);
            return val;
        }
        //-------------------------------------------------------
        public bool setBool(string varName, bool val)
        {
            int idx = indexOf(varName);
            if (idx > -1)
                varAy[idx].bValue = val;
            else
                AddVarBool(varName, val);
            return val;
        }

        //-------------------------------------------------------
        public double setDoubleOrAddIt(string varName, double val, double defaultValOnlyForAdd)
        {
            // An existing entry gets only dValue replaced; the default is applied only when a new
            // entry is created.
            int idx = indexOf(varName);
            if (idx > -1)
                varAy[idx].dValue = val;
            else
                AddVarDouble(varName, val, defaultValOnlyForAdd);
            return val;
        }
        //-------------------------------------------------------
        public double setDouble(string varName, double val)
        {
            int idx = indexOf(varName);
            if (idx > -1)
                varAy[idx].dValue = val;
            else
                AddVarDouble(varName, val);
            return val;
        }

        //-------------------------------------------------------
        public int indexOf(string varName)
        {
            // Linear, case-sensitive search over the used slots; the first match wins, and varName
            // must not be null because Equals is called on it.
            for (int i = 0; i <= lastIdx; i++)
            {
                if (varName.Equals(varAy[i].name))
                {
                    _lastIniVarWasFound = true;
                    return i;
                }
            }
            _lastIniVarWasFound = false;
            return -1;
        }

        //-------------------------------------------------------
        public bool readAllVariables(bool clearIniVariables)
        {
            bool ret = true;
            // A file that cannot be opened logs an entry and returns false without clearing the
            // list; clearing happens only after a successful open.
            if (openRead(_iniFileName))
            {
                if (clearIniVariables)
                    clearVariables();
                string iniStr = sr.ReadLine();
                int p;
                string type = "";
                string valu = "";
                string init = "";
                string iniVarName = "";
                bool defOk = false, valOk = false, typeOk = false;
                // Works as a small state machine: TYPE, VALU and INIT lines are gathered into the
                // locals until all three flags are set, then one variable is built and the state
                // reset; blank or unrecognised lines change nothing.
                while (iniStr != null)
                {
                    // The TYPE line is checked first and is the only line that supplies the name;
                    // the names before VALU and INIT are not read.
                    p = iniStr.IndexOf(FILEKEY_TYPE);
                    if (p > -1)
                    {
                        iniVarName = iniStr.Substring(0, p);
                        type = iniStr.Substring(p + FILEKEY_TYPE.Length);
                        typeOk = true;
                    }
                    else
                    {
                        // The value is everything after the key up to the end of the line, so
                        // string values keep inner and trailing spaces.
                        p = iniStr.IndexOf(FILEKEY_VALU);
                        if (p > -1)
                        {
                            valu = iniStr.Substring(p + FILEKEY_VALU.Length);
                            valOk = true;
                        }
                        else
                        {
                            p = iniStr.IndexOf(FILEKEY_INIT);
                            if (p > -1)
                            {
                                init = iniStr.Substring(p + FILEKEY_TYPE.Length);
                                defOk = true;
                            }
                        }
                    }
                    // A record is completed on whichever of its three lines comes last, so VALU
                    // and INIT may be in either order once a TYPE line is seen.
                    if (typeOk)
                    {
                        if (valOk)
                        {
                            if (defOk)
                            {
                                // A name already in the list, for example from an earlier load
                                // without clearing, is skipped and marks the result false.
                                if (indexOf(iniVarName) < 0)
                                {
                                    // An unknown type word maps to TYPE_NONE and falls to the
                                    // default branch; bad values also set ret to false but parsing
                                    // goes on with the next record.
                                    switch (stringToType(type))
                                    {
                                        case TYPE_BOOL:
                                            bool tryVal, tryDef;
                                            if (bool.TryParse(valu, out tryVal) && bool.TryParse(init, out tryDef))
                                            {
                                                if (_oldTested2015_09_18)
                                                    AddVarBool(iniVarName, tryVal, tryDef);
                                                else
                                                    setBoolOrAddIt(iniVarName, tryVal, tryDef);
                                            }
                                            else
                                                ret = false;
                                            break;
                                        case TYPE_STR:
                                            if (_oldTested2015_09_18)
                                                AddVarString(iniVarName, valu, init);
                                            else
                                                setStrOrAddIt(iniVarName, valu, init);
                                            break;
                                        case TYPE_DOUBLE:
                                            double dVal, dDef;
                                            // double.TryParse uses the current culture, as does
                                            // the concatenation in writeAllVariables, so a file
                                            // round-trips as long as the culture stays the same.
                                            if (double.TryParse(valu, out dVal) && double.TryParse(init, out dDef))
                                            {
                                                if (_oldTested2015_09_18)
                                                    AddVarDouble(iniVarName, dVal, dDef);
                                                else
                                                    setDoubleOrAddIt(iniVarName, dVal, dDef);
                                            }
                                            else
                                                ret = false;
                                            break;
                                        case TYPE_LONG:
                                            Int64 lVal, lDef;
                                            if (Int64.TryParse(valu, out lVal) && Int64.TryParse(init, out lDef))
                                            {
                                                if (_oldTested2015_09_18)
                                                    AddVarLong(iniVarName, lVal, lDef);
                                                else
                                                    setLongOrAddIt(iniVarName, lVal, lDef);
                                            }
                                            else
                                                ret = false;
                                            break;
                                        default:
                                            ret = false;
                                            break;
                                    }
                                }
                                else
                                    ret = false;
                                // Resets the collected parts after every completed record,
                                // including skipped ones, so the next TYPE line starts a new
                                // record.
                                type = "";
                                valu = "";
                                init = "";
                                typeOk = false;
                                valOk = false;
                                defOk = false;
                            }
                        }
                    }

                    // Reading continues to end of file even after errors, so ret reports whether
                    // any record failed, not where.
                    iniStr = sr.ReadLine();
                }
                this.closeRead();
            }
            else
            {

                System.Diagnostics.EventLog.WriteEntry("MELRAVIA_IM-ACXService", "readAllVariables.openRead[F](" + _iniFileName + ")");
                ret = false;
            }
            return ret;
        }
        //-------------------------------------------------------
        public bool writeAllVariables()
        {
            bool ret = false;
            try
            {
                // FileMode.Create in openWrite empties any existing file, so the file always holds
                // exactly the current list in array order.
                if (openWrite(_iniFileName))
                {

                    for (int i = 0; i < Length; i++)
                    {
                        Var var = varAy[i];
                        // Writes three lines per entry in TYPE, VALU, INIT order and then a blank
                        // line, matching what readAllVariables expects.
                        sw.WriteLine(var.name + FILEKEY_TYPE + typeToString(var.type));
                        if (var.type == TYPE_BOOL)
                        {
                            sw.WriteLine(var.name + FILEKEY_VALU + var.bValue.ToString());
                            sw.WriteLine(var.name + FILEKEY_INIT + var.bInitialValue.ToString());
                        }
                        else if (var.type == TYPE_STR)
                        {
                            sw.WriteLine(var.name + FILEKEY_VALU + var.sValue);
                            sw.WriteLine(var.name + FILEKEY_INIT + var.sInitialValue);
                        }
                        else if (var.type == TYPE_DOUBLE)
                        {
                            sw.WriteLine(var.name + FILEKEY_VALU + var.dValue);
                            sw.WriteLine(var.name + FILEKEY_INIT + var.dInitialValue);
                        }
                        else if (var.type == TYPE_LONG)
                        {
                            sw.WriteLine(var.name + FILEKEY_VALU + var.lValue);
                            sw.WriteLine(var.name + FILEKEY_INIT + var.lInitialValue);
                        }
                        // The blank line only separates records for readers of the file; the
                        // parser ignores it.
                        sw.WriteLine("");
                    }
                    ret = true;
                }
            }
            catch { ret = false; }
            // Runs on success, failure and exception alike, so the writer is never left open.
            this.closeWrite();
            return ret;
        }
        //----------------------------------------------------
        private String typeToString(int type)
        {
            // Any code outside the four known types is written as NONE, which stringToType maps
            // back to TYPE_NONE so reading that record fails.
            switch (type)
            {
                case TYPE_STR: return ("STRING");
                case TYPE_BOOL: return ("BOOL");
                case TYPE_DOUBLE: return ("DOUBLE");
                case TYPE_LONG: return ("LONG");
                default: return ("NONE");
            }
        }
        //----------------------------------------------------
        private int stringToType(String type)
        {
            // Matching is exact and case-sensitive, so "string" or "Bool" are read as TYPE_NONE.
            if (type != null)
                switch (type)
                {
                    case "STRING": return TYPE_STR;
                    case "BOOL": return TYPE_BOOL;
                    case "DOUBLE": return TYPE_DOUBLE;
                    case "LONG": return TYPE_LONG;
                }
            return TYPE_NONE;
        }

        //--------------------------------------
        private bool openRead(String iniFileName)
        {
            // Closing any writer first keeps only one stream open and flushes pending writes
            // before the file is read.
            closeWrite();
            if (!File.Exists(iniFileName))
                return false;
            try
            {
                // FileMode.Open does not create the file; a missing or locked file returns false
                // through the existence test or the catch.
                inStream = new FileStream(iniFileName, FileMode.Open);
                sr = new StreamReader(inStream, EncodingUtil._reader_streamEncoding);
                return (true);
            }
            catch
            {
                closeRead();
                return false;
            }
        }
        //--------------------------------------
        private bool openWrite(String iniFileName)
        {
            closeRead();
            try
            {
                // Any exception while opening is caught and reported as false after the partly set
                // fields are closed.
                outStream = new FileStream(iniFileName, FileMode.Create);
                sw = new StreamWriter(outStream, EncodingUtil._writer_streamEncoding);
                return (true);
            }
            catch
            {
                closeWrite();
                return false;
            }
        }
        //--------------------------------------
        private void closeRead()
        {
            // Reader and stream are closed separately because either may be null after a failed
            // open; both are then nulled so later checks see nothing open.
            if (sr != null) sr.Close();
            if (inStream != null) inStream.Close();
            sr = null;
            inStream = null;
        }
        //--------------------------------------
        private void closeWrite()
        {
            // Closing the writer flushes its buffer to the file; fields are nulled so a second
            // call does nothing.
            if (sw != null) sw.Close();
            if (outStream != null) outStream.Close();
            sw = null;
            outStream = null;
        }
    }
}
