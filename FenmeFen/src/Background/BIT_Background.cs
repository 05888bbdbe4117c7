using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using FenmeFen.Client;
using ipp_dotnet__vcd_decoder;
using JalviLix;
using VideoOS.Platform;
using VideoOS.Platform.Background;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace FenmeFen.Background
{
    /// <summary>
    /// Smart Client background plugin. It keeps the capabilities of each camera shown for the
    /// toolbar buttons, asks the cameras for them and sends every update as BIT.ToolBar. It also
    /// forwards theme changes and keeps the tracks of PTZ cameras alive on an STA thread of its own,
    /// as the camera objects hold WPF shapes.
    /// </summary>
    internal class BIT_Background : BackgroundPlugin
    {
        internal const string NameStatic = "Ixdalin Enhanced Metadata Background";

        /// <summary>
        /// Capabilities per camera, shared by the toolbar instances and this plugin.
        /// </summary>
        internal static ConcurrentDictionary<FQID, BCA_Definition.ToolBarMessageData> _cameraCapaLookUptable = new ConcurrentDictionary<FQID, BCA_Definition.ToolBarMessageData>();

        private const int KeepAliveIntervalMs = 20000;
        private static readonly RcpCommand _rcpCommand = new RcpCommand();
        private readonly Dictionary<FQID, BIT_CameraObj> _cameraObjects = new Dictionary<FQID, BIT_CameraObj>();
        private object _responseReceiver;
        private object _themeChangeReceiver;
        private readonly ManualResetEvent _closing = new ManualResetEvent(false);

        /// <summary>
        /// Sync object of the capability queries, so their replies are told from others.
        /// </summary>
        private class CapaQuery
        {
            public FQID Camera { get; set; }
            public string Command { get; set; }
        }

        public override Guid Id
        {
            get { return BCA_Definition.FenmeFenBackgroundPlugin; }
        }

        public override string Name
        {
            get { return NameStatic; }
        }

        public override List<EnvironmentType> TargetEnvironments
        {
            get { return new List<EnvironmentType> { EnvironmentType.SmartClient }; }
        }

        public override void Init()
        {
            _responseReceiver = EnvironmentManager.Instance.RegisterReceiver(ResponseHandler, new MessageIdFilter(MessageId.Control.DriverResponse));
            _themeChangeReceiver = EnvironmentManager.Instance.RegisterReceiver(ThemeChangeHandler, new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication));
            var keepAliveThread = new Thread(() =>
            {
                while (!_closing.WaitOne(KeepAliveIntervalMs))
                    KeepAliveAll();
                if (_cameraObjects.Count > 0)
                    ReleaseCameraObjects();
            }) { IsBackground = true };
            keepAliveThread.SetApartmentState(ApartmentState.STA);
            keepAliveThread.Start();
        }

        public override void Close()
        {
            _closing.Set();
            EnvironmentManager.Instance.UnRegisterReceiver(_responseReceiver);
            EnvironmentManager.Instance.UnRegisterReceiver(_themeChangeReceiver);
        }

        /// <summary>
        /// The camera shown in the view item, or null when it shows none.
        /// </summary>
        internal static FQID FindCurrentCamera(Item viewItemInstance, Item window)
        {
            string cameraId;
            if (viewItemInstance == null || !viewItemInstance.Properties.TryGetValue("CameraId", out cameraId))
                return null;
            return Configuration.Instance.GetItem(new Guid(cameraId), Kind.Camera)?.FQID;
        }

        internal static void addorupdateCapa(FQID camera, BCA_Definition.ToolBarMessageData capabilities)
        {
            if (camera == null || capabilities == null)
                return;
            capabilities.CameraFQID = camera;
            _cameraCapaLookUptable[camera] = capabilities;
        }

        /// <summary>
        /// True for a PTZ camera, which is then asked for its tracking mode.
        /// </summary>
        internal static bool Get_PTZStatusFQID(FQID camera)
        {
            Item item = Configuration.Instance.GetItem(camera);
            string ptz;
            if (item == null || !item.Properties.TryGetValue("PTZ", out ptz) || ptz != "Yes")
                return false;
            PostCapaQuery(camera, "GET.MODE");
            return true;
        }

        internal static bool Get_CameraTypeOnFQID(FQID camera)
        {
            return PostCapaQuery(camera, "GET_CAMERA_TYPE");
        }

        internal static bool Get_MicIlluminCapaOnFQID(FQID camera)
        {
            return PostCapaQuery(camera, "MIC_ILLUMIN_CAPA");
        }

        private static bool PostCapaQuery(FQID camera, string command)
        {
            return PostRcpCommand(camera, command, new CapaQuery { Camera = camera, Command = command });
        }

        /// <summary>
        /// Posts a named RCP command to the camera; false when there is no camera.
        /// </summary>
        internal static bool PostRcpCommand(FQID camera, string command, object syncObject = null)
        {
            if (camera == null)
                return false;
            EnvironmentManager.Instance.PostMessage(new Message(MessageId.Control.DriverCommand, new DriverCommandData
            {
                Command = RcpCommand.IxdalinGetCommand,
                Parameter = _rcpCommand.GetRcpCommand(command).getCmd(""),
                SyncObject = syncObject
            }), camera);
            return true;
        }

        /// <summary>
        /// Updates the camera's entry from the reply to one of its queries, success or not, and
        /// sends the entry to the toolbar buttons.
        /// </summary>
        private object ResponseHandler(Message message, FQID destination, FQID sender)
        {
            DriverResponseData response = message.Data as DriverResponseData;
            CapaQuery query = response?.SyncObject as CapaQuery;
            if (query == null)
                return null;

            BCA_Definition.ToolBarMessageData entry = _cameraCapaLookUptable.GetOrAdd(query.Camera, key => new BCA_Definition.ToolBarMessageData());
            entry.CameraFQID = query.Camera;
            switch (query.Command)
            {
                case "GET.MODE":
                    entry.hasITracker = response.Success;
                    int mode = response.Success ? ResultByte(response.Response) : 0;
                    entry.trackerState = mode == 1 ? EVCD_TrackerState.VCD_TRACKER_AUTO_MOVE
                        : mode == 2 ? EVCD_TrackerState.VCD_TRACKER_CLICK_MOVE
                        : EVCD_TrackerState.VCD_TRACKER_TRACKER_ON;
                    break;
                case "GET_CAMERA_TYPE":
                    entry.hasMic = entry.hasWiper = entry.hasWasher = response.Success;
                    break;
                case "MIC_ILLUMIN_CAPA":
                    int capabilities = response.Success ? ResultByte(response.Response) : 0;
                    entry.hasIRLight = (capabilities & 1) != 0;
                    entry.hasMicLight = (capabilities & 2) != 0;
                    break;
            }
            try
            {
                entry.isEnabled = DriverHelper.IsIxdalinCamera(DriverHelper.GetCameraDetails(query.Camera));
            }
            catch (Exception ex)
            {
                EnvironmentManager.Instance.Log(false, NameStatic, "No camera details: " + ex.Message);
                entry.isEnabled = false;
            }

            EnvironmentManager.Instance.SendMessage(new Message("BIT.ToolBar", entry));
            return null;
        }

        /// <summary>
        /// The first byte of the reply's result, 0 when there is none.
        /// </summary>
        private static int ResultByte(string response)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(response);
            string result = doc.SelectSingleNode("rcp/result/str")?.InnerText.Trim() ?? "";
            return result.Length < 2 ? 0 : Convert.ToInt32(result.Substring(0, 2), 16);
        }

        private object ThemeChangeHandler(Message message, FQID destination, FQID sender)
        {
            EnvironmentManager.Instance.SendMessage(new Message(
                ClientControl.Instance.Theme.ThemeType == ThemeType.Dark ? "BIT.ThemeChange.Dark" : "BIT.ThemeChange.Light"));
            return null;
        }

        /// <summary>
        /// Keeps the tracks of the PTZ cameras in the table alive while the options allow it.
        /// </summary>
        private void KeepAliveAll()
        {
            if (!BIT_OptionsDialogPlugin.EnablePlugin || !BIT_OptionsDialogPlugin.EnableKeepAlive)
                return;
            foreach (var camera in _cameraCapaLookUptable)
            {
                if (!camera.Value.hasPtz)
                    continue;
                try
                {
                    KeepAlive(camera.Key);
                }
                catch (Exception ex)
                {
                    EnvironmentManager.Instance.Log(true, NameStatic, "Keep alive failed", ex);
                }
            }
        }

        /// <summary>
        /// Apart from the caller, so that a host without WPF fails here and nowhere else.
        /// </summary>
        private void KeepAlive(FQID camera)
        {
            BIT_CameraObj cameraObj;
            if (!_cameraObjects.TryGetValue(camera, out cameraObj))
            {
                cameraObj = new BIT_CameraObj(camera, Configuration.Instance.GetItem(camera)?.Name);
                _cameraObjects[camera] = cameraObj;
            }
            cameraObj.CheckBoschPTZ();
            cameraObj.KeepAlive(0);
        }

        /// <summary>
        /// Lets the camera objects go once the plugin closes, on the thread that made them. Called
        /// only when there are any, as a host without WPF cannot compile it.
        /// </summary>
        private void ReleaseCameraObjects()
        {
            foreach (BIT_CameraObj cameraObj in _cameraObjects.Values)
                cameraObj.Close();
            _cameraObjects.Clear();
        }
    }
}
