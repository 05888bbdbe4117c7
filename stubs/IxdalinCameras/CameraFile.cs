// Stand-in for the cameras a recording server knows: reads a cameras file and adds each camera to
// the host's configuration. One camera a line, fields separated by ';':
// name; PTZ; MIC; IR light; white light; product id; model; address; rules
// (yes/no for the four switches, rules as "name:type" separated by ','). '#' starts a comment line.
using System;
using System.Collections.Generic;
using System.IO;
using VideoOS.Platform;

namespace IxdalinCameras
{
    public static class CameraFile
    {
        private static readonly string[] Fields = { "PTZ", "MIC", "IR", "WhiteLight", "ProductID", "Model", "Address", "Rules" };

        public static List<Item> Load(string path)
        {
            var cameras = new List<Item>();
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                    continue;
                string[] parts = line.Split(';');
                var camera = new Item(new FQID(EnvironmentManager.Instance.CurrentSite.ServerId, Guid.NewGuid(), Kind.Camera), parts[0].Trim());
                for (int i = 1; i < parts.Length && i <= Fields.Length; i++)
                {
                    string value = parts[i].Trim();
                    if (value.Length > 0)
                        camera.Properties[Fields[i - 1]] = i <= 4 ? (value.Equals("yes", StringComparison.OrdinalIgnoreCase) ? "Yes" : "No") : value;
                }
                Configuration.Instance.AddItem(camera);
                cameras.Add(camera);
            }
            return cameras;
        }
    }
}
