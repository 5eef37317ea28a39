// Stand-in for the NLog.Etw package, which NuGet does not serve: only the two types that
// DalneLia.Logging uses. The target hands each log event to an INLogEventSource at the
// EventLevel that matches its NLog level, when that source is enabled for the level.
using System.Diagnostics.Tracing;
using NLog.Targets;

namespace NLog.Etw
{
    public interface INLogEventSource
    {
        EventSource EventSource { get; }

        void Write(EventLevel eventLevel, string layoutMessage, LogEventInfo logEvent);
    }

    public class NLogEtwExtendedTarget : TargetWithLayout
    {
        private readonly INLogEventSource _source;

        public NLogEtwExtendedTarget(INLogEventSource source)
        {
            _source = source;
        }

        protected override void Write(LogEventInfo logEvent)
        {
            var level = ToEventLevel(logEvent.Level);
            if (_source.EventSource.IsEnabled(level, EventKeywords.All))
            {
                _source.Write(level, RenderLogEvent(Layout, logEvent), logEvent);
            }
        }

        private static EventLevel ToEventLevel(LogLevel level)
        {
            if (level == LogLevel.Fatal) return EventLevel.Critical;
            if (level == LogLevel.Error) return EventLevel.Error;
            if (level == LogLevel.Warn) return EventLevel.Warning;
            if (level == LogLevel.Info) return EventLevel.Informational;
            return EventLevel.Verbose;
        }
    }
}
