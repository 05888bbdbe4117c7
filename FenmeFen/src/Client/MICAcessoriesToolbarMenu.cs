/*
 * Menu handlers of the MIC accessories toolbar button: each item for the IR light, white light,
 * wiper, wiper-washer and washer sends one named RCP command to the camera shown in the view item,
 * and nothing is recorded locally.
 */
using System;
using FenmeFen.Background;

namespace FenmeFen.Client
{
    partial class MICAccessoriesToolbarInstance
    {
        /// <summary>
        /// Off, On, Auto and AutoCovert map to four distinct commands; which of them a camera
        /// accepts is not checked here.
        /// </summary>
        private void offMenu_ClickIR(object sender, EventArgs e)
        {
            SendMicCommand("MIC_IR_OFF");
        }

        private void onMenu_ClickIR(object sender, EventArgs e)
        {
            SendMicCommand("MIC_IR_ON");
        }

        private void autoMenu_ClickIR(object sender, EventArgs e)
        {
            SendMicCommand("MIC_IR_AUTO");
        }

        private void autoCovertMenu_ClickIR(object sender, EventArgs e)
        {
            SendMicCommand("MIC_IR_AUTOCOVERT");
        }

        private void offMenu_ClickWhiteLight(object sender, EventArgs e)
        {
            SendMicCommand("MICWHITE_LIGHT_OFF");
        }

        private void onMenu_ClickWhiteLight(object sender, EventArgs e)
        {
            SendMicCommand("MICWHITE_LIGHT_ON");
        }

        private void offMenu_ClickWiper(object sender, EventArgs e)
        {
            SendMicCommand("MICWIPER_OFF");
        }

        private void onMenu_ClickWiper(object sender, EventArgs e)
        {
            SendMicCommand("MICWIPER_ON");
        }

        private void interMenu_ClickWiper(object sender, EventArgs e)
        {
            SendMicCommand("MICWIPER_INTERMITTENT");
        }

        private void OneShot_ClickWiper(object sender, EventArgs e)
        {
            SendMicCommand("MICWIPER_ONESHOT");
        }

        private void offMenu_ClickWiperWasher(object sender, EventArgs e)
        {
            SendMicCommand("MICWIPER_WASHER_OFF");
        }

        private void onMenu_ClickWiperWasher(object sender, EventArgs e)
        {
            SendMicCommand("MICWIPER_WASHER_ON");
        }

        private void offMenu_ClickWasher(object sender, EventArgs e)
        {
            SendMicCommand("MIC_WASHER_OFF");
        }

        private void onMenu_ClickWasher(object sender, EventArgs e)
        {
            SendMicCommand("MIC_WASHER_ON");
        }

        /// <summary>
        /// Fire and forget: the result is dropped and a view item without a camera sends nothing.
        /// No CapaQuery is passed as the sync object, so BIT_Background's reply handler ignores the
        /// camera's answer and the toolbar entry is not updated from it.
        /// </summary>
        private void SendMicCommand(string command)
        {
            BIT_Background.PostRcpCommand(BIT_Background.FindCurrentCamera(_viewItemInstance, _window), command);
        }
    }
}
