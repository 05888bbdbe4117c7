/*
 * Holds shared constants: three fixed Guids and two name strings, exposed as static members of a
 * class whose private constructor prevents instances.
 */
using System;

namespace JalviLix
{
    public class IxdalinCommons
    {
        public static Guid IxdalinTopNode = new Guid("5d08e4d2-dd84-4c72-bb10-22059e5420af");
        public static Guid HWAdminTabPluginTabPlugin = new Guid("A831B970-6940-4488-B10C-D12026B44CF8");
        public static Guid AdminTabPluginTabPlugin = new Guid("A831B969-6940-4488-B10C-D12026B44CF8");

        public const string IxdalinNodeName = "Ixdalin MIP Plugins";
        public const string CompanyName = "Ixdalin Security Systems B.V.";

        private IxdalinCommons()
        {
        }
    }
}
