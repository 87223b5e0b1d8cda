/*
 * Keeps up to 100 named settings of four kinds (string, bool, double, long) in an in-memory table
 * and saves them to a text file. In the file each setting is a group of three lines, name + "
 * :TYPE: " + kind, name + " :VALU: " + current value and name + " :INIT: " + initial value,
 * followed by a blank line. A constructor fixes the file path, and initializeIni or
 * readAllVariables fill the table through the AddVar methods. The get and set methods find entries
 * by name through indexOf, and writeAllVariables rewrites the whole file. openRead and openWrite
 * share the four stream fields and each closes the other side first.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using System.Diagnostics;  // EventLog

using System.IO;

using hum_config;

using MXPBridge;

namespace MXPBridge
{
    public class iniFile
    {
        // *************************************************** VARIABLES
         public string INI_DEFAULT_NAME
        {
            get
            {
                // Adds a backslash only when the base directory lacks one, so both "C:\app\" and
                // "C:\app" give "C:\app\im-acx.ini".
                if ( (Program._thisBaseDir.Substring ( Program._thisBaseDir.Length-1,1)).Equals ( "\\" ) )
                    return (Program._thisBaseDir+_IsonIni);
                return (Program._thisBaseDir + "\\" + _IsonIni);
            }
        }

        public string INI_SCHEDULE_DEFAULT_NAME
        {
            get
            {
                // Joins the base directory, a backslash and a fixed schedule file name.
                return (Program._thisBaseDir + "\\im-acx_schedule.ini");
            }
        }

        // *************************************************** INI VARIABLE TYPES
        public const int TYPE_NONE = 0;
        /// <summary>
        /// These codes are stored in Var.type and converted to and from the file's type text by
        /// typeToString and stringToType. TYPE_NONE is what stringToType gives for unknown text,
        /// and readAllVariables then rejects that group.
        /// </summary>
        public const int TYPE_STR = 1;
        public const int TYPE_BOOL = 2;
        public const int TYPE_DOUBLE = 3;
        public const int TYPE_LONG = 4;

        // *************************************************** FILE KEYS
        private const string  FILEKEY_TYPE =" :TYPE: ";
        /// <summary>
        /// Each key has a space on both sides. readAllVariables finds a key with IndexOf and takes
        /// everything after it as the value, and on TYPE lines everything before it as the name.
        /// </summary>
        private const string  FILEKEY_VALU =" :VALU: ";
        private const string  FILEKEY_INIT =" :INIT: ";

        // *************************************************** 
        public const string _IsonIni = "im-acx.ini";
        /// <summary>
        /// Every file operation except preIniLookup uses this path. Both constructors set it.
        /// </summary>
        public string _iniFileName = "";

        /// <summary>
        /// This is the capacity of varAy. The AddVar methods refuse a new entry once every slot up
        /// to this count is used.
        /// </summary>
        private const int maxIdx = 100;

        private bool msgOk = true;
        
        // C# to transfer ini variable names and values from "STRUCT" to  "CLASS" gave me problems.
        public struct Var
        {
            public string name;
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
        /// Slots 0 to lastIdx are in use, and lastIdx -1 means the table is empty. Every scan stops
        /// at lastIdx, so clearVariables hides old entries without erasing them.
        /// </summary>
        public Var[] varAy = new Var[maxIdx];
        private int lastIdx = -1;

        // ====== Files ============
        private FileStream inStream;
        /// <summary>
        /// The stream fields are null while closed. The close methods null them again, so closing
        /// twice does nothing.
        /// </summary>
        private FileStream outStream;
        private StreamReader sr;
        private StreamWriter sw;

        // ====== Messages ============
        private bool _showMsg_IniVarNotFound = true;
        /// <summary>
        /// Each message flag is set to false once the user ticks "hide these messages" in the
        /// dialog. It stays false for the life of this instance.
        /// </summary>
        private bool _showMsg_IniAddLimitExceeded = true;

        // ====== PUBLIC BOOL ============
        public bool _lastIniVarWasFound = false;
        
        // ====== OLD-TEST CONTROL VARS ============
        // THESE ARE USED 'FOR NOW' TO SWITCH CODE IN THIS SPECIFIC FILE
        // 2015_09_18a      NEW::AddVarXxxx(...) ACCESS FUNCTION
        //       CAUGHT "public bool AddVarString( string varName , string value , string defaultValue )"
        //           IN STARTUP ERROR:: CAN NOT ADD INI STRING-VARIABLE, 'IPAccessAdminName'
        public static bool _oldTested2015_09_18 = true;  
        
        /// <summary>
        /// When true, every getStr call writes one or two extra event log entries with the index
        /// and the value found.
        /// </summary>
        public static bool _ExtraEventLogMessage = false;

        // *************************************************** CONSTRUCTORS
        public iniFile ( string iniFilePathAndName )
        {
            // The path is split at its last backslash. If that directory does not exist, the
            // current directory replaces it and the file name is kept. For example,
            // "D:\missing\a.ini" with current directory "C:\work" becomes "C:\work\a.ini".
            int i = iniFilePathAndName.LastIndexOf ( "\\" );
            string dir, fName;

            if (i > -1)
            {
                fName = iniFilePathAndName.Substring ( i+1 );
                dir = iniFilePathAndName.Substring ( 0 , i+1 );
                if ( ! Directory.Exists ( dir ) )
                {
                    dir = Directory.GetCurrentDirectory();
                    if ( ! (dir.Substring(dir.Length - 1)).Equals("\\") )
                        dir += "\\";
                }
                iniFilePathAndName = (dir + fName);

            }
            else if ( (iniFilePathAndName.Substring ( 1,1 )).Equals (":") )
            {
                // A colon as second character with no backslash is read as a drive prefix. The
                // first two characters become the directory and the text from index 3 on becomes
                // the file name.
                fName = iniFilePathAndName.Substring ( 3 );
                dir = iniFilePathAndName.Substring ( 0,2 );
                if ( ! Directory.Exists ( dir ) )
                {
                    dir = Directory.GetCurrentDirectory();
                    if ( ! (dir.Substring(dir.Length - 1)).Equals("\\") )
                        dir += "\\";
                }
                iniFilePathAndName = (dir + fName);

            }
            else
            {
                // A bare name without drive or backslash is placed in the current working
                // directory.
                dir = Directory.GetCurrentDirectory();
                iniFilePathAndName = (dir + "\\" + iniFilePathAndName);
            }

            _iniFileName = iniFilePathAndName;
        }
        
        public iniFile ()
        {
            // Uses the fixed ini name in the program's base directory.
            _iniFileName = INI_DEFAULT_NAME;
        }
        
        
        // ############################################ 
        // *************************************************** 
        public bool preIniLookup ( string iFile , string iniVarName , ref long appMode )
        {
            // Scans the given file, not _iniFileName, without loading the table. It stops at the
            // first line that starts with iniVarName, has at least three colon-separated parts,
            // whose second part begins with "VALU", and whose trimmed third part parses as a long.
            // For example, "AppMode :VALU: 3" splits into "AppMode ", "VALU", " 3", so appMode
            // becomes 3. The match is a prefix match, so a line for "AppModeX" also fits
            // "AppMode". When the method returns false, appMode is left unchanged.
            if ( ! openRead ( iFile ) )
                return false;

            string inLine = sr.ReadLine();
            while ( inLine != null )
            {
                if ( inLine.StartsWith ( iniVarName ) )
                {
                    string[] stAy = inLine.Split ( ':' );
                    if ( stAy.Length >= 3 )
                        if ( stAy[1].ToUpper().StartsWith ( "VALU" ) )
                        {
                            long l = -1;
                            if ( long.TryParse ( stAy[2].Trim () , out l ) )
                            {
                                appMode = l;
                                closeRead();
                                return true;
                            }
                        }
                }

                inLine = sr.ReadLine();
            }

            closeRead();

            return false;
        }

        // ############################################ 
        // ****************************************************
        public bool initializeIni ( bool clearIniVariables )
        {
            // Returns false without touching the table when the file is missing. Otherwise it
            // returns whatever readAllVariables reports.
            if ( ! iniExists () )
                return false;

            if ( ! readAllVariables ( clearIniVariables ) )
            {
                return false;
            }

            return true;
        }

        // *************************************************** 
        public int Length
        {
            get
            {
                // lastIdx is zero-based, so the count is one more. An empty table gives 0.
                return (lastIdx + 1);
            }
        }

        // ****************************************************
        public bool iniExists ()
        {
            if ( File.Exists ( _iniFileName ) )
                return true;

            return false;
        }

        // ****************************************************
        public void clearVariables ()
        {
            // Only the counter is reset. Later Adds overwrite the old slots from index 0.
            lastIdx = -1;
        }

        // ############################################ ADD
        // *************************************************** AddVarString(2)
        public bool AddVarString ( string varName , string value , string defaultValue )
        {
            // An entry is added only when the name is new. An existing entry is left unchanged and
            // true is still returned, so an AddVar call never overwrites a value. The catch turns
            // exceptions into false, for example a null varName reaching Equals in indexOf when
            // the table is not empty.
            try
            {
                int idx = indexOf ( varName );
                if ( idx < 0 )
                {
                    Var v = new Var();

                    v.name = varName;
                    v.type = iniFile.TYPE_STR;
                    v.sValue = value;
                    v.sInitialValue = defaultValue;
                    
                    if ( lastIdx + 1 < maxIdx )
                    {
                        // The pre-increment moves lastIdx and then fills that slot. The check
                        // above keeps the index at 99 or below. For example, lastIdx 98 passes (99
                        // < 100) and stores at slot 99, and the next call with lastIdx 99 is
                        // refused with the limit dialog.
                        varAy[++lastIdx] = v;
                    }
                    else
                    {
                        msg_addLimitExceeded ( varName , "string" );
                        return false;
                    }
                    
                    return true;
                }
                // else, ini variable 'varName' already exists.  
                return true;
            }
            catch
            {
                return false;
            }

        }

        public bool AddVarString ( string varName , string value )
        {
            // Uses the current value as the initial value too.
            return AddVarString(varName, value, value);
        }
        
        // *************************************************** AddVarBool(1)
        public bool AddVarBool ( string varName , Boolean value , Boolean defaultValue )
        {
            // Follows the same add-if-absent rule and 100-slot limit as AddVarString, filling the
            // bool pair.
            try
            {
                int idx = indexOf ( varName );
                if ( idx < 0 )
                {
                    Var v = new Var();

                    v.name = varName;
                    v.type = iniFile.TYPE_BOOL;
                    v.bValue = value;
                    v.bInitialValue = defaultValue;


                    if (lastIdx + 1 < maxIdx)
                    {
                        varAy[++lastIdx] = v;
                    }
                    else
                    {
                        msg_addLimitExceeded(varName, "bool");
                        return false;
                    }

                    return true;
                }
                // else, ini variable 'varName' already exists.  
                return true;
            }
            catch
            {
                return false;
            }

        }

        public bool AddVarBool(string varName, Boolean value)
        {
            return AddVarBool ( varName, value, value );
        }

        // *************************************************** AddVarDouble(1)
        public bool AddVarDouble(string varName, double value, double defaultValue)
        {
            // Follows the same add-if-absent rule and limit, filling the double pair.
            try
            {
                int idx = indexOf(varName);
                if (idx < 0)
                {
                    Var v = new Var();

                    v.name = varName;
                    v.type = iniFile.TYPE_DOUBLE;
                    v.dValue = value;
                    v.dInitialValue = defaultValue;


                    if (lastIdx + 1 < maxIdx)
                    {
                        varAy[++lastIdx] = v;
                    }
                    else
                    {
                        msg_addLimitExceeded(varName, "double");
                        return false;
                    }

                    return true;
                }
                // else, ini variable 'varName' already exists.  
                return true;
            }
            catch
            {
                return false;
            }

        }

        public bool AddVarDouble(string varName, double value)
        {
            return AddVarDouble(varName, value, value);
        }
        
        // *************************************************** AddVarLong(1)
        public bool AddVarLong ( string varName , long value , long defaultValue )
        {
            // Follows the same add-if-absent rule and limit, filling the long pair.
            try
            {
                int idx = indexOf ( varName );
                if ( idx < 0 )
                {
                    Var v = new Var();

                    v.name = varName;
                    v.type = iniFile.TYPE_LONG;
                    v.lValue = value;
                    v.lInitialValue = defaultValue;


                    if (lastIdx + 1 < maxIdx)
                    {
                        varAy[ ++lastIdx ] = v;
                    }
                    else
                    {
                        msg_addLimitExceeded(varName, "long");
                        return false;
                    }

                    return true;
                }
                // else, ini variable 'varName' already exists.  
                return true;
            }
            catch
            {
                return false;
            }

        }

        public bool AddVarLong(string varName, long value)
        {
            return AddVarLong(varName, value, value);
        }

        // ############################################ GET
        // *************************************************** GET
        public string getStr(string varName)
        {
            // Returns the sValue field whatever the entry's type is, so a name stored as bool,
            // double or long gives null. A missing name shows the not-found dialog and returns "".
            // A caller can tell that apart from a stored empty string through _lastIniVarWasFound.
            int idx = indexOf ( varName );
            if ( _ExtraEventLogMessage )
                Program.EventLog_WriteEntry ( EventLogEntryType.Information , "MX:INIgetStr" , (idx.ToString () + " for varName: " + varName) );
            if ( idx > -1 )
            {
                if ( _ExtraEventLogMessage )
                    Program.EventLog_WriteEntry ( EventLogEntryType.Warning , "MX:INIgetStr" , ("RETURN(varAy[idx].sValue: " + varAy[idx].sValue + ")") );
                return (varAy[idx].sValue);
            }
            msg_varNotFound ( varName , "get-string" );
            return "";
        }

        public Boolean getBool(string varName)
        {
            // A missing name gives false after the dialog, which looks like a stored false.
            // _lastIniVarWasFound tells the two apart.
            int idx = indexOf(varName);
            if (idx > -1)
                return (varAy[idx].bValue);

            msg_varNotFound(varName, "get-bool");
            return false;
        }

        public double getDouble(string varName)
        {
            // A missing name gives 0.0 after the dialog.
            int idx = indexOf(varName);
            if (idx > -1)
                return (varAy[idx].dValue);

            msg_varNotFound(varName, "get-double");
            return 0.0;
        }

        public long getLong(string varName)
        {
            // A missing name gives 0 after the dialog.
            int idx = indexOf(varName);
            if (idx > -1)
                return (varAy[idx].lValue);

            msg_varNotFound(varName, "get-long");
            return 0;
        }


        // *************************************************** SET
        public long setLongOrAddIt(string varName, long val , long defaultValOnlyForAdd )
        {
            // For an existing name only the current value changes and the initial value is kept. A
            // missing name is added with val as current value and defaultValOnlyForAdd as initial
            // value, and the not-found dialog follows. The return value is always val, not
            // success. If the table is full, both the limit dialog and the not-found dialog appear
            // and nothing is stored.
            int idx = indexOf(varName);
            if (idx > -1)
                varAy[idx].lValue = val;
            else
            {
                AddVarLong(varName, val, defaultValOnlyForAdd);
                msg_varNotFound(varName, "set-long");
            }
                return (val);
        }
        public long setLong ( string varName , long val )
        {
            // Same as setLongOrAddIt, except that a newly added entry gets val as its initial
            // value too.
            int idx = indexOf ( varName );
            if ( idx > -1 )
                varAy[ idx ].lValue = val;
            else
            {
                AddVarLong ( varName , val );
                msg_varNotFound ( varName , "set-long" );
            }
            return (val);
        }

        // *************************************************** 
        public string setStrOrAddIt ( string varName , string val , string defaultValOnlyForAdd )
        {
            // Applies the string version of the rule: an existing entry keeps its initial value,
            // and a missing one is added with the given initial value plus a dialog.
            int idx = indexOf(varName);
            if (idx > -1)
                varAy[idx].sValue = val;
            else
            {
                AddVarString ( varName , val , defaultValOnlyForAdd );
                msg_varNotFound(varName, "set-string");
            }
            return (val);
        }
        public string setStr ( string varName , string val )
        {
            // A missing name is added with val as both current and initial value, and then the
            // dialog is shown.
            int idx = indexOf ( varName );
            if ( idx > -1 )
                varAy[ idx ].sValue = val;
            else
            {
                AddVarString ( varName , val );
                msg_varNotFound ( varName , "set-string" );
            }
            return (val);
        }
        
        // *************************************************** 
        public bool setBoolOrAddIt(string varName, Boolean val, Boolean defaultValOnlyForAdd)
        {
            // Applies the bool version of the set-or-add rule. The result is always val.
            int idx = indexOf(varName);
            if (idx > -1)
                varAy[idx].bValue = val;
            else
            {
                AddVarBool(varName, val, defaultValOnlyForAdd);
                msg_varNotFound(varName, "set-bool");
            }
            return (val);
        }

        public bool setBool(string varName, Boolean val)
        {
            // A missing name is added with val as both current and initial value, and then the
            // dialog is shown.
            int idx = indexOf(varName);
            if (idx > -1)
                varAy[idx].bValue = val;
            else
            {
                AddVarBool(varName, val);
                msg_varNotFound(varName, "set-bool");
            }
            return (val);
        }

        // *************************************************** 
        public double setDoubleOrAddIt(string varName, double val , double defaultValOnlyForAdd )
        {
            // Applies the double version of the set-or-add rule. The result is always val.
            int idx = indexOf(varName);
            if (idx > -1)
                varAy[idx].dValue = val;
            else
            {
                AddVarDouble(varName, val, defaultValOnlyForAdd );
                msg_varNotFound(varName, "set-double");
            }
            return (val);
        }
        
        public double setDouble(string varName, double val)
        {
            // A missing name is added with val as both current and initial value, and then the
            // dialog is shown.
            int idx = indexOf(varName);
            if (idx > -1)
                varAy[idx].dValue = val;
            else
            {
                AddVarDouble(varName, val);
                msg_varNotFound(varName, "set-double");
            }
            return (val);
        }

        // ############################################ 
        // *************************************************** 
        public int indexOf ( string varName )
        {
            // Does a linear scan that returns the first exact, case-sensitive match, with at most
            // 100 comparisons. Every call sets _lastIniVarWasFound, so the get, set and AddVar
            // methods all leave it reflecting their own lookup.
            for ( int i = 0; i <= lastIdx; i++ )
            {
                if ( varName.Equals ( varAy[ i ].name ) )
                {
                    _lastIniVarWasFound = true;
                    return i;
                }
            }
            _lastIniVarWasFound = false;
            return -1;
        }

        // *************************************************** 
        public Boolean readAllVariables ( bool clearIniVariables )
        {
            // Reads the file line by line. The flags t, v and i record that a TYPE, VALU and INIT
            // line has been seen. Once all three are set, the group becomes an entry and the flags
            // reset. Only the TYPE line supplies the name. Lines with no key, such as the blank
            // separators, are skipped. A bad group or a name already in the table sets success to
            // false, but reading goes on, so true means every group was applied.
            bool success = true;

            if ( ! openRead ( _iniFileName ) )
            {
                // An open failure is written to the Windows event log with the path before
                // returning false.
                EventLog.WriteEntry ( "MELRAVIA_IM-ACXService" , "readAllVariables.openRead[F](" + _iniFileName + ")" );
                return false;
            }

            // Clearing happens only after the file has opened, so a missing or locked file leaves
            // the current table as it was.
            if ( clearIniVariables )
                clearVariables ();

            string inLine = sr.ReadLine();
            int idx;
            string sType = "", sVal = "", sInit = "" , varName="";
            bool t = false , v = false , i = false;

            while ( inLine != null )
            {
                // The keys are tried in the order TYPE, VALU, INIT, so a line that holds more than
                // one key counts only as the first one found.
                idx = inLine.IndexOf ( FILEKEY_TYPE );
                if ( idx > -1 )
                {
                    varName = inLine.Substring ( 0 , idx );
                    sType = inLine.Substring ( (idx + FILEKEY_TYPE.Length) );
                    t = true;
                }
                else
                {
                    idx = inLine.IndexOf ( FILEKEY_VALU );
                    if ( idx > -1 )
                    {
                        sVal = inLine.Substring ( (idx + FILEKEY_VALU.Length) );
                        v = true;
                    }
                    else
                    {
                        idx = inLine.IndexOf ( FILEKEY_INIT );
                        if ( idx > -1 )
                        {
                            // The INIT value is cut at the offset of FILEKEY_TYPE's length. Both
                            // keys are eight characters long, so the offset matches.
                            sInit = inLine.Substring ( (idx + FILEKEY_TYPE.Length) );
                            i = true;
                        }
                    }
                }


                if ( t && v && i )
                {
                    // A name already present makes the whole read report failure. Reading with
                    // clearIniVariables false therefore fails for every name loaded earlier.
                    if ( indexOf ( varName ) < 0 )
                    {
                        switch ( stringToType ( sType ) )
                        {
                            case iniFile.TYPE_BOOL:
                                Boolean bVal, bInit;
                                // Boolean.TryParse accepts "True" and "False" without regard to
                                // case, which matches what bool.ToString writes. Both VALU and
                                // INIT must parse or the group is dropped.
                                if ( Boolean.TryParse ( sVal , out bVal ) && Boolean.TryParse ( sInit , out bInit ) )
                                {

                                    // With the static flag true, the entry is added directly. With
                                    // it false, setBoolOrAddIt is used. Because this branch runs
                                    // only for a name not yet present, that path would also show
                                    // the not-found dialog for each group loaded.
                                    if ( _oldTested2015_09_18 )
                                        AddVarBool(varName, bVal, bInit);
                                    else
                                        setBoolOrAddIt ( varName , bVal , bInit );

                                }
                                else
                                {
                                    success = false;
                                }

                                break;

                            case iniFile.TYPE_STR:
                                // String groups need no parsing, so they are never counted as
                                // failures here.
                                if ( _oldTested2015_09_18 )
                                    AddVarString ( varName , sVal , sInit );
                                else
                                    setStrOrAddIt ( varName , sVal , sInit );
                                break;

                            case iniFile.TYPE_DOUBLE:
                                double dVal, dInit;
                                // Both parse here and the string concatenation in
                                // writeAllVariables use the current culture. Values therefore
                                // round-trip only under the same decimal separator.
                                if ( double.TryParse ( sVal , out dVal ) && double.TryParse ( sInit , out dInit ) )
                                {
                                    if ( _oldTested2015_09_18 )
                                        AddVarDouble(varName, dVal, dInit);
                                    else
                                        setDoubleOrAddIt ( varName , dVal , dInit );
                                }
                                else
                                {
                                    success = false;
                                }
                                break;

                            case iniFile.TYPE_LONG:
                                long lVal, lInit;
                                if ( long.TryParse ( sVal , out lVal ) && long.TryParse ( sInit , out lInit ) )
                                {
                                    if ( _oldTested2015_09_18 )
                                        AddVarLong(varName, lVal, lInit);
                                    else
                                        setLongOrAddIt ( varName , lVal , lInit );
                                }
                                else
                                {
                                    success = false;
                                }
                                break;

                            // An unknown type text maps to TYPE_NONE and lands here.
                            default:
                                success = false;
                                break;
                        }
                    }
                    else
                    {
                        success = false;
                    }

                    // The flags reset after any complete group, accepted or not, so the next three
                    // keyed lines form the next group.
                    t = false;
                    v = false;
                    i = false;
                }

                inLine = sr.ReadLine();
            }

            closeRead();
            return success;
        }

        // ****************************************************
        public Boolean writeAllVariables ()
        {
            // FileMode.Create in openWrite truncates the file, so the table fully replaces its
            // contents. The catch turns write errors into false, and closeWrite runs in both cases
            // to flush and release the file.
            bool success = false;
            try
            {
                if ( ! openWrite ( _iniFileName ) )
                {
                    return false;
                }

                for ( int idx = 0; idx <= lastIdx; idx++ )
                {
                    Var v = varAy[ idx ];
                    // The TYPE line comes first because readAllVariables takes the name only from
                    // it.
                    sw.WriteLine ( v.name + FILEKEY_TYPE + typeToString ( v.type ) );

                    if ( v.type == iniFile.TYPE_BOOL )
                    {
                        sw.WriteLine ( v.name + FILEKEY_VALU + v.bValue.ToString () );
                        sw.WriteLine ( v.name + FILEKEY_INIT + v.bInitialValue.ToString () );
                    }
                    else if ( v.type == iniFile.TYPE_STR )
                    {
                        sw.WriteLine ( v.name + FILEKEY_VALU + v.sValue );
                        sw.WriteLine ( v.name + FILEKEY_INIT + v.sInitialValue );
                    }
                    else if ( v.type == iniFile.TYPE_DOUBLE )
                    {
                        sw.WriteLine ( v.name + FILEKEY_VALU + v.dValue );
                        sw.WriteLine ( v.name + FILEKEY_INIT + v.dInitialValue );
                    }
                    else if ( v.type == iniFile.TYPE_LONG )
                    {
                        sw.WriteLine ( v.name + FILEKEY_VALU + v.lValue );
                        sw.WriteLine ( v.name + FILEKEY_INIT + v.lInitialValue );
                    }

                    // This blank line separates groups. The reader ignores it.
                    sw.WriteLine ( "" );
                }

                success = true;
            }
            catch
            {
                success = false;
            }

            closeWrite ();
            return success;
        }

        // *************************************************** 
        private string typeToString(int type)
        {
            // An unknown code is written as "NONE". On reading, stringToType maps that back to
            // TYPE_NONE, and the group is rejected.
            switch (type)
            {
                case TYPE_STR:
                    return "STRING";

                case TYPE_BOOL:
                    return "BOOL";

                case TYPE_DOUBLE:
                    return "DOUBLE";

                case TYPE_LONG:
                    return "LONG";


                default:
                    return "NONE";
            }
        }

        // *************************************************** 
        private int stringToType ( string type )
        {
            // The match is exact and case-sensitive, so "long" in the file is not accepted as
            // LONG.
            switch ( type )
            {
                case "STRING":
                    return iniFile.TYPE_STR;

                case "BOOL":
                    return iniFile.TYPE_BOOL;

                case "DOUBLE":
                    return iniFile.TYPE_DOUBLE;

                case "LONG":
                    return iniFile.TYPE_LONG;

                default:
                    return iniFile.TYPE_NONE;
            }
        }

        // ############################################ OPEN/CLOSE FILES
        // *************************************************** 
        private Boolean openRead ( string iniFileName )
        {
            // Any open writer is closed first so the same instance does not hold the file for
            // reading and writing at once. A missing file returns false before any stream is
            // created.
            closeWrite ();
            if ( ! File.Exists ( iniFileName ) )
            {
                return false;
            }

            try
            {
                inStream = new FileStream ( iniFileName , FileMode.Open );
                sr = new StreamReader ( inStream , EncodingUtil._reader_streamEncoding );
                return true;
            }
            catch
            {
                // A partly opened reader is closed so the fields are null again after a failure.
                closeRead ();
                return false;
            }


        }

        // ****************************************************
        private Boolean openWrite ( string iniFileName )
        {
            // Any open reader is closed first, which also releases a file that readAllVariables or
            // preIniLookup was reading.
            closeRead ();

            try
            {
                // Create makes a new file or truncates an existing one.
                outStream = new FileStream ( iniFileName , FileMode.Create );
                sw = new StreamWriter ( outStream , EncodingUtil._writer_streamEncoding );
                return true;
            }
            catch
            {
                closeWrite ();
                return false;
            }
        }

        // *************************************************** 
        private void closeRead ()
        {
            // Closing the reader also closes its stream, and the second Close call on it has no
            // further effect. The nulls make later calls do nothing.
            if ( sr != null ) sr.Close ();
            if ( inStream != null ) inStream.Close ();
            sr = null;
            inStream = null;
        }

        // ****************************************************
        private void closeWrite ()
        {
            // Closing the writer flushes buffered lines to disk before the stream is released.
            if ( sw != null ) sw.Close ();
            if ( outStream != null ) outStream.Close ();
            sw = null;
            outStream = null;
        }

        // ############################################ MESSAGE BOXES
        // *************************************************** 
        private DialogResult msg_varNotFound ( string varName , string varType )
        {
            // Shows a modal dialog owned by the main form. The box in the dialog switches off
            // later messages of this kind. When messages are switched off, Ignore is returned
            // without any dialog.
            if ( _showMsg_IniVarNotFound )
            {
                OK_dialog x = new OK_dialog ( "Note" , varType + ": Unable to find INI variable, '" + varName + "'." , "Please save settings to initialize the variable(s)." , "hide these messages" , false , MessageBoxButtons.OK );
                DialogResult res = x.ShowDialog ( FormMain._this );

                if ( x._isChecked )
                    _showMsg_IniVarNotFound = false;

                return res;
            }

            return DialogResult.Ignore;
        }

        // *************************************************** 
        private DialogResult msg_addLimitExceeded ( string varName , string varType )
        {
            // Works like msg_varNotFound for a full table, with its own hide flag and no second
            // text line.
            if ( _showMsg_IniAddLimitExceeded )
            {
                OK_dialog x = new OK_dialog ( "Warning" , "Can Not ADD INI " + varType + "-variable, '" + varName + "'." , null , "hide these messages" , false , MessageBoxButtons.OK );
                DialogResult res = x.ShowDialog ( FormMain._this );

                if ( x._isChecked )
                    _showMsg_IniAddLimitExceeded = false;

                return res;
            }

            return DialogResult.Ignore;
        }
    }
}
