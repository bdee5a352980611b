/*
 * Receives batches of results and logs each one as its type and data joined by a bar. Value-change
 * results are skipped when IgnoreValueUpdates is set.
 */
using System.Collections.Generic;
using Nest.Core.Domain;
using Nest.Core.Util;

namespace Nest.Core.Logging
{
    public class ResultsLogger : IResultReceiver
    {
        public int Id { get; }

        public bool IgnoreValueUpdates { get; set; }

        public ResultsLogger(bool ignoreValueUpdates = false)
        {
            // Taken from RNG's counter, so each logger in a run gets a distinct Id.
            Id = RNG.NextId;
            IgnoreValueUpdates = ignoreValueUpdates;
        }

        public void ReceiveResults(List<Result> results)
        {
            results.ForEach((r) =>
            {
                if (r.ResultType == (int) ResultType.ValueChange && IgnoreValueUpdates) return;
                Logger.Log($"{r.ResultType} | {r.ResultData}");
            });
        }
    }
}
