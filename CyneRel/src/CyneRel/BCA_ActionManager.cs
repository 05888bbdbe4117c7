/*
 * Turns rule actions into camera requests and, for analytics actions, into server events built
 * from the camera's reply. GetActionDefinitions publishes the actions. ExecuteAction either posts
 * a device command to each selected camera or, when the action has no items, posts a task-name
 * query to the triggering camera. That query carries a SyncClass holding the rule number, edge and
 * time. The reply arrives later as a DriverResponse at _ResponseHandler, registered in the
 * constructor, which calls ParseResponse for the rule's type and name and sends an AnalyticsEvent.
 * The SyncClass carried with the command and its reply is what links the two.
 */
using JalviLix;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.RuleAction;

namespace CyneRel
{
    internal class BCA_ActionManager : ActionManager
    {
        /// <summary>
        /// Handle returned by RegisterReceiver in the constructor, kept so the finalizer can
        /// unregister the same receiver.
        /// </summary>
        private object _responseReceiver;
        /// <summary>
        /// Passed as the SyncObject of each DriverCommand this class posts and read back from the
        /// matching DriverResponse, so _ResponseHandler learns which camera, rule and edge a reply
        /// belongs to without any other shared state.
        /// </summary>
        private class SyncClass
        {
            /// <summary>
            /// Time the request was posted; it becomes both the event timestamp and its start time,
            /// so the event reflects when the action ran rather than when the reply arrived.
            /// </summary>
            public DateTime Timestamp { get; set; }
            public string CameraName { get; set; }
            /// <summary>
            /// 1 to 4 from the camera name suffix, or 0 when the configuration lookup threw; device
            /// commands set 0.
            /// </summary>
            public int Channel { get; set; }
            /// <summary>
            /// Zero-based position of the rule in the camera's task-name list; it also indexes the
            /// event id arrays and is shown to users plus one.
            /// </summary>
            public int RuleNumber { get; set; }

            /// <summary>
            /// True for a started action, false for a stopped one; selects the rising or falling
            /// message text and event id.
            /// </summary>
            public bool IsRising { get; set; }
            /// <summary>
            /// Camera that raised the triggering event; it becomes the source of the analytics
            /// event.
            /// </summary>
            public FQID FQID { get; internal set; }
        }

        // Define actions
        private Guid ExecuteActionITrackerOFF = new Guid("764DE696-B8B5-45AD-B5DE-E43CED347860");
        /// <summary>
        /// ExecuteAction compares the incoming action id against these values to choose the command
        /// string sent to each camera item.
        /// </summary>
        private Guid ExecuteActionITrackerAuto = new Guid("764DE696-B8B5-45AD-B5DE-E43CED347861");

        private Guid ExecuteActionMicWiperOn = new Guid("764DE696-B8B5-45AD-B5DE-E43CED347862");
        private Guid ExecuteActionMicWiperOFF = new Guid("764DE696-B8B5-45AD-B5DE-E43CED347863");
        private Guid ExecuteActionMicWiperOneShot = new Guid("764DE696-B8B5-45AD-B5DE-E43CED347864");

        private Guid ExecuteActionMicLightOn = new Guid("764DE696-B8B5-45AD-B5DE-E43CED347865");
        private Guid ExecuteActionMicLightOff = new Guid("764DE696-B8B5-45AD-B5DE-E43CED347866");

        private Guid ExecuteActionMicIROn = new Guid("764DE696-B8B5-45AD-B5DE-E43CED347867");
        private Guid ExecuteActionMicIROff = new Guid("764DE696-B8B5-45AD-B5DE-E43CED347868");

        private Guid ExecuteActionPrivacyMaskingOff = new Guid("764DE696-B8B5-45AD-B5DE-E43CED347869");
        private Guid ExecuteActionPrivacyMaskingOn = new Guid("764DE696-B8B5-45AD-B5DE-E43CED347870");

        // extended Analytics Alarm/Events
        private List<Guid> ExecuteActionNbrAnalyticAlarmOn = new List<Guid>() {
            new Guid("2650102D-0D76-481A-85DB-4F9CCBF72FA9"),
            new Guid("F22D1554-85E8-438E-97F2-BBE5560676FD"),
            new Guid("EA1F198E-CD31-4B50-A3B2-B62AA78D42FC"),
            new Guid("715A1500-E5E4-4212-9B96-5543A30BE879"),
            new Guid("4F0C7E33-2E48-4125-AC4B-AAF0799D0F43"),
            new Guid("B52D68E4-809D-4CA0-931C-0157EF63F2E8"),
            new Guid("00CF16D0-3999-4614-809B-30785E5FECDD"),
            new Guid("1F34E476-2BD1-4057-AC0B-477365BAD2FB"),
            new Guid("3650102D-0D76-481A-85DB-4F9CCBF72FA9"),
            new Guid("E32D1554-85E8-438E-97F2-BBE5560676FD"),
            new Guid("FA1F198E-CD31-4B50-A3B2-B62AA78D42FC"),
            new Guid("815A1500-E5E4-4212-9B96-5543A30BE879"),
            new Guid("5F0C7E33-2E48-4125-AC4B-AAF0799D0F43"),
            new Guid("C52D68E4-809D-4CA0-931C-0157EF63F2E8"),
            new Guid("10CF16D0-3999-4614-809B-30785E5FECDD"),
            new Guid("2F34E476-2BD1-4057-AC0B-477365BAD2FB"),            
        };

        /// <summary>
        /// Paired with the started list by position: entry k is the stopped action for rule k, and
        /// ExecuteAction takes k as the rule number. GetActionDefinitions registers all 16 entries
        /// of each list.
        /// </summary>
        private List<Guid> ExecuteActionNbrAnalyticAlarmOff = new List<Guid>() {
            new Guid("2650102F-0D76-481A-85DB-4F9CCBF72FA9"),
            new Guid("F22D1555-85E8-438E-97F2-BBE5560676FD"),
            new Guid("EA1F198F-CD31-4B50-A3B2-B62AA78D42FC"),
            new Guid("715A1501-E5E4-4212-9B96-5543A30BE879"),
            new Guid("4F0C7E34-2E48-4125-AC4B-AAF0799D0F43"),
            new Guid("B52D68E5-809D-4CA0-931C-0157EF63F2E8"),
            new Guid("00CF16D1-3999-4614-809B-30785E5FECDD"),
            new Guid("1F34E477-2BD1-4057-AC0B-477365BAD2FC"),
            new Guid("3650102F-0D76-481A-85DB-4F9CCBF72FA9"),
            new Guid("E32D1555-85E8-438E-97F2-BBE5560676FD"),
            new Guid("FA1F198F-CD31-4B50-A3B2-B62AA78D42FC"),
            new Guid("815A1501-E5E4-4212-9B96-5543A30BE879"),
            new Guid("5F0C7E34-2E48-4125-AC4B-AAF0799D0F43"),
            new Guid("C52D68E5-809D-4CA0-931C-0157EF63F2E8"),
            new Guid("10CF16D1-3999-4614-809B-30785E5FECDD"),
            new Guid("2F34E477-2BD1-4057-AC0B-477365BAD2FC"),
        };


        // General analytics rising/falling event
        private Guid ExecuteActionGeneralAnalyticAlarmOn = new Guid("3AD8D09B-7B03-4AC0-A72C-FAE594903A52");
        private Guid ExecuteActionGeneralAnalyticAlarmOff = new Guid("3AD8D09C-7B03-4AC0-A72C-FAE594903A52");

        /// <summary>
        /// Registers for every DriverResponse message, not only replies to this class's commands,
        /// which is why the handler checks the sync object before doing anything else.
        /// </summary>
        public BCA_ActionManager() : base()
        {
            _responseReceiver = EnvironmentManager.Instance.RegisterReceiver(_ResponseHandler, new MessageIdFilter(MessageId.Control.DriverResponse));
        }
        #region Response parser
        /// <summary>
        /// Runs for each DriverResponse. It keeps only successful analytics replies, looks up the
        /// rule's type and name with ParseResponse, and sends an AnalyticsEvent for the camera.
        /// Every path returns null, so no reply message is produced.
        /// </summary>
        private object _ResponseHandler(Message message, FQID destination, FQID sender)
        {
            EnvironmentManager.Instance.Log(false, "Ixdalin Enhanced Metadata Actions: ResponseHandler", " called");

            try
            {
                DriverResponseData data = message.Data as DriverResponseData;
                var sync = data.SyncObject as SyncClass;
                // Responses whose sync object is not a SyncClass come from other senders, and those
                // whose sync object has no FQID answer device commands; both are ignored.
                if (sync == null || sync.FQID == null)
                {
                    return null; // no sync object
                }

                EnvironmentManager.Instance.Log(false, "Ixdalin Enhanced Metadata Actions: SyncObject", " CamName: " + sync.CameraName + " Rule#: " + sync.RuleNumber );

                // parse response for rule number
                if (data == null)
                {
                    return null;
                }

                // A failed driver command produces no event, and nothing is logged for it.
                if (!data.Success)
                {
                    return null;
                }


                // A reply with no payload also produces no event.
                if (data.Response == null)
                {
                    return null;
                }


                // 99 is kept when ParseResponse finds no matching entry; it is not a key in
                // BCA_Mappings.ruleTypes, so the event type then reads "Unknown Type: 99".
                UInt32 ruleType = 99;    // set to unknown
                String ruleName = "";

                // The bool result is ignored: a miss leaves ruleType at 99 and ruleName empty, and
                // the event is still sent with those values.
                ParseResponse(data.Response, sync.RuleNumber, ref ruleType, ref ruleName);

                // Rule names come from fixed 64-byte fields padded with NUL bytes, so the text is
                // cut at the first NUL. For example, "Zone A" followed by 58 NULs becomes "Zone
                // A". A name that fills all 64 bytes, or none when the rule is not found, is kept.
                int firstNul = ruleName.IndexOf('\0');
                String trimmedRuleName = firstNul < 0 ? ruleName : ruleName.Substring(0, firstNul);// remove trailing zeros

                // create event using sync
                // populate event with data and call api send event message

                EventSource EventSrc = new EventSource
                {
                    FQID = sync.FQID,
                    Name = sync.CameraName
                };

                 
                String EventMessage = "";
                Guid EventMessageId = new Guid();
                // Event text and id follow the rule's position. For RuleNumber 2 on a rising edge,
                // the message is the rising prefix followed by 3, and the id is entry 2 of the
                // rising id array.
                if (sync.IsRising)
                {
                    EventMessage = BCA_PluginItemManager.EventMessageNumberedAnalyticsAlarmRising + (sync.RuleNumber+1);
                    EventMessageId = BCA_PluginItemManager.EventIdIxdalinNbrAnalyticAlarmOn[sync.RuleNumber];
                }
                else
                {
                    EventMessage = BCA_PluginItemManager.EventMessageNumberedAnalyticsAlarmFalling + (sync.RuleNumber + 1);
                    EventMessageId = BCA_PluginItemManager.EventIdIxdalinNbrAnalyticAlarmOff[sync.RuleNumber];
                }


                // The numeric type from the reply becomes a display name. For example, 2 gives
                // "Line crossing", while a type with no entry, such as 4, gives "Unknown Type: 4".
                String ruleTypeString = "Unknown Type: " + ruleType.ToString();
                if ( BCA_Mappings.ruleTypes.ContainsKey(ruleType))
                {
                    ruleTypeString = BCA_Mappings.ruleTypes[ruleType];
                }


                EnvironmentManager.Instance.Log(false, "Ixdalin Enhanced Metadata Actions: Creating " , " Message: " + ruleTypeString + " : " + trimmedRuleName + " Length: " + trimmedRuleName.Length);

                // Name and CustomTag both carry the trimmed rule name and Type carries the mapped
                // type name, so a missed lookup leaves the name fields empty.
                AnalyticsEvent evt = new AnalyticsEvent
                {
                    EventHeader = new EventHeader
                    {                        
                        Class= "Analytics",
                        Message = EventMessage,
                        MessageId = EventMessageId,
                        Source = EventSrc,
                        Timestamp = sync.Timestamp,
                        Name = trimmedRuleName,
                        Type = ruleTypeString,
                        CustomTag = trimmedRuleName
                    },
                    Description = "IXDALIN ANALYTICS EVENT: " + EventMessage + " : " + ruleTypeString + " : " + trimmedRuleName,
                    Vendor = new Vendor
                    {
                        Name = IxdalinCommons.CompanyName
                    },
                    StartTime = sync.Timestamp
                };


                if (evt != null)
                {
                    EnvironmentManager.Instance.Log(false, "Ixdalin Enhanced Metadata Actions: SendNewMessage", " Message: " +  evt.EventHeader.Message + " ID: " + evt.EventHeader.MessageId.ToString() );

                    // Server.NewEventCommand is sent to send analytics events generated in the background plugin to the server.
                    EnvironmentManager.Instance.SendMessage(new Message(MessageId.Server.NewEventCommand) { Data = evt });

                    // Always send the events twice
                    EnvironmentManager.Instance.SendMessage(new Message(MessageId.Server.NewEventCommand) { Data = evt });
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from the event id lookup, is only logged, and the
                // handler still returns null.
                EnvironmentManager.Instance.Log(true, "Ixdalin Enhanced Metadata Actions", " Exeption: " + e.Message);
            }

            return null; // no response
        }

        /// <summary>
        /// Reads the camera's task-name reply. When an entry exists at position rule, it writes
        /// that entry's type and 64-byte name into the ref arguments and returns true. It returns
        /// false without touching them for replies to other commands, short lists, malformed XML or
        /// bad hex.
        /// </summary>
        public bool ParseResponse(string responseData, int rule, ref UInt32 ruleType, ref String ruleName)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                string xpath = "rcp/command/hex";
                // Malformed XML throws here and ends in the catch, which returns false.
                doc.Load(new System.IO.StringReader(responseData));

                XmlNode node = doc.SelectSingleNode(xpath);
                if (node != null)
                {
                    // Whitespace is stripped so that the marker test and the hex decoding below do
                    // not depend on how the reply is spaced or wrapped.
                    string resReceived = System.Text.RegularExpressions.Regex.Replace(node.InnerText, @"\s+", "");
                    // Only replies whose command field holds this value are parsed; any other
                    // reply returns false.
                    if (resReceived.Contains("0x0b2b")) // 0x2b0b
                    {
                        xpath = "rcp/result/str";

                        node = doc.SelectSingleNode(xpath);
                        if (node != null)
                        {
                            resReceived = System.Text.RegularExpressions.Regex.Replace(node.InnerText, @"\s+", "");
                            EnvironmentManager.Instance.Log(false, "BCA_PluginItemManager", " Parsing: " + resReceived + Environment.NewLine);

                            int i = 0;
                            // Fixed 1310-byte buffer. A payload longer than 2620 hex digits
                            // indexes past it and throws into the catch; bytes beyond the payload
                            // stay zero.
                            byte[] responseBytes = new byte[1310];
                            UInt32 index = 0;
                            // Each pair of hex digits becomes one byte, so "0A1F" gives 0x0A then
                            // 0x1F. An odd digit count makes Substring throw on the last pair.
                            for (i = 0; i < resReceived.Length; i = i + 2)
                            {
                                var strHex = resReceived.Substring(i, 2).ToLower();
                                byte b = byte.Parse(strHex, System.Globalization.NumberStyles.HexNumber);
                                responseBytes[index] = b;
                                index++;
                            }


                            // Execute Task Result ID
                            i = 0;
                            // The first two fields are big-endian 16-bit values. BitConverter
                            // reads host order and NetworkToHostOrder swaps it back, so bytes 00
                            // 03 read as 0x0300 on a little-endian host and become 3.
                            var ExecuteTaskResultID = BitConverter.ToInt16(responseBytes, i);
                            i = i + 2;
                            var ExecuteTaskResultIDLittleEndian = System.Net.IPAddress.NetworkToHostOrder(ExecuteTaskResultID);

                            // Number Entries in Rule
                            var NumberEntriesinRuleFBDT = BitConverter.ToInt16(responseBytes, i);
                            i = i + 2;
                            var NumberEntriesinRuleFBDTLittleEndian = System.Net.IPAddress.NetworkToHostOrder(NumberEntriesinRuleFBDT);
                            EnvironmentManager.Instance.Log(false, "BCA_PluginItemManager", " Parsed VIPROC TASK NAMES #: " + NumberEntriesinRuleFBDTLittleEndian.ToString() + " Type: " + ExecuteTaskResultIDLittleEndian.ToString() + Environment.NewLine);

                            UInt32 cn = 0;
                            // cn is unsigned and the count is a short, so both widen to long in
                            // the comparison. A negative count therefore reads no entries and the
                            // method returns false.
                            for (cn = 0; cn < NumberEntriesinRuleFBDTLittleEndian; cn++)
                            {
                                // Each entry is 66 bytes: one id byte, one type byte, then a
                                // 64-byte name. With the 4-byte header, entry k starts at byte 4 +
                                // 66k, so entry 2 starts at byte 136.
                                byte ruleId = responseBytes[i++];
                                byte myruleType = responseBytes[i++];
                                // Stops before a name that would run past the buffer.
                                if (i + 64 > responseBytes.Length) break;
                                // The decoded name keeps its NUL padding; _ResponseHandler cuts
                                // it.
                                string myruleName = System.Text.Encoding.UTF8.GetString(responseBytes, i, 64);
                                i = i + 64;

                                EnvironmentManager.Instance.Log(false, "BCA_PluginItemManager", " Parsed Rule: " + myruleName + " ID: " + ruleId + " Type: " + myruleType + Environment.NewLine);

                                // The match uses the entry's position in the list, not the id byte
                                // read above.
                                if (cn == rule)
                                {
                                    ruleName = myruleName;
                                    ruleType = myruleType;
                                    return true;
                                }
                            }

                            // Reached when the list has no entry at position rule.
                            return false;
                        }
                    }
                }


            }
            catch(Exception e)
            {
                EnvironmentManager.Instance.Log(true, "BCA_PluginItemManager", " Error: " + e.Message);
            }

            // Also reached when the command field is missing or lacks the marker, or when the
            // result field is missing.
            return false;
        }
        /// <summary>
        /// Unregisters the receiver only when the garbage collector finalizes the object; until
        /// then, responses keep reaching _ResponseHandler.
        /// </summary>
        ~BCA_ActionManager()
        {
            // UnRegister receiver
            EnvironmentManager.Instance.UnRegisterReceiver(_responseReceiver);      
        }

        #endregion

        #region Action Handler
        /// <summary>
        /// Called for each fired action. With no items, the action is handled as an analytics rule
        /// action and a task-name query goes to the triggering camera. With items, each camera item
        /// gets the device command that matches actionId.
        /// </summary>
        public override void ExecuteAction(Guid actionId, System.Collections.ObjectModel.Collection<FQID> actionItems, BaseEvent sourceEvent)
        {
            EnvironmentManager.Instance.Log(false, "BCA_PluginItemManager", " Execute Action called: source: " + sourceEvent.EventHeader.Source.Name + Environment.NewLine);

            try
            {
                if (actionItems == null)
                {
                    EnvironmentManager.Instance.Log(false, "Ixdalin Enhanced Metadata Actions: ExecuteAction", "ActionItems is null ??:");
                    return;
                }

                //ruleNumber zero based Event numbers 1-16

                EnvironmentManager.Instance.Log(false, "BCA_PluginItemManager", " Action Items count: " + actionItems.Count.ToString() + Environment.NewLine );

                String commandStr = "";

                // The analytics definitions declare no ActionItemKind, and an empty item list is
                // the case handled here.
                if (actionItems.Count == 0)
                {
                    bool isAnalyticAlarm = false;
                    bool isAlarmRising = false;

                    // Declared outside the loops so the matching index survives them as the rule
                    // number.
                    int ruleNumber;

                    // find rule number and Alarm state, if any
                    for (ruleNumber = 0; ruleNumber<ExecuteActionNbrAnalyticAlarmOn.Count; ruleNumber++)
                    {
                        if (actionId == ExecuteActionNbrAnalyticAlarmOn[ruleNumber] )
                        {
                            isAnalyticAlarm = true;
                            isAlarmRising = true;
                            break;
                        }
                    }

                  
                    // The stopped list is searched only when the id is not a started action.
                    if (!isAnalyticAlarm)
                    {
                        for (ruleNumber = 0; ruleNumber < ExecuteActionNbrAnalyticAlarmOff.Count; ruleNumber++)
                        {
                            if (actionId == ExecuteActionNbrAnalyticAlarmOff[ruleNumber])
                            {
                                isAnalyticAlarm = true;
                                isAlarmRising = false;
                                break;
                            }
                        }
                    }



                    // Find the channel number of the item to send the commmand, should be a camera
                    EnvironmentManager.Instance.Log(false, "BCA_PluginItemManager", Environment.NewLine + " ------------- GET_VIPROC_TASK_NAMES");
                    // Defaults to channel 1. A name ending in "##2", "##3" or "##4" picks that
                    // channel, so "Gate##3" gives 3.
                    int Channel = 1;
                    try
                    {
                        EnvironmentManager.Instance.Log(false, "BCA_PluginItemManager", "Trying to get Config for ITEM" );
                        Item item = Configuration.Instance.GetItem(sourceEvent.EventHeader.Source.FQID);
                        EnvironmentManager.Instance.Log(false, "BCA_PluginItemManager", "ObjectId: " + sourceEvent.EventHeader.Source.FQID.ObjectId.ToString());
                        // Without a configuration item, no query is posted and no event follows.
                        if (item == null)
                        {
                            return;
                        }

                        if (item.Name.EndsWith("##2"))
                        {
                            Channel = 2;
                        }
                        else if (item.Name.EndsWith("##3"))
                        {
                            Channel = 3;

                        }
                        else if (item.Name.EndsWith("##4"))
                        {
                            Channel = 4;
                        }

                    }
                    catch
                    {
                        EnvironmentManager.Instance.Log(false, "BCA_PluginItemManager", " Error in retrieving device channel" + Environment.NewLine);
                        // A lookup failure still sends the query, with channel 0.
                        Channel = 0;
                    }

                   commandStr = "GET_VIPROC_TASK_NAMES";
                    EnvironmentManager.Instance.Log(false, "BCA_PluginItemManager", "Channel for request: " + Channel.ToString() + Environment.NewLine);


                    RcpCommand aCommand = new RcpCommand();
                    iRcpCommand getCmd = aCommand.GetRcpCommand(commandStr, 0);
                    // The channel, as text, is passed to the command builder to form the request
                    // parameter.
                    string parameter = getCmd.getCmd(Channel.ToString());

                    var sync = new SyncClass
                    {
                        CameraName = sourceEvent.EventHeader.Source.Name,
                        FQID = sourceEvent.EventHeader.Source.FQID,
                        RuleNumber = ruleNumber,
                        Timestamp = DateTime.Now,
                        IsRising = isAlarmRising,
                        Channel = Channel
                    };

                    EnvironmentManager.Instance.Log(false, "Ixdalin Enhanced Metadata Actions: ExecuteAction", "Command: " + commandStr + " --> " + parameter);
                    // Posted to the source camera. The reply comes back later as a DriverResponse
                    // to _ResponseHandler, with this sync object attached.
                    EnvironmentManager.Instance.PostMessage(new Message(MessageId.Control.DriverCommand, new DriverCommandData()
                    {
                        Command = RcpCommand.IxdalinGetCommand,
                        Parameter = parameter,
                        SyncObject = sync
                    }), sourceEvent.EventHeader.Source.FQID);
                    // Returning here keeps the per-item loop below from running for analytics
                    // actions.
                    return;
                }


                // Execute action for specified items
                
                foreach (FQID actionItem in actionItems)
                {
                    // We have FQIDs, find the Configuration ItemsF
                    Item item = Configuration.Instance.GetItem(actionItem);
                    // Items missing from the configuration are skipped, and the remaining items
                    // are still processed.
                    if (item == null)
                    {
                        EnvironmentManager.Instance.Log(false, "Ixdalin Enhanced Metadata Actions: ExecuteAction", "Item not found");
                        continue;
                    }

                    commandStr = "";
                    // Only camera items get a command; any other kind leaves commandStr empty and
                    // is logged as unmatched.
                    if (actionItem.Kind == Kind.Camera)
                    {

                        EnvironmentManager.Instance.Log(false, "BCA_PluginItemManager", " Checking actionItemId: " + actionId.ToString() + Environment.NewLine);
                      
                        if (actionId == ExecuteActionITrackerOFF )
                        {
                            commandStr = "SET.OFF";
                        }
                        else if (actionId == ExecuteActionITrackerAuto )
                        {
                            commandStr = "SET.AUTO";
                        }
                        else if (actionId == ExecuteActionMicWiperOn )
                        {
                            commandStr = "MICWIPER_ON";
                        }
                        else if (actionId == ExecuteActionMicWiperOFF)
                        {
                            commandStr = "MICWIPER_OFF";
                        }
                        else if (actionId == ExecuteActionMicWiperOneShot)
                        {
                            commandStr = "MICWIPER_ONESHOT";
                        }
                        else if (actionId == ExecuteActionMicLightOn)
                        {
                            commandStr = "MICWHITE_LIGHT_ON";
                        }
                        else if (actionId == ExecuteActionMicLightOff)
                        {
                            commandStr = "MICWHITE_LIGHT_OFF";
                        }
                        else if (actionId == ExecuteActionMicIROn)
                        {
                            commandStr = "MIC_IR_ON";
                        }
                        else if (actionId == ExecuteActionMicIROff)
                        {
                            commandStr = "MIC_IR_OFF";
                        }

                        else if (actionId == ExecuteActionPrivacyMaskingOff)
                        {
                            commandStr = "PRIVACY_MASKING_OFF";
                        }
                        else if (actionId == ExecuteActionPrivacyMaskingOn)
                        {
                            commandStr = "PRIVACY_MASKING_ON";
                        }

                        else
                        {
                            commandStr = "";
                        }
                    }

                
                    if (commandStr != "")
                    {
                        RcpCommand aCommand = new RcpCommand();
                        iRcpCommand getCmd = aCommand.GetRcpCommand(commandStr, 0);
                        // Device commands take an empty argument, unlike the channel passed for
                        // the task-name query.
                        string parameter = getCmd.getCmd("");

                        // This sync object has no FQID and no rule. Its reply goes through
                        // _ResponseHandler but raises no event, because the sync object has no FQID.
                        var sync = new SyncClass
                        {
                            CameraName = item.Name,
                            RuleNumber = 0,
                            Timestamp = DateTime.Now,
                            Channel = 0
                        };


                        EnvironmentManager.Instance.Log(false, "Ixdalin Enhanced Metadata Actions: ExecuteAction", "Command: " + commandStr + " --> " + parameter);
                        // Each command is posted to its own camera item, so one action can drive
                        // several cameras.
                        EnvironmentManager.Instance.PostMessage(new VideoOS.Platform.Messaging.Message(MessageId.Control.DriverCommand, new DriverCommandData()
                        {
                            Command = RcpCommand.IxdalinGetCommand,
                            Parameter = parameter,
                            SyncObject = sync
                        }), actionItem);
                    }
                    else
                        EnvironmentManager.Instance.Log(true, "BCA_PluginItemManager", " No actionId matched" + Environment.NewLine);
                }
            }
            catch (Exception e)
            {
                // An exception stops any remaining items and is logged.
                EnvironmentManager.Instance.Log(true, "Ixdalin Enhanced Metadata Actions: ExecuteAction", "Unable to execute - " + e.Message);
            }
        }
        #endregion

        #region Configure actions in Rule Wizard
        /// <summary>
        /// Publishes nine camera actions, each limited to camera items, then 16 started and 16
        /// stopped analytics actions with no item kind. Their ids are the list entries that
        /// ExecuteAction searches.
        /// </summary>
        public override Collection<ActionDefinition> GetActionDefinitions()
        {
            Collection<ActionDefinition> actionDefinitions = new Collection<ActionDefinition>();

            actionDefinitions.Add(new ActionDefinition
            {
                Id = ExecuteActionITrackerOFF,
                Name = "Ixdalin: Set intelligent tracking mode: OFF",
                SelectionText = "Ixdalin: Intelligent tracking mode: OFF",
                DescriptionText = "Stop intelligent tracking on {0}",
                ActionItemKind = new ActionElement
                {
                    DefaultText = "Ixdalin Camera",
                    ItemKinds = new Collection<Guid> { Kind.Camera }
                }
            });

            actionDefinitions.Add(new ActionDefinition
            {
                Id = ExecuteActionITrackerAuto,
                Name = "Ixdalin: Set intelligent tracking mode: AUTO",
                SelectionText = "Ixdalin: Set intelligent tracking mode: AUTO",
                DescriptionText = "Start automatic intelligent tracking on {0}",
                ActionItemKind = new ActionElement
                {
                    DefaultText = "Ixdalin Camera",
                    ItemKinds = new Collection<Guid> { Kind.Camera }
                }
            });
           
            // Wiper mode support
            actionDefinitions.Add(new ActionDefinition
            {
                Id = ExecuteActionMicWiperOn,
                Name = "Ixdalin: Wiper mode: ON",
                SelectionText = "Ixdalin: Wiper mode: ON",
                DescriptionText = "Start wiper on {0}",
                ActionItemKind = new ActionElement
                {
                    DefaultText = "Ixdalin Camera",
                    ItemKinds = new Collection<Guid> { Kind.Camera }
                }
            });

            actionDefinitions.Add(new ActionDefinition
            {
                Id = ExecuteActionMicWiperOFF,
                Name = "Ixdalin: Wiper mode: OFF",
                SelectionText = "Ixdalin: Wiper mode: OFF",
                DescriptionText = "Stop wiper on {0}",
                ActionItemKind = new ActionElement
                {
                    DefaultText = "Ixdalin Camera",
                    ItemKinds = new Collection<Guid> { Kind.Camera }
                }
            });

            actionDefinitions.Add(new ActionDefinition
            {
                Id = ExecuteActionMicWiperOneShot,
                Name = "Ixdalin: Wiper mode: ONE SHOT",
                SelectionText = "Ixdalin: Wiper mode: ONE SHOT",
                DescriptionText = "One shot wipe on {0}",
                ActionItemKind = new ActionElement
                {
                    DefaultText = "Ixdalin Camera",
                    ItemKinds = new Collection<Guid> { Kind.Camera }
                }
            });

            actionDefinitions.Add(new ActionDefinition
            {
                Id = ExecuteActionMicLightOn,
                Name = "Ixdalin: Light mode: ON",
                SelectionText = "Ixdalin: Light mode: ON",
                DescriptionText = "Light On {0}",
                ActionItemKind = new ActionElement
                {
                    DefaultText = "Ixdalin Camera",
                    ItemKinds = new Collection<Guid> { Kind.Camera }
                }
            });

            actionDefinitions.Add(new ActionDefinition
            {
                Id = ExecuteActionMicLightOff,
                Name = "Ixdalin: Light mode: OFF",
                SelectionText = "Ixdalin: Light mode: OFF",
                DescriptionText = "Light Off {0}",
                ActionItemKind = new ActionElement
                {
                    DefaultText = "Ixdalin Camera",
                    ItemKinds = new Collection<Guid> { Kind.Camera }
                }
            });


            // IR
            actionDefinitions.Add(new ActionDefinition
            {
                Id = ExecuteActionMicIROn,
                Name = "Ixdalin: IR mode: ON",
                SelectionText = "Ixdalin: IR mode: ON",
                DescriptionText = "IR mode On {0}",
                ActionItemKind = new ActionElement
                {
                    DefaultText = "Ixdalin Camera",
                    ItemKinds = new Collection<Guid> { Kind.Camera }
                }
            });

            actionDefinitions.Add(new ActionDefinition
            {
                Id = ExecuteActionMicIROff,
                Name = "Ixdalin: IR mode: OFF",
                SelectionText = "Ixdalin: IR mode: OFF",
                DescriptionText = "IR mode Off {0}",
                ActionItemKind = new ActionElement
                {
                    DefaultText = "Ixdalin Camera",
                    ItemKinds = new Collection<Guid> { Kind.Camera }
                }
            });

            // List of Ixdalin Analytic Alarm Events
            for (int j = 0; j < 16; j++)
            {
                actionDefinitions.Add(new ActionDefinition
                {
                    Id = ExecuteActionNbrAnalyticAlarmOn[j],
                    Name = "Ixdalin: Analytics Event #" + (j + 1).ToString() + " started",
                    SelectionText = "Ixdalin: Analytics Event #" + (j + 1).ToString() + " started",
                    DescriptionText = "Fire Ixdalin analytics event #" + (j + 1).ToString() + " started"
                });
            }

            // Same numbering for the stopped ids, so event #n started and event #n stopped share
            // rule number n - 1.
            for (int j = 0; j < 16; j++)
            {
                actionDefinitions.Add(new ActionDefinition
                {
                    Id = ExecuteActionNbrAnalyticAlarmOff[j],
                    Name = "Ixdalin: Analytics Event #" + (j + 1).ToString() + " stopped",
                    SelectionText = "Ixdalin: Analytics Event #" + (j + 1).ToString() + " stopped",
                    DescriptionText = "Fire Ixdalin analytics event #" + (j + 1).ToString() + " stopped"
                });
            }

            return actionDefinitions;
        }

        #endregion


    }
}
