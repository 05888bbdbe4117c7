/*
 * Tests the CyneRel action manager that Host loads once as the Event Server. It checks the event
 * types and actions it registers, the driver commands its device actions send, and the analytics
 * events it raises after it queries a camera's rule. Every test goes through Execute. Execute
 * empties Host.Events and Host.Commands, runs an action found by its display name with an event
 * whose source is a camera, and then waits for posted messages so that Host's receivers have
 * recorded what the action sent. Both lists are static and shared, so the counts asserted here
 * hold only because runs are serial and each run clears them first.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using Xunit;

namespace IxdalinTests
{
    public class CyneRelTests
    {
        /// <summary>
        /// Single throws unless exactly one action definition has this name, so a renamed or
        /// duplicated action fails here before anything runs. The analytics tests pass no cameras,
        /// so those actions find their camera through the event source alone.
        /// </summary>
        private static void Execute(string actionName, BaseEvent source, params Item[] cameras)
        {
            Host.Events.Clear();
            Host.Commands.Clear();
            var actionManager = Host.EventServer.ActionManager;
            // The action is looked up by display name and then executed by its Id.
            Guid id = actionManager.GetActionDefinitions().Single(a => a.Name == actionName).Id;
            actionManager.ExecuteAction(id, new Collection<FQID>(cameras.Select(c => c.FQID).ToList()), source);
            // Without this wait, the commands and events the action posts might not be in the
            // lists yet when the assertions read them.
            EnvironmentManager.Instance.WaitForPostedMessages();
        }

        private static BaseEvent EventFrom(Item camera)
        {
            // Builds a minimal event that carries only the camera's FQID and name as its source.
            // This source is what the raised events report back in Source.Name.
            return new BaseEvent { EventHeader = new EventHeader { Source = new EventSource { FQID = camera.FQID, Name = camera.Name } } };
        }

        [Fact]
        public void RegistersItemNodeEventTypesAndActions()
        {
            var node = Host.EventServer.ItemNodes.Single();
            Assert.Equal(VideoOS.Platform.Admin.ItemsAllowed.Many, node.ItemsAllowed);
            var group = node.ItemManager.GetKnownEventGroups(CultureInfo.InvariantCulture).Single();
            var types = node.ItemManager.GetKnownEventTypes(CultureInfo.InvariantCulture);
            // There are 34 types, and the loop below checks the messages of indices 2 to 33 as
            // pairs. For example, n = 1 checks types 2 and 3, and n = 16 checks types 32 and 33.
            // The messages of types 0 and 1 are not checked.
            Assert.Equal(34, types.Count);
            Assert.All(types, t => Assert.Equal(group.ID, t.GroupID));
            Assert.Equal(34, types.Select(t => t.ID).Distinct().Count());
            for (int n = 1; n <= 16; n++)
            {
                Assert.Equal("IXDALIN Analytics alarm started #" + n, types[2 * n].Message);
                Assert.Equal("IXDALIN Analytics alarm stopped #" + n, types[2 * n + 1].Message);
            }

            var actions = Host.EventServer.ActionManager.GetActionDefinitions();
            Assert.Equal(41, actions.Count);
            // Of the 41 actions, 9 act on items, and each of those accepts only cameras.
            Assert.Equal(9, actions.Count(a => a.ActionItemKind != null));
            Assert.All(actions.Where(a => a.ActionItemKind != null), a => Assert.Equal(new[] { Kind.Camera }, a.ActionItemKind.ItemKinds));
        }

        [Fact]
        public void DeviceActionSendsItsCommandToEachCamera()
        {
            Item mic = Host.Camera("Mast MIC"), entrance = Host.Camera("Entrance");
            Execute("Ixdalin: Wiper mode: ON", EventFrom(entrance), mic, entrance);

            // One command goes to each camera, in the order the cameras were passed.
            Assert.Equal(new[] { mic.FQID, entrance.FQID }, Host.Commands.Select(c => c.Key));
            Assert.All(Host.Commands, c => Assert.Equal("command=0x09a5&type=P_OCTET&direction=WRITE&num=1&payload=0x8100040241030001", c.Value));
            // A device action sends its command and raises no event.
            Assert.Empty(Host.Events);
        }

        [Fact]
        public void AnalyticsActionRaisesTheEventNamedAfterTheRule()
        {
            var types = Host.EventServer.ItemNodes[0].ItemManager.GetKnownEventTypes(CultureInfo.InvariantCulture);
            foreach (string edge in new[] { "started", "stopped" })
            {
                Execute("Ixdalin: Analytics Event #2 " + edge, EventFrom(Host.Camera("Entrance")));

                // Each run records two events, and only the first is checked. The loop also checks
                // that the stopped edge of the same rule gives the stopped message.
                Assert.Equal(2, Host.Events.Count);
                EventHeader header = Host.Events[0].EventHeader;
                Assert.Equal("IXDALIN Analytics alarm " + edge + " #2", header.Message);
                // The MessageId must be the ID of the registered type with the same message.
                // Started and stopped therefore resolve to different event types.
                Assert.Equal(types.Single(t => t.Message == header.Message).ID, header.MessageId);
                Assert.Equal("Gate line", header.Name);
                Assert.Equal("Line crossing", header.Type);
                Assert.Equal("Entrance", header.Source.Name);
            }
        }

        [Fact]
        public void RuleQueryUsesTheChannelOfTheNameAndUnknownTypesStayNumbered()
        {
            Execute("Ixdalin: Analytics Event #1 started", EventFrom(Host.Camera("Encoder##2")));
            // The camera named "Encoder##2" makes the rule query read with num=2. "Mast MIC" below
            // has no such suffix, so its query reads with num=1.
            Assert.EndsWith("direction=READ&num=2", Host.Commands.Single().Value);
            Assert.Equal("Yard", Host.Events[0].EventHeader.Name);

            Execute("Ixdalin: Analytics Event #2 started", EventFrom(Host.Camera("Mast MIC")));
            Assert.EndsWith("direction=READ&num=1", Host.Commands.Single().Value);
            // A rule type that has no name is reported as "Unknown Type: " followed by its number.
            Assert.Equal("Unknown Type: 12", Host.Events[0].EventHeader.Type);
        }

        [Fact]
        public void MissingRulesAndNamesFillingTheFieldStillRaiseTheEvent()
        {
            Execute("Ixdalin: Analytics Event #4 started", EventFrom(Host.Camera("Entrance")));
            // Even when rule 4 is missing, the action still sends one query and raises both
            // events. The type stays at 99, and the name is left empty.
            Assert.Single(Host.Commands);
            Assert.Equal(2, Host.Events.Count);
            Assert.Equal("Unknown Type: 99", Host.Events[0].EventHeader.Type);
            Assert.Equal("", Host.Events[0].EventHeader.Name);

            Execute("Ixdalin: Analytics Event #3 stopped", EventFrom(Host.Camera("Encoder##2")));
            // A name long enough to fill the whole name field is still returned in full.
            Assert.Equal("Perimeter fence north between the east gate and the loading bays", Host.Events[0].EventHeader.Name);
        }

        [Fact]
        public void OnlyRuleNameRepliesAreParsed()
        {
            var actionManager = (CyneRel.BCA_ActionManager)Host.EventServer.ActionManager;
            // The reply is 140 hex digits, that is 70 bytes. As asserted below, it parses to type
            // 2 and a name that starts with "Z1" followed by a NUL.
            string rules = "00010001" + "0102" + "5A31" + new string('0', 124);
            uint type = 99;
            string name = "";

            // ParseResponse returns false for a reply to command 0x0b40 and leaves type as it was.
            // Only a reply to 0x0b2b with the same data is parsed.
            Assert.False(actionManager.ParseResponse("<rcp><command><hex>0x0b40</hex></command><result><str>" + rules + "</str></result></rcp>", 0, ref type, ref name));
            Assert.Equal(99u, type);
            Assert.True(actionManager.ParseResponse("<rcp><command><hex>0x0b2b</hex></command><result><str>" + rules + "</str></result></rcp>", 0, ref type, ref name));
            Assert.Equal(2u, type);
            Assert.StartsWith("Z1\0", name);
        }
    }
}
