// Example host, smartclient mode: the Smart Client's part for FenmeFen. One view item shows the
// chosen camera; its toolbar has one button per toolbar instance, and the side panels sit beside it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenmeFen;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace PluginHost
{
    /// <summary>
    /// Form that plays the Smart Client for one BCA_Definition: a camera list, a view item label
    /// with one toolbar button per toolbar instance, side panels, and buttons for options, export
    /// and theme.
    /// </summary>
    internal class SmartClientWindow : Form
    {
        /// <summary>
        /// The single definition whose plugins the form creates, shows and finally closes in
        /// CloseAll.
        /// </summary>
        private readonly BCA_Definition _definition = new BCA_Definition();
        private readonly List<Item> _cameras;
        private readonly ComboBox _cameraChoice = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private readonly Label _viewItem = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(FontFamily.GenericSansSerif, 16) };
        private readonly FlowLayoutPanel _toolbar = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
        private readonly Label _status = new Label { Dock = DockStyle.Bottom, AutoSize = true };
        private readonly ToolTip _toolTips = new ToolTip();
        /// <summary>
        /// Each toolbar instance is paired with the button that shows it; the list is rebuilt on
        /// every camera change and read by RefreshToolbar.
        /// </summary>
        private readonly List<KeyValuePair<ViewItemToolbarPluginInstance, Button>> _instances = new List<KeyValuePair<ViewItemToolbarPluginInstance, Button>>();

        public SmartClientWindow(List<Item> cameras)
        {
            _cameras = cameras;
            Text = "Smart Client - " + _definition.Name + " " + _definition.VersionString;
            Size = new Size(900, 560);

            // Order matters: the definition is inited before its plugins, and the Smart Client
            // backgrounds start before the toolbar plugins, so BIT_Background has registered its
            // receivers before the first toolbar instance is made.
            _definition.Init();
            foreach (var background in _definition.BackgroundPlugins.Where(b => b.TargetEnvironments.Contains(EnvironmentType.SmartClient)))
                background.Init();
            foreach (var toolbarPlugin in _definition.ViewItemToolbarPlugins)
                toolbarPlugin.Init();

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            _cameraChoice.Items.AddRange(cameras.Select(c => c.Name).ToArray());
            // The combo box items are added in the order of _cameras, so SelectedIndex indexes
            // that list directly; DropDownList prevents typed text.
            _cameraChoice.SelectedIndexChanged += (sender, e) => ShowCamera(_cameras[_cameraChoice.SelectedIndex]);
            top.Controls.Add(_cameraChoice);
            top.Controls.Add(NewButton("Options", ShowOptions));
            top.Controls.Add(NewButton("Export", Export));
            top.Controls.Add(NewButton("Light/dark theme", SwitchTheme));

            foreach (var sidePanelPlugin in _definition.SidePanelPlugins)
            {
                // Each side panel is inited, wrapped in a 240-pixel group box titled with the
                // plugin's name, and docked on the right.
                sidePanelPlugin.Init();
                SidePanelUserControl sidePanel = sidePanelPlugin.GenerateUserControl();
                sidePanel.Init();
                var box = new GroupBox { Text = sidePanelPlugin.Name, Dock = DockStyle.Right, Width = 240 };
                sidePanel.Dock = DockStyle.Fill;
                box.Controls.Add(sidePanel);
                Controls.Add(box);
            }
            var view = new Panel { Dock = DockStyle.Fill, BorderStyle = BorderStyle.FixedSingle };
            view.Controls.Add(_viewItem);
            view.Controls.Add(_toolbar);
            Controls.Add(view);
            Controls.Add(_status);
            Controls.Add(top);

            // A Windows Forms timer ticks on the UI thread, so RefreshToolbar can touch the
            // buttons directly; every 200 ms it copies the current title, icon and state of each
            // instance.
            var refresh = new Timer { Interval = 200, Enabled = true };
            refresh.Tick += (sender, e) => RefreshToolbar();
            FormClosed += (sender, e) => CloseAll();
        }

        private static Button NewButton(string text, Action click)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (sender, e) => click();
            return button;
        }

        /// <summary>
        /// Replaces the toolbar for a new camera: the old instances are closed and dropped before
        /// new ones are made.
        /// </summary>
        private void ShowCamera(Item camera)
        {
            foreach (var instance in _instances)
                instance.Key.Close();
            _instances.Clear();
            _toolbar.Controls.Clear();

            _viewItem.Text = camera.Name;
            var viewItemInstance = new Item(new FQID(), "View item");
            // The camera's ObjectId goes in as a string under CameraId, which
            // BIT_Background.FindCurrentCamera parses back with new Guid to find the camera.
            viewItemInstance.Properties["CameraId"] = camera.FQID.ObjectId.ToString();
            var window = new Item(new FQID(), "Main window");
            foreach (var toolbarPlugin in _definition.ViewItemToolbarPlugins)
            {
                ViewItemToolbarPluginInstance instance = toolbarPlugin.GenerateViewItemToolbarPluginInstance();
                // Each plugin gives a fresh instance on every camera change, inited with the view
                // item and a new window item; clicking its button calls Activate.
                instance.Init(viewItemInstance, window);
                var button = new Button { AutoSize = true, TextImageRelation = TextImageRelation.ImageBeforeText };
                button.Click += (sender, e) => instance.Activate();
                _instances.Add(new KeyValuePair<ViewItemToolbarPluginInstance, Button>(instance, button));
                _toolbar.Controls.Add(button);
            }
            // Refreshes at once so the new buttons show their titles before the next timer tick.
            RefreshToolbar();
        }

        /// <summary>
        /// Shows each button as its instance says; the instances change on the message thread.
        /// </summary>
        private void RefreshToolbar()
        {
            foreach (var instance in _instances)
            {
                Button button = instance.Value;
                button.Text = instance.Key.Title;
                button.Image = instance.Key.Icon;
                button.Visible = instance.Key.Visible;
                button.Enabled = instance.Key.Enabled;
                _toolTips.SetToolTip(button, instance.Key.Tooltip);
            }
        }

        private void ShowOptions()
        {
            // Only the first options plugin is shown; its page is inited before display and closed
            // whichever button ends the dialog.
            OptionsDialogPlugin options = _definition.OptionsDialogPlugins.First();
            using (var dialog = new Form { Text = options.Name, Size = new Size(460, 620) })
            {
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                buttons.Controls.Add(new Button { Text = "Close", DialogResult = DialogResult.Cancel });
                buttons.Controls.Add(ok);
                OptionsDialogUserControl page = options.GenerateUserControl();
                page.Dock = DockStyle.Fill;
                page.Init();
                dialog.Controls.Add(page);
                dialog.Controls.Add(buttons);
                dialog.AcceptButton = ok;
                // OK, or Enter through AcceptButton, saves and shows what SaveChanges returns;
                // Close skips SaveChanges.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    _status.Text = "Options saved: " + options.SaveChanges();
                page.Close();
            }
        }

        private void Export()
        {
            // Calls ExportStarting and ExportComplete back to back with default parameters and
            // exports no data, then shows the manager's flag, progress and last error.
            ExportManager exportManager = _definition.GenerateExportManager(new ExportParameters());
            exportManager.ExportStarting();
            exportManager.ExportComplete();
            _status.Text = "Export: plug-in files included: " + exportManager.IncludePluginFilesInExport + ", progress "
                + exportManager.Progress + "%, error '" + exportManager.LastErrorMessage + "'";
        }

        private void SwitchTheme()
        {
            Theme theme = ClientControl.Instance.Theme;
            // The theme is flipped before the indication is sent, because BIT_Background's handler
            // reads ClientControl.Instance.Theme to choose BIT.ThemeChange.Dark or Light.
            theme.ThemeType = theme.ThemeType == ThemeType.Dark ? ThemeType.Light : ThemeType.Dark;
            BackColor = theme.ThemeType == ThemeType.Dark ? Color.DimGray : SystemColors.Control;
            EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.SmartClient.ThemeChangedIndication));
            _status.Text = "Theme: " + theme.ThemeType;
        }

        /// <summary>
        /// Closes from the most specific parts outwards: the toolbar instances, then the plugins of
        /// each kind, with the backgrounds last before the definition. Closing BIT_Background
        /// signals its keep-alive thread to release the camera objects.
        /// </summary>
        private void CloseAll()
        {
            foreach (var instance in _instances)
                instance.Key.Close();
            foreach (var toolbarPlugin in _definition.ViewItemToolbarPlugins)
                toolbarPlugin.Close();
            foreach (var sidePanelPlugin in _definition.SidePanelPlugins)
                sidePanelPlugin.Close();
            foreach (var options in _definition.OptionsDialogPlugins)
                options.Close();
            foreach (var background in _definition.BackgroundPlugins)
                background.Close();
            _definition.Close();
        }
    }
}
