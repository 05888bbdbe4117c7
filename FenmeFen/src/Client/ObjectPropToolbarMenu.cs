using System;

namespace FenmeFen.Client
{
    partial class ObjectPropToolbarInstance
    {
        /// <summary>
        /// Both toggle a flag of the camera's entry, which Activate looked up or stored.
        /// </summary>
        private void objectALL_Click(object sender, EventArgs e)
        {
            _received.hasObjects = !_received.hasObjects;
        }

        private void objectCars_Click(object sender, EventArgs e)
        {
            _received.hasCarsProperty = !_received.hasCarsProperty;
        }
    }
}
