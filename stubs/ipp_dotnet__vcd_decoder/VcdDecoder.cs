// Stand-in for the camera maker's VCD decoder library: only the types the plug-ins name.
using System;

namespace ipp_dotnet__vcd_decoder
{
    public enum EVCD_TrackerState
    {
        VCD_TRACKER_TRACKER_ON,
        VCD_TRACKER_AUTO_MOVE,
        VCD_TRACKER_CLICK_MOVE,
        VCD_TrackerState_SELECTED
    }

    public enum EVCD_DomeStatus
    {
    }

    public class VCDCamPos
    {
    }

    public class CVCDDecoder : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
