/*
 * Declares to the platform one event group and the event types that can be raised against cameras,
 * and answers item queries with one fixed item. GetKnownEventTypes builds two general start/stop
 * types and then sixteen numbered start/stop pairs, taking ids from two static parallel lists and
 * messages from a shared prefix plus the alarm number. The ids, lists and message strings are
 * static, so they can be read without an instance. Every event type is put in the same group and
 * lists the camera as its only source kind.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using VideoOS.Platform;
using VideoOS.Platform.Data;
using System.Globalization;

namespace CyneRel
{
    class BCA_PluginItemManager : VideoOS.Platform.Admin.ItemManager
    {
        /// <summary>
        /// Static group id: every event type built below uses it as GroupID, and it also becomes
        /// the ID of the instance's group object.
        /// </summary>
        internal static Guid IxdalinEventGroupId = new Guid("EA3180E8-FD92-40FF-85F7-62DE6B70E28D");
        /// <summary>
        /// Each manager instance builds its own EventGroup object, but all of them share the same
        /// static id and name.
        /// </summary>
        internal EventGroup IxdalinEventGroup = new EventGroup
        {
            ID = IxdalinEventGroupId,
            Name = "IXDALIN Analytic Alarms"
        };
        /// <summary>
        /// The ids for the general start and stop events are instance fields, unlike the static
        /// numbered lists below.
        /// </summary>
        private Guid IdIxdalinGeneralAnalyticAlarmOn = new Guid("3AD8D09B-7B03-4AC0-A72C-FAE594903A51");
        private Guid IdIxdalinGeneralAnalyticAlarmOff = new Guid("3AD8D09C-7B03-4AC0-A72C-FAE594903A51");

        /// <summary>
        /// Entry i here pairs with entry i of EventIdIxdalinNbrAnalyticAlarmOff as the start and
        /// stop of alarm number i+1, so the two lists must stay in the same order and length.
        /// </summary>
        internal static List<Guid> EventIdIxdalinNbrAnalyticAlarmOn = new List<Guid>{
            new Guid("2650102D-0D76-481A-85DB-4F9CDBF72FA8"),
            new Guid("F22D1554-85E8-438E-97F2-BDE5560676FC"),
            new Guid("EA1F198E-CD31-4B50-A3B2-B62AD78D42FB"),
            new Guid("715A1500-E5E4-4212-9B96-5D43A30BE878"),
            new Guid("4F0C7E33-2E48-4125-AC4B-AAF0D99D0F42"),
            new Guid("B52D68E4-809D-4CA0-931C-0D57EF63F2E7"),
            new Guid("00CF16D0-3999-4614-809B-3078DE5FECDC"),
            new Guid("1F34E476-2BD1-4057-AC0B-4D7365BAD2FA"),
            new Guid("3650102D-0D76-481A-85DB-4F9CDBF72FA8"),
            new Guid("E32D1554-85E8-438E-97F2-BDE5560676FC"),
            new Guid("FA1F198E-CD31-4B50-A3B2-B62AD78D42FB"),
            new Guid("815A1500-E5E4-4212-9B96-5D43A30BE878"),
            new Guid("5F0C7E33-2E48-4125-AC4B-AAF0D99D0F42"),
            new Guid("C52D68E4-809D-4CA0-931C-0D57EF63F2E7"),
            new Guid("10CF16D0-3999-4614-809B-3078DE5FECDC"),
            new Guid("2F34E476-2BD1-4057-AC0B-4D7365BAD2FA")
            };
        /// <summary>
        /// Entry i holds the stop event for alarm i+1. For example, index 0 is registered with the
        /// message ending "stopped #1".
        /// </summary>
        internal static List<Guid> EventIdIxdalinNbrAnalyticAlarmOff = new List<Guid>{
            new Guid("2650102F-0D86-481A-85DB-4F9CCBF72FA8"),
            new Guid("F22D1555-85F8-438E-97F2-BBE5560676FC"),
            new Guid("EA1F198F-CD71-4B50-A3B2-B62AA78D42FB"),
            new Guid("715A1501-E5F4-4212-9B96-5543A30BE878"),
            new Guid("4F0C7E34-2E68-4125-AC4B-AAF0799D0F42"),
            new Guid("B52D68E5-803D-4CA0-931C-0157EF63F2E7"),
            new Guid("00CF16D1-3959-4614-809B-30785E5FECDC"),
            new Guid("1F34E477-2B21-4057-AC0B-477365BAD2FA"),
            new Guid("3650102F-0D46-481A-85DB-4F9CCBF72FA8"),
            new Guid("E32D1555-8538-438E-97F2-BBE5560676FC"),
            new Guid("FA1F198F-CD21-4B50-A3B2-B62AA78D42FB"),
            new Guid("815A1501-E5F4-4212-9B96-5543A30BE878"),
            new Guid("5F0C7E34-2E38-4125-AC4B-AAF0799D0F42"),
            new Guid("C52D68E5-803D-4CA0-931C-0157EF63F2E7"),
            new Guid("10CF16D1-3909-4614-809B-30785E5FECDC"),
            new Guid("2F34E477-2B11-4057-AC0B-477365BAD2FA")
            };

        /// <summary>
        /// These prefixes end in "#", and the loop appends the 1-based number directly. For
        /// example, i = 2 yields "IXDALIN Analytics alarm started #3".
        /// </summary>
        public static string EventMessageNumberedAnalyticsAlarmRising = "IXDALIN Analytics alarm started #";
        public static string EventMessageNumberedAnalyticsAlarmFalling = "IXDALIN Analytics alarm stopped #";

        /// <summary>
        /// The general messages have no number suffix and are used only by the two types that come
        /// first in GetKnownEventTypes.
        /// </summary>
        public static string EventMessageGeneralAnalyticsAlarmRising = "IXDALIN Analytics alarm started";
        public static string EventMessageGeneralAnalyticsAlarmFalling = "IXDALIN Analytics alarm stopped";

        Guid pluginKind;
        Guid Item1Guid = new Guid("A00C3327-C015-4D30-A6AB-16D736B0EBFD");

        /// <summary>
        /// Stores the kind passed in and writes a creation entry to the platform log.
        /// </summary>
        public BCA_PluginItemManager(Guid PluginKind)
        {
            pluginKind = PluginKind;
            EnvironmentManager.Instance.Log(false, "Ixdalin Enhanced Metadata Actions", "Created" + Environment.NewLine);
        }

        /// <summary>
        /// Builds a new one-element list on every call and ignores parentItem, so every parent gets
        /// the same single item name.
        /// </summary>
        public override List<Item> GetItems(Item parentItem)
        {
            Item item = new Item(new FQID(), "Rule descrition 1");
            return new List<Item>
                {item};
        }

        /// <summary>
        /// Returns a fresh collection on each call. It holds only this instance's group object, so
        /// a caller that changes the collection leaves the group field untouched.
        /// </summary>
        public override Collection<VideoOS.Platform.Data.EventGroup> GetKnownEventGroups(CultureInfo culture)
        {
            Collection<VideoOS.Platform.Data.EventGroup> result;

            result = new Collection<VideoOS.Platform.Data.EventGroup>
                {IxdalinEventGroup};

            return result;
        }

        /// <summary>
        /// The result always has 34 entries: first the two general types, then for each alarm the
        /// start type followed by its stop type. For example, index 2 is start #1 and index 3 is
        /// stop #1.
        /// </summary>
        public override Collection<EventType> GetKnownEventTypes(CultureInfo culture)
        {
            Collection<VideoOS.Platform.Data.EventType> result;

            result = new Collection<VideoOS.Platform.Data.EventType>
            {
                // first two general alarms
                // obsolete : use the numbered alarms
                new VideoOS.Platform.Data.EventType
                {
                    GroupID = IxdalinEventGroupId,
                    ID = IdIxdalinGeneralAnalyticAlarmOn,
                    DefaultSourceKind = Kind.Camera,
                    Message = EventMessageGeneralAnalyticsAlarmRising,
                    SourceKinds = new List<Guid> { Kind.Camera }
                },
                new VideoOS.Platform.Data.EventType
                {
                    GroupID = IxdalinEventGroupId,
                    ID = IdIxdalinGeneralAnalyticAlarmOff,
                    DefaultSourceKind = Kind.Camera,
                    Message = EventMessageGeneralAnalyticsAlarmFalling,
                    SourceKinds = new List<Guid> { Kind.Camera }
                }
            };
            // The bound 16 must match the length of both EventIdIxdalinNbrAnalyticAlarmOn and
            // EventIdIxdalinNbrAnalyticAlarmOff; a shorter list throws
            // ArgumentOutOfRangeException here, and a longer one leaves its extra ids
            // unregistered.
            for (int i = 0; i < 16; i++)
            {
                // (i + 1) makes the message numbering 1-based, while the list index stays 0-based.
                result.Add(
                    new VideoOS.Platform.Data.EventType
                    {
                        GroupID = IxdalinEventGroupId,
                        ID = EventIdIxdalinNbrAnalyticAlarmOn[i],
                        DefaultSourceKind = Kind.Camera,
                        Message = EventMessageNumberedAnalyticsAlarmRising + (i + 1).ToString(),
                        SourceKinds = new List<Guid> { Kind.Camera }
                    }
                  );
                // The stop type is added right after its start type with the same index, which
                // keeps the pairs next to each other in the result.
                result.Add(
                    new VideoOS.Platform.Data.EventType
                    {
                        GroupID = IxdalinEventGroupId,
                        ID = EventIdIxdalinNbrAnalyticAlarmOff[i],
                        DefaultSourceKind = Kind.Camera,
                        Message = EventMessageNumberedAnalyticsAlarmFalling + (i + 1).ToString(),
                        SourceKinds = new List<Guid> { Kind.Camera }
                    }
                  );

            }

            // The log entry is written only after all types are built, so an index failure in the
            // loop stops the method before this line.
            EnvironmentManager.Instance.Log(false, "BCA_PluginItemManager", " returning collection" + Environment.NewLine);

            return result;
        }
    }
}
