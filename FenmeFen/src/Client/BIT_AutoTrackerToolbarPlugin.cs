/*
 * Adds a tracking button to camera view items in the Live workspace, one instance per view item.
 * Init reads the current camera's PTZ status through BIT_Background and stores it in the shared
 * capability table. Each "BIT.ToolBar" message then reloads that table entry, shows the button
 * only when the camera has PTZ and the message reports a tracker, copies the tracker state, and
 * writes the entry back. Activate builds a context menu of tracker modes from that stored state,
 * with localized labels from Toolbar. Close unregisters the receivers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FenmeFen.Background;
using ipp_dotnet__vcd_decoder;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace FenmeFen.Client
{
    class Toolbar
    {
        /// <summary>
        /// When called without an argument, CallerFilePath fills path with the source file path of
        /// the call site.
        /// </summary>
        private static string GetThisFilePath([System.Runtime.CompilerServices.CallerFilePath] string path = null)
        {
            return path;
        }

        /// <summary>
        /// Get information for how to use the localizable texts
        /// </summary>
        internal static string GetTranslation(string resourceName)
        {
            // Find the current thread's UI culture
            var culture = System.Threading.Thread.CurrentThread.CurrentUICulture;

            // A new ResourceManager is built on each call to read this assembly's
            // BIT_OptionsUserControl resources. GetString returns null for a name it cannot find,
            // so every caller here falls back to a literal English string.
            var resourceManager = new System.Resources.ResourceManager("FenmeFen.Resources.BIT_OptionsUserControl", System.Reflection.Assembly.GetExecutingAssembly());
            return resourceManager.GetString(resourceName, culture);
        }
    }

    /// <summary>
    /// This is a Toolbar plugin, that will create the AutoTrackerToolbarInstance for camera view items
    /// </summary>
    class ToolbarPluginTracker : ViewItemToolbarPlugin
    {
        /// <summary>
        /// A fixed GUID, so the plugin keeps the same Id across runs.
        /// </summary>
        private static readonly Guid PluginId = new Guid("46bd54ee-fec6-441e-ae63-ef4204dd55d5");

        public override Guid Id => PluginId;

        public override string Name
        {
            get
            {
                return "Toggles autotracker functionality";
            }
        }

        /// <summary>
        /// Never keeps the button on the toolbar itself instead of moving it into the overflow
        /// menu.
        /// </summary>
        public override ToolbarPluginOverflowMode ToolbarPluginOverflowMode => ToolbarPluginOverflowMode.Never;

        public override void Init()
        {
            // These three lists limit the button to built-in camera view items in the Live
            // workspace in its normal state.
            ViewItemToolbarPlaceDefinition.ViewItemIds = new List<Guid>() { ViewAndLayoutItem.CameraBuiltinId };
            ViewItemToolbarPlaceDefinition.WorkSpaceIds = new List<Guid>() { ClientControl.LiveBuildInWorkSpaceId };
            ViewItemToolbarPlaceDefinition.WorkSpaceStates = new List<WorkSpaceState>() { WorkSpaceState.Normal };
        }

        public override void Close()
        {
        }

        public override ViewItemToolbarPluginInstance GenerateViewItemToolbarPluginInstance()
        {
            return new AutoTrackerToolbarInstance();
        }
    }

    /// <summary>
    /// This class has one instance per view item toolbar button (when visible) or in the overflow menu.
    /// </summary>
    partial class AutoTrackerToolbarInstance : ViewItemToolbarPluginInstance
    {
        /// <summary>
        /// The Initialize method is called when the view item is selected and its Toolbar is visible.
        /// </summary>
        /// <param name="viewItemInstance">The ViewItem instance where this ToolbarPlugin is located</param>
        /// <param name="window">The window where this ViewItemToolbarPlugin is located</param>
        private Item _viewItemInstance;
        private Item _window;

        /// <summary>
        /// Holds the capability record for this instance's camera. It starts as an empty object, is
        /// replaced by the table entry on each toolbar message, and Activate needs it to be
        /// non-null.
        /// </summary>
        private BCA_Definition.ToolBarMessageData _received = new BCA_Definition.ToolBarMessageData();

        private object _toolBarReceiver;
        private object _themeChangeObjLight;
        private object _themeChangeObjDark;
        private ContextMenuStrip _contextMenu;
        private bool hasPTZ = false;

        public override void Init(Item viewItemInstance, Item window)
        {
            _viewItemInstance = viewItemInstance;
            _window = window;

            // The button stays hidden and disabled until a "BIT.ToolBar" message confirms both PTZ
            // and a tracker for this camera.
            Visible = false;
            Enabled = false;
            Title = "Ixdalin Intelligent Tracking";
            // Uses the localized tooltip when the resource exists and the literal text otherwise.
            Tooltip = Toolbar.GetTranslation("TooltipAutoTracking");
            if(Tooltip == null)
                Tooltip = "Control intelligent tracking on Ixdalin PTZ cameras";

            // Picks the icon that matches the theme at creation time; the theme-change handlers
            // update it later.
            if (ClientControl.Instance.Theme.ThemeType == ThemeType.Dark)
                Icon = Properties.Resources.dark_p1;
            else
                Icon = Properties.Resources.light_p1;

            //Get PTZ status of the current camera
            _received.hasPtz = FenmeFen.Background.BIT_Background.Get_PTZStatusFQID(
                   FenmeFen.Background.BIT_Background.FindCurrentCamera(_viewItemInstance, _window));
            //store the capabilities of the current camera
            FenmeFen.Background.BIT_Background.addorupdateCapa(BIT_Background.FindCurrentCamera(_viewItemInstance, _window), _received);

            // Each registration object is kept so that Close can unregister the same receiver.
            _toolBarReceiver = EnvironmentManager.Instance.RegisterReceiver(ToolBar, new MessageIdFilter("BIT.ToolBar"));
            _themeChangeObjLight = EnvironmentManager.Instance.RegisterReceiver(HandleThemeChangeLight, new MessageIdFilter("BIT.ThemeChange.Light"));
            _themeChangeObjDark = EnvironmentManager.Instance.RegisterReceiver(HandleThemeChangeDark, new MessageIdFilter("BIT.ThemeChange.Dark"));
        }

        /// <summary>
        /// Reads the current theme type instead of assuming light, so it picks the dark icon if the
        /// client is still dark.
        /// </summary>
        private object HandleThemeChangeLight(VideoOS.Platform.Messaging.Message message, FQID destination, FQID source)
        {
            if (ClientControl.Instance.Theme.ThemeType == ThemeType.Dark)
                Icon = Properties.Resources.dark_p1;
            else
                Icon = Properties.Resources.light_p1;
            return null;
        }

        private object HandleThemeChangeDark(VideoOS.Platform.Messaging.Message message, FQID destination, FQID source)
        {
            // Sets the dark icon whatever the current theme type is.
            Icon = Properties.Resources.dark_p1;
            return null;
        }

        private object ToolBar(VideoOS.Platform.Messaging.Message message, FQID destination, FQID source)
        {
            try
            {
                // _received is replaced by whatever the lookup yields, so the null check below
                // also covers a camera that has no stored entry.
                if (_viewItemInstance != null && _window != null)
                {
                    //look up the stored capabilities of the current camera
                    BIT_Background._cameraCapaLookUptable.TryGetValue(
                        FenmeFen.Background.BIT_Background.FindCurrentCamera(_viewItemInstance, _window),
                        out _received);
                }

                // Message data of any other type gives null, and then the message changes nothing.
                BCA_Definition.ToolBarMessageData result = message.Data as BCA_Definition.ToolBarMessageData;

                if (result != null && _received != null)
                {
                    // Every instance receives every "BIT.ToolBar" message, and only the one whose
                    // current camera matches the message's FQID changes its visibility.
                    if (result.CameraFQID.EqualGuids(BIT_Background.FindCurrentCamera(_viewItemInstance, _window)))
                    {
                        // PTZ comes from the stored record and the tracker flag from the message.
                        // Both must be true before the tracker state is copied into the record
                        // that Activate reads. For example, a PTZ camera without a tracker stays
                        // hidden.
                        if (_received.hasPtz && result.hasITracker)
                        {
                            Visible = true;
                            Enabled = true;
                            _received.hasITracker = true;
                            _received.trackerState = result.trackerState;
                        }
                        else
                        {
                            Visible = false;
                            Enabled = false;
                        }
                    }
                    
                    // The write-back runs for every non-null message, including one for another
                    // camera. It stores _received under this instance's own camera.
                    BIT_Background.addorupdateCapa(
                        BIT_Background.FindCurrentCamera(_viewItemInstance, _window),
                        _received);
                }
            }
            catch (Exception)
            {
                // Any exception during the lookup or the update hides and disables the button.
                Visible = false;
                Enabled = false;
            }
            return null;
        }
        
        public override void Activate()
        {
            // A null record means there is no state to build a menu from, so the click does
            // nothing.
            if (_received == null)
                return;

            // The previous menu is disposed before a new one is built, so only one is held at a
            // time; Close disposes the last one.
            _contextMenu?.Dispose();
            ContextMenuStrip cms = _contextMenu = new ContextMenuStrip();
            cms.ShowCheckMargin = true;

            // Without a tracker the menu gets no items, but it is still shown.
            if (_received.hasITracker)
            {
                string offText = Toolbar.GetTranslation("Off");
                if (offText == null)
                    offText = "Off";

                string autoText = Toolbar.GetTranslation("Auto");
                if (autoText == null)
                    autoText = "Auto";

                string clickText = Toolbar.GetTranslation("Click");
                if (clickText == null)
                    clickText = "Click";

                ToolStripMenuItem offMenu = new ToolStripMenuItem(offText, Properties.Resources.off, offMenu_Click);
                ToolStripMenuItem autoMenu = new ToolStripMenuItem(autoText, Properties.Resources.auto, autoMenu_Click);
                ToolStripMenuItem clickMenu = new ToolStripMenuItem(clickText, Properties.Resources.click, clickMenu_Click);

                // Only the item that matches the stored state is checked. A state outside these
                // three values leaves all three items unchecked.
                if (_received.trackerState == EVCD_TrackerState.VCD_TRACKER_TRACKER_ON)
                {
                    offMenu.Checked = true;
                }

                if (_received.trackerState == EVCD_TrackerState.VCD_TRACKER_AUTO_MOVE)
                {
                    autoMenu.Checked = true;
                }

                if (_received.trackerState == EVCD_TrackerState.VCD_TRACKER_CLICK_MOVE)
                {
                    clickMenu.Checked = true;
                }
                
                cms.Items.Add(offMenu);
                cms.Items.Add(autoMenu);
                cms.Items.Add(clickMenu);
            }
            
            // Opens the menu at the mouse pointer and unfolds it above and to the right.
            cms.Show(Cursor.Position, ToolStripDropDownDirection.AboveRight);
        }

        public override void Close()
        {
            // Unregisters all three receivers that Init registered, so no more messages reach this
            // instance after Close.
            EnvironmentManager.Instance.UnRegisterReceiver(_toolBarReceiver);
            EnvironmentManager.Instance.UnRegisterReceiver(_themeChangeObjLight);
            EnvironmentManager.Instance.UnRegisterReceiver(_themeChangeObjDark);
            _contextMenu?.Dispose();
        }
    }

    /// <summary>
    /// Stores the view item and window and sets a fixed title and tooltip. It overrides no Activate
    /// and registers no receivers.
    /// </summary>
    class RulesToolbarInstance : ViewItemToolbarPluginInstance
    {
        /// <summary>
        /// The Initialize method is called when the view item is selected and its Toolbar is visible.
        /// </summary>
        /// <param name="viewItemInstance">The ViewItem instance where this ToolbarPlugin is located</param>
        /// <param name="window">The window where this ViewItemToolbarPlugin is located</param>
        private Item _viewItemInstance;
        private Item _window;

        public override void Init(Item viewItemInstance, Item window)
        {
            _viewItemInstance = viewItemInstance;

            _window = window;

            Title = "Show rules";
            Tooltip = "Click to Enable Rules Display";
        }

        public override void Close()
        {
        }
    }
}
