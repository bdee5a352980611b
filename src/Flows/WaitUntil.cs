/*
 * Reports done whenever the condition holds, calling it again on every IsDone read. Ticking does
 * nothing.
 */
using System;
using Nest.Core.Domain;

namespace Nest.Core.Flows
{
    public class WaitUntil : IFlowResponse
    {
        private readonly Func<bool> condition;

        public WaitUntil(Func<bool> condition)
        {
            this.condition = condition;
        }
        
        public bool IsDone => condition.Invoke();
        void IFlowResponse.Tick() { }
    }
}
