// Stand-in for Milestone's MIP SDK (VideoOS.Platform.Data, .Live): events and metadata sources.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Data
{
    public class EventGroup
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
    }

    public class EventType
    {
        public Guid GroupID { get; set; }
        public Guid ID { get; set; }
        public Guid DefaultSourceKind { get; set; }
        public string Message { get; set; }
        public List<Guid> SourceKinds { get; set; }
    }

    public class EventSource
    {
        public FQID FQID { get; set; }
        public string Name { get; set; }
    }

    public class EventHeader
    {
        public string Class { get; set; }
        public string Message { get; set; }
        public Guid MessageId { get; set; }
        public EventSource Source { get; set; }
        public DateTime Timestamp { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string CustomTag { get; set; }
    }

    public class Vendor
    {
        public string Name { get; set; }
    }

    public class BaseEvent
    {
        public EventHeader EventHeader { get; set; }
    }

    public class AnalyticsEvent : BaseEvent
    {
        public string Description { get; set; }
        public Vendor Vendor { get; set; }
        public DateTime StartTime { get; set; }
    }

    /// <summary>
    /// This and the other memberless classes below are empty here, where the SDK's metadata sources
    /// and configuration item have constructors, methods and properties.
    /// </summary>
    public class MetadataPlaybackSource
    {
    }

    public class MetadataPlaybackData
    {
    }
}

namespace VideoOS.Platform.Live
{
    public class MetadataLiveSource
    {
    }
}

namespace VideoOS.ConfigurationAPI
{
    public class ConfigurationItem
    {
    }
}
