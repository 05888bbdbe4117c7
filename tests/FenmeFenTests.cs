/*
 * Tests the FenmeFen Smart Client plug-in against the fixture in Host. It checks the parts its
 * definition registers in each environment, when its three toolbar buttons show and what driver
 * commands they send, the options page and its saved values, export, and the forwarding of theme
 * changes. Toolbar tests get fresh instances from Host.ShowCamera and press buttons through Click,
 * which calls the private click handler by reflection. The capability table of BIT_Background is
 * static, so a state set by one click is seen by later instances and later tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FenmeFen.Background;
using FenmeFen.Client;
using ipp_dotnet__vcd_decoder;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using Xunit;

namespace IxdalinTests
{
    public class FenmeFenTests
    {
        /// <summary>
        /// Single throws unless the view item has exactly one toolbar instance of type T.
        /// </summary>
        private static T Instance<T>(List<ViewItemToolbarPluginInstance> instances) => instances.OfType<T>().Single();

        /// <summary>
        /// Commands is cleared first, so that a later Single sees only what this click sent. The
        /// handler gets a null sender and EventArgs.Empty. If a handler is renamed, GetMethod
        /// returns null and Invoke fails with a NullReferenceException.
        /// </summary>
        private static void Click(object instance, string handler)
        {
            Host.Commands.Clear();
            instance.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(instance, new object[] { null, EventArgs.Empty });
            EnvironmentManager.Instance.WaitForPostedMessages();
        }

        [Fact]
        public void RegistersItsPartsPerEnvironment()
        {
            // Touching Host.SmartClient runs Host's static setup while the environment is still
            // the Smart Client, before the loop below changes it.
            Assert.NotNull(Host.SmartClient);
            var parts = new Dictionary<EnvironmentType, FenmeFen.BCA_Definition>();
            foreach (var environment in new[] { EnvironmentType.SmartClient, EnvironmentType.Administration, EnvironmentType.Service })
            {
                // Each definition is created and initialized while its own environment type is
                // set, and the parts it registers differ by that type.
                EnvironmentManager.Instance.EnvironmentType = environment;
                parts[environment] = new FenmeFen.BCA_Definition();
                parts[environment].Init();
            }
            // The environment is shared static state, so it is put back to the Smart Client for
            // the tests that follow.
            EnvironmentManager.Instance.EnvironmentType = EnvironmentType.SmartClient;

            var smartClient = parts[EnvironmentType.SmartClient];
            // The order is part of the contract: ShowCamera builds the toolbar instances in this
            // same order.
            Assert.Equal(new[] { typeof(ToolbarPluginTracker), typeof(ToolbarPluginObjectProp), typeof(ToolbarPluginMICAcessories) },
                smartClient.ViewItemToolbarPlugins.Select(p => p.GetType()));
            Assert.Contains(smartClient.SidePanelPlugins, p => p is BIT_SidePanel);
            Assert.IsType<BIT_Background>(smartClient.BackgroundPlugins.Single());
            Assert.IsType<BIT_OptionsDialogPlugin>(smartClient.OptionsDialogPlugins.Single());
            Assert.Empty(smartClient.SecurityActions);

            // Only the Administration definition registers a security action, and its key is
            // CONTROLTRACKING.
            Assert.Equal("CONTROLTRACKING", parts[EnvironmentType.Administration].SecurityActions.Single().Key);
            Assert.Empty(parts[EnvironmentType.Administration].ViewItemToolbarPlugins);
            Assert.Empty(parts[EnvironmentType.Service].SecurityActions);
            Assert.Empty(parts[EnvironmentType.Service].BackgroundPlugins);
            smartClient.Close();
            // Close empties the side panel list of the definition it is called on.
            Assert.Empty(smartClient.SidePanelPlugins);
        }

        [Fact]
        public void TrackerButtonShowsForTrackingCamerasAndSetsTheMode()
        {
            // Entrance gets no visible tracker button, while Harbour PTZ does.
            Assert.False(Instance<AutoTrackerToolbarInstance>(Host.ShowCamera("Entrance")).Visible);

            var tracker = Instance<AutoTrackerToolbarInstance>(Host.ShowCamera("Harbour PTZ"));
            Assert.True(tracker.Visible && tracker.Enabled);
            Click(tracker, "clickMenu_Click");

            FQID camera = Host.Camera("Harbour PTZ").FQID;
            Assert.Equal(camera, Host.Commands.Single().Key);
            // The click sends one write of 0x0b40 with payload 2 to the shown camera. It also
            // records CLICK_MOVE for that camera in the static capability table.
            Assert.Equal("command=0x0b40&type=T_OCTET&direction=WRITE&num=1&payload=2", Host.Commands.Single().Value);
            Assert.Equal(EVCD_TrackerState.VCD_TRACKER_CLICK_MOVE, BIT_Background._cameraCapaLookUptable[camera].trackerState);

            // A new view item of the same camera finds the tracker state that the earlier click
            // stored.
            Assert.True(Instance<AutoTrackerToolbarInstance>(Host.ShowCamera("Harbour PTZ")).Visible);
            Assert.Equal(EVCD_TrackerState.VCD_TRACKER_CLICK_MOVE, BIT_Background._cameraCapaLookUptable[camera].trackerState);

            List<ViewItemToolbarPluginInstance> closed = Host.ShowCamera("Harbour PTZ");
            closed.ForEach(instance => instance.Close());
            // A "BIT.ToolBar" message for this camera is sent after all of its instances were
            // closed, and both buttons are then asserted to be visible.
            EnvironmentManager.Instance.SendMessage(new Message("BIT.ToolBar", new FenmeFen.BCA_Definition.ToolBarMessageData { CameraFQID = camera }));
            Assert.True(Instance<AutoTrackerToolbarInstance>(closed).Visible && Instance<ObjectPropToolbarInstance>(closed).Visible);
        }

        [Fact]
        public void MicButtonShowsForMicCamerasAndSendsTheItemsCommand()
        {
            Assert.False(Instance<MICAccessoriesToolbarInstance>(Host.ShowCamera("Harbour PTZ")).Visible);

            var mic = Instance<MICAccessoriesToolbarInstance>(Host.ShowCamera("Mast MIC"));
            Assert.True(mic.Visible && mic.Enabled);
            var entry = BIT_Background._cameraCapaLookUptable[Host.Camera("Mast MIC").FQID];
            // Mast MIC reports all five accessory flags set in the capability table.
            Assert.True(entry.hasMic && entry.hasWiper && entry.hasWasher && entry.hasIRLight && entry.hasMicLight);

            Click(mic, "OneShot_ClickWiper");
            Assert.Equal(Host.Camera("Mast MIC").FQID, Host.Commands.Single().Key);
            // The one-shot wiper payload ends in 0003. The "Wiper mode: ON" action in CyneRelTests
            // sends the same command ending in 0001.
            Assert.EndsWith("payload=0x8100040241030003", Host.Commands.Single().Value);
        }

        [Fact]
        public void ObjectButtonShowsForIxdalinCamerasAndTogglesCategories()
        {
            Assert.False(Instance<ObjectPropToolbarInstance>(Host.ShowCamera("Other brand")).Visible);

            var objects = Instance<ObjectPropToolbarInstance>(Host.ShowCamera("Entrance"));
            Assert.True(objects.Visible && objects.Enabled);
            // The instance is activated before its handlers are invoked.
            objects.Activate();
            // The first All click sets hasObjects, and the Cars click then sets hasCarsProperty. A
            // second All click clears hasObjects again.
            Click(objects, "objectALL_Click");
            Click(objects, "objectCars_Click");
            var entry = BIT_Background._cameraCapaLookUptable[Host.Camera("Entrance").FQID];
            Assert.True(entry.hasObjects && entry.hasCarsProperty);
            Click(objects, "objectALL_Click");
            Assert.False(entry.hasObjects);
        }

        [Fact]
        public void OptionsStartFromDefaultsAndSavedValuesAreReadBack()
        {
            var options = (BIT_OptionsDialogPlugin)Host.SmartClient.OptionsDialogPlugins.Single();
            var page = (BIT_OptionsUserControl)options.GenerateUserControl();
            // A fresh page starts with plugin, keep-alive and trajectory on, classification off, a
            // 30 percent threshold, 20 objects and Tomato for fire objects.
            Assert.True(page.EnablePlugin && page.EnableKeepAlive && page.EnableObjectTrajectory);
            Assert.False(page.EnableObjectClassification);
            Assert.Equal(30m, page.ThresholdPercentage);
            Assert.Equal(20m, page.MaxNumberOfObjects);
            Assert.Equal("Tomato", page.ColorFireObject);

            page.EnableKeepAlive = false;
            page.ThresholdPercentage = 45;
            page.ColorFireObject = "#102030";
            // SaveChanges must report success before Close, or the values are not expected to be
            // there when the plugin is reloaded.
            Assert.True(options.SaveChanges());
            options.Close();

            // A separate plugin instance reads back the saved values. FontCounter, which was never
            // changed, must come back equal to the first page's value.
            var reloaded = (BIT_OptionsUserControl)new BIT_OptionsDialogPlugin().GenerateUserControl();
            Assert.False(reloaded.EnableKeepAlive);
            Assert.Equal(45m, reloaded.ThresholdPercentage);
            Assert.Equal("#102030", reloaded.ColorFireObject);
            Assert.Equal(page.FontCounter, reloaded.FontCounter);
        }

        [Fact]
        public void ExportIncludesThePluginFiles()
        {
            Assert.True(Host.SmartClient.IncludeInExport);
            var export = Host.SmartClient.GenerateExportManager(new ExportParameters());
            export.ExportStarting();
            Assert.True(export.IncludePluginFilesInExport);
            // Progress is already 100 right after ExportStarting, with default export parameters.
            Assert.Equal(100, export.Progress);
        }

        [Fact]
        public void ThemeChangeIsForwardedToTheToolbars()
        {
            Assert.NotNull(Host.SmartClient);
            var received = new List<string>();
            // Records the id of every forwarded theme message that reaches it, in arrival order.
            MessageReceiver record = (m, d, s) => { received.Add(m.MessageId); return null; };
            var light = EnvironmentManager.Instance.RegisterReceiver(record, new MessageIdFilter("BIT.ThemeChange.Light"));
            var dark = EnvironmentManager.Instance.RegisterReceiver(record, new MessageIdFilter("BIT.ThemeChange.Dark"));

            foreach (var theme in new[] { ThemeType.Dark, ThemeType.Light })
            {
                ClientControl.Instance.Theme.ThemeType = theme;
                // There is no WaitForPostedMessages in this loop, so the forwarded message must
                // arrive within SendMessage itself for the order Dark, Light to be seen.
                EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.ThemeChangedIndication));
            }
            // Both receivers are removed before the assertion, so they do not stay registered for
            // later tests even if it fails.
            EnvironmentManager.Instance.UnRegisterReceiver(light);
            EnvironmentManager.Instance.UnRegisterReceiver(dark);
            Assert.Equal(new[] { "BIT.ThemeChange.Dark", "BIT.ThemeChange.Light" }, received);
        }
    }
}
