/*
 * Typed configuration items for the access-control hierarchy, in which servers own door
 * controllers and door controllers own doors. A generic base adds a typed Parent and a Children
 * list to ConfigurationItem. Each concrete item reports its Status as an ACState built from its
 * Connected flag.
 */
using System.Collections.Generic;
using VideoOS.Platform.AccessControl.Plugin;
using DRAVAVEX.Resources;
using VideoOS.Platform.AccessControl;

namespace DRAVAVEX.Plugin
{
    /// <summary>
    /// Children starts empty, and its private setter means it is only assigned here; items are
    /// linked by adding to this list.
    /// </summary>
    abstract class ConfigurationItem<TParent, TChild>: ConfigurationItem
    {
        internal TParent Parent { get; private set; }
        internal List<TChild> Children { get; private set; }

        internal ConfigurationItem(string id, string name, TParent parent) : base(id, name)
        {
            Parent = parent;
            Children = new List<TChild>();
        }
    }

    class ServerItem : ConfigurationItem<object, DoorControllerItem>
    {
        internal bool Connected { get; set; }

        /// <summary>
        /// The connected and disconnected states differ in state name, icon, and a connection
        /// message property taken from string resources.
        /// </summary>
        internal override ACState Status
        {
            get
            {
                ACState acState;
                if (Connected)
                {
                    List<ACProperty> lstProperty = new List<ACProperty>();
                    lstProperty.Add(new ACProperty(TypeCategories.ACBuiltInStateProperties.ServerStatusConnectionMessage, Resources.StringResources.Property_ConnectedMsg));
                    acState = new ACState(Id, new List<string>() { "ServerConnected" }, ACBuiltInIconKeys.ServerConnected, lstProperty);
                }
                else
                {
                    List<ACProperty> lstProperty = new List<ACProperty>();
                    lstProperty.Add(new ACProperty(TypeCategories.ACBuiltInStateProperties.ServerStatusConnectionMessage, Resources.StringResources.Property_NotConnectedMsg));
                    acState = new ACState(Id, new List<string>() { "ServerConnectionFailed" }, ACBuiltInIconKeys.ServerDisconnected, lstProperty);
                }
                return acState;
            }
        }

        /// <summary>
        /// Servers are roots, so the parent type is object and the parent is null.
        /// </summary>
        internal ServerItem(string id, string name) : base(id, name, null) { }
    }

    class DoorControllerItem : ConfigurationItem<ServerItem, DoorItem>
    {
        internal bool Connected { get; set; }

        internal override ACState Status
        {
            get
            {
                ACState acState;
                if (Connected)
                {
                    acState = new ACState(Id, new List<string>() { "DoorControllerConnected" }, ACBuiltInIconKeys.ControllerConnected);
                }
                else
                {
                    acState = new ACState(Id, new List<string>() { "DoorControllerConnectionFailed" }, ACBuiltInIconKeys.ControllerDisconnected);
                }
                return acState;
            }
        }

        internal DoorControllerItem(string id, string name, ServerItem parent) : base(id, name, parent)
        {
            // A new controller reports DoorControllerConnectionFailed until Connected is set to
            // true.
            Connected = false;
        }
    }
}
