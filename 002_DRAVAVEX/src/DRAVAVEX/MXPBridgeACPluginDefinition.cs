/*
 * Describes the access-control plugin to the VideoOS framework: fixed identity, a version string
 * and the plugin list. Init fills that list with one MXPBridgePlugin and Close empties it, so
 * ACPlugins is populated only between those two calls.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using VideoOS.Platform.AccessControl.Plugin;
using DRAVAVEX.Plugin;
using DRAVAVEX.Managers;


namespace DRAVAVEX
{
    public class MXPBridgeACPluginDefinition : ACPluginDefinition
    {
        /// <summary>
        /// ACPlugins returns this same list, so changes made by Init and Close show through it.
        /// </summary>
        private List<ACPlugin> _accessControlPlugins = new List<ACPlugin>();

        public override Guid Id
        {
            get
            {
                return new Guid("fad2e59e-2e9f-45f8-8dc9-d1cb6518fbf0");
            }
        }

        public override string Name
        {
            get
            {
                return "DRAVAVEX";
            }
        }

        public override string Manufacturer
        {
            get
            {
                return "Your Company";
            }
        }

        public override string VersionString
        {
            get
            {
                LogFile.ACUtil_Log(1, "MXPBridgeACPluginDefinition", "VersionText(line1)");
                int release;
                // Only a release from 1 to 26 gets a letter suffix; anything unparsable or outside
                // that range yields the bare "1.0".
                if (!int.TryParse("2", out release) || release <= 0 || release >= 27)
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", "1", "0");
                }

                // For release 2 the suffix is 'a' + 2 - 1 = 'b', giving "1.0b".
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}{2}", "1", "0", (char)('a' + release - 1));
            }
        }

        public override List<ACPlugin> ACPlugins
        {
            get
            {
                return _accessControlPlugins;
            }
        }

        public override void Init()
        {
            LogFile.ACUtil_Log(1, "MXPBridgeACPluginDefinition", "Init(line1)");
            // Each call appends, so calling Init twice without Close leaves two plugins in the
            // list.
            _accessControlPlugins.Add(new MXPBridgePlugin());
        }

        public override void Close()
        {
            LogFile.ACUtil_Log(1, "MXPBridgeACPluginDefinition", "Close(line1)");
            _accessControlPlugins.Clear();
        }
    }
}
