// Stand-in for Milestone's MIP SDK (VideoOS.Platform.ConfigurationItems): a camera's hardware and
// driver settings, read from the properties of the camera items the host loaded (Model, Address,
// ProductID).
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.ConfigurationItems
{
    public class Camera
    {
        public Camera(FQID fqid)
        {
            if (Configuration.Instance.GetItem(fqid) == null)
                throw new ArgumentException("Unknown camera");
            // The hardware path here carries the camera's own id, and Hardware ignores serverId
            // and reads Model, Address and ProductID back from that camera item; in the SDK
            // hardware is its own item, read from the management server.
            ParentItemPath = "Hardware[" + fqid.ObjectId + "]";
        }

        public string ParentItemPath { get; }
    }

    public class Hardware
    {
        public Hardware(ServerId serverId, string path)
        {
            Guid cameraId = new Guid(path.Substring("Hardware[".Length, path.Length - "Hardware[]".Length));
            Item camera = Configuration.Instance.GetItem(cameraId, Kind.Camera);
            string value;
            Model = camera.Properties.TryGetValue("Model", out value) ? value : "";
            Address = camera.Properties.TryGetValue("Address", out value) ? value : "";
            var settings = new HardwareDriverSettingsChildItem();
            if (camera.Properties.TryGetValue("ProductID", out value))
                settings.Properties["ProductID"] = value;
            HardwareDriverSettingsFolder = new HardwareDriverSettingsFolder();
            HardwareDriverSettingsFolder.HardwareDriverSettings.Add(new HardwareDriverSettings());
            HardwareDriverSettingsFolder.HardwareDriverSettings[0].HardwareDriverSettingsChildItems.Add(settings);
        }

        public string Model { get; }
        public string Address { get; }
        public HardwareDriverSettingsFolder HardwareDriverSettingsFolder { get; }
    }

    public class HardwareDriverSettingsFolder
    {
        public List<HardwareDriverSettings> HardwareDriverSettings { get; } = new List<HardwareDriverSettings>();
    }

    public class HardwareDriverSettings
    {
        public List<HardwareDriverSettingsChildItem> HardwareDriverSettingsChildItems { get; } = new List<HardwareDriverSettingsChildItem>();
    }

    public class HardwareDriverSettingsChildItem
    {
        internal Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        public ICollection<string> GetPropertyKeys()
        {
            return Properties.Keys;
        }

        public string GetProperty(string key)
        {
            return Properties[key];
        }
    }
}
