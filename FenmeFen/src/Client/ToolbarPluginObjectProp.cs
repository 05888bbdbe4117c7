/*
 * A toolbar plugin for built-in camera view items in the Live and Playback workspaces in normal
 * state. The platform asks it for one ObjectPropToolbarInstance per view item. Init only sets
 * where the button is placed, and Close does nothing.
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
    class ToolbarPluginObjectProp : ViewItemToolbarPlugin
    {
        private static readonly Guid PluginId = new Guid("FC698CAF-0503-4FC7-87BA-CE9D3212D7D8");

        public override Guid Id => PluginId;

        public override string Name
        {
            get
            {
                return "Show Object Properties toolbar plugin";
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
            ViewItemToolbarPlaceDefinition.WorkSpaceIds = new List<Guid>() { ClientControl.LiveBuildInWorkSpaceId , ClientControl.PlaybackBuildInWorkSpaceId };
            ViewItemToolbarPlaceDefinition.WorkSpaceStates = new List<WorkSpaceState>() { WorkSpaceState.Normal };
        }

        public override void Close()
        {
        }

        public override ViewItemToolbarPluginInstance GenerateViewItemToolbarPluginInstance()
        {
            // Each call returns a new instance, so every camera view item gets its own toolbar
            // state.
            return new ObjectPropToolbarInstance();
        }
    }
}
