/*
 * Adds a camera accessories button to camera view items in the Live and Playback workspaces. Init
 * asks BIT_Background for the current camera's type and its illumination capabilities, then
 * listens for "BIT.ToolBar" messages. The message handler reads the camera's record from the
 * shared capability table and shows the button when any of four accessory flags is set. Activate
 * reads the record again and builds one submenu for each accessory the camera has, with each entry
 * tied to its own click handler. Close unregisters the receiver and disposes the menu.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FenmeFen.Background;
using ipp_dotnet__vcd_decoder;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace FenmeFen.Client
{
    /// <summary>
    /// This is a Toolbar plugin, that will create the MICAccessoriesToolbarInstance for camera view items
    /// </summary>
    class ToolbarPluginMICAcessories : ViewItemToolbarPlugin
    {
        /// <summary>
        /// A fixed GUID, so the plugin keeps the same Id across runs.
        /// </summary>
        private static readonly Guid PluginId = new Guid("FC698CAF-0503-4FC7-87BA-CE9D3212D7D8");

        public override Guid Id => PluginId;

        public override string Name
        {
            get
            {
                return "Acessories Wiper";
            }
        }

        /// <summary>
        /// AsNeeded lets the platform move this button into the overflow menu when the toolbar runs
        /// out of room.
        /// </summary>
        public override ToolbarPluginOverflowMode ToolbarPluginOverflowMode => ToolbarPluginOverflowMode.AsNeeded;

        public override void Init()
        {
            ViewItemToolbarPlaceDefinition.ViewItemIds = new List<Guid>() { ViewAndLayoutItem.CameraBuiltinId };
            // This button is placed in both the Live and Playback workspaces, while the tracking
            // button is placed in Live only.
            ViewItemToolbarPlaceDefinition.WorkSpaceIds = new List<Guid>() { ClientControl.LiveBuildInWorkSpaceId, ClientControl.PlaybackBuildInWorkSpaceId };
            ViewItemToolbarPlaceDefinition.WorkSpaceStates = new List<WorkSpaceState>() { WorkSpaceState.Normal };
        }

        public override void Close()
        {
        }

        public override ViewItemToolbarPluginInstance GenerateViewItemToolbarPluginInstance()
        {
            return new MICAccessoriesToolbarInstance();
        }
    }

    partial class MICAccessoriesToolbarInstance : ViewItemToolbarPluginInstance
    {
        /// <summary>
        /// The Initialize method is called when the view item is selected and its Toolbar is visible.
        /// </summary>
        /// <param name="viewItemInstance">The ViewItem instance where this ToolbarPlugin is located</param>
        /// <param name="window">The window where this ViewItemToolbarPlugin is located</param>
        private Item _viewItemInstance = null;
        private Item _window = null;
        private object _toolBarReceiver;
        /// <summary>
        /// Stays null until a table lookup or a message supplies a record; Activate returns without
        /// a menu while it is still null.
        /// </summary>
        private BCA_Definition.ToolBarMessageData _receivedMIC;
        private ContextMenuStrip _contextMenu;

        public override void Init(Item viewItemInstance, Item window)
        {
            _viewItemInstance = viewItemInstance;

            _window = window;

            // The button starts hidden and disabled; a matching "BIT.ToolBar" message that reports
            // an accessory makes it visible.
            Visible = false;
            Enabled = false;
            Title = "Show MIC assessories";
            Tooltip = "Click to use MIC assessories";
            Icon = FenmeFen.Properties.Resources.mic;

            // FindCurrentCamera needs both the view item and the window, so both queries are
            // skipped when either one is missing.
            if (_viewItemInstance != null && _window != null)
            {
                //Get if the camera is MIC
                BIT_Background.Get_CameraTypeOnFQID(
                    BIT_Background.FindCurrentCamera(_viewItemInstance, _window));

                //Get the MIC information IR and light
                BIT_Background.Get_MicIlluminCapaOnFQID(
                    BIT_Background.FindCurrentCamera(_viewItemInstance, _window));
            }

            // The registration object is kept so Close can unregister this receiver.
            _toolBarReceiver = EnvironmentManager.Instance.RegisterReceiver(ToolBarMIC, new MessageIdFilter("BIT.ToolBar"));
        }

        private object ToolBarMIC(VideoOS.Platform.Messaging.Message message, FQID destination, FQID source)
        {
            try
            {
                // The lookup replaces _receivedMIC, so the null check below also covers a camera
                // with no stored entry.
                if (_viewItemInstance != null && _window != null)
                {
                    //look up the stored capabilities of the current camera
                    BIT_Background._cameraCapaLookUptable.TryGetValue(
                        FenmeFen.Background.BIT_Background.FindCurrentCamera(_viewItemInstance, _window),
                        out _receivedMIC);
                }

                // Message data of any other type gives null, and the message is then ignored.
                BCA_Definition.ToolBarMessageData result = message.Data as BCA_Definition.ToolBarMessageData;

                if (result != null && _receivedMIC != null)
                {
                    // Only the instance whose current camera matches the message's FQID changes
                    // its visibility.
                    if (result.CameraFQID.EqualGuids(BIT_Background.FindCurrentCamera(_viewItemInstance, _window)))
                    {
                        // One flag is enough. For example, a camera that has only a wiper still
                        // gets the button.
                        if (_receivedMIC.hasIRLight ||
                            _receivedMIC.hasMicLight ||
                            _receivedMIC.hasWiper ||
                            _receivedMIC.hasWasher)
                        {
                            Visible = true;
                            Enabled = true;
                        }
                        else
                        {
                            Visible = false;
                            Enabled = false;
                        }
                    }
                    // After the check, the message's own data replaces the table record. The next
                    // message or Activate replaces it again with the table entry.
                    _receivedMIC = result;
                }
            }
            catch (Exception)
            {
                // Any exception during the lookup or the check hides and disables the button.
                Visible = false;
                Enabled = false;
            }
            return null;
        }

        public override void Activate()
        {
            // An empty table cannot hold this camera's record, so the click does nothing.
            if (BIT_Background._cameraCapaLookUptable.Count == 0)
            {
                return;
            }

            if (_viewItemInstance != null && _window != null)
            {
                //look up the stored capabilities of the current camera
                BIT_Background._cameraCapaLookUptable.TryGetValue(
                    FenmeFen.Background.BIT_Background.FindCurrentCamera(_viewItemInstance, _window),
                    out _receivedMIC);
            }

            // No stored record for this camera means there is no menu to build.
            if (_receivedMIC == null)
            {
                return;
            }

            // The old menu is disposed before the new one is built, so only one menu is held at a
            // time.
            _contextMenu?.Dispose();
            ContextMenuStrip cms = _contextMenu = new ContextMenuStrip();

            cms.ShowCheckMargin = true;

            //MIC - IR illumination
            if (_receivedMIC.hasIRLight)
            {
                // Each available accessory adds one submenu and a separator. The order is always
                // IR, white light, wiper, washer, and a missing flag skips its block.
                ToolStripMenuItem irIllumination = new ToolStripMenuItem("MIC IR Illumination");

                // Each entry passes its text, icon and click handler, so every mode sends its own
                // command.
                irIllumination.DropDownItems.Add("OFF", FenmeFen.Properties.Resources.off, offMenu_ClickIR);
                irIllumination.DropDownItems.Add("ON", FenmeFen.Properties.Resources.auto, onMenu_ClickIR);
                irIllumination.DropDownItems.Add("AUTO", FenmeFen.Properties.Resources.click, autoMenu_ClickIR);
                irIllumination.DropDownItems.Add("AUTO COVERT ONLY", FenmeFen.Properties.Resources.click, autoCovertMenu_ClickIR);
                
                cms.Items.Add(irIllumination);
                cms.Items.Add(new ToolStripSeparator());
            }

            //MIC - white light illumination
            if (_receivedMIC.hasMicLight)
            {
                ToolStripMenuItem whiteLight = new ToolStripMenuItem("MIC White Light Illumination");

                whiteLight.DropDownItems.Add("OFF", FenmeFen.Properties.Resources.off, offMenu_ClickWhiteLight);
                whiteLight.DropDownItems.Add("ON", FenmeFen.Properties.Resources.auto, onMenu_ClickWhiteLight);
                
                cms.Items.Add(whiteLight);
                cms.Items.Add(new ToolStripSeparator());
            }

            //MIC - wiper
            if (_receivedMIC.hasWiper)
            {
                ToolStripMenuItem wiper = new ToolStripMenuItem("MIC Wiper");

                wiper.DropDownItems.Add("OFF", FenmeFen.Properties.Resources.off, offMenu_ClickWiper);
                wiper.DropDownItems.Add("ON", FenmeFen.Properties.Resources.auto, onMenu_ClickWiper);
                wiper.DropDownItems.Add("INTERMITTENT", FenmeFen.Properties.Resources.auto, interMenu_ClickWiper);
                wiper.DropDownItems.Add("ONESHOT", FenmeFen.Properties.Resources.click, OneShot_ClickWiper);
                
                cms.Items.Add(wiper);
                cms.Items.Add(new ToolStripSeparator());
            }

            //MIC - washer
            if (_receivedMIC.hasWasher)
            {
                ToolStripMenuItem washer = new ToolStripMenuItem("MIC Wiper/Washer");

                washer.DropDownItems.Add("OFF", FenmeFen.Properties.Resources.off, offMenu_ClickWiperWasher);
                washer.DropDownItems.Add("ON", FenmeFen.Properties.Resources.auto, onMenu_ClickWiperWasher);
                // Besides the combined wiper/washer on and off entries, this submenu has two
                // washer-only entries.
                washer.DropDownItems.Add("OFF_WASHER_ONLY", FenmeFen.Properties.Resources.off, offMenu_ClickWasher);
                washer.DropDownItems.Add("ON_WASHER_ONLY", FenmeFen.Properties.Resources.auto, onMenu_ClickWasher);

                cms.Items.Add(washer);
                cms.Items.Add(new ToolStripSeparator());
            }
            
            // Opens the menu at the mouse pointer and unfolds it above and to the right.
            cms.Show(Cursor.Position, ToolStripDropDownDirection.AboveRight);
        }

        public override void Close()
        {
            // Unregisters the receiver from Init and disposes the last menu.
            EnvironmentManager.Instance.UnRegisterReceiver(_toolBarReceiver);
            _contextMenu?.Dispose();
        }
    }
}
