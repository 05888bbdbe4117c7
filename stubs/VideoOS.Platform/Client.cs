// Stand-in for Milestone's MIP SDK (VideoOS.Platform.Client, .UI.Controls): the Smart Client's
// plug-in parts. Properties are kept per plug-in id and saved to one XML file each in the folder
// named by the MIP_SETTINGS_DIR environment variable (the temp folder when it is not set).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;

namespace VideoOS.Platform.Client
{
    public enum ThemeType
    {
        Light,
        Dark
    }

    public enum WorkSpaceState
    {
        Normal,
        Maximized
    }

    public enum ToolbarPluginOverflowMode
    {
        AsNeeded,
        Never,
        Always
    }

    public class ViewAndLayoutItem
    {
        public static readonly Guid CameraBuiltinId = new Guid("7A7D4A0B-91B4-4C55-A2B0-1C3C9B3F0A10");
    }

    /// <summary>
    /// Properties of one plug-in, read from and written to its file.
    /// </summary>
    public class PropertyStore
    {
        private readonly string _file;
        private Dictionary<string, string> _values = new Dictionary<string, string>();

        public PropertyStore(string id)
        {
            string folder = System.Environment.GetEnvironmentVariable("MIP_SETTINGS_DIR");
            _file = Path.Combine(string.IsNullOrEmpty(folder) ? Path.GetTempPath() : folder, id + ".xml");
        }

        public string GetProperty(string key)
        {
            string value;
            return _values.TryGetValue(key, out value) ? value : null;
        }

        public void SetProperty(string key, string value)
        {
            _values[key] = value;
        }

        public void Load()
        {
            _values = new Dictionary<string, string>();
            if (!File.Exists(_file))
                return;
            foreach (XElement property in XDocument.Load(_file).Root.Elements("property"))
                _values[(string)property.Attribute("key")] = (string)property.Attribute("value");
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            var root = new XElement("properties");
            foreach (var pair in _values)
            {
                if (pair.Value != null)
                    root.Add(new XElement("property", new XAttribute("key", pair.Key), new XAttribute("value", pair.Value)));
            }
            new XDocument(root).Save(_file);
        }
    }

    public class ViewItemToolbarPlaceDefinition
    {
        public List<Guid> ViewItemIds { get; set; }
        public List<Guid> WorkSpaceIds { get; set; }
        public List<WorkSpaceState> WorkSpaceStates { get; set; }
    }

    public abstract class ViewItemToolbarPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public virtual ToolbarPluginOverflowMode ToolbarPluginOverflowMode => ToolbarPluginOverflowMode.AsNeeded;
        public ViewItemToolbarPlaceDefinition ViewItemToolbarPlaceDefinition { get; } = new ViewItemToolbarPlaceDefinition();
        public abstract void Init();
        public abstract void Close();
        public abstract ViewItemToolbarPluginInstance GenerateViewItemToolbarPluginInstance();
    }

    public abstract class ViewItemToolbarPluginInstance
    {
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public string Title { get; set; }
        public string Tooltip { get; set; }
        public Image Icon { get; set; }
        public abstract void Init(Item viewItemInstance, Item window);
        public virtual void Activate()
        {
        }
        public abstract void Close();
    }

    public class SidePanelPlaceDefinition
    {
        public Guid WorkSpaceId { get; set; }
        public List<WorkSpaceState> WorkSpaceStates { get; set; }
    }

    public class SidePanelUserControl : UserControl
    {
        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }
    }

    public abstract class SidePanelPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract void Init();
        public abstract void Close();
        public abstract SidePanelUserControl GenerateUserControl();
        public abstract List<SidePanelPlaceDefinition> SidePanelPlaceDefinitions { get; }
    }

    public class OptionsDialogUserControl : UserControl
    {
        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }
    }

    public abstract class OptionsDialogPlugin
    {
        private PropertyStore _store;

        private PropertyStore Store => _store ?? (_store = new PropertyStore(Id.ToString()));

        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract void Init();
        public abstract void Close();
        public abstract OptionsDialogUserControl GenerateUserControl();
        public abstract bool SaveChanges();

        public string GetProperty(string key) => Store.GetProperty(key);

        public void SetProperty(string key, string value) => Store.SetProperty(key, value);

        /// <summary>
        /// The global flag is ignored here: each plug-in id has one file, read by LoadProperties
        /// and written by SaveProperties, where the SDK keeps global and per-user properties apart.
        /// </summary>
        public void LoadProperties(bool global) => Store.Load();

        public void SaveProperties(bool global) => Store.Save();
    }

    public abstract class ViewItemPlugin
    {
    }

    public abstract class WorkSpacePlugin
    {
    }

    public class ViewItemUserControl : UserControl
    {
    }

    public abstract class ViewItemManager
    {
        private readonly PropertyStore _store;

        /// <summary>
        /// The store is never loaded here and PropertiesLoaded is never called, so GetProperty sees
        /// only values set in this run; in the Smart Client the view item's saved properties are
        /// loaded before PropertiesLoaded.
        /// </summary>
        protected ViewItemManager(string name)
        {
            _store = new PropertyStore(name);
        }

        public string GetProperty(string key) => _store.GetProperty(key);

        public void SetProperty(string key, string value) => _store.SetProperty(key, value);

        public void SaveProperties() => _store.Save();

        public virtual void PropertiesLoaded()
        {
        }

        public abstract ViewItemUserControl GenerateViewItemUserControl();
    }

    public class ExportParameters
    {
    }

    public abstract class ExportManager
    {
        protected ExportManager(ExportParameters exportParameters)
        {
            ExportParameters = exportParameters;
        }

        public ExportParameters ExportParameters { get; }
        public virtual bool IncludePluginFilesInExport => false;
        public abstract void ExportStarting();
        public abstract void ExportCancelled();
        public abstract void ExportComplete();
        public abstract void ExportFailed();
        public abstract string LastErrorMessage { get; }
        public abstract int Progress { get; }
    }

    public class ImageViewerAddOn
    {
        /// <summary>
        /// Empty here, so no overlay is cleared; the Smart Client removes the overlay with that id
        /// from the image.
        /// </summary>
        public void ClearOverlay(int overlayId)
        {
        }
    }
}

namespace VideoOS.Platform.UI.Controls
{
    /// <summary>
    /// The platform-styled message box; without the Smart Client it cannot be shown.
    /// </summary>
    public class VideoOSMessageBox
    {
        public enum Buttons
        {
            OK
        }

        public enum ResultButtons
        {
            Yes
        }

        public static ResultButtons Show(System.Windows.Window owner, string title, string header, string message, Buttons buttons, ResultButtons defaultButton)
        {
            throw new NotSupportedException("No Smart Client to show " + header);
        }
    }
}
