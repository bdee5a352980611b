using System;
using System.Threading;
using Nest.Core.Domain;

namespace Nest.Core.Flows
{
    /// <summary>
    /// Executes the wait for a number of seconds.
    ///
    /// When the number of seconds passes, the Coroutine will be resumed.
    /// </summary>
    public class WaitForSeconds : IFlowResponse
    {
        public bool IsDone { get; private set; }

        /// <summary>
        /// Keeping the timer in a field keeps it reachable, so it isn't collected before it fires.
        /// </summary>
        private Timer timer;

        public WaitForSeconds(TimeSpan time)
        {
            // Fires once on a thread-pool thread and sets IsDone; Tick does not advance the wait.
            timer = new System.Threading.Timer(o => IsDone = true, null, time, Timeout.InfiniteTimeSpan);
        }

        void IFlowResponse.Tick() { }
    }
}
