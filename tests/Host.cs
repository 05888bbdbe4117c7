using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxdalinCameras;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxdalinTests
{
    /// <summary>
    /// The cameras of the example's cameras file, with CyneRel loaded once as the Event Server does
    /// and FenmeFen once as the Smart Client does.
    /// </summary>
    internal static class Host
    {
        /// <summary>
        /// Static initializers run in textual order. MIP_SETTINGS_DIR is therefore set before
        /// anything else loads, and Events and Commands exist before the receivers of
        /// StartEventServer add to them.
        /// </summary>
        internal static readonly string SettingsFolder = SetSettingsFolder();
        internal static readonly List<Item> Cameras = CameraFile.Load("cameras.txt");
        internal static readonly List<AnalyticsEvent> Events = new List<AnalyticsEvent>();
        internal static readonly List<KeyValuePair<FQID, string>> Commands = new List<KeyValuePair<FQID, string>>();
        internal static readonly CyneRel.BCA_ActionDefinition EventServer = StartEventServer();
        internal static readonly FenmeFen.BCA_Definition SmartClient = StartSmartClient();

        private static string SetSettingsFolder()
        {
            // A new GUID gives each test run its own folder under the temp path.
            string folder = Path.Combine(Path.GetTempPath(), "ixdalin-tests-" + Guid.NewGuid());
            System.Environment.SetEnvironmentVariable("MIP_SETTINGS_DIR", folder);
            return folder;
        }

        private static CyneRel.BCA_ActionDefinition StartEventServer()
        {
            CameraStandIn.Start();
            EnvironmentManager.Instance.RegisterReceiver((m, d, s) => { Events.Add((AnalyticsEvent)m.Data); return null; }, new MessageIdFilter(MessageId.Server.NewEventCommand));
            // The key is the destination FQID of the message, which the tests compare with a
            // camera's FQID.
            EnvironmentManager.Instance.RegisterReceiver((m, d, s) => { Commands.Add(new KeyValuePair<FQID, string>(d, ((DriverCommandData)m.Data).Parameter)); return null; }, new MessageIdFilter(MessageId.Control.DriverCommand));
            var definition = new CyneRel.BCA_ActionDefinition();
            definition.Init();
            return definition;
        }

        private static FenmeFen.BCA_Definition StartSmartClient()
        {
            EnvironmentManager.Instance.EnvironmentType = EnvironmentType.SmartClient;
            var definition = new FenmeFen.BCA_Definition();
            definition.Init();
            // Single throws unless the definition registers exactly one background plugin. That
            // plugin is initialized here by hand, right after the definition.
            definition.BackgroundPlugins.Single().Init();
            return definition;
        }

        /// <summary>
        /// First throws if no camera in the file has that name.
        /// </summary>
        internal static Item Camera(string name) => Cameras.First(c => c.Name == name);

        /// <summary>
        /// A view item showing the camera, with the toolbar instances of every toolbar plugin, once
        /// the cameras have answered their queries.
        /// </summary>
        internal static List<VideoOS.Platform.Client.ViewItemToolbarPluginInstance> ShowCamera(string name)
        {
            // Cleared so that the caller sees only the queries sent while these toolbars
            // initialize.
            Commands.Clear();
            var viewItem = new Item(new FQID(), "View item");
            // The view item names its camera only through the ObjectId of the camera's FQID, as a
            // string.
            viewItem.Properties["CameraId"] = Camera(name).FQID.ObjectId.ToString();
            var instances = SmartClient.ViewItemToolbarPlugins.Select(p => p.GenerateViewItemToolbarPluginInstance()).ToList();
            foreach (var instance in instances)
                instance.Init(viewItem, new Item(new FQID(), "Window"));
            // Without this wait, Visible could be read before the answers to the queries had been
            // handled.
            EnvironmentManager.Instance.WaitForPostedMessages();
            return instances;
        }
    }
}
