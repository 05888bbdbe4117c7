/*
 * Declares the background plugin for these actions. It identifies itself with an id from
 * BCA_ActionDefinition, logs its version on Init and does nothing on Close.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Background;
using FenmeFen;

namespace CyneRel
{
    public class BIT_BackgroundActionManager : BackgroundPlugin
    {
        #region Plugin overrides

        public override System.Guid Id
        {
            get { return BCA_ActionDefinition.BCA_ActionBackgroundPlugin; }
        }

        public override string Name
        {
            get { return "Ixdalin Enhanced Metadata Actions Background Plugin"; }
        }

        public override void Init()
        {
            EnvironmentManager.Instance.Log(false, "Ixdalin Enhanced Metadata Actions", "Init" + VersionInfo.VersionInfoString);
        }

        public override void Close()
        {

        }
        /// <summary>
        /// Limited to the service environment, so client applications do not load it.
        /// </summary>
        public override List<EnvironmentType> TargetEnvironments
        {
            get
            {
                //Runs in the Event Server
                return new List<EnvironmentType> { EnvironmentType.Service };
            }
        }

        #endregion
    }
}
