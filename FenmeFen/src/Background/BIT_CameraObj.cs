/*
 * Holds per-camera state: a VCD decoder, parallel arrays of WPF shapes indexed by object slot,
 * camera type flags and per-server permission answers. The constructor looks up driver details to
 * detect Bosch hardware, registers a driver response receiver and fills every shape slot. The set
 * and remove mouse methods attach or detach hover and right-click handlers: hover highlights a
 * shape, and right-click posts a SET.OBJECT command built from the shape's Tag. CheckBoschPTZ
 * resolves the PTZ and Bosch flags, and KeepAlive needs both before it posts a delayed AUX command
 * from a pool thread.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform.Live;
using VideoOS.Platform.Data;
using System.Windows;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using ipp_dotnet__vcd_decoder;
using FenmeFen.Client;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Threading;
using JalviLix;
using Shapes = System.Windows.Shapes;

namespace FenmeFen.Background
{
    internal class BIT_CameraObj
    {

        #region PublicProperties
        public MetadataLiveSource _metadataSource;
        public MetadataPlaybackSource _metadataReplaySource;
        public MetadataPlaybackData _followingMetadataContent;
        /// <summary>
        /// Created by the field initializer, so it exists before the constructor body runs;
        /// closeVCDDecoder disposes it and leaves the field null, so users must check for null
        /// afterwards.
        /// </summary>
        public CVCDDecoder _vcdDec=new CVCDDecoder();
        public List<string> _counterList { get; set; }= new List<string>();

        /// <summary>
        /// Static, read from the option when the type is first used and raised by
        /// UpdatecameraObjects when the option grows, so later instances size their arrays from the
        /// larger value.
        /// </summary>
        private static int maxNofObjects = (int)FenmeFen.Client.BIT_OptionsDialogPlugin.MaxNofObjects;

        /// <summary>
        /// Six parallel arrays, one entry per object slot: index i in each refers to the same slot,
        /// and all six are replaced together by UpdatecameraObjects.
        /// </summary>
        public Shapes.Polygon[] _shapes = new Shapes.Polygon[maxNofObjects];
        public Shapes.Polyline[] _trajectory = new Shapes.Polyline[maxNofObjects];
        public Shapes.Ellipse[] _outOfBoundsMarker = new Shapes.Ellipse[maxNofObjects];

        public Shapes.Polygon[] _primitive_Field = new Shapes.Polygon[maxNofObjects];
        public Shapes.Polyline[] _primitive_Route = new Shapes.Polyline[maxNofObjects];
        public Shapes.Polyline[] _primitive_Line = new Shapes.Polyline[maxNofObjects];

        public EVCD_DomeStatus DomeStatus { get; set; } = (EVCD_DomeStatus)100;
        /// <summary>
        /// Static, so one cached answer per server is shared by every camera object of that server.
        /// ResetAccess clears them all at once.
        /// </summary>
        private static Dictionary<Guid, ACCESSSTATE> UserHasITrackerAccess { get; } = new Dictionary<Guid, ACCESSSTATE>();
        private static Dictionary<Guid, ACCESSSTATE> UserHasCatAccess { get; } = new Dictionary<Guid, ACCESSSTATE>();
        internal DateTime _overlayUpdateTime;
        internal DateTime _overlayPlaybackTime;
        public PTZmode IsPTZ { get; set; }
        public BOSCHCam IsBosch { get; set; }
        public EVCD_TrackerState TrackerState { get; set; } 
        public VCDCamPos CurrentCamPos { get; set; }
        public Boolean CamPosChanged { get; set; }
        public int KeepAliveCounter { get; set; }
        public VideoOS.ConfigurationAPI.ConfigurationItem CameraConfigItem { get; set; }
        public String _Name { get; }
        internal DateTime LastKeepAlive { get; set; } = DateTime.MinValue; // Last time KeepAlive command was sent to camera
        public Int32 _vcdDecoderRetries { get; set; }
        public object HardwareConfigItem { get;internal set; }
        #endregion

        #region
        private FQID _CameraFQID;
        private RcpCommand _rcpCommand = new RcpCommand();
        private object _responseReceiver;
        #endregion

        #region Public Methods
        /// <summary>
        /// Sets IS_BOSCH only when the driver details match; if details are found but do not match,
        /// IsBosch keeps its current value, which is UNKNOWN on a new object, and CheckBoschPTZ
        /// later probes it. Any exception, including a failed lookup, marks the camera NOT_BOSCH.
        /// </summary>
        public void IsBoschHW()
        {
            CameraDetails camDetails=null;
            //** Try to detect if it is a Bosch camera
            try
            {
                camDetails = DriverHelper.GetCameraDetails(_CameraFQID);
                EnvironmentManager.Instance.Log(false, BCA_Definition.StaticName + ": ", "CamDetails: "+ camDetails.Name+ " : "+ camDetails.Address + " : "+camDetails.Driver);
                if (DriverHelper.IsIxdalinCamera(camDetails))
                    IsBosch = BOSCHCam.IS_BOSCH;
            }
            catch (Exception ex)
            {
                EnvironmentManager.Instance.Log(true, BCA_Definition.StaticName + ": SearchDefinition - ", ex.Message);
                camDetails = new CameraDetails("unknown", "unknown", "unknown");
                IsBosch = BOSCHCam.NOT_BOSCH;
            }
        }

        public static void ResetAccess()
        {
            UserHasITrackerAccess.Clear();
            UserHasCatAccess.Clear();
        }

        public Boolean HasITrackerPermission()
        {
            // The check runs only once per server and reset. The answer is cached for the server
            // of the camera that asks.
            Guid serverId = _CameraFQID.ServerId.Id;
            if (!UserHasITrackerAccess.ContainsKey(serverId))
            {
                // GRANTED is stored before the check so the entry exists whatever happens, and any
                // exception from CheckPermission turns it into DENIED. Example: cameras A1 and A2
                // on one server: A1 runs the check, A2 only reads the cached entry until
                // ResetAccess.
                UserHasITrackerAccess[serverId] = ACCESSSTATE.GRANTED;
                try
                {
                    SecurityAccess.CheckPermission(new BCA_Definition().Id, "CONTROLTRACKING", _CameraFQID.ServerId);
                }
                catch (Exception)
                {
                    UserHasITrackerAccess[serverId] = ACCESSSTATE.DENIED;
                }
            }

            return UserHasITrackerAccess[serverId] == ACCESSSTATE.GRANTED;
        }

        public Boolean HasCatPermission()
        {
            // Same caching rule as HasITrackerPermission, for the SHOWCATEGORIES right.
            Guid serverId = _CameraFQID.ServerId.Id;
            if (!UserHasCatAccess.ContainsKey(serverId))
            {
                // Same order as in HasITrackerPermission: the entry starts GRANTED and any
                // exception from the check turns it into DENIED.
                UserHasCatAccess[serverId] = ACCESSSTATE.GRANTED;
                try
                {
                    SecurityAccess.CheckPermission(new BCA_Definition().Id, "SHOWCATEGORIES", _CameraFQID.ServerId);
                }
                catch (Exception)
                {
                    UserHasCatAccess[serverId] = ACCESSSTATE.DENIED;
                }
            }

            return UserHasCatAccess[serverId] == ACCESSSTATE.GRANTED;
        }

        /// <summary>
        /// Can be called more than once: the null check skips Dispose on later calls.
        /// </summary>
        public void closeVCDDecoder()
        {
            if (_vcdDec != null)
                _vcdDec.Dispose();
            _vcdDec = null;
        }

        public void setTrackerState(EVCD_TrackerState state)
        {
            // TrackerState is read when the mouse enters a shape, so changing it alters hover
            // highlighting through handlers already attached, without reattaching them.
            TrackerState = state;
        }

        public void setDomeStatus(EVCD_DomeStatus status)
        {
            DomeStatus = status;
        }

        public void setShapesMouseEvent(EVCD_TrackerState status)
        {
            // Grows and refills the arrays first if the option was raised, since the loop below
            // indexes up to MaxNofObjects. Regrowing replaces every shape, so handlers on the old
            // shapes stay with objects no longer held in the arrays.
            if (BIT_OptionsDialogPlugin.MaxNofObjects > _shapes.Length)
                UpdatecameraObjects();

            for (int i = 0; i < BIT_OptionsDialogPlugin.MaxNofObjects; i++)
            {
                // Handlers are attached only for the SELECTED state. Each call adds one more
                // subscription per event, so two calls make each handler run twice until
                // removeShapesMouseEvent has also been called twice.
                if (status == EVCD_TrackerState.VCD_TrackerState_SELECTED)
                {
                    _shapes[i].MouseEnter += new MouseEventHandler(BIT_CameraObj_MouseEnter);
                    _shapes[i].MouseRightButtonDown += new MouseButtonEventHandler(BIT_CameraObj_MouseRightButtonDown);
                    _shapes[i].MouseLeave += new MouseEventHandler(BIT_CameraObj_MouseLeave);
                }
            }
        }
        public void removeShapesMouseEvent(EVCD_TrackerState status)
        {
            if (BIT_OptionsDialogPlugin.MaxNofObjects > _shapes.Length)
                UpdatecameraObjects();
            for (int i = 0; i < BIT_OptionsDialogPlugin.MaxNofObjects; i++)
            {
                // Removing with a new delegate works because delegates to the same method and
                // target compare equal; removing when nothing is attached does nothing.
                _shapes[i].MouseEnter -= new MouseEventHandler(BIT_CameraObj_MouseEnter);
                _shapes[i].MouseRightButtonDown -= new MouseButtonEventHandler(BIT_CameraObj_MouseRightButtonDown);
                _shapes[i].MouseLeave -= new MouseEventHandler(BIT_CameraObj_MouseLeave);
            }
        }
        #endregion

        #region consructor
        public BIT_CameraObj(FQID camFQID,String name)
        {
            if (_vcdDec == null)
                _vcdDec = new CVCDDecoder();

            // The FQID must be set before IsBoschHW, which looks up driver details by it.
            _CameraFQID = camFQID;
            _Name = name;
            IsBoschHW();
            _overlayPlaybackTime = DateTime.MinValue;
            // Receives every DriverResponse message, not only this camera's; _ResponseHandler
            // filters by SyncObject.
            _responseReceiver = EnvironmentManager.Instance.RegisterReceiver(
                _ResponseHandler,
                new MessageIdFilter(MessageId.Control.DriverResponse));
            // Fills every slot so the mouse methods can index shapes without null checks.
            UpdatecameraObjects();
            CurrentCamPos=new VCDCamPos();
        }

        /// <summary>
        /// Reallocates only when the option exceeds the current array length; if it shrank, the
        /// arrays keep their length and only the first MaxNofObjects slots are refilled. Example:
        /// arrays of 10 and option 16 give six new arrays of 16 with all 16 slots new; option 8
        /// keeps length 10 and refills slots 0 to 7.
        /// </summary>
        private void UpdatecameraObjects()
        {
            if (BIT_OptionsDialogPlugin.MaxNofObjects > _shapes.Length)
            {
                maxNofObjects = (int)BIT_OptionsDialogPlugin.MaxNofObjects;
                _shapes = new Shapes.Polygon[maxNofObjects];
                _trajectory = new Shapes.Polyline[maxNofObjects];
                _outOfBoundsMarker = new Shapes.Ellipse[maxNofObjects];
                _primitive_Field = new Shapes.Polygon[maxNofObjects];
                _primitive_Route = new Shapes.Polyline[maxNofObjects];
                _primitive_Line = new Shapes.Polyline[maxNofObjects];
            }

            for (int i = 0; i < BIT_OptionsDialogPlugin.MaxNofObjects; i++)
            {
                _shapes[i] = new Shapes.Polygon();
                // The Tag string becomes the SET.OBJECT parameter on right click; a new shape
                // starts with this value.
                _shapes[i].Tag = "00000";
                _primitive_Line[i] = new Shapes.Polyline();
                _primitive_Field[i] = new Shapes.Polygon();
                _primitive_Route[i] = new Shapes.Polyline();
                _trajectory[i] = new Shapes.Polyline();
                _outOfBoundsMarker[i] = new Shapes.Ellipse();
            }
        }
        #endregion

        #region driver response
        private object _ResponseHandler(Message message, FQID destination, FQID sender)
        {
            // Runs before any filtering, so any driver response received, from any camera and
            // successful or not, turns an UNKNOWN Bosch flag into NOT_BOSCH; a known value is not
            // changed here.
            if (IsBosch == BOSCHCam.UNKNOWN)
                IsBosch = BOSCHCam.NOT_BOSCH;

            DriverResponseData responseData = message.Data as DriverResponseData;
            FQID syncFQID = responseData.SyncObject as FQID;
            // Drops responses without an FQID sync object, failed ones and those for other
            // cameras; every path, matching or not, returns null.
            if (syncFQID == null)
                return null;
            if (responseData == null)
                return null;
            if (!responseData.Success)
                return null;
            if (syncFQID.ObjectId != _CameraFQID.ObjectId)
                return null;

            return null;
        }
        #endregion

        #region ShapesMouseEvents
        private void BIT_CameraObj_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Shapes.Shape shape = sender as Shapes.Shape;
            // The command carries the clicked shape's Tag turned into a SET.OBJECT parameter and
            // is posted to this camera.
            EnvironmentManager.Instance.PostMessage(new Message(
                MessageId.Control.DriverCommand,
                new DriverCommandData
                {
                    Command = RcpCommand.IxdalinGetCommand,
                    Parameter = _rcpCommand.GetRcpCommand("SET.OBJECT", 0).getCmd(shape.Tag.ToString())
                }), _CameraFQID);
        }

        private void BIT_CameraObj_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Shapes.Shape shape = sender as Shapes.Shape;
            // Alpha 0 makes the fill fully transparent, clearing the highlight from mouse enter
            // whatever the tracker state.
            shape.Fill = new SolidColorBrush(Color.FromArgb(0x00, 0xFF, 0x00, 0x22));
        }

        private void BIT_CameraObj_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Highlights only while the tracker is SELECTED, with a partly transparent fill of
            // alpha 0x33.
            if (TrackerState == EVCD_TrackerState.VCD_TrackerState_SELECTED)
            {
                Shapes.Shape shape = sender as Shapes.Shape;
                shape.Fill = new SolidColorBrush(Color.FromArgb(0x33, 0xFF, 0x00, 0x77));
            }
        }



        #endregion

        #region destructors and clean up
        /// <summary>
        /// Detaches the message receiver registered in the constructor. The owner calls it when it
        /// lets the object go, as the registration would otherwise keep the object alive.
        /// </summary>
        internal void Close()
        {
            EnvironmentManager.Instance.UnRegisterReceiver(_responseReceiver);
        }

        /// <summary>
        /// Runs on the finalizer thread, once Close has detached the message receiver. It detaches
        /// the shape handlers and the receiver.
        /// </summary>
        ~BIT_CameraObj()
        {
            // Disposes the decoder and nulls the FQID; a keep alive still queued then sees the
            // null FQID in SendMessageAsync and posts nothing.
            closeVCDDecoder();
            _CameraFQID = null;
            // Loops to the current option value, like the mouse methods.
            for (int i = 0; i < BIT_OptionsDialogPlugin.MaxNofObjects; i++)
            {
                _shapes[i].MouseEnter -= new MouseEventHandler(BIT_CameraObj_MouseEnter);
                _shapes[i].MouseRightButtonDown -= new MouseButtonEventHandler(BIT_CameraObj_MouseRightButtonDown);
                _shapes[i].MouseLeave -= new MouseEventHandler(BIT_CameraObj_MouseLeave);
                _shapes[i] = null;
                _trajectory[i] = null;
                _outOfBoundsMarker[i] = null;
                _primitive_Line[i] = null;
                _primitive_Field[i] = null;
                _primitive_Route[i] = null;
            }
            EnvironmentManager.Instance.UnRegisterReceiver(_responseReceiver);
        }
        #endregion

        #region keep alive message
        /// <summary>
        /// Sends a periodic keep alive message to the selected camera to avoid time out of ongoing tracks
        /// when user does not watch the camera
        /// </summary>
        /// <param name="delayMs">Milliseconds to wait Before sending message</param>
        internal bool KeepAlive(int delayMs)
        {
            // Only PTZ cameras known to be Bosch get keep alives; UNKNOWN in either flag returns
            // false until CheckBoschPTZ has resolved it.
            if ((IsPTZ == PTZmode.IS_PTZ) && (IsBosch == BOSCHCam.IS_BOSCH))
            {
                EnvironmentManager.Instance.Log(false, BIT_Background.NameStatic, "Keep alive to: " + _Name);
                // Queued on the pool so the delay in SendMessageAsync does not block the caller;
                // true means queued, not sent.
                ThreadPool.QueueUserWorkItem(o =>
                {
                    SendMessageAsync(delayMs);
                });
                return true;
            }
            return false;
        }

        /// <summary>
        /// Send message to PTZ camera with or without delaying
        /// </summary>
        /// <param name="delayMs"> Wait before sending message</param>
        private void SendMessageAsync(int delayMs)
        {
            // Runs on a pool thread; the FQID is checked after the sleep, since it may have been
            // cleared meanwhile.
            Thread.Sleep(delayMs);
            if (_CameraFQID != null)
            {
                EnvironmentManager.Instance.PostMessage(new Message(
                    "Control.PTZAUXCommand",
                    new PTZAUXCommandData
                    {
                        AuxNumber = 7,
                        On = false
                    }), _CameraFQID);
                // Set only when the message was posted, and after the delay, so it records the
                // send time rather than the request time.
                LastKeepAlive = DateTime.Now;
            }
        }
        #endregion

        /// <summary>
        /// Asks for the PTZ status once: after the first call IsPTZ is IS_PTZ or NOT_PTZ and is not
        /// asked again. For a PTZ camera whose Bosch flag is still UNKNOWN, each call posts a
        /// driver read with the camera FQID as SyncObject so _ResponseHandler can match the reply.
        /// </summary>
        internal void CheckBoschPTZ()
        {
            if (IsPTZ == PTZmode.UNKNOWN)
            {
                if (BIT_Background.Get_PTZStatusFQID(_CameraFQID))
                    IsPTZ = PTZmode.IS_PTZ;
                else
                    IsPTZ = PTZmode.NOT_PTZ;
            }

            if (IsPTZ == PTZmode.IS_PTZ)
            {
                if (IsBosch == BOSCHCam.UNKNOWN)
                {
                    EnvironmentManager.Instance.PostMessage(new Message(
                        MessageId.Control.DriverCommand,
                        new DriverCommandData
                        {
                            Command = RcpCommand.IxdalinGetCommand,
                            Parameter = "command=0x0b2b&type=T_OCTET&direction=READ&num=1",
                            SyncObject = _CameraFQID
                        }), _CameraFQID);
                }
            }
        }

    }

    /// <summary>
    /// UNKNOWN is the first member and so the default value, which is why IsBosch starts as
    /// UNKNOWN.
    /// </summary>
    internal enum BOSCHCam
    {
        UNKNOWN,
        IS_BOSCH,
        NOT_BOSCH
    }

    /// <summary>
    /// UNKNOWN is the default value, so IsPTZ starts as UNKNOWN and CheckBoschPTZ resolves it on
    /// its first call.
    /// </summary>
    internal enum PTZmode
    {
        UNKNOWN,
        IS_PTZ,
        NOT_PTZ
    }

    /// <summary>
    /// The permission methods store only GRANTED or DENIED; a missing key means the server has not
    /// been checked yet.
    /// </summary>
    internal enum ACCESSSTATE
    {
        UNKOWN,
        GRANTED,
        DENIED
    }
}
