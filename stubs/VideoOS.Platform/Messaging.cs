// Stand-in for Milestone's MIP SDK (VideoOS.Platform.Messaging): messages and their data.
using VideoOS.Platform;

namespace VideoOS.Platform.Messaging
{
    public delegate object MessageReceiver(Message message, FQID destination, FQID sender);

    public class Message
    {
        /// <summary>
        /// Only the id and data are kept here; the SDK's Message also carries a related FQID and
        /// other details that receivers can read.
        /// </summary>
        public Message(string messageId, object data = null)
        {
            MessageId = messageId;
            Data = data;
        }

        public string MessageId { get; }
        public object Data { get; set; }
    }

    public class MessageIdFilter
    {
        public MessageIdFilter(string messageId)
        {
            MessageId = messageId;
        }

        public string MessageId { get; }
    }

    public static class MessageId
    {
        public static class Control
        {
            public const string DriverCommand = "Control.DriverCommand";
            public const string DriverResponse = "Control.DriverResponse";
        }

        public static class SmartClient
        {
            public const string SmartClientMessageCommand = "SmartClient.SmartClientMessageCommand";
            public const string ThemeChangedIndication = "SmartClient.ThemeChangedIndication";
        }

        public static class Server
        {
            public const string NewEventCommand = "Server.NewEventCommand";
        }
    }

    public class DriverCommandData
    {
        public string Command { get; set; }
        public string Parameter { get; set; }
        public object SyncObject { get; set; }
    }

    public class DriverResponseData
    {
        public bool Success { get; set; }
        public string Response { get; set; }
        public object SyncObject { get; set; }
    }

    public class PTZAUXCommandData
    {
        public int AuxNumber { get; set; }
        public bool On { get; set; }
    }

    public enum SmartClientMessageDataType
    {
        Info,
        Warning,
        Error
    }

    public class SmartClientMessageData
    {
        public object MessageId { get; set; }
        public string Message { get; set; }
        public bool IsClosable { get; set; }
        public SmartClientMessageDataType MessageType { get; set; }
    }
}
