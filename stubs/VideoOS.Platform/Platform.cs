// Stand-in for Milestone's MIP SDK (VideoOS.Platform): the environment, message bus, items and
// configuration that the hosts (Smart Client, Event Server, Management Client) hand to plug-ins.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Xml;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Background;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace VideoOS.Platform
{
    public enum EnvironmentType
    {
        SmartClient,
        Administration,
        Service,
        Standalone
    }

    public class ServerId
    {
        public Guid Id { get; set; } = Guid.NewGuid();
    }

    public class Kind
    {
        public static readonly Guid Camera = new Guid("5135BA21-F1DC-4321-806A-6CE2017343C0");
    }

    /// <summary>
    /// Identifies an item; two FQIDs are equal when their ids are.
    /// </summary>
    public class FQID
    {
        public ServerId ServerId { get; set; } = EnvironmentManager.Instance?.CurrentSite?.ServerId ?? new ServerId();
        public Guid ObjectId { get; set; }
        public Guid Kind { get; set; }

        public FQID()
        {
        }

        public FQID(ServerId serverId, Guid objectId, Guid kind)
        {
            ServerId = serverId;
            ObjectId = objectId;
            Kind = kind;
        }

        public FQID(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            ServerId = new ServerId { Id = new Guid(doc.DocumentElement.GetAttribute("ServerId")) };
            ObjectId = new Guid(doc.DocumentElement.GetAttribute("ObjectId"));
            Kind = new Guid(doc.DocumentElement.GetAttribute("Kind"));
        }

        public XmlNode ToXmlNode()
        {
            var doc = new XmlDocument();
            XmlElement node = doc.CreateElement("FQID");
            node.SetAttribute("ServerId", ServerId.Id.ToString());
            node.SetAttribute("ObjectId", ObjectId.ToString());
            node.SetAttribute("Kind", Kind.ToString());
            return node;
        }

        public bool EqualGuids(FQID other)
        {
            return other != null && other.ObjectId == ObjectId && other.Kind == Kind;
        }

        public override bool Equals(object obj)
        {
            var other = obj as FQID;
            return EqualGuids(other) && other.ServerId.Id == ServerId.Id;
        }

        public override int GetHashCode()
        {
            return ObjectId.GetHashCode() ^ Kind.GetHashCode() ^ ServerId.Id.GetHashCode();
        }
    }

    public class Item
    {
        public Item(FQID fqid, string name)
        {
            FQID = fqid;
            Name = name;
        }

        public FQID FQID { get; set; }
        public string Name { get; set; }
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// The items the host loaded; the host adds them with AddItem.
    /// </summary>
    public class Configuration
    {
        public static Configuration Instance { get; } = new Configuration();
        private readonly ConcurrentDictionary<FQID, Item> _items = new ConcurrentDictionary<FQID, Item>();

        public void AddItem(Item item)
        {
            _items[item.FQID] = item;
        }

        public Item GetItem(FQID fqid)
        {
            Item item;
            return fqid != null && _items.TryGetValue(fqid, out item) ? item : null;
        }

        public Item GetItem(Guid objectId, Guid kind)
        {
            foreach (Item item in _items.Values)
            {
                if (item.FQID.ObjectId == objectId && item.FQID.Kind == kind)
                    return item;
            }
            return null;
        }
    }

    /// <summary>
    /// Logging, the host's state and the message bus. SendMessage delivers at once; PostMessage
    /// queues the message for one worker thread that delivers in order.
    /// </summary>
    public class EnvironmentManager
    {
        public static EnvironmentManager Instance { get; } = new EnvironmentManager();

        private readonly List<Tuple<object, MessageReceiver, MessageIdFilter>> _receivers = new List<Tuple<object, MessageReceiver, MessageIdFilter>>();
        private readonly BlockingCollection<Tuple<Message, FQID>> _posted = new BlockingCollection<Tuple<Message, FQID>>();
        private int _pending;

        private EnvironmentManager()
        {
            // The current site is invented here, with a new server id on each run and an empty
            // kind, where the SDK gives the site the host is logged into.
            CurrentSite = new FQID(new ServerId(), Guid.NewGuid(), Guid.Empty);
            new Thread(() =>
            {
                foreach (var posted in _posted.GetConsumingEnumerable())
                {
                    Deliver(posted.Item1, posted.Item2);
                    lock (_posted)
                    {
                        _pending--;
                        Monitor.PulseAll(_posted);
                    }
                }
            }) { IsBackground = true, Name = "MIP message queue" }.Start();
        }

        public EnvironmentType EnvironmentType { get; set; } = EnvironmentType.Standalone;
        public bool SmartClientInOfflineMode { get; set; }
        public bool TraceFunctionCalls { get; set; }
        public FQID CurrentSite { get; set; }

        public void Log(bool error, string source, string text, Exception exception = null)
        {
            // Writes only to the console, adding the exception's message but not its stack trace,
            // where the SDK writes to the product's log.
            Console.WriteLine((error ? "ERROR " : "") + source + ": " + text + (exception == null ? "" : " " + exception.Message));
        }

        public object RegisterReceiver(MessageReceiver receiver, MessageIdFilter filter)
        {
            var registration = Tuple.Create(new object(), receiver, filter);
            lock (_receivers)
            {
                _receivers.Add(registration);
            }
            return registration.Item1;
        }

        public void UnRegisterReceiver(object token)
        {
            lock (_receivers)
            {
                _receivers.RemoveAll(r => r.Item1 == token);
            }
        }

        public void SendMessage(Message message)
        {
            Deliver(message, null);
        }

        public void PostMessage(Message message, FQID destination)
        {
            lock (_posted)
            {
                _pending++;
            }
            _posted.Add(Tuple.Create(message, destination));
        }

        /// <summary>
        /// For the host and tests: blocks until every posted message has been delivered.
        /// </summary>
        public void WaitForPostedMessages()
        {
            lock (_posted)
            {
                while (_pending > 0)
                    Monitor.Wait(_posted);
            }
        }

        private void Deliver(Message message, FQID destination)
        {
            List<Tuple<object, MessageReceiver, MessageIdFilter>> receivers;
            lock (_receivers)
            {
                receivers = _receivers.FindAll(r => r.Item3.MessageId == message.MessageId);
            }
            foreach (var receiver in receivers)
            {
                try
                {
                    // The sender is always null here, unlike the SDK, which passes the sender's
                    // FQID; a receiver that throws is logged and the remaining receivers still
                    // run.
                    receiver.Item2(message, destination, null);
                }
                catch (Exception e)
                {
                    Log(true, "MIP message bus", message.MessageId + " receiver failed", e);
                }
            }
        }
    }

    /// <summary>
    /// Permissions: only the actions the host granted pass.
    /// </summary>
    public class SecurityAccess
    {
        private static readonly HashSet<string> _granted = new HashSet<string>();

        public static void Grant(string action)
        {
            _granted.Add(action);
        }

        public static void CheckPermission(Guid pluginId, string action, ServerId serverId)
        {
            // Only the action key is checked against the set that Grant fills; pluginId and
            // serverId are ignored, where the SDK checks the permissions the server gives the
            // logged-in user.
            if (!_granted.Contains(action))
                throw new UnauthorizedAccessException("Not granted: " + action);
        }
    }

    public class Theme
    {
        public ThemeType ThemeType { get; set; } = ThemeType.Light;
    }

    public class ClientControl
    {
        public static ClientControl Instance { get; } = new ClientControl();
        public static readonly Guid LiveBuildInWorkSpaceId = new Guid("7A7D4A0B-91B4-4C55-A2B0-1C3C9B3F0A01");
        public static readonly Guid PlaybackBuildInWorkSpaceId = new Guid("7A7D4A0B-91B4-4C55-A2B0-1C3C9B3F0A02");

        public Theme Theme { get; } = new Theme();

        public void CallOnUiThread(Action action)
        {
            // Runs the action at once on the calling thread, unlike the Smart Client, which runs
            // it on its UI thread, so no thread switch happens here.
            action();
        }
    }

    /// <summary>
    /// What a plug-in offers its host; the host reads the parts for its environment.
    /// </summary>
    public abstract class PluginDefinition
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public virtual string Manufacturer => "";
        public virtual string VersionString => "";
        public virtual Image Icon => null;
        public virtual Guid SharedNodeId => Guid.Empty;
        public virtual bool IncludeInExport => false;
        public abstract void Init();
        public abstract void Close();
        public virtual List<ItemNode> ItemNodes => null;
        public virtual List<BackgroundPlugin> BackgroundPlugins => new List<BackgroundPlugin>();
        public virtual RuleAction.ActionManager ActionManager => null;
        public virtual List<ViewItemPlugin> ViewItemPlugins => null;
        public virtual List<OptionsDialogPlugin> OptionsDialogPlugins => null;
        public virtual List<SidePanelPlugin> SidePanelPlugins => null;
        public virtual List<WorkSpacePlugin> WorkSpacePlugins => null;
        public virtual List<ViewItemToolbarPlugin> ViewItemToolbarPlugins => null;
        public virtual List<string> PluginDefinedMessageIds => null;
        public virtual List<SecurityAction> SecurityActions { get; set; }

        public virtual ExportManager GenerateExportManager(ExportParameters exportParameters)
        {
            return null;
        }
    }
}
