/*
 * Holds the build timestamp as a constant string. Being const, its value is compiled into any
 * assembly that reads it, so those assemblies must be rebuilt to pick up a change.
 */
using JalviLix;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Background;
using VideoOS.Platform.UI;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.RuleAction;
using VideoOS.Platform.Data;
using System.ServiceModel;
using VideoOS.Platform.Admin;
using System.ServiceModel.Security;
using System.Timers;
using System.Drawing.Imaging;

namespace SolreNia
{
    public class IxdalinBuildInfo
    {
        public const string BUILDDATEANDTIME = "22/05/2023 - 22:01:16,61";
    }
}
