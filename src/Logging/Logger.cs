/*
 * A static hub: Log, LogWarning and LogError pass each message and its level to whatever is
 * attached to OnLog. When nothing is attached, the messages are dropped.
 */
using System;

namespace Nest.Core.Logging
{
    public static class Logger
    {
        // 1 := Debug
        // 2 := Warning
        // 3 := Severe
        public static Action<string, int> OnLog;

        public static Action OnStopLogging;

        /// <summary>
        /// Held only so that one Destructor is built during static initialisation and hooks process
        /// exit.
        /// </summary>
        private static readonly Destructor dummy = new Destructor();

        /// <summary>
        /// Stops logging when the process exits, where finalizers may not run, and when finalized.
        /// </summary>
        private sealed class Destructor
        {
            public Destructor() => AppDomain.CurrentDomain.ProcessExit += (sender, e) => OnStopLogging?.Invoke();

            ~Destructor() => OnStopLogging?.Invoke();
        }
        
        public static void Log(string log, int logLevel = 1)
        {
            OnLog?.Invoke(log, logLevel);
        }

        public static void LogWarning(string log)
        {
            OnLog?.Invoke(log, 2);
        }

        public static void LogError(string log)
        {
            OnLog?.Invoke(log, 3);
        }
    }

    public abstract class Record
    {
        /// <summary>
        /// SessionRecorder raises this when a record equal to this one is added again.
        /// </summary>
        public int TimesRepeated = 0;
    }
}
