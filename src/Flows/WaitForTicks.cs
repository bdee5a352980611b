/*
 * Counts ticks and reports done once the count reaches the target. A target of zero or less is
 * done before any tick.
 */
using Nest.Core.Domain;

namespace Nest.Core.Flows
{
    public class WaitForTicks : IFlowResponse
    {
        private readonly int targetTickCount;
        private int tickCount = 0;

        public WaitForTicks(int count)
        {
            targetTickCount = count;
        }
        
        public bool IsDone => tickCount >= targetTickCount;

        void IFlowResponse.Tick()
        {
            tickCount++;
        }
    }
}
