namespace DRAVAVEX.Plugin
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Drawing;
    using VideoOS.Platform.AccessControl;
    using VideoOS.Platform.AccessControl.Plugin;
    using DRAVAVEX.Managers;
    using System.Globalization;
    using DRAVAVEX.Resources;

    /// <summary>
    /// Access-control plugin entry point; it holds the setting definitions, door icons and
    /// categories, and builds the system object for each configured instance.
    /// </summary>
    public class MXPBridgePlugin : ACPlugin
    {

        /// <summary>
        /// object initialization
        /// </summary>
        private List<ACPropertyDefinition> _propertyDefinitions = new List<ACPropertyDefinition>();
        /// <summary>
        /// Static, so every plugin instance shares one icon list; GetIcons fills it only while it
        /// is empty, and Close on any instance empties it for all of them.
        /// </summary>
        public static List<ACIconInfo> _icons = new List<ACIconInfo>();
        private List<ACCategoryInfo> _categories = new List<ACCategoryInfo>();

        /// <summary>
        /// Global Plugin guid. (MxPB "ae8f10e6-7966-4ff4-93d0-112130371b3f")
        /// </summary>
        public override Guid Id
        {
            get
            {
                // The plugin's identity is fixed here; changing it makes a different plugin as far
                // as the host is concerned.
                return new Guid("ae8f10e6-7966-4ff4-93d0-112130371b3f");
            }
        }

        /// <summary>
        /// Plugin name that will be displayed in the Milestone management client / DRAVAVEX
        /// </summary>
        public override string Name
        {
            get
            {
                return "DRAVAVEX";
            }
        }

        /// <summary>
        /// plugin Version as System.Version.
        /// </summary>
        public override Version Version
        {
            get
            {
                // Keep this in step with VersionText, which builds its text separately.
                return new Version("1.0.1.2");
            }
        }

        /// <summary>
        /// plugin Version as a string.
        /// </summary>
        public override string VersionText
        {
            get
            {
                 LogFile.ACUtil_Log(4, "MXPBridgePlugin", "VersionText()-line1");

                int buildNumber = 0;
                // The parsed value is always 2, so this returns "1.0b": the build number maps to a
                // letter, where 1 is 'a' and 2 is 'b'. Values from 1 to 26 stay within 'a' to 'z';
                // anything outside that range gives plain "1.0".
                if ((int.TryParse("2", out buildNumber)) && buildNumber > 0 && buildNumber < 27)
                { return String.Format(CultureInfo.InvariantCulture, "{0}.{1}{2}", "1", "0", (char)('a' + buildNumber - 1)); }
                else
                { return String.Format(CultureInfo.InvariantCulture, "{0}.{1}", "1", "0"); }

            }
        }//End 'public override string VersionText()'

        public override Image Icon
        {
            // No plugin image is supplied.
            get { return null; }
        }

        /// <summary>
        /// Initializes and configures the ACPlugin.
        /// Defines the Properties used for configuration of the MXPBridgePlugin
        /// </summary>
        public override void Init()
        {

            // Init replaces the whole definition list, so calling it again puts every default
            // back.
            LogFile.ACUtil_Log(1, "MXPBridgePlugin", "Init(line1)");      // Used for Debug Only
            // Reset to default values.
            _propertyDefinitions = new List<ACPropertyDefinition>()
            {
                new ACPropertyDefinition(
                    PropertyKeys.Address,  // key
                    StringResources.Address,
                    "127.0.0.1",  // defaultValue
                    0, // displayOrder - not used
                    false, // isSensitive
                    StringResources.AddressToolTip, // toolTip
                    "StringType", // valueType
                    new List<ACProperty>()), // possibleValues - Currently not used

                new ACPropertyDefinition(
                    PropertyKeys.Port,
                    StringResources.Port,
                     85.ToString(),
                    0, 
                    false,
                    StringResources.PortToolTip,
                    "IntType",
                    new List<ACProperty>()),

                new ACPropertyDefinition(
                    PropertyKeys.User,
                StringResources.UserName,
                    "username",
                    0,
                    false,
                    StringResources.UserNameToolTip,
                    "StringType",
                    new List<ACProperty>()),

                new ACPropertyDefinition(
                    PropertyKeys.Pass,
                    StringResources.Password,
                    "password",
                    0,
                    true,
                    StringResources.PasswordToolTip,
                     "PasswordStringType",
                    new List<ACProperty>()),

                new ACPropertyDefinition(
                    PropertyKeys.AccessMgmtAddr,
                    "Access Managment Address",
                    "127.0.0.1",
                    0,
                    false,
                    "Smart Client Access Managment Button",
                    "StringType",
                    new List<ACProperty>()),

            };
        } //End 'public override void Init()'

        /// <summary>
        /// Deinitializes the plugin. Called by the Management Client when the plugin is unloaded.
        /// Should release all resources that the plugin has used.
        /// </summary>
        public override void Close()
        {
            LogFile.ACUtil_Log(1, "MXPBridgePlugin", "Close(line1)");      // Used for Debug Only
            // Emptying the lists means GetPropertyDefinitions and GetCategories return empty
            // collections until Init runs again.
            _propertyDefinitions.Clear();
            _categories.Clear();
            // Because the shared icon list is empty now, the next GetIcons call loads it again.
            _icons.Clear();
        } //End 'public override void Close()'

        public override IEnumerable<ACIconInfo> GetIcons()
        {
            // Icons are loaded only once; if this count check were dropped, every call would add
            // another set of four.
            if (_icons.Count < 1)
            {
                _icons.Add(new ACIconInfo(CustomIconKeys.LckDnDoorLockIcon, DRAVAVEX.Properties.Resources.lock_24_512));
                _icons.Add(new ACIconInfo(CustomIconKeys.LckDnDoorOpen, DRAVAVEX.Properties.Resources.LockDownOpen_02));
                _icons.Add(new ACIconInfo(CustomIconKeys.LckDnDoorClosed, DRAVAVEX.Properties.Resources.LockDownClosed_02));
                _icons.Add(new ACIconInfo(CustomIconKeys.LckDnDoorUnknown, DRAVAVEX.Properties.Resources.LockDownUnknown_02));
            }
            // Wrapped read-only so callers cannot change the shared list.
            return new ReadOnlyCollection<ACIconInfo>(_icons);
        }//End 'public override IEnumerable<ACIconInfo> GetIcons()'

        public override IEnumerable<ACCategoryInfo> GetCategories()
        {
            return new ReadOnlyCollection<ACCategoryInfo>(_categories);
        } //End 'public override IEnumerable<ACCategoryInfo> GetCategories()'

        public override IEnumerable<ACPropertyDefinition> GetPropertyDefinitions()
        {
            return new ReadOnlyCollection<ACPropertyDefinition>(_propertyDefinitions);
        } //End 'public override IEnumerable<ACPropertyDefinition> GetPropertyDefinitions()'

        public override ACPropertyValidationResult ValidateProperties(IEnumerable<ACProperty> properties)
        {
            LogFile.ACUtil_Log(1, "MXPBridgePlugin", "ValidateProperties(line1)");      // Used for Debug Only
            // Returns at the first failure, so at most one error is reported per call.
            foreach (ACProperty property in properties)
            {
                ACPropertyDefinition propertyDefinition = null;
                foreach (var pd in _propertyDefinitions)
                {
                    if (pd.Key.Equals(property.Key))
                    {
                        propertyDefinition = pd;
                        break;
                    }
                }

                // Keys with no matching definition are skipped without any check.
                if (propertyDefinition == null)
                {
                    continue;
                }

                // Example of override standard validation: Do not allow empty values
                switch (property.Key)
                {
                    case PropertyKeys.AccessMgmtAddr:
                    case PropertyKeys.Address:
                    case PropertyKeys.User:
                    case PropertyKeys.Pass:
                        // The address, user, password and access management address must contain
                        // text other than whitespace. Port has no check here; a value that will
                        // not parse is handled in SetProperties.
                        if (string.IsNullOrWhiteSpace(property.Value))
                        {
                            return new ACPropertyValidationResult(property.Key, (propertyDefinition.DisplayName + " cannot be empty."));
                        }
                        break;
                }
            }
            // The default result means no error.
            return new ACPropertyValidationResult();
        } //End 'public override ACPropertyValidationResult ValidateProperties(IEnumerable<ACProperty> properties)'

        public override ACSystem GenerateAccessControlSystem()
        {
            return new MXPBridgeSystem();
        } //End 'public override ACSystem GenerateAccessControlSystem()'
    }
}
