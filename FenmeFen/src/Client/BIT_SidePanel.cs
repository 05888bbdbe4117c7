/*
 * A side panel plugin placed in both the Live and Playback workspaces, in normal and maximized
 * states. Each call to GenerateUserControl creates a new BIT_SidePanelControl. Init and Close do
 * nothing.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace FenmeFen.Client
{
    class BIT_SidePanel : SidePanelPlugin
    {
        
        public override Guid Id
        {
            // A new Guid is built from the same literal on each read, so the Id stays constant.
            get { return new Guid("E505D8C8-1427-4439-B1AE-7F1E984B96AF"); }
        }

        public override string Name
        {
            get
            {
                return "iTracker side panel";
            }
        }

        public override void Close()
        {
        }

        public override SidePanelUserControl GenerateUserControl()
        {
            return new BIT_SidePanelControl();
        }

        public override void Init()
        {
        }

        /// <summary>
        /// A new list is built on each read. It has two placements, and each allows the normal and
        /// maximized states.
        /// </summary>
        public override List<SidePanelPlaceDefinition> SidePanelPlaceDefinitions
        {
            get
            {
                return new List<SidePanelPlaceDefinition>()
                {
                      new SidePanelPlaceDefinition()
                      {
                        WorkSpaceId = ClientControl.LiveBuildInWorkSpaceId,
                        WorkSpaceStates = new List<WorkSpaceState>()
                        {
                            WorkSpaceState.Normal,
                            WorkSpaceState.Maximized
                        }
                    },
                    new SidePanelPlaceDefinition()
                    {
                        WorkSpaceId = ClientControl.PlaybackBuildInWorkSpaceId,
                        WorkSpaceStates = new List<WorkSpaceState>()
                        {
                            WorkSpaceState.Normal,
                            WorkSpaceState.Maximized
                        }
                    },
                };
            }
        }
    }
}
