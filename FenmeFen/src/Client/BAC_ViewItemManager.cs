/*
 * Keeps one selected camera for a view item by storing its FQID as XML under the "SelectedFQID"
 * property. The setter writes and saves that property, and PropertiesLoaded rebuilds the FQID from
 * it and looks the camera up in the configuration. GenerateViewItemUserControl returns no control.
 */
using VideoOS.Platform.Client;

namespace FenmeFen.Client
{
    using VideoOS.Platform;

    public class BAC_ViewItemManager : ViewItemManager
    {
        private Item _selectedCamera;

        public BAC_ViewItemManager() : base("IntelligentTrackViewItemManager") { }

        public override void PropertiesLoaded()
        {
            string selectedFQIDString = GetProperty("SelectedFQID");

            // A missing or empty property leaves _selectedCamera unset instead of building an FQID
            // from nothing.
            if (selectedFQIDString != null && selectedFQIDString != "")
            {
                FQID fqid = new FQID(selectedFQIDString);
                _selectedCamera = Configuration.Instance.GetItem(fqid);
            }
        }

        public override ViewItemUserControl GenerateViewItemUserControl()
        {
            return null;
        }

        public Item SelectedCamera
        {
            get { return this._selectedCamera; }
            set
            {
                _selectedCamera = value;
                // The value must be non-null, because its FQID is read before anything is stored.
                SetProperty("SelectedFQID", _selectedCamera.FQID.ToXmlNode().OuterXml);
                SaveProperties();
            }
        }
    }
}
