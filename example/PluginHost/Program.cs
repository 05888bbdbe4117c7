// Example host: does the part of the Event Server, the Management Client and the Smart Client that
// loads these plug-ins, on the stand-ins under stubs/.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using IxdalinCameras;
using JalviLix;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.RuleAction;

namespace PluginHost
{
    /// <summary>
    /// Command-line entry that runs the plugins in one of four modes, chosen by the first argument;
    /// the return value is the process exit code.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// STA is needed for the Windows Forms message loop and the dialogs of smartclient mode.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            // With no arguments, the empty string falls through to default, which prints usage and
            // exits with 1.
            switch (args.Length > 0 ? args[0] : "")
            {
                case "admin":
                    Admin();
                    return 0;
                case "eventserver":
                    EventServer(args.Length > 1 ? args[1] : "cameras.txt");
                    return 0;
                case "smartclient":
                    // The environment type is set before the window creates and inits the
                    // background and toolbar plugins.
                    EnvironmentManager.Instance.EnvironmentType = EnvironmentType.SmartClient;
                    List<Item> cameras = CameraFile.Load(args.Length > 1 ? args[1] : "cameras.txt");
                    CameraStandIn.Start();
                    System.Windows.Forms.Application.EnableVisualStyles();
                    System.Windows.Forms.Application.Run(new SmartClientWindow(cameras));
                    return 0;
                case "login":
                    // Login returns 0 on success, 1 on too few arguments and 2 when the login
                    // fails.
                    return Login(args);
                default:
                    Console.WriteLine("usage: PluginHost admin | eventserver [cameras file] | smartclient [cameras file] | login <uri> <user> <password> [basic]");
                    return 1;
            }
        }

        /// <summary>
        /// Lists what the Management Client would see: the action plugin's item nodes with their
        /// event groups and types, then the Smart Client plugin's security actions.
        /// </summary>
        private static void Admin()
        {
            EnvironmentManager.Instance.EnvironmentType = EnvironmentType.Administration;
            var definition = new CyneRel.BCA_ActionDefinition();
            definition.Init();
            Console.WriteLine("Plug-in: " + definition.Name + " " + definition.VersionString + " (" + definition.Manufacturer + ")");
            foreach (var node in definition.ItemNodes)
            {
                Console.WriteLine("Item node: " + node.Name + " / " + node.NamePlural + " (" + node.Category + ", " + node.ItemsAllowed + ")");
                foreach (EventGroup group in node.ItemManager.GetKnownEventGroups(CultureInfo.CurrentCulture))
                    Console.WriteLine("  Event group: " + group.Name + " " + group.ID);
                foreach (EventType type in node.ItemManager.GetKnownEventTypes(CultureInfo.CurrentCulture))
                    Console.WriteLine("  Event type: " + type.Message + " " + type.ID + (type.SourceKinds.Contains(Kind.Camera) ? " (cameras)" : ""));
            }

            var smartClientPlugin = new FenmeFen.BCA_Definition();
            smartClientPlugin.Init();
            Console.WriteLine("Plug-in: " + smartClientPlugin.Name + " " + smartClientPlugin.VersionString + " (" + smartClientPlugin.Manufacturer + ")");
            foreach (var action in smartClientPlugin.SecurityActions)
                Console.WriteLine("  Security action: " + action.Key + " '" + action.Name + "'");
        }

        /// <summary>
        /// Starts the action plugin's Service backgrounds and then a console loop that executes its
        /// actions; every NewEventCommand message is printed by PrintEvent.
        /// </summary>
        private static void EventServer(string camerasFile)
        {
            EnvironmentManager.Instance.EnvironmentType = EnvironmentType.Service;
            List<Item> cameras = CameraFile.Load(camerasFile);
            CameraStandIn.Start();
            EnvironmentManager.Instance.RegisterReceiver(PrintEvent, new MessageIdFilter(MessageId.Server.NewEventCommand));

            var definition = new CyneRel.BCA_ActionDefinition();
            definition.Init();
            // Only backgrounds that target the Service environment are started, as the Event
            // Server would do.
            foreach (var background in definition.BackgroundPlugins.Where(b => b.TargetEnvironments.Contains(EnvironmentType.Service)))
                background.Init();
            ActionManager actionManager = definition.ActionManager;
            List<ActionDefinition> actions = actionManager.GetActionDefinitions().ToList();
            // Actions are numbered from 1 for the prompt; number - 1 later indexes back into the
            // same list.
            for (int i = 0; i < actions.Count; i++)
                Console.WriteLine((i + 1) + ". " + actions[i].Name + (actions[i].ActionItemKind == null ? "" : " (on cameras)"));
            Console.WriteLine("Commands: 'run N camera[, camera...]' runs action N on the cameras; 'fire N camera' fires action N for an event from the camera; 'quit'.");

            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                // Split with a count of 3 keeps the whole camera list in the third word: 'run 2
                // Cam A, Cam B' gives run, 2 and 'Cam A, Cam B', which is then split on commas and
                // trimmed.
                string[] words = line.Trim().Split(new[] { ' ' }, 3);
                int number;
                if (words.Length < 3 || (words[0] != "run" && words[0] != "fire") || !int.TryParse(words[1], out number) || number < 1 || number > actions.Count)
                {
                    Console.WriteLine("? " + line);
                    continue;
                }
                // A name that matches no camera gives null, and the whole line is rejected rather
                // than run on part of the list.
                List<Item> named = words[2].Split(',').Select(n => cameras.FirstOrDefault(c => c.Name == n.Trim())).ToList();
                if (named.Contains(null))
                {
                    Console.WriteLine("unknown camera in: " + words[2]);
                    continue;
                }
                // For fire, the first named camera is the event source and no items are passed;
                // for run, the source is a 'Rule' with a new FQID and every named camera is an
                // item.
                var source = words[0] == "fire"
                    ? new EventSource { FQID = named[0].FQID, Name = named[0].Name }
                    : new EventSource { FQID = new FQID(), Name = "Rule" };
                var items = new Collection<FQID>(words[0] == "run" ? named.Select(c => c.FQID).ToList() : new List<FQID>());
                actionManager.ExecuteAction(actions[number - 1].Id, items, new BaseEvent { EventHeader = new EventHeader { Source = source, Timestamp = DateTime.Now } });
                EnvironmentManager.Instance.WaitForPostedMessages();
            }
        }

        /// <summary>
        /// Prints the header fields and description of each NewEventCommand message, reading its
        /// data as an AnalyticsEvent.
        /// </summary>
        private static object PrintEvent(Message message, FQID destination, FQID sender)
        {
            var evt = message.Data as AnalyticsEvent;
            EventHeader header = evt.EventHeader;
            Console.WriteLine("EVENT " + message.MessageId + ": message '" + header.Message + "', message id " + header.MessageId
                + ", name '" + header.Name + "', type '" + header.Type + "', source '" + header.Source.Name + "', description '" + evt.Description + "'");
            return null;
        }

        private static int Login(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("usage: PluginHost login <uri> <user> <password> [basic]");
                return 1;
            }
            var login = new MilestoneLogin("PluginHost");
            // The arguments are uri, user and password; a fifth argument 'basic' selects Basic
            // authentication, and anything else selects Negotiate.
            login.StoreConnection(args[2], args[3], args.Length > 4 && args[4] == "basic" ? "Basic" : "Negotiate", args[1]);
            bool result = login.Login();
            Console.WriteLine("Login: " + result + ", server: '" + login.Server() + "'");
            return result ? 0 : 2;
        }
    }
}
