using System;
using System.Reflection;


// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyDescription("DRAVAVEX integration")]
[assembly: System.Runtime.InteropServices.ComVisible(false)]
[assembly: System.CLSCompliant(true)]
namespace DRAVAVEX {
	internal abstract class AssemblyInfo
	{
        internal const string Major                 = "1";
        internal const string Minor                 = "0";
        internal const string Build                 = "1";
        internal const string Revision              = "2";
        internal const string BuildDate             = "";
        
		internal const string Version               = "1.0.1.2";
		internal const string FileVersion			= "1.0.1.2";
		internal const string AssemblyVersion		=  "1.0.0.0";
        internal const string CompanyName           = "Your Company";
        internal const string Copyright             = "© Your Company. All rights reserved";
		internal const string Trademark             = "";

        internal const string ProductName           = "DRAVAVEX integration to XProtect";
        internal const string ProductNameShort      = "DRAVAVEX";
        internal const string Description           = "DRAVAVEX integration";
        internal const string Configuration         = "Release";
        internal const string FullDescription       = Description;
			
		protected AssemblyInfo() {}
	}
}
