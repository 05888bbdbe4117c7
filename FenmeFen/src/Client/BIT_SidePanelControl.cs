/*
 * Fills the side panel with a single label, docked at the top, that shows the plugin's static
 * name.
 */
using System.Windows.Forms;
using VideoOS.Platform.Client;

namespace FenmeFen.Client
{
    /// <summary>
    /// The side panel's control.
    /// </summary>
    class BIT_SidePanelControl : SidePanelUserControl
    {
        public BIT_SidePanelControl()
        {
            Controls.Add(new Label { Text = BCA_Definition.StaticName, Dock = DockStyle.Top, AutoSize = true });
        }
    }
}
