using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.IO;
using System.Linq;
using DalneLia.Logging;
using NLog;
using Xunit;

namespace Security.Tests.Libraries
{
    /// <summary>Each setup replaces NLog's process-wide configuration (the test classes run one after another).</summary>
    public class LoggingTests : IDisposable
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public void Dispose()
        {
            LogManager.Configuration = null;
        }

        [Fact]
        public void EtwSetup_WritesEachLevelAsAnEventOfTheSource()
        {
            CCEtwLoggingHelper.SetupLoggingConfiguration("Security-Tests-Etw", "CCLog");
            using (var listener = new SourceListener("Security-Tests-Etw"))
            {
                _logger.Debug("d1");
                _logger.Info("i1");
                _logger.Error(new InvalidOperationException("E!"), "e1");

                var events = listener.Events.Select(e => $"{e.EventName}|{e.Level}|{e.Payload[0]}|{e.Payload[1]}").ToList();
                Assert.Equal(3, events.Count);
                Assert.Equal("CCLog|Verbose|Security-Tests-Etw|[DEBUG] ; LoggingTests.EtwSetup_WritesEachLevelAsAnEventOfTheSource [d1] ;", events[0]);
                Assert.Equal("CCLog|Informational|Security-Tests-Etw|[INFO] ; LoggingTests.EtwSetup_WritesEachLevelAsAnEventOfTheSource [i1] ;", events[1]);
                Assert.StartsWith("CCLog|Error|Security-Tests-Etw|[ERROR] ; LoggingTests.EtwSetup_WritesEachLevelAsAnEventOfTheSource [e1] ; System.InvalidOperationException: E!", events[2]);
                Assert.Equal(listener.Source.Guid, CCEtwLoggingHelper.GenerateGuidFromName("security-tests-etw"));
            }
        }

        [Fact]
        public void TxtSetup_WritesEveryLevelToFileTxtInOrder()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "file.txt");
            File.Delete(path);
            CCEtwLoggingHelper.SetupLoggingTxtConfiguration();

            _logger.Info("i1");
            _logger.Error(new InvalidOperationException("E!"), "e1");
            _logger.Info("i2");
            LogManager.Configuration = null;

            var lines = File.ReadAllLines(path).Where(l => l.Contains(" ; [")).ToList();
            Assert.Equal(3, lines.Count);
            Assert.EndsWith("[INFO] ; LoggingTests.TxtSetup_WritesEveryLevelToFileTxtInOrder [i1] ;", lines[0]);
            Assert.Contains("[ERROR] ; LoggingTests.TxtSetup_WritesEveryLevelToFileTxtInOrder [e1] ; System.InvalidOperationException: E!", lines[1]);
            Assert.EndsWith("[INFO] ; LoggingTests.TxtSetup_WritesEveryLevelToFileTxtInOrder [i2] ;", lines[2]);
            File.Delete(path);
        }

        [Fact]
        public void TxtSetupWithLevels_WritesOnlyTheChosenRange()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            CCEtwLoggingHelper.SetupLoggingTxtConfigurationCustomizeLevel(LogLevel.Info, LogLevel.Error, path);

            _logger.Debug("d1");
            _logger.Info("i1");
            _logger.Error(new InvalidOperationException("E!"), "e1");
            _logger.Fatal("f1");
            LogManager.Configuration = null;

            var lines = File.ReadAllLines(path);
            Assert.Equal(2, lines.Length);
            Assert.EndsWith("[INFO] ; LoggingTests.TxtSetupWithLevels_WritesOnlyTheChosenRange [i1] ;", lines[0]);
            Assert.EndsWith("[ERROR] ; LoggingTests.TxtSetupWithLevels_WritesOnlyTheChosenRange [e1] ;", lines[1]);
            File.Delete(path);
        }

        private sealed class SourceListener : EventListener
        {
            public SourceListener(string name)
            {
                Source = EventSource.GetSources().Single(s => s.Name == name);
                EnableEvents(Source, EventLevel.Verbose);
            }

            public EventSource Source { get; }

            public List<EventWrittenEventArgs> Events { get; } = new List<EventWrittenEventArgs>();

            protected override void OnEventWritten(EventWrittenEventArgs eventData)
            {
                lock (Events)
                {
                    Events.Add(eventData);
                }
            }
        }
    }
}
