using System.Collections.Generic;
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
    /// The cameras of the example's cameras file and CyneRel loaded once, as the Event Server does.
    /// </summary>
    internal static class EventServerHost
    {
        internal static readonly List<Item> Cameras = CameraFile.Load("cameras.txt");
        internal static readonly List<AnalyticsEvent> Events = new List<AnalyticsEvent>();
        internal static readonly List<KeyValuePair<FQID, string>> Commands = new List<KeyValuePair<FQID, string>>();
        internal static readonly CyneRel.BCA_ActionDefinition Definition = Start();

        private static CyneRel.BCA_ActionDefinition Start()
        {
            CameraStandIn.Start();
            EnvironmentManager.Instance.RegisterReceiver((m, d, s) => { Events.Add((AnalyticsEvent)m.Data); return null; }, new MessageIdFilter(MessageId.Server.NewEventCommand));
            EnvironmentManager.Instance.RegisterReceiver((m, d, s) => { Commands.Add(new KeyValuePair<FQID, string>(d, ((DriverCommandData)m.Data).Parameter)); return null; }, new MessageIdFilter(MessageId.Control.DriverCommand));
            var definition = new CyneRel.BCA_ActionDefinition();
            definition.Init();
            return definition;
        }

        internal static Item Camera(string name) => Cameras.First(c => c.Name == name);
    }
}
