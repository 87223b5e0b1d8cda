// Does the VMS event server's part for the DRAVAVEX access-control plug-in, and no more:
// PluginHost <address> <port> [user] [password] [access management address]
// It loads the plug-in definition, shows the property definitions and icons, validates and sets the
// properties given, takes the plug-in's configuration, connects and prints what the plug-in fires.
// Each line typed on standard input, "<instance id>;<command type id>", is executed as a command;
// "disconnect" and "connect" disconnect and set the properties and connect again; end of input disconnects.
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVAVEX;
using VideoOS.Platform.AccessControl.Plugin;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("usage: PluginHost <address> <port> [user] [password] [access management address]");
            return 2;
        }
        MXPBridgeACPluginDefinition definition = new MXPBridgeACPluginDefinition();
        definition.Init();
        ACPlugin plugin = definition.ACPlugins[0];
        plugin.Init();
        Console.WriteLine("plug-in: " + definition.Name + " " + definition.VersionString + " (" + definition.Manufacturer + "), " + plugin.Name + " " + plugin.VersionText);
        List<ACPropertyDefinition> definitions = plugin.GetPropertyDefinitions().ToList();
        definitions.ForEach(d => Console.WriteLine("property definition: " + d.DisplayName + ": " + d));
        plugin.GetIcons().ToList().ForEach(i => Console.WriteLine("icon: " + i));

        // The arguments, in the order of the property definitions.
        List<ACProperty> properties = args.Take(definitions.Count).Select((value, i) => new ACProperty(definitions[i].Key, value)).ToList();
        string validation = plugin.ValidateProperties(properties).ToString();
        Console.WriteLine("validation: " + validation);
        if (validation != "valid")
            return 1;

        ACSystem system = plugin.GenerateAccessControlSystem();
        system.Init(null);
        system.StateManager.StatesChanged += states => states.ToList().ForEach(s => Console.WriteLine("state: " + s));
        system.EventManager.EventsOccurred += events => events.ToList().ForEach(e => Console.WriteLine("event: " + e));
        system.CredentialHolderManager.CredentialHoldersChanged += holders => Console.WriteLine("credential holders: " + string.Join("; ", holders));
        system.SetProperties(properties);
        system.ExternalCommands.ToList().ForEach(c => Console.WriteLine("external command: " + c));
        int result = 0;
        try
        {
            ACConfiguration configuration = system.ConfigurationManager.FetchConfiguration();
            configuration.ElementTypes.ToList().ForEach(t => Console.WriteLine("element type: " + t));
            configuration.Elements.ToList().ForEach(e => Console.WriteLine("element: " + e));
            system.ConnectionManager.Connect();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line == "disconnect") system.ConnectionManager.Disconnect();
                if (line == "connect") { system.SetProperties(properties); system.ConnectionManager.Connect(); }
                string[] command = line.Split(';');
                if (command.Length == 2)
                    Console.WriteLine("command " + line + ": " + system.CommandManager.ExecuteCommand(command[0], command[1]));
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("configuration: " + e.Message);
            result = 1;
        }
        system.ConnectionManager.Disconnect();
        system.Close();
        plugin.Close();
        definition.Close();
        return result;
    }
}
