using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using VideoOS.Platform;
using FenmeFen;

namespace CyneRel
{
    public class BCA_ActionDefinition : PluginDefinition
    {
        internal static Guid BCA_ActionPluginId = new Guid("437567C0-7014-4294-B46B-A25A1B5EB35D");
        public static Guid BCA_PluginKind = new Guid("959e2746-03ca-4353-b92d-bffaf82c64c3");
        internal static Guid BCA_ActionKind = new Guid("9AC011D7-E366-4B78-ADED-A8E7F5F3880D");
        internal static Guid BCA_ItemKind = new Guid("9AC0AAB7-E366-4B78-ADED-7657F5F3880D");
        internal static Guid BCA_ActionBackgroundPlugin = new Guid("A7E42FED-3888-43E5-892D-59025074544D");

        List<VideoOS.Platform.Background.BackgroundPlugin> _backgroundPlugins = new List<VideoOS.Platform.Background.BackgroundPlugin>();
        VideoOS.Platform.RuleAction.ActionManager _actionManager;

        List<VideoOS.Platform.Admin.ItemNode> _itemNodes = new List<VideoOS.Platform.Admin.ItemNode>();
        /// <summary>
        /// Shared by all instances as both the tree icon and the plugin Icon, so it must not be
        /// disposed by any single instance.
        /// </summary>
        static Bitmap _treeNodeImage = new Bitmap(JalviLix.Properties.Resources.Ixdalin_TopNode_Single_Small);

        /// <summary>
        /// Starts empty and is neither filled nor read by the code shown here.
        /// </summary>
        internal static Dictionary<String, Guid> FileGuidIndex = new Dictionary<string, Guid>();

        public override System.Drawing.Image Icon
        {
            get { return _treeNodeImage; }
        }

        /// <summary>
        /// Init may run more than once on the same instance; the node list, the action manager and
        /// the background worker are each made once.
        /// </summary>
        public override void Init()
        {
            EnvironmentManager.Instance.TraceFunctionCalls = false;

            // Create plugin ite nodes
            if (_itemNodes.Count == 0)
            {
                // Guid.Empty is the parent kind, so this node sits at the top of its category, and
                // ItemsAllowed.Many lets admins create several items of this kind.
                _itemNodes.Add(new VideoOS.Platform.Admin.ItemNode(BCA_ItemKind, Guid.Empty,
                    "Enhanced Metadata Plugin",
                    _treeNodeImage,
                    "Enhanced Metadata Plugins",
                    _treeNodeImage,
                    VideoOS.Platform.Admin.Category.Advanced, true,
                    VideoOS.Platform.Admin.ItemsAllowed.Many,
                    new BCA_PluginItemManager(BCA_PluginKind),
                    null)
                    //  security related node for supporting map alarms
                    { SecurityActions = null,
                        MapIcon = JalviLix.Properties.Resources.Ixdalin_TopNode_icon,
                        ContextMenu = null });
            }

            // Create action definition
            // Create an action manager, which handles the life cycle of all actions
            EnvironmentManager.Instance.Log(false, "Ixdalin Enhanced Metadata", "Creating Action manager ...");

            // Assigned after the item nodes are built; the ActionManager getter returns null if
            // read before Init.
            if (_actionManager == null)
                _actionManager = new BCA_ActionManager();

            // Make Background Manager known to the MIP SDK framework
            if (_backgroundPlugins.Count == 0)
                _backgroundPlugins.Add(new BIT_BackgroundActionManager());

        }

        /// <summary>
        /// Only the item nodes are cleared, so a later Init recreates them; the background plugins
        /// and action manager are kept.
        /// </summary>
        public override void Close()
        {
            _itemNodes.Clear();
        }

        public override Guid Id { get { return BCA_ActionPluginId; } }

        public override string Name { get { return "Ixdalin Enhanced Metadata Actions"; } }

        public override string Manufacturer { get { return JalviLix.IxdalinCommons.CompanyName; } }

        public override string VersionString { get { return VersionInfo.VersionInfoString; } }

        public override List<VideoOS.Platform.Admin.ItemNode> ItemNodes { get { return _itemNodes; } }

        /// <summary>
        /// Returns the live list, which holds one background worker once Init has run.
        /// </summary>
        public override List<VideoOS.Platform.Background.BackgroundPlugin> BackgroundPlugins { get { return _backgroundPlugins; } }

        public override VideoOS.Platform.RuleAction.ActionManager ActionManager
        {
            get
            {
                EnvironmentManager.Instance.Log(false, "Ixdalin Enhanced Metadata Actions", "Get Action manager ...");
                return _actionManager;
            }
        }

    }
}
