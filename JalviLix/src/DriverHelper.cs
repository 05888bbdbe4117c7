using System;
using System.Globalization;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.ConfigurationItems;

namespace JalviLix
{
    /// <summary>
    /// Driver Helper to get detials about the camera.
    /// </summary>
    public class CameraDetails
    {
        /// <summary>
        /// Constructor to load driver settings ie IP Address.
        /// </summary>
        public CameraDetails(string name, string address, string driver)
        {
            Name = name;
            Address = address;
            Driver = driver;
        }

        /// <summary>
        /// Model name of the hardware
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// URI of the camera, IP address
        /// </summary>
        public string Address { get; }

        /// <summary>
        /// Driver of the camera
        /// </summary>
        public string Driver { get; }
    }

    /// <summary>
    /// A class helper to get more details about the camera settings.
    /// </summary>
    public class DriverHelper
    {
        /// <summary>
        /// Get camera details on Connected camera progamatically.
        /// E.g IPAddress, Product ID
        /// This is detials not available on a camera or metadata
        /// </summary>
        /// <param name="cameraFqid">Camera FQID</param>
        /// <returns>CameraDetails class including the address and driver</returns>
        /// <exception cref="InvalidOperationException"></exception>
        public static CameraDetails GetCameraDetails(FQID cameraFqid)
        {
            //get camera details
            Camera camera = new Camera(cameraFqid);
            // get hardware details
            Hardware hardware = new Hardware(EnvironmentManager.Instance.CurrentSite.ServerId, camera.ParentItemPath);
            //get HardwareDriverSettings
            HardwareDriverSettings driverSettings = hardware.HardwareDriverSettingsFolder.HardwareDriverSettings.FirstOrDefault();
            if (driverSettings != null)
            {
                //get HardwareDriverSetting Child items
                HardwareDriverSettingsChildItem driverSettingsChild =
                        driverSettings.HardwareDriverSettingsChildItems.FirstOrDefault();
                if (driverSettingsChild != null)
                {
                    //check if there is product id property in hardware level
                    string thisKeyHardwareProductId = driverSettingsChild.GetPropertyKeys().
                        FirstOrDefault(k => k.StartsWith("hardware/ProductID", true, CultureInfo.InvariantCulture));
                    string thisKeyProductId = driverSettingsChild.GetPropertyKeys().
                        FirstOrDefault(k => k.StartsWith("ProductID", true, CultureInfo.InvariantCulture));
                    if (thisKeyHardwareProductId != null)
                    {
                        //use value fron this key to get product ID
                        string thisProductId = driverSettingsChild.GetProperty(thisKeyHardwareProductId);
                        return new CameraDetails(hardware.Model, hardware.Address, thisProductId);
                    }
                    if (thisKeyProductId != null)
                    {
                        //use value from this key to get product ID
                        string thisProductId = driverSettingsChild.GetProperty(thisKeyProductId);
                        return new CameraDetails(hardware.Model, hardware.Address, thisProductId);
                    }
                }
            }
            throw new InvalidOperationException("Could not access camera details");
        }

        /// <summary>
        /// Query the camera to see if it Ixdalin
        /// </summary>
        /// <param name="cameraDetails"></param>
        /// <returns></returns>
        public static bool IsIxdalinCamera(CameraDetails cameraDetails)
        {
            return cameraDetails.Driver.Contains("Ixdalin");
        }

    }
}
