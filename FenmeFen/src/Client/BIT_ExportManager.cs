/*
 * Export manager created for each export by the plugin definition. It asks for the plugin's files
 * to be included in the export, takes no action on the start, complete, cancel or fail events, and
 * always reports 100 progress and an empty error message.
 */
using System;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace FenmeFen.Client
{
    public class BIT_ExportManager : ExportManager
    {
        public BIT_ExportManager(ExportParameters exportParameters) : base(exportParameters)
        {
        }

        public override bool IncludePluginFilesInExport => true;

        public override void ExportCancelled()
        {
        }

        public override void ExportComplete()
        {
        }

        public override void ExportFailed()
        {
        }

        public override void ExportStarting()
        {
        }
        public override string LastErrorMessage
        {
            get { return ""; }
        }

        public override int Progress
        {
            get { return 100; }
        }
    }
}
