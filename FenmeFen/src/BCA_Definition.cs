/*
 * Declares the plugin's identity to the VideoOS platform (GUIDs, name, manufacturer, version,
 * icon) and the lists of sub-plugins the host reads through the overridden properties. The static
 * constructor runs once before any use and logs the assembly name. Init fills the lists according
 * to the host environment, the getters hand those same list objects to the host, and Close empties
 * them again. A message box helper falls back to a plain WPF box when the platform dialog throws.
 * Two small data classes carry toolbar state and command details between parts of the plugin.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using JalviLix;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using System.Drawing;
using VideoOS.Platform.Background;
using VideoOS.Platform.UI;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.RuleAction;
using VideoOS.Platform.Data;
using System.ServiceModel;
using VideoOS.Platform.Admin;
using System.ServiceModel.Security;
using System.Timers;
using System.Drawing.Imaging;
using SolreNia;
using ipp_dotnet__vcd_decoder;

namespace FenmeFen
{
    /// <summary>
    /// The trailing space inside VersionInfoString is part of the text the host shows as the
    /// version.
    /// </summary>
    internal class VersionInfo
    {
        /// <summary>
        /// Reported as VersionString below.
        /// </summary>
        public const string VersionInfoString = "1.4.42.73 ";
    }
    /// <summary>
    /// Hold all Analytics plugin static definitions that are referred and re-used from multiple sections
    /// </summary>
    public class BCA_Definition : VideoOS.Platform.PluginDefinition
    {
        private static Image _treeNodeImage = null;
        private static Image _topTreeNodeImage = null;

        /// <summary>FenmeFen ID.</summary>
        internal static Guid FenmeFenPluginId = new Guid("8882a72b-4005-4d22-973a-df45aa37ef53");
        /// <summary>
        /// Each sub-plugin and kind is identified by one of these fixed GUIDs, so changing a value
        /// gives it a different identity as far as the host is concerned.
        /// </summary>
        internal static Guid FenmeFenKind = new Guid("55a1541e-445b-4841-bfa3-e7b3ede64c37");
        internal static Guid FenmeFenViewItemPlugin = new Guid("76f1f4d3-2305-4db3-8d82-4b705561cb1e");
        internal static Guid FenmeFenOptionsDialog = new Guid("02159da5-1364-455c-ac14-eece81aa0b81");
        internal static Guid FenmeFenBackgroundPlugin = new Guid("de5227bf-be9e-4e78-9765-be0977f20042");
        internal static Guid FenmeFenViewItemToolbarId = new Guid("fc984ba8-839a-4fed-b62b-5518c2f7a8f3");
        internal static Guid FenmeFenActionKind = new Guid("7456ABCF-D3A2-48EB-8D67-74569792293E");
        internal static Guid FenmeFenActionBackgroundPlugin = new Guid("7577F29E-3960-4C4B-92F7-0C305DA1A8CF");

        internal static string _LogFileName = "";

        /// <summary>
        /// Public and static, so every instance of the definition shares this one list: Init adds a
        /// side panel to it and Close clears it. Calling Init twice without Close in between leaves
        /// two side panels registered.
        /// </summary>
        public static List<SidePanelPlugin> _sidePanelPlugins = new List<SidePanelPlugin>();

        internal static Image TreeNodeImage
        {
            get { return _treeNodeImage; }
        }

        private List<BackgroundPlugin> _backgroundPlugins = new List<BackgroundPlugin>();

        // Holds all nodes, "sub-nodes" are also separate indexes
        private List<OptionsDialogPlugin> _optionsDialogPlugins = new List<OptionsDialogPlugin>();
        private List<ViewItemPlugin> _viewItemPlugin = new List<ViewItemPlugin>();
        private List<ItemNode> _itemNodes = new List<ItemNode>();

        private List<string> _messageIdStrings = new List<string>();

        private List<SecurityAction> _securityActions = new List<SecurityAction>();

        private List<VideoOS.Platform.Client.WorkSpacePlugin> _workSpacePlugins = new List<VideoOS.Platform.Client.WorkSpacePlugin>();

        private List<ViewItemToolbarPlugin> _viewItemToolbarPlugins = new List<ViewItemToolbarPlugin>();
        private VideoOS.Platform.RuleAction.ActionManager _actionManager;

        /// <summary>
        /// String message ids, kept as static fields so senders and receivers in the plugin use the
        /// same text, with the "FenmeFen." prefix.
        /// </summary>
        internal static string SetViewItemBackgroundColor = "FenmeFen.SetViewItemBackgroundColor";
        internal static string ViewItemBackgroundColorChanged = "FenmeFen.ViewItemBackgroundColorChanged";

        static BCA_Definition()
        {
            string pluginName = Assembly.GetExecutingAssembly().GetName().Name;

            // The resource image is copied into a new Bitmap, so the field holds its own image
            // object rather than the resource instance.
            _topTreeNodeImage = new Bitmap(JalviLix.Properties.Resources.Ixdalin_TopNode_Single_Small);


            // Logged under the background plugin's static name rather than StaticName.
            EnvironmentManager.Instance.Log(false, Background.BIT_Background.NameStatic, "Init: " + pluginName);
        }
        /// <summary>
        /// Which parts get registered depends on the host. The Smart Client gets the three toolbar
        /// buttons, the side panel, the background plugin and the options page. Administration gets only the
        /// tracking permission. Any other environment registers nothing.
        /// </summary>
        public override void Init()
        {
           
            EnvironmentManager.Instance.Log(false, StaticName, "Environment ...");
            if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.SmartClient)
            {
                _viewItemToolbarPlugins.Add(new Client.ToolbarPluginTracker());
	                _viewItemToolbarPlugins.Add(new Client.ToolbarPluginObjectProp());
                _viewItemToolbarPlugins.Add(new Client.ToolbarPluginMICAcessories());
                _sidePanelPlugins.Add(new Client.BIT_SidePanel());
                _backgroundPlugins.Add(new Background.BIT_Background());
                _optionsDialogPlugins.Add(new Client.BIT_OptionsDialogPlugin());

               
            }
            else { if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.Administration) {

                    _securityActions.Add(new SecurityAction("CONTROLTRACKING", "Enable Intelligent Tracker control"));

                }
            }
        }
        /// <summary>
        /// Only the plugin lists are emptied here; _securityActions and _messageIdStrings keep
        /// their contents.
        /// </summary>
        public override void Close()
        {
            // Just make the GC's life a little easier...
            _itemNodes.Clear();
            _sidePanelPlugins.Clear();
            _optionsDialogPlugins.Clear();
            _backgroundPlugins.Clear();
            _workSpacePlugins.Clear();
            _viewItemToolbarPlugins.Clear();
        }

        public override List<string> PluginDefinedMessageIds
        {
            get { return _messageIdStrings; }
        }

        /// <summary>
        /// Assignments through the setter are discarded, so this list only changes through Init.
        /// </summary>
        public override List<SecurityAction> SecurityActions
        {
            get { return _securityActions; }
            set { }
        }

        public override System.Guid Id
        {
            get { return FenmeFenPluginId; }
        }

        /// <summary>
        /// Returns a node id from IxdalinCommons instead of this plugin's own Id, so plugins that
        /// return the same value can be grouped under one top node.
        /// </summary>
        public override System.Guid SharedNodeId
        {
            get { return IxdalinCommons.IxdalinTopNode; }
        }

        /// <summary>
        /// Works together with BIT_ExportManager.IncludePluginFilesInExport, which also returns
        /// true.
        /// </summary>
        public override bool IncludeInExport => true;

        public override string Name
        {
            get { return StaticName; }
        }

        public static string StaticName
        {
            get { return "Ixdalin Enhanced Metadata"; }
        }

        public override string Manufacturer
        {
            get { return IxdalinCommons.CompanyName; }
        }

        public override string VersionString
        {
            get { return VersionInfo.VersionInfoString; }
        }

        public override Image Icon
        {
            get { return JalviLix.Properties.Resources.Ixdalin_TopNode_Single_Small; }
        }

        public override List<VideoOS.Platform.Client.ViewItemPlugin> ViewItemPlugins
        {
            get { return _viewItemPlugin; }
        }

        public override List<VideoOS.Platform.Client.OptionsDialogPlugin> OptionsDialogPlugins
        {
            get { return _optionsDialogPlugins; }
        }

        public override List<VideoOS.Platform.Client.SidePanelPlugin> SidePanelPlugins
        {
                get { return _sidePanelPlugins; }
        }

        public override List<VideoOS.Platform.Client.WorkSpacePlugin> WorkSpacePlugins
        {
           get { return _workSpacePlugins; }
        }

        public override List<ViewItemToolbarPlugin> ViewItemToolbarPlugins
        {
            get { return _viewItemToolbarPlugins;  }
        }

        public override List<BackgroundPlugin> BackgroundPlugins
        {
            // A log line is written on every read, so it appears each time the host asks for the
            // background plugins.
            get
            {
                EnvironmentManager.Instance.Log(false, StaticName, "Checking for Background ...");

                return _backgroundPlugins;
            }
        }

        /// <summary>
        /// Each call builds a new export manager around the parameters passed in; no instance is
        /// cached.
        /// </summary>
        public override ExportManager GenerateExportManager(ExportParameters exportParameters)
        {
            return new FenmeFen.Client.BIT_ExportManager(exportParameters);
        }
        public override VideoOS.Platform.RuleAction.ActionManager ActionManager
        {
            get {
                return _actionManager;
            }
        }
        private static void MilestoneMessageBox(System.Windows.Window owner, string title, string header, string message)
        {
            VideoOS.Platform.UI.Controls.VideoOSMessageBox.Show(owner, title, header, message, VideoOS.Platform.UI.Controls.VideoOSMessageBox.Buttons.OK, VideoOS.Platform.UI.Controls.VideoOSMessageBox.ResultButtons.Yes);
        }

        /// <summary>
        /// The platform-styled dialog is tried first. If it throws for any reason, a standard WPF
        /// box is shown with an OK button and an error icon. That fallback uses header as its
        /// caption and never shows the title.
        /// </summary>
        public static void IxdalinMessageBox(System.Windows.Window owner, string title, string header, string message)
        {
            try
            {
                 MilestoneMessageBox(owner, title, header, message);
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show(owner, message, header, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// isEnabled and CameraFQID can be set from any code, while the capability flags and
        /// trackerState can only be set inside this assembly.
        /// </summary>
        public class ToolBarMessageData
        {
            public bool isEnabled { get; set; }
            public FQID CameraFQID { get; set; }
            public bool hasMic { get; internal set; }
            public bool hasAutoDome { get; internal set; }
            public bool hasAutoTrackerStatus { get; internal set; }
            public bool hasPtz { get; internal set; }
            public bool hasWiper { get; internal set; }
            public bool hasWasher { get; internal set; }
            public bool hasMicLight { get; internal set; }
            public bool hasIRLight { get; internal set; }

            public bool hasObjects { get; internal set;   }

            public bool hasCarsProperty { get; internal set; }

            public bool hasITracker { get; internal set; }

            public EVCD_TrackerState  trackerState { get; internal set; }
        }



    }
    /// <summary>
    /// Holds a command string together with a camera FQID and a server FQID.
    /// </summary>
    public class RCPPMessageData
    {
        public string command { get; set; }
        public FQID CameraFQID { get; set; }
        public FQID ServerFQID { get; set; }
    }
}
