using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using FenmeFen.Background;
using VideoOS.Platform.Messaging;
using System.Collections.Concurrent;

namespace FenmeFen.Client
{
    partial class ObjectPropToolbarInstance : ViewItemToolbarPluginInstance
    {
        Item _viewItemInstance;
        Item _window;
        private object _toolBarReceiver;
        BCA_Definition.ToolBarMessageData _received = null; // At Init time there is no reply, so there is nothing to receive

        /// <summary>
        /// Called when a toolbar is initialized for a view.
        /// </summary>
        /// <param name="viewItemInstance">Viewitem for which to crete the toolbar</param>
        /// <param name="window">Window in which the Viewitem lives, if it is null, the viewitem lives inside a window that has been closed.</param>
        public override void Init(Item viewItemInstance, Item window)
        {
            _viewItemInstance = viewItemInstance;
            _window = window;
            Visible = false; // Meta camera not embedded, make us disabled
            Enabled = false;
            Title = "Ixdalin analytic controls";
            Tooltip = Toolbar.GetTranslation("ToolTipObjectCategories");
            if (Tooltip == null)
                Tooltip = "Object classification rendering (needs 3D Tracking)";
            if (VideoOS.Platform.ClientControl.Instance.Theme.ThemeType == ThemeType.Dark)
                Icon = global::FenmeFen.Properties.Resources.classification_dark;
            else
                Icon = global::FenmeFen.Properties.Resources.classification_light;
            
            //Register to Receive Messages from the server-analytics plugin
            _toolBarReceiver = EnvironmentManager.Instance.RegisterReceiver(ToolBarObjectClassification, new MessageIdFilter("BIT.ToolBar"));
        }

        /// <summary>
        /// Runs for every "BIT.ToolBar" message. The message is matched to this toolbar by camera
        /// GUID, so a reply meant for another camera never changes this button.
        /// </summary>
        private object ToolBarObjectClassification(VideoOS.Platform.Messaging.Message message, VideoOS.Platform.FQID destination, VideoOS.Platform.FQID source)
        {
            try
            {
                BCA_Definition.ToolBarMessageData result = message.Data as BCA_Definition.ToolBarMessageData;
                if (result != null)
                {

                    // A message for another camera leaves Visible and Enabled as they were.
                    if (result.CameraFQID.EqualGuids(BIT_Background.FindCurrentCamera(_viewItemInstance, _window)))
                    {
                        if (result.isEnabled)
                        {
                            Visible = true;
                            Enabled = true;
                        } else
                        {
                            Visible = false;
                            Enabled = false;
                        }
                    }

                    // The message data is kept, but the next Activate reads the table again before
                    // using it.
                    _received = result;
                  
                }
            }
            catch (Exception)
            {
                // Any exception while matching the camera, such as no current camera being found,
                // hides and disables the button.
                Visible = false; //Meta-camera not detected, disable the Toolbar
                Enabled = false;
            }
            return null;
        }

        public override void Activate() {
            // When either the view item or the window is null, the lookup is skipped and _received
            // keeps its earlier value.
            if(_viewItemInstance != null && _window != null)
            BIT_Background._cameraCapaLookUptable.TryGetValue(BIT_Background.FindCurrentCamera(_viewItemInstance, _window), out _received);
            // With no reply cached for this camera, a default ToolBarMessageData is stored so the
            // menu below can be built. Later Activate calls then find that shared instance.
            if (_received == null)
            {
                _received = new BCA_Definition.ToolBarMessageData();
                // Any existing entry for the camera is replaced with _received.
                BIT_Background._cameraCapaLookUptable[BIT_Background.FindCurrentCamera(_viewItemInstance, _window)] = _received;
            }

            ContextMenuStrip contextMenu = new ContextMenuStrip();
            contextMenu.ShowCheckMargin = true;

            string CategoryStringShowCategories = Toolbar.GetTranslation("ShowCategories");
            if (CategoryStringShowCategories == null)
                CategoryStringShowCategories = "Show all categories";
            ToolStripMenuItem objMenu = new ToolStripMenuItem(CategoryStringShowCategories, global::FenmeFen.Properties.Resources.tag
                , new EventHandler(objectALL_Click));
            
            ToolStripMenuItem carsMenu = new ToolStripMenuItem("Cars", global::FenmeFen.Properties.Resources.tag, new EventHandler(objectCars_Click));
            

            // Check marks mirror the flags in the cached reply for this camera.
            if (_received.hasObjects)
                objMenu.Checked = true;
            if(_received.hasCarsProperty)
                carsMenu.Checked = true;

            // Only the "all categories" item is added. carsMenu is built and checked but never
            // shown.
            contextMenu.Items.Add(objMenu);

            // The menu opens at the mouse pointer and drops up and to the right.
            contextMenu.Show(Cursor.Position, ToolStripDropDownDirection.AboveRight);
        }

        public override void Close()
        {
            EnvironmentManager.Instance.UnRegisterReceiver(_toolBarReceiver);
        }

    }
}
