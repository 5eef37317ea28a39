using System.Diagnostics.Tracing;
using NLog;
using NLog.Etw;

namespace DalneLia.Logging
{
    /// <summary>
    /// Passes eventName to the base EventSource, so Name is eventName, and ProjectName starts with
    /// the same value.
    /// </summary>
    internal class CCEtwEventSource : EventSource, INLogEventSource
    {
        private string _nameToWrite;

        public CCEtwEventSource(string eventName) : base(eventName)
        {
            ProjectName = eventName;
        }
        /// <summary>
        /// Return this
        /// </summary>
        public EventSource EventSource => this;

        /// <summary>
        /// For passing on to the event as an argument so you know what triggered the event, 
        /// for example, an implementation of INLogEventSource for log4claims would pass in the claim ID.
        /// </summary>
        public string EventDisplayName { get; set; }
        public string ProjectName { get; set; }

        /// <summary>
        /// The name to write the event out with.
        /// Uses EventDisplayName if specified otherwise uses the EventSources name.
        /// </summary>
        private string NameToWrite
        {
            get
            {
                // The name is fixed on the first read that gives a non-empty value, so
                // EventDisplayName set after the first Write is not picked up.
                if (string.IsNullOrEmpty(_nameToWrite))
                {
                    _nameToWrite = string.IsNullOrEmpty(EventDisplayName) ? Name : EventDisplayName;
                }
                return _nameToWrite;
            }
        }

        /// <summary>
        /// Write the event using the event level, layout message, and log event provided.
        /// </summary>
        /// <param name="eventLevel"></param>
        /// <param name="layoutMessage">Used to include more information than just the log message with the event</param>
        /// <param name="logEvent"></param>
        [NonEvent]
        public void Write(EventLevel eventLevel, string layoutMessage, LogEventInfo logEvent)
        {
            // The payload holds ProjectName as WrfId and the rendered layout as Message. The level
            // comes from the caller through EventSourceOptions.
            EventSource.Write(NameToWrite ?? "",
                new EventSourceOptions() { Level = eventLevel },
                new { WrfId = ProjectName, Message = layoutMessage });
        }
    }
}
