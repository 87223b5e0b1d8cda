/*
 * Abstract base storing an id and name set once at construction, with an overridable Status that
 * reports a default access-control state keyed by that id.
 */
namespace DRAVAVEX.Plugin
{
    internal abstract class ConfigurationItem
    {
        internal string Id {get; private set;}
        internal string Name { get; private set; }

        internal virtual VideoOS.Platform.AccessControl.Plugin.ACState Status
        {
            get
            {
                // Builds a new state object on every read.
                return new VideoOS.Platform.AccessControl.Plugin.ACState(this.Id, new string[0], "", null);
            }
        }

        internal ConfigurationItem(string id, string name)
        {
            this.Id = id;
            this.Name = name;
        }
    }
}
