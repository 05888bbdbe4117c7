/*
 * Menu handlers of the auto-tracker toolbar button: each click sends one tracker mode command to
 * the camera in the view item and records the matching state in that camera's capability entry
 * without waiting for a reply.
 */
using System;
using FenmeFen.Background;
using ipp_dotnet__vcd_decoder;
using VideoOS.Platform;

namespace FenmeFen.Client
{
    partial class AutoTrackerToolbarInstance
    {
        private void offMenu_Click(object sender, EventArgs e)
        {
            SetTrackerMode("SET.OFF", EVCD_TrackerState.VCD_TRACKER_TRACKER_ON);
        }

        private void autoMenu_Click(object sender, EventArgs e)
        {
            SetTrackerMode("SET.AUTO", EVCD_TrackerState.VCD_TRACKER_AUTO_MOVE);
        }

        private void clickMenu_Click(object sender, EventArgs e)
        {
            SetTrackerMode("SET.CLICK", EVCD_TrackerState.VCD_TRACKER_CLICK_MOVE);
        }

        /// <summary>
        /// Sends the mode to the current camera and records it in the camera's entry.
        /// </summary>
        private void SetTrackerMode(string command, EVCD_TrackerState state)
        {
            FQID camera = BIT_Background.FindCurrentCamera(_viewItemInstance, _window);
            BCA_Definition.ToolBarMessageData entry;
            // The && keeps a null camera out of TryGetValue, and the state is recorded only when
            // the table already has an entry. Off records the state that BIT_Background's reply
            // handler also uses for any mode other than 1 or 2.
            if (BIT_Background.PostRcpCommand(camera, command) && BIT_Background._cameraCapaLookUptable.TryGetValue(camera, out entry))
                entry.trackerState = state;
        }
    }
}
