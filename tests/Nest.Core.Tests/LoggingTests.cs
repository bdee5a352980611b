/*
 * Tests the logging side: Logger levels and the OnLog event, FileLogger files, ResultsLogger's
 * optional skipping of value updates, and SessionRecorder merging a repeated record. CaptureLog
 * subscribes to the static OnLog event for the length of one action and returns each line as level
 * then message; GameTests reuses it.
 */
using System.Collections.Generic;
using System.IO;
using Nest.Core.Domain;
using Nest.Core.Domain.Messages;
using Nest.Core.Logging;
using Xunit;

// Logger.OnLog is static, so tests that listen to it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Nest.Core.Tests
{
    public class LoggingTests
    {
        private class Hit : Nest.Core.Logging.Record { }

        internal static List<string> CaptureLog(System.Action act)
        {
            var lines = new List<string>();
            System.Action<string, int> listener = (log, level) => lines.Add($"{level} {log}");
            Logger.OnLog += listener;
            try
            {
                act();
            }
            finally
            {
                // Unsubscribing in finally keeps a failing action from leaving the listener
                // attached for later tests.
                Logger.OnLog -= listener;
            }
            return lines;
        }

        [Fact]
        public void LoggerReachesOnLogAndTheFileLogger()
        {
            var fileLogger = new FileLogger("logs/nest-test");
            var lines = CaptureLog(() =>
            {
                Logger.Log("started");
                Logger.LogWarning("low health");
                Logger.LogError("lost");
            });
            fileLogger.OnStopLogging();
            // Logged after OnStopLogging, so the file holds only the three earlier lines.
            Logger.Log("after stop");

            Assert.Equal(new[] {"1 started", "2 low health", "3 lost"}, lines);
            // FileLogger adds ".nlg" to the name it is given, keeping any folder path.
            Assert.Equal("logs/nest-test.nlg", fileLogger.Filename);
            Assert.Equal(new[] {"started", "low health", "lost"}, File.ReadAllLines(fileLogger.Filename));

            var plain = new FileLogger("nest-plain");
            plain.OnStopLogging();
            File.Delete(plain.Filename);
            Assert.Equal("nest-plain.nlg", plain.Filename);
        }

        [Theory]
        [InlineData(false, 2)]
        [InlineData(true, 1)]
        public void ResultsLoggerLogsResults(bool ignoreValueUpdates, int expected)
        {
            var results = new List<Result>
            {
                new Result((int) ResultType.ValueChange) {ResultData = new ValueChangeResultData {ValueName = "hp", Value = 3}},
                new Result((int) ResultType.ObjectDestroyed) {ResultData = new NestObjectDestroyedData {NestObjectId = 4}}
            };
            var lines = CaptureLog(() => new ResultsLogger(ignoreValueUpdates).ReceiveResults(results));

            Assert.Equal(expected, lines.Count);
            // In both cases the destroyed result is the last line; ignoring value updates only
            // drops the hp line before it.
            Assert.Equal("1 2 | NestObject #4 destroyed.", lines[expected - 1]);
        }

        [Fact]
        public void SessionRecorderCountsRepeatedRecords()
        {
            var recorder = new SessionRecorder();
            var hit = new Hit();
            recorder.AddRecord(hit);
            // Adding the same instance again counts a repeat instead of a new record; a new Hit is
            // separate, so two records remain.
            recorder.AddRecord(hit);
            recorder.AddRecord(new Hit());

            Assert.Equal(2, recorder.Records.Length);
            Assert.Equal(1, hit.TimesRepeated);
        }
    }
}
