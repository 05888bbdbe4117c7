// Stand-in for the Ixdalin cameras and the recording server's driver: answers each
// Control.DriverCommand posted to a camera of the host's configuration with a
// Control.DriverResponse, computed from that camera's data (rules, PTZ tracking mode, MIC
// accessories), after a network round trip. A command the camera cannot do fails.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace IxdalinCameras
{
    public static class CameraStandIn
    {
        private const string GetCameraType = "0x810004022001";
        private const string GetIlluminationCapabilities = "0x810004041201";
        private const int RoundTripMs = 50;
        private static object _receiver;

        public static void Start()
        {
            if (_receiver == null)
                _receiver = EnvironmentManager.Instance.RegisterReceiver(OnDriverCommand, new MessageIdFilter(MessageId.Control.DriverCommand));
        }

        private static object OnDriverCommand(Message message, FQID destination, FQID sender)
        {
            Item camera = Configuration.Instance.GetItem(destination);
            var command = message.Data as DriverCommandData;
            if (camera == null || command == null)
                return null;
            Console.WriteLine("camera " + camera.Name + ": " + command.Parameter);

            Dictionary<string, string> rcp = command.Parameter.Split('&').Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
            string hex = rcp["command"];
            bool read = rcp["direction"] == "READ";
            string result = Answer(camera, hex, read, rcp);
            Thread.Sleep(RoundTripMs);

            EnvironmentManager.Instance.SendMessage(new Message(MessageId.Control.DriverResponse, new DriverResponseData
            {
                Success = result != null,
                Response = result == null ? null : "<rcp><command><hex>" + hex + "</hex></command><result><str>" + result + "</str></result></rcp>",
                SyncObject = command.SyncObject
            }));
            return null;
        }

        /// <summary>
        /// The hex bytes of the result, or null when the camera cannot do the command.
        /// </summary>
        private static string Answer(Item camera, string hex, bool read, Dictionary<string, string> rcp)
        {
            string payload;
            rcp.TryGetValue("payload", out payload);
            if (hex == "0x0b2b" && read)
                return RuleNames(camera, int.Parse(rcp["num"]));
            if (hex == "0x0b40" && Has(camera, "PTZ"))
            {
                string mode;
                if (read)
                    return camera.Properties.TryGetValue("TrackingMode", out mode) ? int.Parse(mode).ToString("X2") : "00";
                camera.Properties["TrackingMode"] = payload;
                return "";
            }
            if (hex == "0x09a5" && !read && Has(camera, "MIC"))
            {
                if (payload == GetIlluminationCapabilities)
                    return ((Has(camera, "IR") ? 1 : 0) | (Has(camera, "WhiteLight") ? 2 : 0)).ToString("X2");
                if (payload != GetCameraType)
                    camera.Properties["MicPayload"] = payload;
                return "";
            }
            return null;
        }

        private static bool Has(Item camera, string property)
        {
            string value;
            return camera.Properties.TryGetValue(property, out value) && value == "Yes";
        }

        /// <summary>
        /// Result id and count (big-endian), then per rule its id, its type and its name in 64
        /// bytes of UTF-8 padded with NUL.
        /// </summary>
        private static string RuleNames(Item camera, int channel)
        {
            string rules;
            string[] entries = camera.Properties.TryGetValue("Rules", out rules) ? rules.Split(',') : new string[0];
            var bytes = new List<byte> { (byte)(channel >> 8), (byte)channel, (byte)(entries.Length >> 8), (byte)entries.Length };
            for (int i = 0; i < entries.Length; i++)
            {
                int colon = entries[i].LastIndexOf(':');
                byte[] name = new byte[64];
                byte[] text = Encoding.UTF8.GetBytes(entries[i].Substring(0, colon).Trim());
                Array.Copy(text, name, Math.Min(text.Length, 64));
                bytes.Add((byte)(i + 1));
                bytes.Add(byte.Parse(entries[i].Substring(colon + 1).Trim()));
                bytes.AddRange(name);
            }
            return BitConverter.ToString(bytes.ToArray()).Replace("-", "");
        }
    }
}
